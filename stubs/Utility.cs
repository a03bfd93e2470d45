// Replacement for the host's Utility library (EventCenter, Document) and for the helper classes the
// plug-in finds in namespace LANNOTRA (Utility, IOModule, Protocol).
using System;
using System.Collections;
using System.IO;

namespace Utility
{
	/// <summary>The host's static events: configuration traffic, exceptions, protocol changes.</summary>
	public class EventCenter
	{
		public delegate void ConfigEventHandler(int grade, string title, string message);
		public delegate void ExceptionHandler(string exceptionSource, string msg);
		public delegate void ProtocolChangedHandler(int protocol);
		public delegate void ActivatedHandler(string id);

		/// <summary>Grades: 0 a command and its reply, 2 no answer, 3 a refused setting.</summary>
		public static event ConfigEventHandler doConfigEvent;
		public static event ExceptionHandler ExceptionEvent;
		public static event ProtocolChangedHandler ProtocolChangedEvent;
		/// <summary>Tells the host which module's dialog is up.</summary>
		public static event ActivatedHandler Activated;

		public static void Raise(string exceptionSource, string msg)
		{
			if (ExceptionEvent != null) ExceptionEvent(exceptionSource, msg);
		}
		public static void RaiseConfig(int grade, string title, string message)
		{
			if (doConfigEvent != null) doConfigEvent(grade, title, message);
		}
		public static void RaiseProtocolChanged(int protocol)
		{
			if (ProtocolChangedEvent != null) ProtocolChangedEvent(protocol);
		}
		public static void ActivatedEvent(string id)
		{
			if (Activated != null) Activated(id);
		}
	}

	/// <summary>Files under the program's folder: UI captions per module and language, and logs.</summary>
	public class Document
	{
		/// <summary>The language whose captions are shown; the host may set another.</summary>
		public static string Language = "English";

		private static string Folder(string name)
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
			Directory.CreateDirectory(path);
			return path;
		}
		private static string LanguageFile(string id, string language)
		{
			return Path.Combine(Folder("Language"), id + "." + language + ".txt");
		}

		/// <summary>
		/// Stores name=value lines for the id and language. Without overwrite an existing file is
		/// kept, so edits to it survive.
		/// </summary>
		public static void SaveUILanguage(string id, string language, ArrayList names, ArrayList values, bool overwrite)
		{
			string path = LanguageFile(id, language);
			if (File.Exists(path) && !overwrite) return;
			using (StreamWriter writer = new StreamWriter(path))
			{
				for (int i = 0; i < names.Count; i++)
					writer.WriteLine(names[i] + "=" + values[i]);
			}
		}
		/// <summary>Adds the stored names and values for the id and language; none when nothing is stored.</summary>
		public static void LoadUILanguage(string id, string language, ArrayList names, ArrayList values)
		{
			string path = LanguageFile(id, language);
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int split = line.IndexOf('=');
				if (split <= 0) continue;
				names.Add(line.Substring(0, split));
				values.Add(line.Substring(split + 1));
			}
		}
		/// <summary>Appends a time-stamped line to Log/&lt;id&gt;.log.</summary>
		public static void TLog(string id, string message)
		{
			File.AppendAllText(Path.Combine(Folder("Log"), id + ".log"),
				DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
		}
	}
}

namespace LANNOTRA
{
	public class Utility
	{
		public static string assemName = typeof(Utility).Assembly.GetName().Name;
		public static string assemVer = typeof(Utility).Assembly.GetName().Version.ToString();

		/// <summary>The value in upper-case hex with at least the given digits: Hex(0x20, 2) is "20".</summary>
		public static string Hex(int value, int digits)
		{
			return value.ToString("X" + digits);
		}
		/// <summary>The firmware string's hex value: "B209" gives 0xB209; an unreadable one gives 0.</summary>
		public static int ToFirmware(string firmware)
		{
			try
			{
				return Convert.ToInt32(firmware, 16);
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}
	public class IOModule
	{
		public static string assemName = Utility.assemName;
		public static string assemVer = Utility.assemVer;
	}
	public class Protocol
	{
		public static string assemName = Utility.assemName;
		public static string assemVer = Utility.assemVer;
	}
}
