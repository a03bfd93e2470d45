// Replacements for the host's user controls (namespace LANNOTRA). Each reads and shows its part of
// the module through the shared exchange in Protocol.cs; nothing talks to the module when offline
// or remote.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using IOModule;
using Protocol;
using Utility;

using Var = IOModule.Variable;

namespace LANNOTRA
{
	/// <summary>
	/// A captioned panel for one module: rows of a label and its fields, and the command exchange.
	/// </summary>
	public class HostCtrl : GroupBox
	{
		public string assemName = Utility.assemName;
		public string assemVer = Utility.assemVer;
		protected CIO io;
		protected bool offline;
		private int rows = 0;

		public HostCtrl(CIO io, bool offline, string caption)
		{
			this.io = io;
			this.offline = offline;
			this.Name = GetType().Name;
			this.Text = caption;
			this.Size = new Size(250, 15);
		}

		/// <summary>Adds a row: a label with the caption, then the fields from left to right.</summary>
		protected void AddRow(string caption, params Control[] fields)
		{
			int top = 13 + rows * 22;
			Label label = new Label();
			label.Name = Name + " " + caption;
			label.Text = caption;
			label.Location = new Point(8, top + 3);
			label.Size = new Size(120, 16);
			Controls.Add(label);
			int left = 130;
			foreach (Control field in fields)
			{
				field.Location = new Point(left, top);
				Controls.Add(field);
				left += field.Width + 4;
			}
			rows++;
			this.Size = new Size(Math.Max(Width, left + 4), 15 + rows * 22);
		}

		/// <summary>Sends one command unless the control was made offline; reply gets the answer.</summary>
		protected short Send(string name, string head, string body, ref string reply)
		{
			if (offline) return Exchange.NotSent;
			CmdDebug cmd = new CmdDebug(name);
			short rtn = Exchange.Send(io, cmd, head, body);
			reply = cmd.Receive;
			return rtn;
		}
	}

	/// <summary>Address, baud rate, parity, response delay and protocol of the module.</summary>
	public class ConfigCtrl : HostCtrl
	{
		private bool supportParity, supportDelay, supportModuleTypeCode;
		private byte newFF;
		private TextBox txtAddress = new TextBox();
		private ComboBox cboBaud = new ComboBox();
		private ComboBox cboParity = new ComboBox();
		private NumericUpDown numDelay = new NumericUpDown();
		private ComboBox cboProtocol = new ComboBox();

		public ConfigCtrl(CIO io, bool offline, bool supportParity, bool supportDelay, bool supportModEng, bool supportModuleTypeCode)
			: base(io, offline, "Module Configuration")
		{
			this.supportParity = supportParity;
			this.supportDelay = supportDelay;
			this.supportModuleTypeCode = supportModuleTypeCode;
			txtAddress.Text = Utility.Hex(io.address, 2);
			AddRow("Address (hex)", txtAddress);
			// Baud codes 3..0A, from 1200 to 115200.
			cboBaud.Items.AddRange(new string[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
			AddRow("Baud Rate", cboBaud);
			if (supportParity)
			{
				cboParity.Items.AddRange(new string[] { "None", "Even", "Odd" });
				AddRow("Parity", cboParity);
			}
			if (supportDelay)
			{
				numDelay.Maximum = 30;
				AddRow("Response Delay (ms)", numDelay);
			}
			cboProtocol.Name = "cboProtocol";
			cboProtocol.Items.AddRange(new string[] { "DCON", "Modbus RTU", "Modbus ASCII" });
			int protocol = io.isRemote ? io.remoteProtocol : io.useProtocol;
			cboProtocol.SelectedIndex = protocol == 3 ? 2 : protocol;
			cboProtocol.Enabled = io.isRemote;
			cboProtocol.SelectedIndexChanged += new EventHandler(cboProtocol_SelectedIndexChanged);
			AddRow("Protocol", cboProtocol);
		}

		private void cboProtocol_SelectedIndexChanged(object sender, EventArgs e)
		{
			EventCenter.RaiseProtocolChanged(cboProtocol.SelectedIndex);
		}

		/// <summary>Reads TT, baud and FF (and parity and delay where shown) into io and the refs.</summary>
		public short GetConfig(ref byte tt, ref byte ff)
		{
			string reply = null;
			short rtn = Send("GetConfig", "$", "2", ref reply);
			if (rtn == Exchange.OK)
			{
				io.TT = Convert.ToByte(reply.Substring(3, 2), 16);
				cboBaud.SelectedIndex = Convert.ToByte(reply.Substring(5, 2), 16) - 3;
				io.FF = Convert.ToByte(reply.Substring(7, 2), 16);
				if (supportParity && Send("GetParity", "~", "P", ref reply) == Exchange.OK)
					cboParity.SelectedIndex = Convert.ToByte(reply.Substring(3), 16);
				if (supportDelay && Send("GetDelay", "~", "D", ref reply) == Exchange.OK)
					numDelay.Value = Convert.ToByte(reply.Substring(3), 16);
			}
			tt = io.TT;
			ff = newFF = io.FF;
			return rtn;
		}

		/// <summary>Sets one bit of the FF that UpdateModuleConfig writes.</summary>
		public void SetFFBit(int bit, byte value)
		{
			if (value != 0)
				newFF |= (byte)(1 << bit);
			else
				newFF &= (byte)~(1 << bit);
		}

		/// <summary>
		/// Writes address, type code (io.TT when the module has none of its own), baud and FF, then
		/// parity and delay where shown. On success io takes the new values and 0 is returned.
		/// </summary>
		public short UpdateModuleConfig(byte typeCode)
		{
			byte tt = supportModuleTypeCode ? typeCode : io.TT;
			byte address = Convert.ToByte(txtAddress.Text, 16);
			string reply = null;
			short rtn = Send("SetConfig", "%", Utility.Hex(address, 2) + Utility.Hex(tt, 2) + Utility.Hex(cboBaud.SelectedIndex + 3, 2) + Utility.Hex(newFF, 2), ref reply);
			if (rtn > Exchange.NotSent) return rtn;
			io.address = address;
			io.TT = tt;
			io.FF = newFF;
			if (supportParity)
				rtn = Send("SetParity", "~", "P" + cboParity.SelectedIndex, ref reply);
			if (supportDelay && rtn <= Exchange.NotSent)
				rtn = Send("SetDelay", "~", "D" + Utility.Hex((int)numDelay.Value, 2), ref reply);
			return rtn > Exchange.NotSent ? rtn : Exchange.OK;
		}

		/// <summary>Stores the captions of this control's parts found among the given controls.</summary>
		public void SaveUILanguage(Control.ControlCollection controls)
		{
			ArrayList names = new ArrayList();
			ArrayList values = new ArrayList();
			Collect(controls, names, values);
			Document.SaveUILanguage("ConfigCtrl", "English", names, values, false);
		}
		private void Collect(Control.ControlCollection controls, ArrayList names, ArrayList values)
		{
			foreach (Control ctrl in controls)
			{
				if (ctrl is Label && Contains(ctrl))
				{
					names.Add(ctrl.Name);
					values.Add(ctrl.Text);
				}
				Collect(ctrl.Controls, names, values);
			}
		}
		/// <summary>Applies the stored captions of the current language to this control's parts among the given controls.</summary>
		public void LoadUILanguage(Control.ControlCollection controls)
		{
			ArrayList names = new ArrayList();
			ArrayList values = new ArrayList();
			Document.LoadUILanguage("ConfigCtrl", Document.Language, names, values);
			for (int i = 0; i < names.Count; i++)
				foreach (Control ctrl in controls.Find((string)names[i], true))
					if (Contains(ctrl)) ctrl.Text = (string)values[i];
		}
	}

	/// <summary>One row per AI channel with its reading and, with multiTypeCode, its type code.</summary>
	public class AICtrl : HostCtrl
	{
		private byte[] supportTypeCode, useTypeCode;
		private TextBox[] values;

		public AICtrl(CIO io, bool offline, bool multiTypeCode, byte[] supportTypeCode, byte[] useTypeCode)
			: base(io, offline, "AI")
		{
			this.supportTypeCode = supportTypeCode;
			this.useTypeCode = useTypeCode;
			values = new TextBox[io.module.aiCh];
			for (int ch = 0; ch < values.Length; ch++)
			{
				values[ch] = new TextBox();
				values[ch].Name = "txtCH" + ch;
				values[ch].ReadOnly = true;
				if (!multiTypeCode)
				{
					AddRow("CH" + ch, values[ch]);
					continue;
				}
				ComboBox cboType = new ComboBox();
				cboType.Name = "cboType" + ch;
				cboType.Tag = ch;
				foreach (byte code in supportTypeCode)
					cboType.Items.Add("[" + Utility.Hex(code, 2) + "] " + Var.gsRangeCode[code]);
				string reply = null;
				if (Send("GetChannelType", "$", "8C" + Utility.Hex(ch, 1), ref reply) == Exchange.OK)
				{
					useTypeCode[ch] = Convert.ToByte(reply.Substring(6, 2), 16);
					cboType.SelectedIndex = Array.IndexOf(supportTypeCode, useTypeCode[ch]);
				}
				cboType.SelectedIndexChanged += new EventHandler(cboType_SelectedIndexChanged);
				cboType.Width = 170;
				AddRow("CH" + ch, values[ch], cboType);
			}
		}

		private void cboType_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox cboType = (ComboBox)sender;
			int ch = (int)cboType.Tag;
			byte code = supportTypeCode[cboType.SelectedIndex];
			string reply = null;
			if (Send("SetChannelType", "$", "7C" + Utility.Hex(ch, 1) + "R" + Utility.Hex(code, 2), ref reply) <= Exchange.NotSent)
				useTypeCode[ch] = code;
		}

		/// <summary>Reads and shows every channel; returns the channel type codes.</summary>
		public byte[] UpdateAI()
		{
			string reply = null;
			if (Send("ReadAI", "#", "", ref reply) == Exchange.OK)
				for (int ch = 0; ch < values.Length && 8 + ch * 7 <= reply.Length; ch++)
					values[ch].Text = reply.Substring(1 + ch * 7, 7);
			return useTypeCode;
		}
	}

	/// <summary>Temperature offsets: a captioned panel.</summary>
	public class TemperOffsetCtrl : HostCtrl
	{
		public TemperOffsetCtrl(CIO io, bool offline) : base(io, offline, "Temperature Offset")
		{
		}
	}

	/// <summary>LED display: a captioned panel.</summary>
	public class LEDCtrl : HostCtrl
	{
		public LEDCtrl(CIO io, bool offline) : base(io, offline, "LED Display")
		{
		}
	}

	/// <summary>A comment for a remote module and the writing of its section of the remote ini file.</summary>
	public class iniComment : HostCtrl
	{
		private TextBox txtComment = new TextBox();

		public iniComment(CIO io) : base(io, true, "Comment")
		{
			txtComment.Width = 160;
			AddRow("Comment", txtComment);
		}

		/// <summary>Replaces the module's section of Remote.ini in the program's folder.</summary>
		public void ToRemote()
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Remote.ini");
			string section = "[" + io.module.ID + "_" + Utility.Hex(io.address, 2) + "]";
			ArrayList lines = new ArrayList();
			bool skip = false;
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					if (line.StartsWith("[")) skip = line == section;
					if (!skip) lines.Add(line);
				}
			}
			lines.Add(section);
			lines.Add("ID=" + io.module.ID);
			lines.Add("Address=" + Utility.Hex(io.address, 2));
			lines.Add("TT=" + Utility.Hex(io.TT, 2));
			lines.Add("FF=" + Utility.Hex(io.FF, 2));
			lines.Add("Protocol=" + io.remoteProtocol);
			lines.Add("Comment=" + txtComment.Text);
			File.WriteAllLines(path, (string[])lines.ToArray(typeof(string)));
		}
	}

	/// <summary>The host watchdog status.</summary>
	public class WDTCtrl : HostCtrl
	{
		private Label lbStatus = new Label();

		public WDTCtrl(CIO io, bool offline) : base(io, offline, "Host Watchdog")
		{
			lbStatus.Name = "lbWDTStatus";
			AddRow("Status", lbStatus);
		}

		public void UpdateWDT()
		{
			string reply = null;
			if (Send("ReadWDT", "~", "0", ref reply) == Exchange.OK)
				lbStatus.Text = reply.Substring(3, 2) == "00" ? "OK" : "Timeout (" + reply.Substring(3, 2) + ")";
		}
	}

	/// <summary>Shows the DI (or DO) states read with @AA, one label a channel.</summary>
	public class DIOCtrl : HostCtrl
	{
		protected Label[] states;

		public DIOCtrl(CIO io, bool offline, string caption, int count) : base(io, offline, caption)
		{
			states = new Label[count];
			for (int i = 0; i < count; i++)
			{
				states[i] = new Label();
				states[i].Name = "lb" + caption + "State" + i;
				AddRow(caption + i, states[i]);
			}
		}

		/// <summary>Reads @AA and shows the bits of the DO (first) or DI (second) byte; -1 when unread.</summary>
		protected int ReadStates(bool di)
		{
			string reply = null;
			if (Send("Read" + Text, "@", "", ref reply) != Exchange.OK) return -1;
			int bits = Convert.ToInt32(reply.Substring(di ? 3 : 1, 2), 16);
			for (int i = 0; i < states.Length; i++)
				states[i].Text = ((bits >> i) & 1) == 1 ? "ON" : "OFF";
			return bits;
		}
	}

	/// <summary>The DO states.</summary>
	public class DOAlarmCtrl : DIOCtrl
	{
		public DOAlarmCtrl(CIO io, bool offline, int doCount) : base(io, offline, "DO", doCount)
		{
		}

		/// <summary>Reads the DO states into values and shows them.</summary>
		public void UpdateAlarmDO(short[] values)
		{
			int bits = ReadStates(false);
			if (bits < 0) return;
			for (int i = 0; i < values.Length; i++)
				values[i] = (short)((bits >> i) & 1);
		}
	}

	/// <summary>The DI states.</summary>
	public class DICtrl : DIOCtrl
	{
		private int last = -1;

		public DICtrl(CIO io, bool offline) : base(io, offline, "DI", io.module.diCh)
		{
		}

		/// <summary>Reads and shows the DI states: how many are on and off, and whether any changed since the last read.</summary>
		public void UpdateAlarmDIO(ref short on, ref short off, ref short changed)
		{
			int bits = ReadStates(true);
			if (bits < 0) return;
			on = 0;
			for (int i = 0; i < states.Length; i++)
				on += (short)((bits >> i) & 1);
			off = (short)(states.Length - on);
			changed = (short)(last >= 0 && bits != last ? 1 : 0);
			last = bits;
		}
	}

	/// <summary>The DI counter.</summary>
	public class DICntCtrl : HostCtrl
	{
		private Label lbCount = new Label();

		public DICntCtrl(CIO io, bool offline, bool flag) : base(io, offline, "DI Counter")
		{
			lbCount.Name = "lbCount";
			AddRow("Count", lbCount);
		}

		public void UpdateCnt()
		{
			string reply = null;
			if (Send("ReadCounter", "@", "C", ref reply) == Exchange.OK)
				lbCount.Text = Convert.ToInt32(reply.Substring(3), 10).ToString();
		}
	}

	/// <summary>The AI alarm: shows the type in which its limits are read (that of channel 0).</summary>
	public class aiAlarmCtrl : HostCtrl
	{
		private byte[] useTypeCode;
		private Label lbType = new Label();

		public aiAlarmCtrl(CIO io, bool offline, byte[] useTypeCode) : base(io, offline, "AI Alarm")
		{
			lbType.Width = 160;
			AddRow("Limits in", lbType);
			UpdateUseTypeCode(useTypeCode);
		}

		public void UpdateUseTypeCode(byte[] codes)
		{
			useTypeCode = codes;
			lbType.Text = Var.gsRangeCode[useTypeCode[0]];
		}
	}
}
