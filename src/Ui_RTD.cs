/*
 * Builds and runs the configuration and monitoring window for one RTD analog-input module reached
 * through a CIO. The constructor subscribes to the shared EventCenter events and calls ConfigID,
 * which uses the module ID and firmware number to choose the supported type codes, the data-format
 * list and the capability flags, then adds the matching child controls to the tab pages. On Load
 * the window fills the About list and captions, reads the module configuration and sets the combos
 * through LoadConfig. The first Activated event runs RunMonitor, a polling loop on the UI thread
 * that keeps going until runFlag is cleared by Exit, a communication failure or Closing. Closing
 * removes the event handlers.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Configuration;

using IOModule;
using Utility;
using Protocol;

using Var = IOModule.Variable;

namespace LANNOTRA
{
	public partial class UI_RTD : System.Windows.Forms.Form
	{
        /// <summary>
        /// Set in the constructor from the executing assembly's name and version; LoadVer shows
        /// them as the first line of the About list.
        /// </summary>
        public string assemName = String.Empty;
        public string assemVer = String.Empty;

        /// <summary>
        /// The CIO passed to this window's constructor or to LoadConfig.
        /// </summary>
        private CIO gIO;
        /// <summary>
        /// Created after the per-ID branches of ConfigID with the capability flags they set. The
        /// combo handlers write FF bits into it, and btnSetting_Click uses it to send the
        /// configuration.
        /// </summary>
        private ConfigCtrl ioConfig;
        /// <summary>
        /// Created inside each ID branch of ConfigID. RunMonitor calls UpdateAI on every pass and
        /// keeps the type codes it returns.
        /// </summary>
        private AICtrl ai;
        /// <summary>
        /// Created only for IDs containing "15". It sits beside the AI control on tab page 1.
        /// </summary>
        private TemperOffsetCtrl temper;

        /// <summary>
        /// Created only for the IDs "7013D", "7013PD" and "7033D", below the AI control.
        /// </summary>
        private LEDCtrl led;
        /// <summary>
        /// Created only when the CIO is remote or has a slot position of 0 or more.
        /// btnSetting_Click and LoadVer use it when isRemote is set.
        /// </summary>
        private iniComment iniCtrl;
        /// <summary>
        /// Created only when hasWDT is set; otherwise the WDT tab page is removed.
        /// </summary>
        private WDTCtrl wdt;
        /// <summary>
        /// di, diCnt, aiAlarm and doAlarm are created only in the 7013P/7013PD branch of ConfigID.
        /// </summary>
        private DICtrl di;
        private DICntCtrl diCnt;
        private aiAlarmCtrl aiAlarm;
        private DOAlarmCtrl doAlarm;
        /// <summary>
        /// Capability flags set by each ID branch of ConfigID. RunMonitor reads them to decide
        /// which child controls to poll, and hasWDT also decides whether tab page 2 stays.
        /// </summary>
        private bool   hasDI = false;
        private bool   hasWDT = false;
        private bool   hasCnt = false;

        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Label lbDataFormat;
        private System.Windows.Forms.ComboBox cboDataFormat;
        private System.Windows.Forms.TabPage tbEvent;
        private System.Windows.Forms.ListBox lstEvent;
        private System.Windows.Forms.Button btnClear;

        private System.Windows.Forms.ComboBox cboInputFilter;

        /// <summary>
        /// Filled by ioConfig.GetConfig in the Load handler.
        /// </summary>
        private byte useTT, useFF;
        /// <summary>
        /// True only for IDs containing "15", where each channel has its own type code. LoadConfig
        /// and btnSetting_Click then leave the type-code combo alone, and typeCode stays 0 when the
        /// configuration is written.
        /// </summary>
        private bool multiTypeCode = false;

        private System.Windows.Forms.TabPage tbAI;
        private System.Windows.Forms.Label lbFilter;
        private System.Windows.Forms.Label lbTypeCode;

        private System.Windows.Forms.TabControl tabAIRTD;
        private System.Windows.Forms.TabPage tbConfiguration;
        private System.Windows.Forms.ComboBox cboTypeCode;
        private System.Windows.Forms.Button btnSetting;
		private System.Windows.Forms.StatusBar statusBar;

        /// <summary>
        /// Holds the low two bits of FF, set by LoadConfig.
        /// </summary>
        private short useDataFormat=0;

        /// <summary>
        /// Set on the first Activated event so that the monitor loop starts only once; it is
        /// cleared again in Closing.
        /// </summary>
        private bool frmActivated = false;
        /// <summary>
        /// While true, the event handlers show message boxes and the combo handlers write FF bits.
        /// Before activation, combo changes made by LoadConfig are ignored.
        /// </summary>
        private bool activated = false;
        /// <summary>
        /// Keeps RunMonitor looping. Exit, a grade-2 config event, a non-zero write result and
        /// Closing clear it.
        /// </summary>
        private bool runFlag = false;
        /// <summary>
        /// Passed to every child control that ConfigID creates.
        /// </summary>
        private bool OfflineFlag = false;

        /// <summary>
        /// Type codes in use. ConfigID replaces this 256-byte array with one entry per AI channel
        /// for multi-type-code modules and with one entry for the 87013 and 7013P branches.
        /// RunMonitor replaces it with the array returned by ai.UpdateAI.
        /// </summary>
        private byte[] useChannelTypeCode = new byte[256];
        /// <summary>
        /// List of type codes the module's firmware accepts, built by ConfigID and handed to
        /// AICtrl. Its length is the number of codes, for example 22 for a "15" module with
        /// firmware 0xB209 or later.
        /// </summary>
        private byte[] supportChannelTypeCode = new byte[256];
        private System.Windows.Forms.CheckBox ckLogOption;
        private System.Windows.Forms.Button btnSaveEvent;
        private System.Windows.Forms.TabPage tbAbout;
        private System.Windows.Forms.ListBox lstAbout;

        private bool supportParity = false;
        private bool supportDelay = false;
        private bool supportModEng = false;
        private bool supportModuleTypeCode = false;
        /// <summary>
        /// Holds the items "10Hz" (index 0) and "1Hz" (index 1). It stays hidden unless ConfigID
        /// shows it for 7013 modules with firmware 0xB109 or later, or for 7013P modules.
        /// </summary>
        private System.Windows.Forms.ComboBox cboSample;
        private System.Windows.Forms.Label lbSample;
        private System.Windows.Forms.TabPage tbWDT;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The designer controls must exist before the event subscriptions and ConfigID run,
		/// because handlers and ConfigID both touch the combos and tab pages.
		/// </summary>
		public UI_RTD(CIO io, bool ifOffline)
		{
            // Read here so that the About tab can report this assembly's version.
            System.Reflection.AssemblyName assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            assemName = assemblyName.Name;
            assemVer = assemblyName.Version.ToString();

			gIO = io;

			InitializeComponent();

            // The same three handlers are removed in frmRTD_Closing; each delegate added here must
            // be matched there.
            EventCenter.doConfigEvent += new EventCenter.ConfigEventHandler(this.OnConfigEvent);
            EventCenter.ExceptionEvent += new EventCenter.ExceptionHandler(OnExceptionMessage);
            EventCenter.ProtocolChangedEvent += new EventCenter.ProtocolChangedHandler(OnProtocolChanged);

            try
            {
                // Set before ConfigID because ConfigID passes the flag to each child control it
                // creates.
                this.OfflineFlag = ifOffline;

				ConfigID();	
            }
            catch (Exception ex)
            {
                // ConfigID reports its own exceptions, so this catch handles failures raised
                // outside its try block.
                EventCenter.Raise(ex.Message, "Init UI failed ");
            }
        }
        #region --######################### Event
        /// <summary>
        /// Acts only for remote modules. It stores the protocol number and rebuilds the data-format
        /// list. Protocol 0 lists all four formats in index order. Any other protocol lists format
        /// 2 first, then format 0 when the firmware is 0xB202 or later.
        /// cboDataFormat_SelectedIndexChanged relies on this order.
        /// </summary>
        private void OnProtocolChanged(int protocol)
        {
            if (gIO.isRemote)
            {
                // Protocol 2 is stored as remote protocol 3; every other value is stored
                // unchanged, so protocol 1 stays 1.
                if (protocol == 2)
                    gIO.remoteProtocol = 3;
                else
                    gIO.remoteProtocol = (short)protocol;

                // Items are cleared first so that repeated protocol changes do not stack entries.
                cboDataFormat.Items.Clear();
                if (protocol == 0)
                {
                    for (int i = 0; i < 4; i++)
                        cboDataFormat.Items.Add(Var.formatString[i]);
                }
                else
                {
                    // With firmware 0xB202 the list holds [format 2, format 0]; with 0xB201 it
                    // holds only [format 2] and Modbus engineering support is turned off.
                    if (Firmware >= 0xb202)
                    {
                        supportModEng = true;

                        cboDataFormat.Items.Add(Var.formatString[2]);
                        cboDataFormat.Items.Add(Var.formatString[0]);
                    }
                    else
                    {
                        supportModEng = false;

                        cboDataFormat.Items.Add(Var.formatString[2]);
                    }
                }
            }
        }
        /// <summary>
        /// Shown only while the window is active. The first argument becomes the box text and the
        /// second becomes the caption.
        /// </summary>
        private void OnExceptionMessage(string exceptionSource, string msg)
        {
            if (this.activated)
            {
                MessageBox.Show(exceptionSource, msg);
            }
        }
        #endregion

        /// <summary>
        /// Checks the ID in a fixed order and uses the first match: an ID containing "15", then
        /// exactly "87013", then "7013" or "7013D", then "7013P" or "7013PD", then an ID containing
        /// "7033". After the chosen branch, the common steps remove or fill the WDT tab, fill the
        /// filter list, create the configuration control and iniComment, drop the Event tab outside
        /// debug mode and lock controls for auto-configured modules.
        /// </summary>
        private void ConfigID()
        {
            try
            {
                // Holds the numeric firmware from the Firmware property, compared below against
                // hex thresholds such as 0xB209.
                int fw = Firmware;

                // Uses a substring test, so any ID containing "15" takes this branch before the
                // exact-match branches are checked.
                if (ID.IndexOf("15") >= 0)  // 7015, 7015P
                {
                    // RTD & RTD RRd
                    this.hasWDT = false;
                    this.hasDI = false;
                    this.hasCnt = false;
                    this.supportModuleTypeCode = false;
                    this.multiTypeCode = true;
                    // One type-code slot per AI channel, since each channel is configured on its
                    // own.
                    this.useChannelTypeCode = new byte[this.AICh];
                    // From firmware 0xB209 on there are 22 codes: 0x20 to 0x2F (16 codes) in slots
                    // 0 to 15, then 0x80 to 0x85 in slots 16 to 21.
                    if (fw >= 0xb209)
                    {
                        this.supportChannelTypeCode = new byte[22];
                        for (byte i = 0x20; i <= 0x2f; i++) supportChannelTypeCode[i - 0x20] = i;
                        supportChannelTypeCode[0x10] = 0x80;
                        supportChannelTypeCode[0x11] = 0x81;
                        supportChannelTypeCode[0x12] = 0x82;
                        supportChannelTypeCode[0x13] = 0x83;
                        supportChannelTypeCode[0x14] = 0x84;
                        supportChannelTypeCode[0x15] = 0x85;
                    }
                    else if ((fw >= 0xA209 && fw < 0xB209) || fw == 0x00)
                    {
                        this.supportChannelTypeCode = new byte[20];
                        for (byte i = 0x20; i <= 0x2f; i++) supportChannelTypeCode[i - 0x20] = i;
                        supportChannelTypeCode[0x10] = 0x80;
                        supportChannelTypeCode[0x11] = 0x81;
                        supportChannelTypeCode[0x12] = 0x82;
                        supportChannelTypeCode[0x13] = 0x83;
                    }
                    else if (fw >= 0xA100 && fw < 0xA209)
                    {
                        this.supportChannelTypeCode = new byte[18];
                        for (byte i = 0x20; i <= 0x2f; i++) supportChannelTypeCode[i - 0x20] = i;
                        supportChannelTypeCode[0x10] = 0x80;
                        supportChannelTypeCode[0x11] = 0x81;
                    }
                    else if (fw < 0xA100)
                    {
                        this.supportChannelTypeCode = new byte[14];
                        for (byte i = 0x20; i <= 0x2D; i++) supportChannelTypeCode[i - 0x20] = i;
                    }
                    // Per-channel codes are edited inside the AI control, so the module-wide
                    // type-code combo and its label are hidden.
                    this.cboTypeCode.Visible = false;
                    this.lbTypeCode.Visible = false;
                    if (fw >= 0xB206)
                        supportDelay = true;
                    if (fw >= 0xB202)
                        supportParity = true;
                    // Protocol 0 lists all four data formats. Any other protocol lists format 2
                    // and, from firmware 0xB202, format 0 as the second item.
                    if (gIO.useProtocol < 1)
                    {
                        for (int i = 0; i < 4; i++)
                            cboDataFormat.Items.Add(Var.formatString[i]);
                    }
                    else
                    {
                        if (Firmware >= 0xb202)
                        {
                            supportModEng = true;

                            cboDataFormat.Items.Add(Var.formatString[2]);
                            cboDataFormat.Items.Add(Var.formatString[0]);
                        }
                        else
                        {
                            supportModEng = false;

                            cboDataFormat.Items.Add(Var.formatString[2]);
                        }
                    }
                    #region ------ ai = new AICtrl(...)
                    // The third argument is true only in this branch, matching multiTypeCode.
                    ai = new AICtrl(gIO, OfflineFlag, true, supportChannelTypeCode, useChannelTypeCode);
                    tabAIRTD.TabPages[1].Controls.Add(ai);
                    ai.Top = 10;
                    #endregion
                    #region ------ temper = new TemperOffsetCtrl(...)
                    temper = new TemperOffsetCtrl(gIO, OfflineFlag);
                    this.tabAIRTD.TabPages[1].Controls.Add(temper);
                    // Places the offset control to the right of the AI control, overlapping it by
                    // 10 pixels.
                    temper.Location = new System.Drawing.Point(ai.Left + ai.Width - 10, 0);
                    #endregion

                    // Moves the filter into the data-format slot and the data format into the
                    // hidden type-code slot, which closes the gap left by the hidden combo.
                    cboInputFilter.Location = cboDataFormat.Location;
                    lbFilter.Location = lbDataFormat.Location;
                    cboDataFormat.Location = cboTypeCode.Location;
                    lbDataFormat.Location = lbTypeCode.Location;
                }
                else if (ID == "87013")
                {
                    // RTD RRd
                    this.hasWDT = false;
                    this.hasDI = false;
                    this.hasCnt = false;
                    this.supportModuleTypeCode = true;
                    if (fw >= 0xB200)
                        supportDelay = true;
                    if (fw >= 0xB107)
                        supportParity = true;
                    if (gIO.useProtocol < 1)
                    {
                        for (int i = 0; i < 4; i++)
                            cboDataFormat.Items.Add(Var.formatString[i]);
                    }
                    else
                        cboDataFormat.Items.Add(Var.formatString[2]);
                    this.supportModEng = false;
                    // Single-type-code module, so one slot is enough.
                    this.useChannelTypeCode = new byte[1];
                    // Adds 0x20 to 0x2A (11 entries) as "[hh] text". LoadConfig and
                    // btnSetting_Click parse the two hex characters at positions 1 and 2 back into
                    // the code.
                    for (int i = 0x20; i <= 0x2a; i++)
                        cboTypeCode.Items.Add("[" + Utility.Hex(i, 2) + "] " + Var.gsRangeCode[i]);
                    // From firmware 0xB105 there are 16 codes: the 11 base codes plus 0x2E, 0x2F,
                    // 0x80, 0x81 and 0x82. The combo gets the same five extra entries.
                    if (fw >= 0xB105)
                    {
                        this.supportChannelTypeCode = new byte[16];
                        for (byte i = 0x20; i <= 0x2a; i++) supportChannelTypeCode[i - 0x20] = i;
                        supportChannelTypeCode[0x0B] = 0x2E;
                        supportChannelTypeCode[0x0C] = 0x2F;
                        supportChannelTypeCode[0x0D] = 0x80;
                        supportChannelTypeCode[0x0E] = 0x81;
                        supportChannelTypeCode[0x0F] = 0x82;

                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2E, 2) + "] " + Var.gsRangeCode[0x2E]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2F, 2) + "] " + Var.gsRangeCode[0x2F]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x80, 2) + "] " + Var.gsRangeCode[0x80]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x81, 2) + "] " + Var.gsRangeCode[0x81]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x82, 2) + "] " + Var.gsRangeCode[0x82]);
                    }
                    else if (fw >= 0xB103 && fw < 0xB105)
                    {
                        this.supportChannelTypeCode = new byte[15];
                        for (byte i = 0x20; i <= 0x2a; i++) supportChannelTypeCode[i - 0x20] = i;
                        supportChannelTypeCode[0x0B] = 0x2E;
                        supportChannelTypeCode[0x0C] = 0x2F;
                        supportChannelTypeCode[0x0D] = 0x80;
                        supportChannelTypeCode[0x0E] = 0x81;

                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2E, 2) + "] " + Var.gsRangeCode[0x2E]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2F, 2) + "] " + Var.gsRangeCode[0x2F]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x80, 2) + "] " + Var.gsRangeCode[0x80]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x81, 2) + "] " + Var.gsRangeCode[0x81]);
                    }
                    else
                    {
                        // Older firmware supports only the 11 base codes that are already in the
                        // combo.
                        this.supportChannelTypeCode = new byte[11];
                        for (byte i = 0x20; i <= 0x2a; i++) supportChannelTypeCode[i - 0x20] = i;
                    }
                    #region ------ ai = new AICtrl(...)
                    ai = new AICtrl(gIO, OfflineFlag, false, supportChannelTypeCode, useChannelTypeCode);
                    tabAIRTD.TabPages[1].Controls.Add(ai);
                    #endregion
                }
                else if (ID == "7013" || ID == "7013D")
                {
                    // RTD RRd
                    this.hasWDT = false;
                    this.hasDI = false;
                    this.hasCnt = false;
                    this.supportModuleTypeCode = true;
                    if (fw >= 0xB107)
                        supportParity = true;
                    if (fw >= 0xB200)
                        supportDelay = true;
                    // Protocol 0 lists all four data formats; any other protocol lists format 2
                    // alone.
                    if (gIO.useProtocol < 1)
                    {
                        for (int i = 0; i < 4; i++)
                            cboDataFormat.Items.Add(Var.formatString[i]);
                    }
                    else
                        cboDataFormat.Items.Add(Var.formatString[2]);
                    this.supportModEng = false;
                    // The sample-rate controls appear only from firmware 0xB109. btnSetting_Click
                    // and the Load handler use the same threshold before reading or writing the
                    // rate.
                    if (fw >= 0xB109)
                    {
                        lbSample.Visible = true;
                        cboSample.Visible = true;
                    }
                    // Only 0x20 to 0x29 (10 entries) are added here. 0x2A is added below only in
                    // the branches for firmware 0xB103 and later, whose support tables include it.
                    for (int i = 0x20; i <= 0x29; i++)
                        cboTypeCode.Items.Add("[" + Utility.Hex(i, 2) + "] " + Var.gsRangeCode[i]);
                    // Firmware 0xB103 and 0xB104 give 15 codes: 0x20 to 0x2A plus 0x2E, 0x2F, 0x80
                    // and 0x81.
                    if (fw >= 0xB103 && fw < 0xB105)
                    {
                        this.supportChannelTypeCode = new byte[15];
                        for (byte i = 0x20; i <= 0x2a; i++) supportChannelTypeCode[i - 0x20] = i;
                        supportChannelTypeCode[0x0B] = 0x2E;
                        supportChannelTypeCode[0x0C] = 0x2F;
                        supportChannelTypeCode[0x0D] = 0x80;
                        supportChannelTypeCode[0x0E] = 0x81;
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2A, 2) + "] " + Var.gsRangeCode[0x2A]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2E, 2) + "] " + Var.gsRangeCode[0x2E]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2F, 2) + "] " + Var.gsRangeCode[0x2F]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x80, 2) + "] " + Var.gsRangeCode[0x80]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x81, 2) + "] " + Var.gsRangeCode[0x81]);
                    }
                    else if (fw >= 0xB105)
                    {
                        this.supportChannelTypeCode = new byte[16];
                        for (byte i = 0x20; i <= 0x2a; i++) supportChannelTypeCode[i - 0x20] = i;
                        supportChannelTypeCode[0x0B] = 0x2E;
                        supportChannelTypeCode[0x0C] = 0x2F;
                        supportChannelTypeCode[0x0D] = 0x80;
                        supportChannelTypeCode[0x0E] = 0x81;
                        supportChannelTypeCode[0x0F] = 0x82;
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2A, 2) + "] " + Var.gsRangeCode[0x2A]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2E, 2) + "] " + Var.gsRangeCode[0x2E]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x2F, 2) + "] " + Var.gsRangeCode[0x2F]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x80, 2) + "] " + Var.gsRangeCode[0x80]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x81, 2) + "] " + Var.gsRangeCode[0x81]);
                        cboTypeCode.Items.Add("[" + Utility.Hex(0x82, 2) + "] " + Var.gsRangeCode[0x82]);
                    }
                    else
                    {
                        this.supportChannelTypeCode = new byte[10];
                        for (byte i = 0x20; i <= 0x29; i++) supportChannelTypeCode[i - 0x20] = i;
                    }

                    #region ------ ai = new AICtrl(...)
                    ai = new AICtrl(gIO, OfflineFlag, false, supportChannelTypeCode, useChannelTypeCode);
                    tabAIRTD.TabPages[1].Controls.Add(ai);
                    #endregion
                    // Only the display variant gets the LED control, placed 10 pixels below the AI
                    // control.
                    if (ID == "7013D")
                    {
                        led = new LEDCtrl(gIO, OfflineFlag);
                        this.tabAIRTD.TabPages[1].Controls.Add(led);
                        led.Location = new Point(ai.Left, ai.Top + ai.Height + 10);
                    }
                }
                else if (ID == "7013P" || ID == "7013PD")
                {
                    this.hasWDT = true;
                    this.hasDI = true;
                    this.hasCnt = true;
                    this.supportModuleTypeCode = true;
                    this.multiTypeCode = false;
                    this.useChannelTypeCode = new byte[1];
                    // The single slot starts with the module's current type code; aiAlarm receives
                    // this array.
                    this.useChannelTypeCode[0] = gIO.TT;
                    this.supportParity = true;
                    this.supportDelay = true;
                    // Modbus engineering support is turned on only when the protocol is not 0.
                    if (gIO.useProtocol < 1)
                    {
                        for (int i = 0; i < 4; i++)
                            cboDataFormat.Items.Add(Var.formatString[i]);
                    }
                    else
                    {
                        this.supportModEng = true;

                        cboDataFormat.Items.Add(Var.formatString[2]);
                        cboDataFormat.Items.Add(Var.formatString[0]);
                    }
                    lbSample.Visible = true;
                    cboSample.Visible = true;
                    for (int i = 0x20; i <= 0x29; i++)
                        cboTypeCode.Items.Add("[" + Utility.Hex(i, 2) + "] " + Var.gsRangeCode[i]);
                    cboTypeCode.Items.Add("[" + Utility.Hex(0x2A, 2) + "] " + Var.gsRangeCode[0x2A]);
                    cboTypeCode.Items.Add("[" + Utility.Hex(0x2E, 2) + "] " + Var.gsRangeCode[0x2E]);
                    cboTypeCode.Items.Add("[" + Utility.Hex(0x2F, 2) + "] " + Var.gsRangeCode[0x2F]);
                    cboTypeCode.Items.Add("[" + Utility.Hex(0x80, 2) + "] " + Var.gsRangeCode[0x80]);
                    cboTypeCode.Items.Add("[" + Utility.Hex(0x81, 2) + "] " + Var.gsRangeCode[0x81]);
                    cboTypeCode.Items.Add("[" + Utility.Hex(0x82, 2) + "] " + Var.gsRangeCode[0x82]);
                    this.supportChannelTypeCode = new byte[16];
                    for (byte i = 0x20; i <= 0x2a; i++) supportChannelTypeCode[i - 0x20] = i;
                    supportChannelTypeCode[0x0B] = 0x2E;
                    supportChannelTypeCode[0x0C] = 0x2F;
                    supportChannelTypeCode[0x0D] = 0x80;
                    supportChannelTypeCode[0x0E] = 0x81;
                    supportChannelTypeCode[0x0F] = 0x82;
                    #region ------ ai = new AICtrl(...)
                    ai = new AICtrl(gIO, OfflineFlag, false, supportChannelTypeCode, useChannelTypeCode);
                    tabAIRTD.TabPages[1].Controls.Add(ai);
                    #endregion
                    #region ------ aiAlarm = new aiAlarmCtrl(...)
                    // Each alarm and DI control is placed relative to the one created before it,
                    // so changing the creation order breaks the layout. aiAlarm goes right of ai,
                    // doAlarm below aiAlarm, di below doAlarm, and diCnt right of di.
                    this.aiAlarm = new aiAlarmCtrl(gIO, OfflineFlag, useChannelTypeCode);
                    this.aiAlarm.Location = new Point(ai.Left+ai.Width, 0);
                    tabAIRTD.TabPages[1].Controls.Add(this.aiAlarm);
                    #endregion
                    #region ------ doAlarm = new DOAlarmCtrl(...)
                    this.doAlarm = new DOAlarmCtrl(gIO, OfflineFlag, 1);
                    this.doAlarm.Location = new Point(ai.Left, this.aiAlarm.Top + this.aiAlarm.Height);
                    this.tabAIRTD.TabPages[1].Controls.Add(doAlarm);
                    #endregion

                    hasDI = true;
                    #region ------ di = new DICtrl(...)
                    di = new DICtrl(gIO, OfflineFlag);
                    this.di.Location = new Point(ai.Left, doAlarm.Height + doAlarm.Top);
                    tabAIRTD.TabPages[1].Controls.Add(this.di);
                    #endregion

                    // protocol = 01
                    if (gIO.useProtocol != 0) cboSample.Enabled = false;

                    #region ------ diCnt = new DICntCtrl(...)
                    hasCnt = true;
                    diCnt = new DICntCtrl(gIO, OfflineFlag, false);
                    tabAIRTD.TabPages[1].Controls.Add(diCnt);
                    diCnt.Location = new Point(di.Left + di.Width + 10, di.Top);
                    #endregion

                    if (ID == "7013PD")
                    {
                        led = new LEDCtrl(gIO, OfflineFlag);
                        this.tabAIRTD.TabPages[1].Controls.Add(led);
                        led.Location = new Point(ai.Left, ai.Top + ai.Height + 10);
                    }
                }
                else if (ID.IndexOf("7033")>=0)
                {
                        this.hasWDT = false;
                        this.hasDI = false;
                        this.hasCnt = false;
                        this.supportModuleTypeCode = true;

                        if (fw >= 0xB107)
                            supportParity = true;
                        if (fw >= 0xB200)
                            supportDelay = true;
                        if (gIO.useProtocol < 1)
                        {
                            for (int i = 0; i < 4; i++)
                                cboDataFormat.Items.Add(Var.formatString[i]);
                        }
                        else
                            cboDataFormat.Items.Add(Var.formatString[2]);
                        this.supportModEng = false;
                        // Adds 0x20 to 0x2A (11 entries). The firmware branches below add the
                        // extra codes that the support table allows.
                        for (int i = 0x20; i <= 0x2a; i++)
                            cboTypeCode.Items.Add("[" + Utility.Hex(i, 2) + "] " + Var.gsRangeCode[i]);

                        if (fw >= 0xB103 && fw < 0xB105)
                        {
                            this.supportChannelTypeCode = new byte[15];
                            for (byte i = 0x20; i <= 0x2a; i++) supportChannelTypeCode[i - 0x20] = i;
                            supportChannelTypeCode[0x0B] = 0x2E;
                            supportChannelTypeCode[0x0C] = 0x2F;
                            supportChannelTypeCode[0x0D] = 0x80;
                            supportChannelTypeCode[0x0E] = 0x81;
                            cboTypeCode.Items.Add("[" + Utility.Hex(0x2E, 2) + "] " + Var.gsRangeCode[0x2E]);
                            cboTypeCode.Items.Add("[" + Utility.Hex(0x2F, 2) + "] " + Var.gsRangeCode[0x2F]);
                            cboTypeCode.Items.Add("[" + Utility.Hex(0x80, 2) + "] " + Var.gsRangeCode[0x80]);
                            cboTypeCode.Items.Add("[" + Utility.Hex(0x81, 2) + "] " + Var.gsRangeCode[0x81]);
                        }
                        else if (fw >= 0xB105)
                        {
                            this.supportChannelTypeCode = new byte[16];
                            for (byte i = 0x20; i <= 0x2a; i++) supportChannelTypeCode[i - 0x20] = i;
                            supportChannelTypeCode[0x0B] = 0x2E;
                            supportChannelTypeCode[0x0C] = 0x2F;
                            supportChannelTypeCode[0x0D] = 0x80;
                            supportChannelTypeCode[0x0E] = 0x81;
                            supportChannelTypeCode[0x0F] = 0x82;
                            cboTypeCode.Items.Add("[" + Utility.Hex(0x2E, 2) + "] " + Var.gsRangeCode[0x2E]);
                            cboTypeCode.Items.Add("[" + Utility.Hex(0x2F, 2) + "] " + Var.gsRangeCode[0x2F]);
                            cboTypeCode.Items.Add("[" + Utility.Hex(0x80, 2) + "] " + Var.gsRangeCode[0x80]);
                            cboTypeCode.Items.Add("[" + Utility.Hex(0x81, 2) + "] " + Var.gsRangeCode[0x81]);
                            cboTypeCode.Items.Add("[" + Utility.Hex(0x82, 2) + "] " + Var.gsRangeCode[0x82]);
                        }
                        else
                        {
                            this.supportChannelTypeCode = new byte[11];
                            for (byte i = 0x20; i <= 0x2a; i++) supportChannelTypeCode[i - 0x20] = i;
                        }

                    #region ------ ai = new AICtrl(...)
                    ai = new AICtrl(gIO, OfflineFlag, false, supportChannelTypeCode, useChannelTypeCode);
                        tabAIRTD.TabPages[1].Controls.Add(ai);
                    #endregion

                        if (ID == "7033D")
                        {
                            led = new LEDCtrl(gIO, OfflineFlag);
                            this.tabAIRTD.TabPages[1].Controls.Add(led);
                            led.Location = new Point(ai.Left, ai.Top + ai.Height + 10);
                        }
                }
                // Tab page 2 is the WDT page as built in InitializeComponent. After its removal
                // the Event page moves to index 2, which is why the debug-mode removal below looks
                // the page up by name.
                if (hasWDT == false)
                {
                    tabAIRTD.TabPages.RemoveAt(2);
                }
                else
                {
                    wdt = new WDTCtrl(gIO, OfflineFlag);
                    tabAIRTD.TabPages[2].Controls.Add(wdt);
                }
                // Index 0 is "60Hz" and index 1 is "50Hz", matching FF bit 7 as read by LoadConfig
                // and written by cboInputFilter_SelectedIndexChanged.
                cboInputFilter.Items.Add("60Hz");
                cboInputFilter.Items.Add("50Hz");
                #region ------ ioConfig = new ConfigCtrl(...)
                // Created after the branches so that the capability flags they set are final.
                ioConfig = new ConfigCtrl(gIO, OfflineFlag, supportParity, supportDelay, supportModEng, supportModuleTypeCode);
                tabAIRTD.TabPages[0].Controls.Add(ioConfig);
                #endregion

                // The comment control sits above the button, and the button is widened and
                // relabelled to match it.
                if (gIO.isRemote || gIO.slotLocate >= 0)
                {
                    #region ------ iniCtrl = new iniComment(...)
                    iniCtrl = new iniComment(gIO);
                    tabAIRTD.TabPages[0].Controls.Add(iniCtrl);
                    iniCtrl.Location = new Point(btnSetting.Left, btnSetting.Top - btnSetting.Height - 10);
                    btnSetting.Width = iniCtrl.Width;
                    btnSetting.Text = "Write Configurations to I/O Module";
                    #endregion
                }

                // Outside debug mode the Event Log page is removed.
                if (gIO.ifDebug == 0)
                {
                    // Routine version
                    int iIdx = 0;
                    foreach (TabPage tp in tabAIRTD.TabPages)
                    {
                        if (tp.Name == "tbEvent")
                            break;

                        iIdx++;
                    }
                    tabAIRTD.TabPages.RemoveAt(iIdx);
                }

                 
                // Auto-configured modules of this kind get read-only format and type-code combos
                // and no write button.
                if (gIO.module.ru87K && gIO.module.autoConfig)
                {
                    cboDataFormat.Enabled = false;
                    cboTypeCode.Enabled = false;
                    cboDataFormat.Enabled = false;
                    btnSetting.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "ConfigID failed ");
                return;
            }
        }
        /// <summary>
        /// Runs on the UI thread and returns only when runFlag is cleared. Each pass takes the type
        /// codes from the AI control, sleeps 5 ms, polls the WDT, DO alarm and AI alarm when hasWDT
        /// is set, polls DI and the counter when hasDI is set, and then pumps messages.
        /// </summary>
        private void RunMonitor()
        {
            // Sized to the module's DO channel count and passed to the DO alarm control on every
            // pass.
            short[] iDOValues = new short[this.DOCh];
            while (runFlag)
            {
                // The array returned by the AI control replaces the field, so later readers see
                // the latest codes.
                this.useChannelTypeCode = ai.UpdateAI();

                System.Threading.Thread.Sleep(5);

                // hasWDT is set only in the 7013P/7013PD branch, which also creates doAlarm and
                // aiAlarm, so these three calls depend on that pairing.
                if (hasWDT == true)
                {
                    wdt.UpdateWDT();
                    doAlarm.UpdateAlarmDO(iDOValues);
                    aiAlarm.UpdateUseTypeCode(useChannelTypeCode);
                }

                if (hasDI == true)
                {
                    // Zeroed on every pass before UpdateAlarmDIO fills them through ref.
                    short diOn=0;
                    short diOff = 0;
                    short diEvent = 0;
                    di.UpdateAlarmDIO(ref diOn, ref diOff, ref diEvent);
                    if (hasCnt == true) diCnt.UpdateCnt();
                }

                // The loop blocks the UI thread, so without this call the window would not repaint
                // or respond to Exit or Close, and runFlag would never be cleared.
                System.Windows.Forms.Application.DoEvents();
            }
        }
		
        /// <summary>
        /// Takes the protocol from the remote setting or the local one, then selects the data
        /// format from FF bits 0 and 1 and the filter from FF bit 7. For single-type-code modules
        /// it also selects the combo entry whose code equals TT.
        /// </summary>
        private void LoadConfig(CIO io)
		{
            bool used = false;
            gIO = io;
            
            int protocol = 0;
            if (gIO.isRemote)
                protocol = gIO.remoteProtocol;
            else
                protocol = gIO.useProtocol;
            #region --------------------- Other controls
            if (protocol < 1)
            {
                // With protocol 0 the list holds all four formats in order, so the index equals
                // the format bits; for example FF 0x82 selects index 2.
                cboDataFormat.SelectedIndex = gIO.FF & 3;
            }
            else
            {
                // The list is [format 2, format 0] here, or [format 2] alone, so FF format 0 maps
                // to index 1 where it is listed and every other value maps to index 0.
                if ((gIO.FF & 3) == 0 && cboDataFormat.Items.Count > 1)
                    cboDataFormat.SelectedIndex = 1;
                else
                    cboDataFormat.SelectedIndex = 0;
            }
            // With FF 0x82 this stores 2.
            useDataFormat = (short)(gIO.FF & 3);
            // Bit 7 picks the filter: FF 0x82 gives (0x80 >> 7) = 1, which is "50Hz".
            cboInputFilter.SelectedIndex = (gIO.FF & 0x80) >> 7;
            #endregion
            #region --------------------- cboTypeCode
            // Entries are "[hh] text", so Substring(1, 2) yields the hex code; for example "[2A]
            // ..." parses to 0x2A. Every entry is scanned, and a match sets both the slot and the
            // selection.
            if (this.multiTypeCode == false)
            {
                for (int iIdx = 0; iIdx < cboTypeCode.Items.Count; iIdx++)
                {
                    string typeCodeStr = (string)cboTypeCode.Items[iIdx];
                    if (Convert.ToByte(typeCodeStr.Substring(1, 2), 16) == gIO.TT)
                    {
                        useChannelTypeCode[0] = gIO.TT;
                        cboTypeCode.SelectedIndex = iIdx;
                        used = true;
                    }
                }
                // Reached when TT is not among the listed codes; the combo selection is left
                // unchanged.
                if (used == false)
                    MessageBox.Show(gIO.module.ID + "has not type " + string.Format("{0:X2}h", gIO.TT), "Error");
            }
            #endregion
        }

        #region --------------------- Event process
        /// <summary>
        /// runFlag is cleared before Close so that the monitor loop stops at its next check.
        /// </summary>
        private void btnExit_Click(object sender, System.EventArgs e)
        {
            this.runFlag = false;
            this.Close();
        }

        /// <summary>
        /// Handled only while the window is active. Grades 0 and 4 go to the status bar and are
        /// logged only if "Log All Commands" is checked. Grade 1 shows a box and is always logged.
        /// Grade 2 stops monitoring and closes the window. Grade 3 always logs and shows the
        /// configuration error. Grade 5 shows the init hint and logs. Other grades only pump
        /// messages.
        /// </summary>
        private void OnConfigEvent(int grade, string title, string message)
        {
            if (activated)
            {
                switch (grade)
                {
                    //No message
                    case 0:
                    case 4:
                        if (ckLogOption.Checked)
                            lstEvent.Items.Add(title + "==>" + message);

                        statusBar.Text = title + "==>" + message;
                        break;
                    //show message
                    case 1:
                        MessageBox.Show(message, title);
                        lstEvent.Items.Add(title + "==>" + message);
                        break;
                    //Communication Fail
                    case 2:
                        if (ckLogOption.Checked)
                            lstEvent.Items.Add(title + "==>" + message);


                        // Grade 2 means communication failed, so after the message the loop is
                        // stopped and the window closes.
                        MessageBox.Show(Var.communicationConfigInfo, message);
                        this.runFlag = false;
                        this.Close();
                        break;
                    //Comm configure Fail
                    case 3:
                        lstEvent.Items.Add(title + "==>" + message);
                        MessageBox.Show(Var.communicationConfigError, message);
                        break;
                    //Other Error
                    case 5:
                        MessageBox.Show(Var.possibleInitConfigInfo, title);
                        lstEvent.Items.Add(title + "==>" + message);
                        break;
                }
                // Lets the status bar and log repaint even when this runs during the monitor loop
                // or a long operation.
                System.Windows.Forms.Application.DoEvents();
            }
		}

        /// <summary>
        /// Writes the module configuration. On single-type-code models the type code comes from the
        /// selected combo label, or is the module's TT when none is selected; on multi-type-code
        /// models typeCode stays 0.
        /// </summary>
        private void btnSetting_Click(object sender, System.EventArgs e)
        {
            // Remains 0 for multi-type-code modules, whose per-channel codes are handled by the AI
            // control.
            byte typeCode = 0;
            short result = 0;

            if (multiTypeCode == false)
            {
                // With nothing selected the module's own TT is formatted into the same "[hh]"
                // shape, so one parse path serves both cases; for example TT 0x2B gives "[2B]" and
                // then 0x2B.
                string selectedTypeCode = cboTypeCode.SelectedIndex < 0 ? "[" + Utility.Hex(gIO.TT, 2) + "]" : (string)cboTypeCode.Items[cboTypeCode.SelectedIndex];
                typeCode = Convert.ToByte(selectedTypeCode.Substring(1, 2), 16);
                useChannelTypeCode[0] = typeCode;
            }
            // Sends the configuration; the returned code decides whether the window stays open.
            result = ioConfig.UpdateModuleConfig(typeCode);

            // A non-zero result closes the form and ends here. Zero reloads the combos from gIO so
            // they show what the module now holds.
            if (result != 0)
            {
                this.runFlag = false;
                this.Close();
                return;
            }
            else
                LoadConfig(gIO);
            // The sample rate is written and read back only for IDs containing "7013" with
            // firmware 0xB109 or later on protocol 0. The read-back reselects the combo from the
            // module's reply.
            if (ID.IndexOf("7013") >= 0 && (Firmware >= 0xB109))
            {
                if (gIO.useProtocol == 0)
                {
                    SetSampleConfig((byte)cboSample.SelectedIndex);
                    GetSampleConfig();
                }
            }
            // For remote modules the comment control is told to push the configuration as well.
            if (gIO.isRemote == true) iniCtrl.ToRemote();
        }

        /// <summary>
        /// Returns the protocol result; only a zero result changes the combo, where index 0 is
        /// "10Hz" and index 1 is "1Hz".
        /// </summary>
        public short GetSampleConfig()
        {
            short rtn = 0;
            byte sampleInx = 0;
            CmdDebug cmdTemp = new CmdDebug("GetSampleConfig");
            rtn = AIProtocol.GetSampleConfig_AI(gIO, ref cmdTemp, ref sampleInx);
            if (rtn == 0) cboSample.SelectedIndex = sampleInx;
            return rtn;
        }
        /// <summary>
        /// Sends the combo index as the sample setting and returns the protocol result unchanged.
        /// </summary>
        public short SetSampleConfig(byte sampleIndex)
        {
            CmdDebug cmdTemp = new CmdDebug("SetSampleConfig");
            return AIProtocol.SetSampleConfig_AI(gIO, ref cmdTemp, sampleIndex);
        }

        /// <summary>
        /// Activated fires on every activation, but frmActivated lets only the first one start the
        /// monitor. RunMonitor does not return until runFlag is cleared, so this call stays active
        /// for the life of the window. An exception stops the loop and is raised through
        /// EventCenter.
        /// </summary>
        private void frmRTD_Activated(object sender, System.EventArgs e)
        {
            if (frmActivated == false)
            {
                frmActivated = true;

                this.runFlag = true;
                this.activated = true;

                try
                {
                    RunMonitor();
                }
                catch (Exception ex)
                {
                    this.runFlag = false;
                    EventCenter.Raise(ex.Message, "Run Monitor Error");
                }
            }
        }

        /// <summary>
        /// Removing a newly built delegate works because delegates with the same target and method
        /// compare equal. Clearing the flags ends the monitor loop and silences the handlers while
        /// the window closes.
        /// </summary>
        private void frmRTD_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Disable event when close
            EventCenter.doConfigEvent -= new EventCenter.ConfigEventHandler(OnConfigEvent);
            EventCenter.ExceptionEvent -= new EventCenter.ExceptionHandler(OnExceptionMessage);
            EventCenter.ProtocolChangedEvent -= new EventCenter.ProtocolChangedHandler(OnProtocolChanged);

            this.runFlag = false;
            this.activated = false;
            this.frmActivated = false;
        }
        #endregion

        #region --------------------- Module properties and UI language
        /// <summary>
        /// Converts the module's firmware value with Utility.ToFirmware into the integer compared
        /// against thresholds such as 0xB209; the value is read again on each access.
        /// </summary>
        public int Firmware
        {
            get
            {
                return Utility.ToFirmware(gIO.module.Firmware);
            }
        }
        /// <summary>
        /// Read from the module on each access; ConfigID compares it by exact match and by
        /// substring.
        /// </summary>
        public string ID
        {
            get
            {
                return gIO.module.ID;
            }
        }
        public short AICh
        {
            get
            {
                return gIO.module.aiCh;
            }
        }
        public short DOCh
        {
            get
            {
                return gIO.module.doCh;
            }
        }
        public short DICh
        {
            get
            {
                return gIO.module.diCh;
            }
        }
        /// <summary>
        /// Collects name and caption pairs from the form's direct controls, from each tab page and
        /// from each page's direct children. Combo boxes, text boxes, numeric up-downs, list boxes
        /// and empty captions are skipped. The pairs are saved under the module ID as English.
        /// Controls nested deeper than a page's direct children are not visited.
        /// </summary>
        private void SaveUILanguage()
        {
            string text;
            ArrayList name = new ArrayList();
            ArrayList value = new ArrayList();

            try
            {
                foreach (Control tp0 in this.Controls)
                {
                    if (tp0 is ComboBox)
                    {
                        continue;
                    }
                    if (tp0 is TextBox)
                    {
                        continue;
                    }
                    else if (tp0 is TabControl)
                    {
                        TabControl tp = (TabControl)tp0;
                        for (int iIdx = 0; iIdx < tp.TabPages.Count; iIdx++)
                        {
                            name.Add(tp.TabPages[iIdx].Name);
                            value.Add(tp.TabPages[iIdx].Text);

                            foreach (Control ctrl in tp.TabPages[iIdx].Controls)
                            {
                                if (ctrl is ComboBox)
                                {
                                    continue;
                                }
                                else if (ctrl is TextBox)
                                {
                                    continue;
                                }
                                else if (ctrl is NumericUpDown)
                                {
                                    continue;
                                }
                                else if (ctrl is ListBox)
                                {
                                    continue;
                                }

                                text = ctrl.Text;
                                if (text != "" && text != null)
                                {
                                    name.Add(ctrl.Name);
                                    value.Add(text);
                                }
                            }
                        }
                    }
                    else if (tp0 is ListBox)
                    {
                        continue;
                    }
                    else
                    {
                        text = tp0.Text;
                        if (text != "" && text != null)
                        {
                            name.Add(tp0.Name);
                            value.Add(text);
                        }
                    }
                }
                Document.SaveUILanguage(ID, "English", name, value, false);
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at SaveUILanguage");
            }
        }
        /// <summary>
        /// Reads the captions stored for this ID in the current language and sets the Text of each
        /// control of the form with that name.
        /// </summary>
        private void LoadUILanguage()
        {
            // The name and value lists are paired by index. Find with true searches every
            // descendant, so a name shared by several controls updates all of them.
            ArrayList name = new ArrayList();
            ArrayList value = new ArrayList();
            try
            {
                Document.LoadUILanguage(ID, Document.Language, name, value);
                for (int iIdx = 0; iIdx < name.Count; iIdx++)
                {
                    foreach (Control ctrl in this.Controls.Find((string)name[iIdx], true))
                        ctrl.Text = (string)value[iIdx];
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at LoadUILanguage");
            }
        }
        #endregion

        /// <summary>
        /// Reads ioConfig and ai, so it must run after ConfigID has created them. The LED line is
        /// added when the module ID contains "D", and the iniComment line when the module is
        /// remote.
        /// </summary>
        private void LoadVer()
        {
            this.lstAbout.Items.Add(assemName + ".dll Version :" + assemVer);
            this.lstAbout.Items.Add(IOModule.assemName + ".dll Version :" + IOModule.assemVer );
            this.lstAbout.Items.Add(Utility.assemName + ".dll Version :" + Utility.assemVer);
            this.lstAbout.Items.Add(Protocol.assemName + ".dll Version :" + Protocol.assemVer);
            this.lstAbout.Items.Add(this.ioConfig.assemName + ".dll Version :" + ioConfig.assemVer);
            this.lstAbout.Items.Add(this.ai.assemName + ".dll Version :" + ai.assemVer);
            if (gIO.module.ID.IndexOf("D")>=0)
                this.lstAbout.Items.Add(this.led.assemName + ".dll Version :" + led.assemVer);
            
            if (gIO.isRemote)
                this.lstAbout.Items.Add(this.iniCtrl.assemName + ".dll Version :" + iniCtrl.assemVer);
        }
        #region --------------------- Save Event
        /// <summary>
        /// Writes each event line, in list order, to the log under the module ID; the list itself
        /// is kept.
        /// </summary>
        private void btnSaveEvent_Click(object sender, System.EventArgs e)
        {
            try
            {
                for (int i = 0; i < lstEvent.Items.Count; i++)
                {
                    string message = this.lstEvent.Items[i].ToString();
                    Document.TLog(ID, message);
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at SaveEventMessage");
            }
        }

        private void btnClear_Click(object sender, System.EventArgs e)
        {
            this.lstEvent.Items.Clear();
        }
        #endregion

        /// <summary>
        /// Load runs before the first Activated event, so activated is still false while LoadConfig
        /// sets the combos. The combo handlers therefore ignore those changes and do not rewrite FF
        /// bits. Captions are saved as English before the current language is applied, first for
        /// the form and then through ioConfig.
        /// </summary>
        private void UI_RTD_Load(object sender, System.EventArgs e)
        {
            try
            {
                this.LoadVer();
                this.SaveUILanguage();
                this.LoadUILanguage();
                ioConfig.SaveUILanguage(this.Controls);
                ioConfig.LoadUILanguage(this.Controls);

                // Reads the module's type code and format byte into useTT and useFF.
                ioConfig.GetConfig(ref useTT, ref useFF);
                LoadConfig(gIO);

                // Uses the same ID, firmware and protocol conditions as btnSetting_Click, so the
                // sample combo shows the module's rate.
                if (ID.IndexOf("7013") >= 0 && (Firmware >= 0xB109))
                {
                    if (gIO.useProtocol == 0)
                    {
                        GetSampleConfig();
                    }
                }
            }
            catch (Exception ex)
            {
                EventCenter.Raise(ex.Message, "Exception at FormLoad");
            }
            

            // Remote modules show the firmware as four hex digits plus the offline tag, for
            // example "B209". Local offline modules show only the ID and the tag. Online modules
            // show the ID and firmware.
            if (gIO.isRemote)
                this.Text = ID + " Firmware[" + string.Format("{0:X4}", Firmware) + "] [Offline Configuration]";
            else if (gIO.isOffline && !gIO.isRemote)
                this.Text = ID + " [Offline Configuration]";
            else
                this.Text = ID + " Firmware[" + string.Format("{0:X4}", Firmware) + "]";

            this.tabAIRTD.SelectedIndex = 0;
            // Announces the activation with the module ID after the title and tab selection are
            // set.
            EventCenter.ActivatedEvent(gIO.module.ID);
        }
        #region --------------------- Data format and input filter
        /// <summary>
        /// Converts the selected entry to a format code and writes it into FF bits 0 and 1. Code 0
        /// sets 00, code 1 sets bit 0, code 2 sets bit 1 and code 3 sets both. With a non-zero
        /// protocol the list is [format 2, format 0], so index 0 maps to code 2 and index 1 to code
        /// 0; for example, index 1 writes bits 0 and 0.
        /// </summary>
        private void cboDataFormat_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            byte uiIndex;
            #region --------------------- Other controls
            if (frmActivated == true && activated == true)
            {
                // Stays 0 when the protocol is non-zero and the index is neither 0 nor 1, for
                // example -1 after the list is cleared.
                uiIndex = 00;
                if (gIO.isRemote)
                {
                    if (gIO.remoteProtocol > 0)
                    {
                        switch (cboDataFormat.SelectedIndex)
                        {
                            case 0:
                                uiIndex = 2;
                                break;
                            case 1:
                                uiIndex = 0;
                                break;
                        }
                    }
                    else
                        uiIndex = (byte)cboDataFormat.SelectedIndex;
                    // Bit 0 is written with the code itself for codes 0 and 1, which gives 0 or 1.
                    switch (uiIndex)
                    {
                        case 0x00:
                        case 0x01:
                            ioConfig.SetFFBit(0, uiIndex);
                            ioConfig.SetFFBit(1, 0);
                            break;
                        case 0x02:
                            ioConfig.SetFFBit(0, 0);
                            ioConfig.SetFFBit(1, 1);
                            break;
                        case 0x03:
                            ioConfig.SetFFBit(0, 1);
                            ioConfig.SetFFBit(1, 1);
                            break;
                    }
                }
                else
                {
                    // The local branch mirrors the remote one but takes the protocol from
                    // useProtocol.
                    if (gIO.useProtocol > 0)
                    {
                        switch (cboDataFormat.SelectedIndex)
                        {
                            case 0:
                                uiIndex = 2;
                                break;
                            case 1:
                                uiIndex = 0;
                                break;
                        }
                    }
                    else
                        uiIndex = (byte)cboDataFormat.SelectedIndex;
                    switch (uiIndex)
                    {
                        case 0x00:
                        case 0x01:
                            ioConfig.SetFFBit(0, uiIndex);
                            ioConfig.SetFFBit(1, 0);
                            break;
                        case 0x02:
                            ioConfig.SetFFBit(0, 0);
                            ioConfig.SetFFBit(1, 1);
                            break;
                        case 0x03:
                            ioConfig.SetFFBit(0, 1);
                            ioConfig.SetFFBit(1, 1);
                            break;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// The filter index becomes FF bit 7, so choosing "50Hz" (index 1) sets the bit. Changes
        /// made before activation are ignored.
        /// </summary>
        private void cboInputFilter_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (frmActivated == true && activated == true)
            {
                byte index = (byte)this.cboInputFilter.SelectedIndex;
                ioConfig.SetFFBit(7, index);
            }
        }
        #endregion
		#region --------------------- Windows Code
		/// <summary>
		/// Disposes the designer component container when called from Dispose, then lets the base
		/// form release its own resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        /// <summary>
        /// Builds the tab pages in the order Configuration (0), AI (1), WDT (2), Event Log (3) and
        /// About (4). ConfigID depends on indices 0, 1 and 2 and finds the Event page by the name
        /// "tbEvent".
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UI_RTD));
            this.btnExit = new System.Windows.Forms.Button();
            this.lbDataFormat = new System.Windows.Forms.Label();
            this.cboDataFormat = new System.Windows.Forms.ComboBox();
            this.tbEvent = new System.Windows.Forms.TabPage();
            this.ckLogOption = new System.Windows.Forms.CheckBox();
            this.btnSaveEvent = new System.Windows.Forms.Button();
            this.lstEvent = new System.Windows.Forms.ListBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.cboInputFilter = new System.Windows.Forms.ComboBox();
            this.tbAI = new System.Windows.Forms.TabPage();
            this.lbFilter = new System.Windows.Forms.Label();
            this.lbTypeCode = new System.Windows.Forms.Label();
            this.tabAIRTD = new System.Windows.Forms.TabControl();
            this.tbConfiguration = new System.Windows.Forms.TabPage();
            this.cboSample = new System.Windows.Forms.ComboBox();
            this.lbSample = new System.Windows.Forms.Label();
            this.cboTypeCode = new System.Windows.Forms.ComboBox();
            this.btnSetting = new System.Windows.Forms.Button();
            this.tbWDT = new System.Windows.Forms.TabPage();
            this.tbAbout = new System.Windows.Forms.TabPage();
            this.lstAbout = new System.Windows.Forms.ListBox();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.tbEvent.SuspendLayout();
            this.tabAIRTD.SuspendLayout();
            this.tbConfiguration.SuspendLayout();
            this.tbAbout.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(3, 321);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(74, 24);
            this.btnExit.TabIndex = 55;
            this.btnExit.Text = "Exit";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // lbDataFormat
            // 
            this.lbDataFormat.Location = new System.Drawing.Point(5, 165);
            this.lbDataFormat.Name = "lbDataFormat";
            this.lbDataFormat.Size = new System.Drawing.Size(90, 16);
            this.lbDataFormat.Text = "Data Format";
            // 
            // cboDataFormat
            // 
            this.cboDataFormat.Location = new System.Drawing.Point(127, 160);
            this.cboDataFormat.Name = "cboDataFormat";
            this.cboDataFormat.Size = new System.Drawing.Size(124, 23);
            this.cboDataFormat.TabIndex = 78;
            this.cboDataFormat.SelectedIndexChanged += new System.EventHandler(this.cboDataFormat_SelectedIndexChanged);
            // 
            // tbEvent
            // 
            this.tbEvent.Controls.Add(this.ckLogOption);
            this.tbEvent.Controls.Add(this.btnSaveEvent);
            this.tbEvent.Controls.Add(this.lstEvent);
            this.tbEvent.Controls.Add(this.btnClear);
            this.tbEvent.Location = new System.Drawing.Point(4, 25);
            this.tbEvent.Name = "tbEvent";
            this.tbEvent.Size = new System.Drawing.Size(658, 283);
            this.tbEvent.Text = "Event Log";
            // 
            // ckLogOption
            // 
            this.ckLogOption.Location = new System.Drawing.Point(315, 236);
            this.ckLogOption.Name = "ckLogOption";
            this.ckLogOption.Size = new System.Drawing.Size(147, 15);
            this.ckLogOption.TabIndex = 114;
            this.ckLogOption.Text = "Log All Commands";
            // 
            // btnSaveEvent
            // 
            this.btnSaveEvent.Location = new System.Drawing.Point(3, 234);
            this.btnSaveEvent.Name = "btnSaveEvent";
            this.btnSaveEvent.Size = new System.Drawing.Size(177, 23);
            this.btnSaveEvent.TabIndex = 113;
            this.btnSaveEvent.Text = "Save To path\\Log\\";
            this.btnSaveEvent.Click += new System.EventHandler(this.btnSaveEvent_Click);
            // 
            // lstEvent
            // 
            this.lstEvent.Location = new System.Drawing.Point(3, 3);
            this.lstEvent.Name = "lstEvent";
            this.lstEvent.Size = new System.Drawing.Size(652, 226);
            this.lstEvent.TabIndex = 109;
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(186, 233);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(102, 23);
            this.btnClear.TabIndex = 107;
            this.btnClear.Text = "Clear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // cboInputFilter
            // 
            this.cboInputFilter.Location = new System.Drawing.Point(127, 185);
            this.cboInputFilter.Name = "cboInputFilter";
            this.cboInputFilter.Size = new System.Drawing.Size(124, 23);
            this.cboInputFilter.TabIndex = 72;
            this.cboInputFilter.SelectedIndexChanged += new System.EventHandler(this.cboInputFilter_SelectedIndexChanged);
            // 
            // tbAI
            // 
            this.tbAI.Location = new System.Drawing.Point(4, 25);
            this.tbAI.Name = "tbAI";
            this.tbAI.Size = new System.Drawing.Size(658, 283);
            this.tbAI.Text = "AI";
            // 
            // lbFilter
            // 
            this.lbFilter.Location = new System.Drawing.Point(5, 190);
            this.lbFilter.Name = "lbFilter";
            this.lbFilter.Size = new System.Drawing.Size(67, 16);
            this.lbFilter.Text = "60/50 Hz";
            // 
            // lbTypeCode
            // 
            this.lbTypeCode.Location = new System.Drawing.Point(5, 141);
            this.lbTypeCode.Name = "lbTypeCode";
            this.lbTypeCode.Size = new System.Drawing.Size(76, 16);
            this.lbTypeCode.Text = "Type Code";
            // 
            // tabAIRTD
            // 
            this.tabAIRTD.Controls.Add(this.tbConfiguration);
            this.tabAIRTD.Controls.Add(this.tbAI);
            this.tabAIRTD.Controls.Add(this.tbWDT);
            this.tabAIRTD.Controls.Add(this.tbEvent);
            this.tabAIRTD.Controls.Add(this.tbAbout);
            this.tabAIRTD.Location = new System.Drawing.Point(0, 3);
            this.tabAIRTD.Name = "tabAIRTD";
            this.tabAIRTD.SelectedIndex = 0;
            this.tabAIRTD.Size = new System.Drawing.Size(666, 312);
            this.tabAIRTD.TabIndex = 56;
            // 
            // tbConfiguration
            // 
            this.tbConfiguration.Controls.Add(this.cboSample);
            this.tbConfiguration.Controls.Add(this.lbSample);
            this.tbConfiguration.Controls.Add(this.lbDataFormat);
            this.tbConfiguration.Controls.Add(this.cboDataFormat);
            this.tbConfiguration.Controls.Add(this.lbFilter);
            this.tbConfiguration.Controls.Add(this.cboInputFilter);
            this.tbConfiguration.Controls.Add(this.lbTypeCode);
            this.tbConfiguration.Controls.Add(this.cboTypeCode);
            this.tbConfiguration.Controls.Add(this.btnSetting);
            this.tbConfiguration.Location = new System.Drawing.Point(4, 25);
            this.tbConfiguration.Name = "tbConfiguration";
            this.tbConfiguration.Size = new System.Drawing.Size(658, 283);
            this.tbConfiguration.Text = "Configuration";
            // 
            // cboSample
            // 
            this.cboSample.Items.Add("10Hz");
            this.cboSample.Items.Add("1Hz");
            this.cboSample.Location = new System.Drawing.Point(127, 211);
            this.cboSample.Name = "cboSample";
            this.cboSample.Size = new System.Drawing.Size(124, 23);
            this.cboSample.TabIndex = 103;
            this.cboSample.Visible = false;
            // 
            // lbSample
            // 
            this.lbSample.Location = new System.Drawing.Point(7, 214);
            this.lbSample.Name = "lbSample";
            this.lbSample.Size = new System.Drawing.Size(101, 16);
            this.lbSample.Text = "Sample Rate";
            this.lbSample.Visible = false;
            // 
            // cboTypeCode
            // 
            this.cboTypeCode.Location = new System.Drawing.Point(127, 136);
            this.cboTypeCode.Name = "cboTypeCode";
            this.cboTypeCode.Size = new System.Drawing.Size(124, 23);
            this.cboTypeCode.TabIndex = 69;
            // 
            // btnSetting
            // 
            this.btnSetting.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.btnSetting.Location = new System.Drawing.Point(289, 224);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new System.Drawing.Size(225, 27);
            this.btnSetting.TabIndex = 60;
            this.btnSetting.Text = "Set Module Configurations";
            this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // tbWDT
            // 
            this.tbWDT.Location = new System.Drawing.Point(4, 25);
            this.tbWDT.Name = "tbWDT";
            this.tbWDT.Size = new System.Drawing.Size(658, 283);
            this.tbWDT.Text = "WDT";
            // 
            // tbAbout
            // 
            this.tbAbout.Controls.Add(this.lstAbout);
            this.tbAbout.Location = new System.Drawing.Point(4, 25);
            this.tbAbout.Name = "tbAbout";
            this.tbAbout.Size = new System.Drawing.Size(658, 283);
            this.tbAbout.Text = "About";
            // 
            // lstAbout
            // 
            this.lstAbout.Location = new System.Drawing.Point(11, 8);
            this.lstAbout.Name = "lstAbout";
            this.lstAbout.Size = new System.Drawing.Size(644, 242);
            this.lstAbout.TabIndex = 0;
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 368);
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(669, 24);
            // 
            // UI_RTD
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(669, 392);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.tabAIRTD);
            this.Controls.Add(this.statusBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UI_RTD";
            this.Text = "frmRTD";
            this.Load += new System.EventHandler(this.UI_RTD_Load);
            this.Activated += new System.EventHandler(this.frmRTD_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmRTD_Closing);
            this.tbEvent.ResumeLayout(false);
            this.tabAIRTD.ResumeLayout(false);
            this.tbConfiguration.ResumeLayout(false);
            this.tbAbout.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
	}
}
