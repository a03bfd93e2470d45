using System;
using System.Windows.Forms;

using Xunit;

namespace Tests
{
	/// <summary>The rules the jobs rest on: FF bit mapping and the type-code lists.</summary>
	public class RuleTests
	{
		public RuleTests()
		{
			Dialog.Clean();
		}

		private static Step Choose(int format)
		{
			return delegate(Form f)
			{
				((ComboBox)Dialog.Find(f, "cboDataFormat")).SelectedIndex = format;
				((Button)Dialog.Find(f, "btnSetting")).PerformClick();
			};
		}

		[Fact]
		public void ModbusFormatListMapsToFFBits()
		{
			// In Modbus the list is [format 2, format 0], for a local module by useProtocol and for
			// a remote one by remoteProtocol.
			Dialog d = new Dialog("7013P", "B209", "modbus");
			d.module.FF = 0x03;
			byte afterFormat0 = 0xFF;
			d.Run(Choose(1), delegate(Form f) { afterFormat0 = d.module.FF; }, Choose(0));
			Assert.Equal(0x00, afterFormat0);
			Assert.Equal(0x02, d.module.FF);

			// An 87013 lists format 2 alone, and shows it as its format.
			d = new Dialog("87013", "B209", "modbus");
			d.module.FF = 0x02;
			string shown = null;
			d.Run(delegate(Form f) { shown = Dialog.Find(f, "cboDataFormat").Text; });
			Assert.Equal("2's Complement HEX", shown);

			d = new Dialog("7013P", "B209", "modbus", "remote");
			d.io.useProtocol = 0;
			d.Run(Choose(0));
			Assert.Equal(0x02, d.io.FF);
		}

		[Fact]
		public void TypeCodeListsFollowModelAndFirmware()
		{
			string[,] cases = new string[,] {
				{ "87013", "B105", "16" }, { "87013", "B104", "15" }, { "87013", "B102", "11" },
				{ "7013", "B105", "16" }, { "7013", "B103", "15" }, { "7013", "B102", "10" },
				{ "7033", "B105", "16" }, { "7033", "B104", "15" }, { "7033", "B100", "11" },
				{ "7013P", "A100", "16" },
				{ "7015", "B209", "22" }, { "7015", "B208", "20" }, { "7015", "A208", "18" }, { "7015", "A0FF", "14" } };
			for (int i = 0; i < cases.GetLength(0); i++)
			{
				int count = -1;
				string list = cases[i, 0] == "7015" ? "cboType0" : "cboTypeCode";
				new Dialog(cases[i, 0], cases[i, 1]).Run(delegate(Form f) { count = ((ComboBox)Dialog.Find(f, list)).Items.Count; });
				Assert.Equal(cases[i, 0] + " " + cases[i, 1] + " " + cases[i, 2], cases[i, 0] + " " + cases[i, 1] + " " + count);
			}
		}
	}
}
