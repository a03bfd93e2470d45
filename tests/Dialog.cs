using System;
using System.Collections;
using System.Collections.Generic;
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
	/// drives it with WinForms timers: once the monitor runs, one step a tick, then Exit. Every
	/// message box is closed and its caption and text are kept in messages; a step's exception is
	/// thrown when the dialog has closed.
	/// </summary>
	public class Dialog
	{
		public CIO io;
		public BusModule module;
		public List<string> messages = new List<string>();
		private Step[] steps;
		private int next = 0, ticks = 0;
		private Exception error;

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

		/// <summary>
		/// Opens the dialog and returns when it is closed. Message boxes are closed by a timer of
		/// their own, as a timer's tick is not raised again while a step of it is running.
		/// </summary>
		public void Run(params Step[] steps)
		{
			this.steps = steps;
			Timer closer = new Timer();
			closer.Interval = 100;
			closer.Tick += new EventHandler(CloseMessages);
			Timer driver = new Timer();
			driver.Interval = 150;
			driver.Tick += new EventHandler(NextStep);
			closer.Start();
			driver.Start();
			new RTD().Execute(io, io.isOffline);
			closer.Dispose();
			driver.Dispose();
			if (error != null) throw new Exception("Step " + next + " failed", error);
		}

		private void CloseMessages(object sender, EventArgs e)
		{
			foreach (Form form in new ArrayList(Application.OpenForms))
			{
				if (form is UI_RTD) continue;
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				messages.Add(form.Text + ": " + (text == null ? "" : text.GetValue(form)));
				form.Close();
			}
		}

		private void NextStep(object sender, EventArgs e)
		{
			foreach (Form dialog in new ArrayList(Application.OpenForms))
			{
				if (!(dialog is UI_RTD) || !(bool)typeof(UI_RTD).GetField("activated", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog) && ++ticks < 100) continue;
				try
				{
					if (next < steps.Length && ticks < 100)
					{
						steps[next++](dialog);
						return;
					}
				}
				catch (Exception ex)
				{
					error = ex;
				}
				((Button)Find(dialog, "btnExit")).PerformClick();
				return;
			}
		}

		public static Control Find(Form form, string name)
		{
			return form.Controls.Find(name, true)[0];
		}
	}
}
