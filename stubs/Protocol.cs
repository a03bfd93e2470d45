// Replacement for the host's Protocol library: the one command exchange with the module that every
// replacement uses, the command record, and the sample-rate calls of the AI protocol.
using System;
using IOModule;
using Utility;

namespace Protocol
{
	/// <summary>One command: its name, what went out and what came back.</summary>
	public class CmdDebug
	{
		public string Name, Send, Receive;

		public CmdDebug(string name)
		{
			Name = name;
		}
	}

	public class Exchange
	{
		public const short OK = 0, NotSent = 1, NoAnswer = 2, Refused = 3;

		/// <summary>
		/// Sends head + address + body over the module's link. Nothing is sent for an offline or
		/// remote module (NotSent). Every command and reply is raised with grade 0; no answer with
		/// grade 2; a refusal ("?AA") with grade 3.
		/// </summary>
		public static short Send(CIO io, CmdDebug cmd, string head, string body)
		{
			if (io.isOffline || io.isRemote || io.link == null) return NotSent;
			cmd.Send = head + io.address.ToString("X2") + body;
			cmd.Receive = io.link(cmd.Send);
			if (cmd.Receive == null)
			{
				EventCenter.RaiseConfig(2, cmd.Name, "No answer to " + cmd.Send);
				return NoAnswer;
			}
			EventCenter.RaiseConfig(0, cmd.Name, cmd.Send + " => " + cmd.Receive);
			if (cmd.Receive.StartsWith("?"))
			{
				EventCenter.RaiseConfig(3, cmd.Name, "Refused: " + cmd.Send);
				return Refused;
			}
			return OK;
		}
	}

	public class AIProtocol
	{
		/// <summary>Reads the sample rate (0 = 10Hz, 1 = 1Hz); 0 on success.</summary>
		public static short GetSampleConfig_AI(CIO io, ref CmdDebug cmd, ref byte sampleIndex)
		{
			short rtn = Exchange.Send(io, cmd, "$", "S");
			if (rtn == Exchange.OK) sampleIndex = Convert.ToByte(cmd.Receive.Substring(3, 1), 16);
			return rtn;
		}
		/// <summary>Sets the sample rate (0 = 10Hz, 1 = 1Hz); 0 on success.</summary>
		public static short SetSampleConfig_AI(CIO io, ref CmdDebug cmd, byte sampleIndex)
		{
			return Exchange.Send(io, cmd, "$", "S" + sampleIndex);
		}
	}
}
