using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using IOModule;
using LANNOTRA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public delegate void Step(Form form);

	/// <summary>
	/// Opens the dialog as the host does (the example's CIO on the module stand-in, RTD.Execute) and
	/// drives it from a WinForms timer: once the monitor runs, one step a tick, then Exit. Every
	/// message box is closed and its caption and text are kept in messages.
	/// </summary>
	public class Dialog
	{
		public CIO io;
		public BusModule module;
		public ArrayList messages = new ArrayList();
		private Step[] steps;
		private int next = 0, ticks = 0;
		private bool busy = false;

		public Dialog(params string[] args)
		{
			io = Example.Program.Create(args);
			module = (BusModule)io.link.Target;
		}

		/// <summary>Empties what earlier dialogs left in the program's folder.</summary>
		public static void Clean()
		{
			foreach (string name in new string[] { "Language", "Log" })
			{
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
				if (Directory.Exists(path)) Directory.Delete(path, true);
			}
			File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Remote.ini"));
		}

		public void Run(params Step[] steps)
		{
			this.steps = steps;
			Timer timer = new Timer();
			timer.Interval = 150;
			timer.Tick += new EventHandler(OnTick);
			timer.Start();
			new RTD().Execute(io, io.isOffline);
			timer.Dispose();
		}

		private void OnTick(object sender, EventArgs e)
		{
			ArrayList forms = new ArrayList(Application.OpenForms);
			Form dialog = null;
			foreach (Form form in forms)
			{
				if (form is UI_RTD)
				{
					dialog = form;
					continue;
				}
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				messages.Add(form.Text + ": " + (text == null ? "" : text.GetValue(form)));
				form.Close();
				return;
			}
			if (dialog == null || busy || !(bool)Field(dialog, "activated") && ++ticks < 100) return;
			busy = true;
			if (next < steps.Length && ticks < 100)
				steps[next++](dialog);
			else
				((Button)Find(dialog, "btnExit")).PerformClick();
			busy = false;
		}

		public static Control Find(Form form, string name)
		{
			return form.Controls.Find(name, true)[0];
		}
		public static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}
	}
}
