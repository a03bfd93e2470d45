/*
 * Shows a modal RTD dialog for the given module, sets its title after an OK result, disposes it,
 * and reports any failure through EventCenter.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Resources;
using Utility;
using IOLoader;
using IOModule;
namespace LANNOTRA
{
	public class RTD : IPlugin
	{
		public void Execute(CIO io,bool ifOffline)
		{
			try{
				UI_RTD f = new UI_RTD(io,ifOffline);
				if (f.ShowDialog() == DialogResult.OK)
				{
					f.Text = io.module.ID+"===="+"["+io.module.Firmware+"]";
				}
				// A form shown with ShowDialog is not disposed on close, so it is released here.
				f.Dispose();
			}catch(Exception e){
				EventCenter.Raise(io.module.ID+"Load Form Failed",e.Message);
			}
		}
	}
}
