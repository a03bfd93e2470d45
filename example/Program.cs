// The host's part, and no more: builds the CIO of one module on the module stand-in and calls the
// plug-in as the host does.
// Usage: Example ID FIRMWARE [offline] [remote] [debug] [modbus] [slot] [auto] [tt=HH] [readings...]
using System;
using System.Collections;
using System.Globalization;

using IOModule;
using LANNOTRA;
using Utility;

namespace Example
{
	public class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.WriteLine("Usage: Example ID FIRMWARE [offline] [remote] [debug] [modbus] [slot] [auto] [tt=HH] [readings...]");
				return 1;
			}
			CIO io = Create(args);
			EventCenter.ExceptionEvent += new EventCenter.ExceptionHandler(OnException);
			new RTD().Execute(io, io.isOffline);
			return 0;
		}

		/// <summary>The CIO for the arguments, attached to a module stand-in that holds the readings.</summary>
		public static CIO Create(string[] args)
		{
			CIO io = new CIO();
			io.module.ID = args[0];
			io.module.Firmware = args[1];
			byte tt = 0x20;
			ArrayList readings = new ArrayList();
			for (int i = 2; i < args.Length; i++)
			{
				string arg = args[i];
				if (arg == "offline") io.isOffline = true;
				else if (arg == "remote") io.isRemote = io.isOffline = true;
				else if (arg == "debug") io.ifDebug = 1;
				else if (arg == "modbus") io.useProtocol = io.remoteProtocol = 1;
				else if (arg == "slot") io.slotLocate = 0;
				else if (arg == "auto") io.module.ru87K = io.module.autoConfig = true;
				else if (arg.StartsWith("tt=")) tt = Convert.ToByte(arg.Substring(3), 16);
				else readings.Add(double.Parse(arg, CultureInfo.InvariantCulture));
			}
			if (readings.Count == 0) readings.Add(25.0);
			io.module.aiCh = (short)readings.Count;
			if (io.module.ID == "7013P" || io.module.ID == "7013PD")
				io.module.diCh = io.module.doCh = 1;
			io.TT = tt;
			BusModule module = new BusModule(tt, (double[])readings.ToArray(typeof(double)));
			io.link = new Link(module.Answer);
			return io;
		}

		private static void OnException(string exceptionSource, string msg)
		{
			Console.WriteLine(msg + ": " + exceptionSource);
		}
	}
}
