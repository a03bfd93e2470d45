// Replacement for the host's loader and IOModule libraries: the plug-in interface, the module's
// CIO with its info, and the shared strings and type-code labels (Variable).
using System;

namespace IOLoader
{
	/// <summary>What the host calls on a plug-in it has loaded.</summary>
	public interface IPlugin
	{
		void Execute(IOModule.CIO io, bool ifOffline);
	}
}

namespace IOModule
{
	/// <summary>
	/// The line to the module: sends one command and gives back the reply, or null when nothing
	/// answers.
	/// </summary>
	public delegate string Link(string command);

	/// <summary>What the host knows of one module found on the bus.</summary>
	public class ModuleInfo
	{
		public string ID = String.Empty;
		public string Firmware = String.Empty;
		public short aiCh, doCh, diCh;
		public bool ru87K, autoConfig;
	}

	/// <summary>
	/// One module as the host hands it to a plug-in: its info, its configuration (TT, FF), how it
	/// is reached (address and link) and in which mode.
	/// </summary>
	public class CIO
	{
		public ModuleInfo module = new ModuleInfo();
		public bool isRemote, isOffline;
		public short remoteProtocol, useProtocol;
		public byte TT, FF;
		public int slotLocate = -1;
		public int ifDebug;
		public byte address = 1;
		public Link link;
	}

	/// <summary>Strings shared by the host's plug-ins.</summary>
	public class Variable
	{
		/// <summary>Data formats by FF bits 0-1.</summary>
		public static string[] formatString = new string[] { "Engineering Unit", "% of FSR", "2's Complement HEX", "Ohms" };
		/// <summary>Label of each RTD type code.</summary>
		public static string[] gsRangeCode = RangeCodes();
		public static string communicationConfigInfo = "The module does not answer. Check the COM port, the baud rate, the address and the checksum setting.";
		public static string communicationConfigError = "The module refused the setting. Check the values written and the module's state.";
		public static string possibleInitConfigInfo = "Unknown settings: put the module in INIT mode and read its configuration again.";

		private static string[] RangeCodes()
		{
			string[] s = new string[256];
			string[] pt100 = new string[] { "-100~100", "0~100", "0~200", "0~600" };
			for (int i = 0; i < 4; i++)
			{
				s[0x20 + i] = "Pt100 a=.00385 " + pt100[i];
				s[0x24 + i] = "Pt100 a=.003916 " + pt100[i];
			}
			s[0x28] = "Ni120 -80~100";
			s[0x29] = "Ni120 0~100";
			s[0x2A] = "Pt1000 a=.00385 -200~600";
			s[0x2B] = "Cu100 a=.00421 -20~150";
			s[0x2C] = "Cu100 a=.00427 0~200";
			s[0x2D] = "Cu1000 a=.00421 -20~150";
			s[0x2E] = "Pt100 a=.00385 -200~200";
			s[0x2F] = "Pt100 a=.003916 -200~200";
			s[0x80] = "Pt100 a=.00385 -200~600";
			s[0x81] = "Pt100 a=.003916 -200~600";
			s[0x82] = "Cu50 -50~150";
			s[0x83] = "Ni100 -60~180";
			s[0x84] = "Type 84h (degrees C)";
			s[0x85] = "Type 85h (degrees C)";
			return s;
		}
	}
}
