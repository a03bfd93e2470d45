// Stand-in for the RTD module on the RS-485 bus: answers the ASCII commands for its own address the
// way the module does, keeps what is written to it, and says nothing when told to stay silent.
// Readings are always in engineering units.
using System;
using System.Globalization;

namespace IOModule
{
	public class BusModule
	{
		public byte address = 1, TT, baud = 6, FF, parity, delay, sample;
		/// <summary>Per-channel type codes (7015) and readings; one of each per AI channel.</summary>
		public byte[] channelTT;
		public double[] readings;
		public int DO, DI, counter, wdtStatus;
		/// <summary>silent: no answer at all; refuse: every setting is answered with ?AA.</summary>
		public bool silent, refuse;

		public BusModule(byte tt, double[] readings)
		{
			this.TT = tt;
			this.readings = readings;
			channelTT = new byte[readings.Length];
			for (int i = 0; i < channelTT.Length; i++) channelTT[i] = tt;
		}

		private static bool IsRTD(int code)
		{
			return (code >= 0x20 && code <= 0x2F) || (code >= 0x80 && code <= 0x85);
		}
		private static int Hex(string text)
		{
			return Convert.ToInt32(text, 16);
		}

		/// <summary>The reply to one command, or null when it is not for this module.</summary>
		public string Answer(string command)
		{
			if (silent || command.Length < 3 || command.Substring(1, 2) != address.ToString("X2")) return null;
			string head = command.Substring(0, 1), aa = command.Substring(1, 2), body = command.Substring(3);
			try
			{
				if (head == "#" && body == "")
				{
					string reply = ">";
					foreach (double value in readings) reply += value.ToString("+000.00;-000.00", CultureInfo.InvariantCulture);
					return reply;
				}
				if (head == "$" && body == "2") return "!" + aa + TT.ToString("X2") + baud.ToString("X2") + FF.ToString("X2");
				if (head == "$" && body.Length == 3 && body.StartsWith("8C"))
					return "!" + aa + body.Substring(1) + "R" + channelTT[Hex(body.Substring(2))].ToString("X2");
				if (head == "$" && body == "S") return "!" + aa + sample;
				if (head == "~" && body == "P") return "!" + aa + parity;
				if (head == "~" && body == "D") return "!" + aa + delay.ToString("X2");
				if (head == "~" && body == "0") return "!" + aa + wdtStatus.ToString("X2");
				if (head == "@" && body == "") return ">" + DO.ToString("X2") + DI.ToString("X2");
				if (head == "@" && body == "C") return "!" + aa + counter.ToString("D8");
				if (refuse) return "?" + aa;
				if (head == "%" && body.Length == 8 && IsRTD(Hex(body.Substring(2, 2))))
				{
					address = (byte)Hex(body.Substring(0, 2));
					TT = (byte)Hex(body.Substring(2, 2));
					baud = (byte)Hex(body.Substring(4, 2));
					FF = (byte)Hex(body.Substring(6, 2));
					return "!" + address.ToString("X2");
				}
				if (head == "$" && body.Length == 6 && body.StartsWith("7C") && body[3] == 'R' && IsRTD(Hex(body.Substring(4))))
				{
					channelTT[Hex(body.Substring(2, 1))] = (byte)Hex(body.Substring(4));
					return "!" + aa;
				}
				if (head == "$" && body.Length == 2 && body[0] == 'S' && body[1] <= '1')
					sample = (byte)Hex(body.Substring(1));
				else if (head == "~" && body.Length == 2 && body[0] == 'P' && body[1] <= '2')
					parity = (byte)Hex(body.Substring(1));
				else if (head == "~" && body.Length == 3 && body[0] == 'D')
					delay = (byte)Hex(body.Substring(1));
				else
					return "?" + aa;
				return "!" + aa;
			}
			catch (Exception)
			{
				return "?" + aa;
			}
		}
	}
}
