using System;
using System.Windows.Forms;

using Xunit;

namespace Tests
{
	/// <summary>One test a job of the plug-in, each through RTD.Execute on the module stand-in.</summary>
	public class JobTests
	{
		public JobTests()
		{
			Dialog.Clean();
		}

		[Fact]
		public void OpenReadsConfigurationAndReadingsFromModule()
		{
			Dialog d = new Dialog("7013P", "B209", "21.5");
			d.module.TT = 0x23;
			d.module.FF = 0x82;
			string title = null, typeCode = null, reading = null;
			int format = -1, filter = -1;
			d.Run(delegate(Form f)
			{
				title = f.Text;
				typeCode = Dialog.Find(f, "cboTypeCode").Text;
				format = ((ComboBox)Dialog.Find(f, "cboDataFormat")).SelectedIndex;
				filter = ((ComboBox)Dialog.Find(f, "cboInputFilter")).SelectedIndex;
				reading = Dialog.Find(f, "txtCH0").Text;
			});
			Assert.Equal("7013P Firmware[B209]", title);
			Assert.StartsWith("[23]", typeCode);
			Assert.Equal(2, format);
			Assert.Equal(1, filter);
			Assert.Equal("+021.50", reading);
			Assert.Empty(d.messages);
		}
	}
}
