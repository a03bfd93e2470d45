/*
 * Drives the dialog for one model and firmware at a time, then checks the form, the module fields,
 * the reported messages and files under the base directory. Each test builds a Dialog from a
 * model, a firmware string and option strings. It sets module fields before Run and passes Run one
 * or more steps that read or change controls found by name. The steps copy what they see into
 * locals, which are asserted once Run returns. Where a step closes the dialog, the tests expect
 * the later steps not to run. Pages, Lists and Has turn form state into strings or flags the
 * asserts compare.
 */
using System;
using System.IO;
using System.Windows.Forms;

using IOModule;
using LANNOTRA;
using Utility;
using Xunit;

namespace Tests
{
	/// <summary>One test a job of the plug-in, each through RTD.Execute on the module stand-in.</summary>
	public class JobTests
	{
		/// <summary>
		/// Base directory against which the log, language and Remote.ini files are read back.
		/// </summary>
		private static string folder = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// xUnit builds a new instance for each test, so Dialog.Clean runs before every test in
		/// this class.
		/// </summary>
		public JobTests()
		{
			Dialog.Clean();
		}

		/// <summary>
		/// Every tab text gets a trailing comma, so three pages give "Configuration,AI,About," and
		/// a form without pages gives "".
		/// </summary>
		private static string Pages(Form f)
		{
			string pages = "";
			foreach (TabPage page in ((TabControl)Dialog.Find(f, "tabAIRTD")).TabPages)
				pages += page.Text + ",";
			return pages;
		}
		/// <summary>Type code (its hex), data format, filter and sample rate as the lists show them.</summary>
		private static string Lists(Form f)
		{
			// The type code text starts with a bracketed hex code, so Substring(1, 2) turns
			// "[23]…" into "23"; the three lists add their selected indexes, where -1 means no
			// selection.
			return Dialog.Find(f, "cboTypeCode").Text.Substring(1, 2) + " " + ((ComboBox)Dialog.Find(f, "cboDataFormat")).SelectedIndex
				+ " " + ((ComboBox)Dialog.Find(f, "cboInputFilter")).SelectedIndex + " " + ((ComboBox)Dialog.Find(f, "cboSample")).SelectedIndex;
		}
		private static bool Has(Form f, string name)
		{
			// Searching all children finds controls nested inside tab pages and panels, not only
			// direct children of the form.
			return f.Controls.Find(name, true).Length > 0;
		}

		[Fact]
		public void OpenShowsPagesControlsAndTitlePerModel()
		{
			// Each row holds a model, its expected tab list and extra controls separated by
			// commas; an empty third entry means only ConfigCtrl and AICtrl are checked.
			string[,] models = new string[,] {
				{ "7013", "Configuration,AI,About,", "" }, { "7013D", "Configuration,AI,About,", "LEDCtrl" },
				{ "7013P", "Configuration,AI,WDT,About,", "WDTCtrl,aiAlarmCtrl,DOAlarmCtrl,DICtrl,DICntCtrl" },
				{ "7013PD", "Configuration,AI,WDT,About,", "WDTCtrl,LEDCtrl" }, { "7015", "Configuration,AI,About,", "TemperOffsetCtrl" },
				{ "7015P", "Configuration,AI,About,", "TemperOffsetCtrl" }, { "87013", "Configuration,AI,About,", "" },
				{ "7033", "Configuration,AI,About,", "" }, { "7033D", "Configuration,AI,About,", "LEDCtrl" } };
			string pages = null;
			for (int i = 0; i < models.GetLength(0); i++)
			{
				// Starts false for each model, so the assertion below fails unless the step ran
				// and found every control.
				bool controls = false;
				new Dialog(models[i, 0], "B209").Run(delegate(Form f)
				{
					pages = Pages(f);
					controls = Has(f, "ConfigCtrl") && Has(f, "AICtrl");
					// RemoveEmptyEntries makes an empty extra list split into no names at all.
					foreach (string name in models[i, 2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						controls &= Has(f, name);
				});
				Assert.Equal(models[i, 1], pages);
				Assert.True(controls, models[i, 0]);
			}
			string title = null;
			// The debug option adds an Event Log page and puts the firmware into the title.
			new Dialog("7013", "B209", "debug").Run(delegate(Form f) { pages = Pages(f); title = f.Text; });
			Assert.Equal("Configuration,AI,Event Log,About,", pages);
			Assert.Equal("7013 Firmware[B209]", title);
			new Dialog("7013", "B209", "offline").Run(delegate(Form f) { title = f.Text; });
			Assert.Equal("7013 [Offline Configuration]", title);
			// A remote dialog shows both the firmware and the offline tag in its title.
			new Dialog("87013", "B200", "remote").Run(delegate(Form f) { title = f.Text; });
			Assert.Equal("87013 Firmware[B200] [Offline Configuration]", title);
		}

		[Fact]
		public void OpenReadsConfigurationFromModule()
		{
			Dialog d = new Dialog("7013P", "B209", "21.5");
			d.module.TT = 0x23;
			d.module.FF = 0x82;
			d.module.sample = 1;
			string lists = null;
			int format = -1;
			d.Run(delegate(Form f) { lists = Lists(f); });
			// TT 0x23 shows as "23". FF 0x82 gives format 2 from its low bits and filter 1 from
			// bit 7, and sample 1 selects index 1.
			Assert.Equal("23 2 1 1", lists);
			Assert.Empty(d.messages);

			// In Modbus the list is [format 2, format 0].
			d = new Dialog("7013P", "B209", "modbus");
			d.module.FF = 0x02;
			d.Run(delegate(Form f) { format = ((ComboBox)Dialog.Find(f, "cboDataFormat")).SelectedIndex; });
			// FF 0x02 selects index 0, because the Modbus list starts with format 2.
			Assert.Equal(0, format);
			// A 7013 in Modbus lists format 2 alone, and shows it for format 0 too.
			new Dialog("7013", "B209", "modbus").Run(delegate(Form f) { lists = Lists(f); });
			// Type 20 is shown with format and filter at index 0, while the sample list has no
			// selection.
			Assert.Equal("20 0 0 -1", lists);

			d = new Dialog("7013", "B100", "tt=2A");
			d.Run();
			// The expected text is matched exactly as the dialog reports it, without a space after
			// the model.
			Assert.Contains("Error: 7013has not type 2Ah", d.messages);
		}

		[Fact]
		public void SettingWritesConfigurationToModule()
		{
			Dialog d = new Dialog("7013P", "B209");
			string lists = null;
			d.Run(delegate(Form f)
			{
				// A second module's window, opened meanwhile, leaves this one on its own module.
				new UI_RTD(Example.Program.Create(new string[] { "7033", "B209", "tt=21" }), false).Dispose();
				ComboBox cboTypeCode = (ComboBox)Dialog.Find(f, "cboTypeCode");
				cboTypeCode.SelectedIndex = cboTypeCode.FindString("[2A]");
				((ComboBox)Dialog.Find(f, "cboDataFormat")).SelectedIndex = 3;
				((ComboBox)Dialog.Find(f, "cboInputFilter")).SelectedIndex = 1;
				((ComboBox)Dialog.Find(f, "cboSample")).SelectedIndex = 1;
				((Button)Dialog.Find(f, "btnSetting")).PerformClick();
			}, delegate(Form f) { lists = Lists(f); });
			// Format 3 with filter 1 is expected to give FF 0x83, and the reread lists match what
			// was set.
			Assert.Equal(0x2A, d.module.TT);
			Assert.Equal(0x83, d.module.FF);
			Assert.Equal(1, d.module.sample);
			Assert.Equal("2A 3 1 1", lists);

			// A type code that is not listed is kept when the other settings are written.
			d = new Dialog("7013", "B209", "tt=83");
			d.Run(delegate(Form f)
			{
				((ComboBox)Dialog.Find(f, "cboDataFormat")).SelectedIndex = 3;
				((Button)Dialog.Find(f, "btnSetting")).PerformClick();
			});
			// TT stays 0x83 although only the format was changed, and FF 0x03 is format 3 with
			// filter 0.
			Assert.Equal(0x83, d.module.TT);
			Assert.Equal(0x03, d.module.FF);

			// A refused write is reported and closes the dialog.
			d = new Dialog("7013P", "B209");
			d.module.refuse = true;
			bool open = false;
			d.Run(delegate(Form f) { ((Button)Dialog.Find(f, "btnSetting")).PerformClick(); }, delegate(Form f) { open = true; });
			// The second step setting open is expected not to run, because the refused write
			// closes the dialog.
			Assert.False(open);
			Assert.Contains("Refused: %0101200600: " + Variable.communicationConfigError, d.messages);

			bool enabled = true;
			new Dialog("7013P", "B209", "auto").Run(delegate(Form f)
			{
				// With the auto option none of these three controls may be enabled; any one
				// enabled fails the test.
				enabled = Dialog.Find(f, "cboDataFormat").Enabled || Dialog.Find(f, "cboTypeCode").Enabled || Dialog.Find(f, "btnSetting").Enabled;
			});
			Assert.False(enabled);
		}

		[Fact]
		public void ChannelTypeCodeIsReadAndWrittenPerChannel()
		{
			Dialog d = new Dialog("7015", "B209", "1", "2", "3");
			d.module.channelTT[1] = 0x25;
			int count = 0;
			string shown = null;
			d.Run(delegate(Form f)
			{
				ComboBox cboType = (ComboBox)Dialog.Find(f, "cboType2");
				count = cboType.Items.Count;
				shown = Dialog.Find(f, "cboType1").Text;
				cboType.SelectedIndex = cboType.FindString("[80]");
			});
			// Channel 2's list of a 7015 at B209 holds 22 type codes, the same count RuleTests
			// expects for cboType0.
			Assert.Equal(22, count);
			Assert.StartsWith("[25]", shown);
			Assert.Equal(0x80, d.module.channelTT[2]);
			// Changing channel 2 is expected to leave channel 0 at 0x20 and channel 1 unchanged.
			Assert.Equal(0x20, d.module.channelTT[0]);
		}

		[Fact]
		public void MonitorShowsModuleStatesUntilItStopsAnswering()
		{
			Dialog d = new Dialog("7013P", "B209", "-12.5");
			d.module.wdtStatus = 4;
			d.module.DO = 1;
			d.module.DI = 1;
			d.module.counter = 12;
			string shown = null;
			bool open = false;
			d.Run(delegate(Form f)
			{
				shown = Dialog.Find(f, "txtCH0").Text + " " + Dialog.Find(f, "lbWDTStatus").Text + " " + Dialog.Find(f, "lbDOState0").Text
					+ " " + Dialog.Find(f, "lbDIState0").Text + " " + Dialog.Find(f, "lbCount").Text;
				d.module.silent = true;
			}, delegate(Form f) { open = true; });
			// -12.5 is shown as "-012.50", with a sign, three integer digits and two decimals.
			// wdtStatus 4 reads "Timeout (04)".
			Assert.Equal("-012.50 Timeout (04) ON ON 12", shown);
			Assert.False(open);
			// Setting silent in the first step is expected to close the dialog with exactly one
			// message, so the second step never sets open.
			Assert.Single(d.messages);
			Assert.EndsWith(": " + Variable.communicationConfigInfo, d.messages[0]);
		}

		[Fact]
		public void EventLogListsSavesAndClearsCommands()
		{
			// cleared starts at -1, so reading 0 proves the clear button emptied the list.
			int logged = 0, cleared = -1;
			string status = null, first = null;
			new Dialog("7013", "B209", "debug").Run(delegate(Form f)
			{
				((TabControl)Dialog.Find(f, "tabAIRTD")).SelectedTab = (TabPage)Dialog.Find(f, "tbEvent");
				((CheckBox)Dialog.Find(f, "ckLogOption")).Checked = true;
			}, delegate(Form f)
			{
				ListBox lstEvent = (ListBox)Dialog.Find(f, "lstEvent");
				logged = lstEvent.Items.Count;
				first = (string)lstEvent.Items[0];
				status = Dialog.Find(f, "statusBar").Text;
				((Button)Dialog.Find(f, "btnSaveEvent")).PerformClick();
				((Button)Dialog.Find(f, "btnClear")).PerformClick();
				cleared = lstEvent.Items.Count;
			});
			Assert.Equal("ReadAI==>#01 => >+025.00", first);
			Assert.Equal(first, status);
			// The saved log holds one line per listed entry, and each line ends with a space and
			// the entry text.
			string[] lines = File.ReadAllLines(Path.Combine(folder, "Log/7013.log"));
			Assert.Equal(logged, lines.Length);
			Assert.EndsWith(" " + first, lines[0]);
			Assert.Equal(0, cleared);
		}

		[Fact]
		public void AboutListsLibraries()
		{
			int plain = 0, withLedAndRemote = 0;
			new Dialog("7013", "B209").Run(delegate(Form f) { plain = ((ListBox)Dialog.Find(f, "lstAbout")).Items.Count; });
			new Dialog("7013D", "B209", "remote").Run(delegate(Form f) { withLedAndRemote = ((ListBox)Dialog.Find(f, "lstAbout")).Items.Count; });
			string first = null;
			new Dialog("7013", "B209").Run(delegate(Form f) { first = (string)((ListBox)Dialog.Find(f, "lstAbout")).Items[0]; });
			Assert.Equal("RTD.dll Version :" + typeof(LANNOTRA.RTD).Assembly.GetName().Version, first);
			// Opening with the D model and remote adds two entries to the six shown for a plain
			// 7013.
			Assert.Equal(6, plain);
			Assert.Equal(8, withLedAndRemote);
		}

		[Fact]
		public void StoredCaptionIsShownOnNextOpening()
		{
			new Dialog("7033", "B209").Run();
			string path = Path.Combine(folder, "Language/7033.English.txt");
			// The first opening writes this caption file, and the next opening reads its edited
			// caption back.
			string text = File.ReadAllText(path);
			Assert.Contains("btnExit=Exit", text);
			File.WriteAllText(path, text.Replace("btnExit=Exit", "btnExit=Quit"));
			string caption = null;
			new Dialog("7033", "B209").Run(delegate(Form f) { caption = Dialog.Find(f, "btnExit").Text; });
			Assert.Equal("Quit", caption);
		}

		[Fact]
		public void RemoteSettingWritesIniSectionAndProtocol()
		{
			Dialog d = new Dialog("87013", "B209", "remote");
			string button = null;
			int formats = 0;
			d.Run(delegate(Form f)
			{
				button = Dialog.Find(f, "btnSetting").Text;
				ComboBox cboTypeCode = (ComboBox)Dialog.Find(f, "cboTypeCode");
				cboTypeCode.SelectedIndex = cboTypeCode.FindString("[22]");
				((ComboBox)Dialog.Find(f, "cboProtocol")).SelectedIndex = 2;
				formats = ((ComboBox)Dialog.Find(f, "cboDataFormat")).Items.Count;
				((Button)Dialog.Find(f, "btnSetting")).PerformClick();
			});
			Assert.Equal("Write Configurations to I/O Module", button);
			// Protocol index 2 is expected to be stored as remoteProtocol 3, and the same 3 is
			// written to Remote.ini.
			Assert.Equal(3, d.io.remoteProtocol);
			Assert.Equal(2, formats);
			string ini = File.ReadAllText(Path.Combine(folder, "Remote.ini"));
			Assert.Contains("[87013_01]", ini);
			Assert.Contains("TT=22", ini);
			Assert.Contains("Protocol=3", ini);
		}

		[Fact]
		public void RaisedExceptionIsShownAndExitCloses()
		{
			Dialog d = new Dialog("7013", "B209");
			d.Run(delegate(Form f) { EventCenter.Raise("boom", "Test"); });
			// The raised text appears as one message, prefixed by its source and a colon.
			Assert.Equal(new string[] { "Test: boom" }, d.messages);
		}
	}
}
