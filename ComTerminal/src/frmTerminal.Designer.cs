namespace ComTerminal
{
    partial class frmTerminal
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox txtTerm;
        private System.Windows.Forms.Button btnComScan;
        private System.Windows.Forms.Button btnOpenClose;
        private System.Windows.Forms.Button btnClear;

        private System.Windows.Forms.TextBox txtTX_0;
        private System.Windows.Forms.TextBox txtTX_5;
        private System.Windows.Forms.TextBox txtTX_4;
        private System.Windows.Forms.TextBox txtTX_3;
        private System.Windows.Forms.TextBox txtTX_2;
        private System.Windows.Forms.TextBox txtTX_1;

        private System.Windows.Forms.Label label1;

        private System.Windows.Forms.TabControl tabcTX;
        private System.Windows.Forms.TabPage tabTX1;
        private System.Windows.Forms.TabPage tabTX2;

        private System.Windows.Forms.TextBox txtTX00;
        private System.Windows.Forms.TextBox txtTX01;
        private System.Windows.Forms.TextBox txtTX04;
        private System.Windows.Forms.TextBox txtTX05;
        private System.Windows.Forms.TextBox txtTX03;
        private System.Windows.Forms.TextBox txtTX02;

        private System.Windows.Forms.TabPage tabWDMS;
        private System.Windows.Forms.TabPage tabUtil;
        private System.Windows.Forms.Button btnEspRst;

        private System.Windows.Forms.CheckBox chkRTS;
        private System.Windows.Forms.CheckBox chkDTR;
        private System.Windows.Forms.Button btnRdRtsDtr;

        private System.Windows.Forms.TextBox txtTX11;
        private System.Windows.Forms.TextBox txtTX15;
        private System.Windows.Forms.TextBox txtTX14;
        private System.Windows.Forms.TextBox txtTX13;
        private System.Windows.Forms.TextBox txtTX12;
        private System.Windows.Forms.TextBox txtTX10;

        private System.Windows.Forms.TabPage tabTXA;
        private System.Windows.Forms.TextBox txtTXA0;
        private System.Windows.Forms.TextBox txtTXA1_pace;

        private System.Windows.Forms.CheckBox chkPace;
        private System.Windows.Forms.Button btnOpenTX;
        private System.Windows.Forms.Button btnSaveTX;
        private System.Windows.Forms.Button btnClearTX;
        private System.Windows.Forms.CheckBox chkAddLF;

        private System.Windows.Forms.TextBox txtB0;
        private System.Windows.Forms.Button btnSendB0;
        private System.Windows.Forms.TextBox txtB1;
        private System.Windows.Forms.Button btnSendB1;

        private System.Windows.Forms.TextBox txtBa0;
        private System.Windows.Forms.TextBox txtBa2;
        private System.Windows.Forms.TextBox txtBa1;
        private System.Windows.Forms.TextBox txtBa3;
        private System.Windows.Forms.Button btnSendBx4;
        private System.Windows.Forms.ComboBox cmbCom;
        private System.Windows.Forms.ComboBox cmbBps;
        private System.Windows.Forms.Label lblRate;
        private System.Windows.Forms.TabControl tabcMain;
        private System.Windows.Forms.TabPage tabSerial;
        private System.Windows.Forms.TabPage tabw;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtWifi_TxPort;
        private System.Windows.Forms.TextBox txtWifi_terminal;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtWifi_RxPort;
        private System.Windows.Forms.Button btnWiFi_Connect;
        private System.Windows.Forms.TextBox txtWifi_IP;
        private System.Windows.Forms.ListBox lsbWifi_Avail_IP;
        private System.Windows.Forms.TextBox txtWifi_SSID;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.TextBox txtWifi_BSSID;
        private System.Windows.Forms.TextBox txtWifi_IPlocal;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox txtWifi_IPmask;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.TextBox txtWifi_IPbc;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label lblPCRssi;
        private System.Windows.Forms.TextBox txt_debug;
        private System.Windows.Forms.Button btnWifi_Clear;
        private System.Windows.Forms.Button btnWifi_APscan;
        private System.Windows.Forms.CheckBox chkWifi_LowSpeedOnly;
        private System.Windows.Forms.Button btnSendBx4b;
        private System.Windows.Forms.TextBox txtBa7;
        private System.Windows.Forms.TextBox txtBa5;
        private System.Windows.Forms.TextBox txtBa6;
        private System.Windows.Forms.TextBox txtBa4;
        private System.Windows.Forms.TextBox txtTX09;
        private System.Windows.Forms.TextBox txtTX08;
        private System.Windows.Forms.TextBox txtTX07;
        private System.Windows.Forms.TextBox txtTX06;
        private System.Windows.Forms.TextBox txtTX19;
        private System.Windows.Forms.TextBox txtTX18;
        private System.Windows.Forms.TextBox txtTX17;
        private System.Windows.Forms.TextBox txtTX16;
        private System.Windows.Forms.TabPage tabTXs;
        private System.Windows.Forms.Button btnTXs;
        private System.Windows.Forms.TextBox txtTXs1;
        private System.Windows.Forms.TextBox txtTXs2;
        private System.Windows.Forms.TextBox txtTXs0;
        private System.Windows.Forms.NumericUpDown nudTXsDelay;
        private System.Windows.Forms.Button btnWifi_clearLsb;
        private System.Windows.Forms.CheckBox chkWiFi_autoConnect;
        private System.Windows.Forms.CheckBox chkWiFi_repeatSuppress;
        private System.Windows.Forms.TextBox txtTXs4;
        private System.Windows.Forms.TextBox txtTXs3;
        private System.Windows.Forms.TextBox txtTX_6;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTerminal));
            this.txtTerm = new System.Windows.Forms.TextBox();
            this.btnComScan = new System.Windows.Forms.Button();
            this.btnOpenClose = new System.Windows.Forms.Button();
            this.btnClear = new System.Windows.Forms.Button();
            this.txtTX_0 = new System.Windows.Forms.TextBox();
            this.txtTX_5 = new System.Windows.Forms.TextBox();
            this.txtTX_4 = new System.Windows.Forms.TextBox();
            this.txtTX_3 = new System.Windows.Forms.TextBox();
            this.txtTX_2 = new System.Windows.Forms.TextBox();
            this.txtTX_1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabcTX = new System.Windows.Forms.TabControl();
            this.tabTX1 = new System.Windows.Forms.TabPage();
            this.txtTX09 = new System.Windows.Forms.TextBox();
            this.txtTX08 = new System.Windows.Forms.TextBox();
            this.txtTX07 = new System.Windows.Forms.TextBox();
            this.txtTX06 = new System.Windows.Forms.TextBox();
            this.txtTX01 = new System.Windows.Forms.TextBox();
            this.txtTX04 = new System.Windows.Forms.TextBox();
            this.txtTX05 = new System.Windows.Forms.TextBox();
            this.txtTX03 = new System.Windows.Forms.TextBox();
            this.txtTX02 = new System.Windows.Forms.TextBox();
            this.txtTX00 = new System.Windows.Forms.TextBox();
            this.tabTX2 = new System.Windows.Forms.TabPage();
            this.txtTX19 = new System.Windows.Forms.TextBox();
            this.txtTX18 = new System.Windows.Forms.TextBox();
            this.txtTX17 = new System.Windows.Forms.TextBox();
            this.txtTX16 = new System.Windows.Forms.TextBox();
            this.txtTX11 = new System.Windows.Forms.TextBox();
            this.txtTX15 = new System.Windows.Forms.TextBox();
            this.txtTX14 = new System.Windows.Forms.TextBox();
            this.txtTX13 = new System.Windows.Forms.TextBox();
            this.txtTX12 = new System.Windows.Forms.TextBox();
            this.txtTX10 = new System.Windows.Forms.TextBox();
            this.tabUtil = new System.Windows.Forms.TabPage();
            this.chkAddLF = new System.Windows.Forms.CheckBox();
            this.btnClearTX = new System.Windows.Forms.Button();
            this.btnOpenTX = new System.Windows.Forms.Button();
            this.btnSaveTX = new System.Windows.Forms.Button();
            this.tabTXs = new System.Windows.Forms.TabPage();
            this.txtTXs4 = new System.Windows.Forms.TextBox();
            this.txtTXs3 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.nudTXsDelay = new System.Windows.Forms.NumericUpDown();
            this.btnTXs = new System.Windows.Forms.Button();
            this.txtTXs1 = new System.Windows.Forms.TextBox();
            this.txtTXs2 = new System.Windows.Forms.TextBox();
            this.txtTXs0 = new System.Windows.Forms.TextBox();
            this.tabTXA = new System.Windows.Forms.TabPage();
            this.chkPace = new System.Windows.Forms.CheckBox();
            this.txtTXA0 = new System.Windows.Forms.TextBox();
            this.txtTXA1_pace = new System.Windows.Forms.TextBox();
            this.tabWDMS = new System.Windows.Forms.TabPage();
            this.chkRTS = new System.Windows.Forms.CheckBox();
            this.chkDTR = new System.Windows.Forms.CheckBox();
            this.btnRdRtsDtr = new System.Windows.Forms.Button();
            this.btnEspRst = new System.Windows.Forms.Button();
            this.txtB0 = new System.Windows.Forms.TextBox();
            this.btnSendB0 = new System.Windows.Forms.Button();
            this.txtB1 = new System.Windows.Forms.TextBox();
            this.btnSendB1 = new System.Windows.Forms.Button();
            this.txtBa0 = new System.Windows.Forms.TextBox();
            this.txtBa2 = new System.Windows.Forms.TextBox();
            this.txtBa1 = new System.Windows.Forms.TextBox();
            this.txtBa3 = new System.Windows.Forms.TextBox();
            this.btnSendBx4 = new System.Windows.Forms.Button();
            this.cmbCom = new System.Windows.Forms.ComboBox();
            this.cmbBps = new System.Windows.Forms.ComboBox();
            this.lblRate = new System.Windows.Forms.Label();
            this.tabcMain = new System.Windows.Forms.TabControl();
            this.tabSerial = new System.Windows.Forms.TabPage();
            this.btnTbinTest = new System.Windows.Forms.Button();
            this.btnBin = new System.Windows.Forms.Button();
            this.btnAscii = new System.Windows.Forms.Button();
            this.txtTermBin = new System.Windows.Forms.TextBox();
            this.tabw = new System.Windows.Forms.TabPage();
            this.chkWiFi_repeatSuppress = new System.Windows.Forms.CheckBox();
            this.chkWiFi_autoConnect = new System.Windows.Forms.CheckBox();
            this.btnWifi_clearLsb = new System.Windows.Forms.Button();
            this.chkWifi_LowSpeedOnly = new System.Windows.Forms.CheckBox();
            this.btnWifi_APscan = new System.Windows.Forms.Button();
            this.btnWifi_Clear = new System.Windows.Forms.Button();
            this.lblPCRssi = new System.Windows.Forms.Label();
            this.txtWifi_BSSID = new System.Windows.Forms.TextBox();
            this.txtWifi_IPlocal = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.txtWifi_IPmask = new System.Windows.Forms.TextBox();
            this.label38 = new System.Windows.Forms.Label();
            this.txtWifi_IPbc = new System.Windows.Forms.TextBox();
            this.label36 = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.txtWifi_SSID = new System.Windows.Forms.TextBox();
            this.lsbWifi_Avail_IP = new System.Windows.Forms.ListBox();
            this.btnWiFi_Connect = new System.Windows.Forms.Button();
            this.txtWifi_terminal = new System.Windows.Forms.TextBox();
            this.txt_debug = new System.Windows.Forms.TextBox();
            this.btnSendBx4b = new System.Windows.Forms.Button();
            this.txtBa7 = new System.Windows.Forms.TextBox();
            this.txtBa5 = new System.Windows.Forms.TextBox();
            this.txtBa6 = new System.Windows.Forms.TextBox();
            this.txtBa4 = new System.Windows.Forms.TextBox();
            this.txtTX_6 = new System.Windows.Forms.TextBox();
            this.tabcTX.SuspendLayout();
            this.tabTX1.SuspendLayout();
            this.tabTX2.SuspendLayout();
            this.tabUtil.SuspendLayout();
            this.tabTXs.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTXsDelay)).BeginInit();
            this.tabTXA.SuspendLayout();
            this.tabWDMS.SuspendLayout();
            this.tabcMain.SuspendLayout();
            this.tabSerial.SuspendLayout();
            this.tabw.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtTerm
            // 
            this.txtTerm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTerm.Location = new System.Drawing.Point(10, 266);
            this.txtTerm.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTerm.Multiline = true;
            this.txtTerm.Name = "txtTerm";
            this.txtTerm.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTerm.Size = new System.Drawing.Size(1080, 902);
            this.txtTerm.TabIndex = 0;
            this.txtTerm.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtTerm_KeyPress);
            // 
            // btnComScan
            // 
            this.btnComScan.Location = new System.Drawing.Point(10, 40);
            this.btnComScan.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnComScan.Name = "btnComScan";
            this.btnComScan.Size = new System.Drawing.Size(153, 46);
            this.btnComScan.TabIndex = 1;
            this.btnComScan.Text = "Com Scan";
            this.btnComScan.UseVisualStyleBackColor = true;
            this.btnComScan.Click += new System.EventHandler(this.btnComScan_Click);
            // 
            // btnOpenClose
            // 
            this.btnOpenClose.Location = new System.Drawing.Point(10, 146);
            this.btnOpenClose.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnOpenClose.Name = "btnOpenClose";
            this.btnOpenClose.Size = new System.Drawing.Size(210, 46);
            this.btnOpenClose.TabIndex = 2;
            this.btnOpenClose.Text = "Open/Close";
            this.btnOpenClose.UseVisualStyleBackColor = true;
            this.btnOpenClose.Click += new System.EventHandler(this.btnOpenClose_Click);
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(10, 202);
            this.btnClear.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(153, 46);
            this.btnClear.TabIndex = 4;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // txtTX_0
            // 
            this.txtTX_0.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTX_0.Location = new System.Drawing.Point(1141, 51);
            this.txtTX_0.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX_0.Name = "txtTX_0";
            this.txtTX_0.Size = new System.Drawing.Size(511, 39);
            this.txtTX_0.TabIndex = 5;
            this.txtTX_0.Text = "/idn";
            // 
            // txtTX_5
            // 
            this.txtTX_5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTX_5.Location = new System.Drawing.Point(1139, 315);
            this.txtTX_5.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX_5.Name = "txtTX_5";
            this.txtTX_5.Size = new System.Drawing.Size(511, 39);
            this.txtTX_5.TabIndex = 6;
            this.txtTX_5.Text = "/reboot";
            // 
            // txtTX_4
            // 
            this.txtTX_4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTX_4.Location = new System.Drawing.Point(1141, 262);
            this.txtTX_4.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX_4.Name = "txtTX_4";
            this.txtTX_4.Size = new System.Drawing.Size(511, 39);
            this.txtTX_4.TabIndex = 7;
            this.txtTX_4.Text = "/getCal";
            // 
            // txtTX_3
            // 
            this.txtTX_3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTX_3.Location = new System.Drawing.Point(1141, 210);
            this.txtTX_3.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX_3.Name = "txtTX_3";
            this.txtTX_3.Size = new System.Drawing.Size(511, 39);
            this.txtTX_3.TabIndex = 8;
            this.txtTX_3.Text = "/setConfig";
            // 
            // txtTX_2
            // 
            this.txtTX_2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTX_2.Location = new System.Drawing.Point(1141, 157);
            this.txtTX_2.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX_2.Name = "txtTX_2";
            this.txtTX_2.Size = new System.Drawing.Size(511, 39);
            this.txtTX_2.TabIndex = 9;
            this.txtTX_2.Text = "/T";
            // 
            // txtTX_1
            // 
            this.txtTX_1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTX_1.Location = new System.Drawing.Point(1141, 104);
            this.txtTX_1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX_1.Name = "txtTX_1";
            this.txtTX_1.Size = new System.Drawing.Size(511, 39);
            this.txtTX_1.TabIndex = 10;
            this.txtTX_1.Text = "/getConfig";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(1141, 14);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(508, 32);
            this.label1.TabIndex = 11;
            this.label1.Text = "Enter or <double click> inside textbox to send";
            // 
            // tabcTX
            // 
            this.tabcTX.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tabcTX.Controls.Add(this.tabTX1);
            this.tabcTX.Controls.Add(this.tabTX2);
            this.tabcTX.Controls.Add(this.tabUtil);
            this.tabcTX.Controls.Add(this.tabTXs);
            this.tabcTX.Controls.Add(this.tabTXA);
            this.tabcTX.Controls.Add(this.tabWDMS);
            this.tabcTX.Location = new System.Drawing.Point(1142, 421);
            this.tabcTX.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabcTX.Name = "tabcTX";
            this.tabcTX.SelectedIndex = 0;
            this.tabcTX.Size = new System.Drawing.Size(512, 597);
            this.tabcTX.TabIndex = 12;
            // 
            // tabTX1
            // 
            this.tabTX1.Controls.Add(this.txtTX09);
            this.tabTX1.Controls.Add(this.txtTX08);
            this.tabTX1.Controls.Add(this.txtTX07);
            this.tabTX1.Controls.Add(this.txtTX06);
            this.tabTX1.Controls.Add(this.txtTX01);
            this.tabTX1.Controls.Add(this.txtTX04);
            this.tabTX1.Controls.Add(this.txtTX05);
            this.tabTX1.Controls.Add(this.txtTX03);
            this.tabTX1.Controls.Add(this.txtTX02);
            this.tabTX1.Controls.Add(this.txtTX00);
            this.tabTX1.Location = new System.Drawing.Point(8, 46);
            this.tabTX1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabTX1.Name = "tabTX1";
            this.tabTX1.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabTX1.Size = new System.Drawing.Size(496, 543);
            this.tabTX1.TabIndex = 0;
            this.tabTX1.Text = "TX1";
            this.tabTX1.UseVisualStyleBackColor = true;
            // 
            // txtTX09
            // 
            this.txtTX09.Location = new System.Drawing.Point(5, 485);
            this.txtTX09.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX09.Name = "txtTX09";
            this.txtTX09.Size = new System.Drawing.Size(477, 39);
            this.txtTX09.TabIndex = 9;
            // 
            // txtTX08
            // 
            this.txtTX08.Location = new System.Drawing.Point(10, 432);
            this.txtTX08.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX08.Name = "txtTX08";
            this.txtTX08.Size = new System.Drawing.Size(477, 39);
            this.txtTX08.TabIndex = 8;
            // 
            // txtTX07
            // 
            this.txtTX07.Location = new System.Drawing.Point(10, 379);
            this.txtTX07.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX07.Name = "txtTX07";
            this.txtTX07.Size = new System.Drawing.Size(477, 39);
            this.txtTX07.TabIndex = 7;
            // 
            // txtTX06
            // 
            this.txtTX06.Location = new System.Drawing.Point(10, 326);
            this.txtTX06.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX06.Name = "txtTX06";
            this.txtTX06.Size = new System.Drawing.Size(477, 39);
            this.txtTX06.TabIndex = 6;
            // 
            // txtTX01
            // 
            this.txtTX01.Location = new System.Drawing.Point(10, 62);
            this.txtTX01.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX01.Name = "txtTX01";
            this.txtTX01.Size = new System.Drawing.Size(477, 39);
            this.txtTX01.TabIndex = 5;
            // 
            // txtTX04
            // 
            this.txtTX04.Location = new System.Drawing.Point(5, 221);
            this.txtTX04.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX04.Name = "txtTX04";
            this.txtTX04.Size = new System.Drawing.Size(477, 39);
            this.txtTX04.TabIndex = 4;
            // 
            // txtTX05
            // 
            this.txtTX05.Location = new System.Drawing.Point(10, 274);
            this.txtTX05.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX05.Name = "txtTX05";
            this.txtTX05.Size = new System.Drawing.Size(477, 39);
            this.txtTX05.TabIndex = 3;
            // 
            // txtTX03
            // 
            this.txtTX03.Location = new System.Drawing.Point(5, 168);
            this.txtTX03.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX03.Name = "txtTX03";
            this.txtTX03.Size = new System.Drawing.Size(477, 39);
            this.txtTX03.TabIndex = 2;
            // 
            // txtTX02
            // 
            this.txtTX02.Location = new System.Drawing.Point(5, 115);
            this.txtTX02.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX02.Name = "txtTX02";
            this.txtTX02.Size = new System.Drawing.Size(477, 39);
            this.txtTX02.TabIndex = 1;
            // 
            // txtTX00
            // 
            this.txtTX00.Location = new System.Drawing.Point(5, 10);
            this.txtTX00.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX00.Name = "txtTX00";
            this.txtTX00.Size = new System.Drawing.Size(477, 39);
            this.txtTX00.TabIndex = 0;
            // 
            // tabTX2
            // 
            this.tabTX2.Controls.Add(this.txtTX19);
            this.tabTX2.Controls.Add(this.txtTX18);
            this.tabTX2.Controls.Add(this.txtTX17);
            this.tabTX2.Controls.Add(this.txtTX16);
            this.tabTX2.Controls.Add(this.txtTX11);
            this.tabTX2.Controls.Add(this.txtTX15);
            this.tabTX2.Controls.Add(this.txtTX14);
            this.tabTX2.Controls.Add(this.txtTX13);
            this.tabTX2.Controls.Add(this.txtTX12);
            this.tabTX2.Controls.Add(this.txtTX10);
            this.tabTX2.Location = new System.Drawing.Point(8, 46);
            this.tabTX2.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabTX2.Name = "tabTX2";
            this.tabTX2.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabTX2.Size = new System.Drawing.Size(496, 543);
            this.tabTX2.TabIndex = 1;
            this.tabTX2.Text = "TX2";
            this.tabTX2.UseVisualStyleBackColor = true;
            // 
            // txtTX19
            // 
            this.txtTX19.Location = new System.Drawing.Point(5, 485);
            this.txtTX19.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX19.Name = "txtTX19";
            this.txtTX19.Size = new System.Drawing.Size(477, 39);
            this.txtTX19.TabIndex = 13;
            // 
            // txtTX18
            // 
            this.txtTX18.Location = new System.Drawing.Point(10, 432);
            this.txtTX18.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX18.Name = "txtTX18";
            this.txtTX18.Size = new System.Drawing.Size(477, 39);
            this.txtTX18.TabIndex = 12;
            // 
            // txtTX17
            // 
            this.txtTX17.Location = new System.Drawing.Point(5, 379);
            this.txtTX17.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX17.Name = "txtTX17";
            this.txtTX17.Size = new System.Drawing.Size(477, 39);
            this.txtTX17.TabIndex = 11;
            // 
            // txtTX16
            // 
            this.txtTX16.Location = new System.Drawing.Point(5, 326);
            this.txtTX16.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX16.Name = "txtTX16";
            this.txtTX16.Size = new System.Drawing.Size(477, 39);
            this.txtTX16.TabIndex = 10;
            // 
            // txtTX11
            // 
            this.txtTX11.Location = new System.Drawing.Point(5, 62);
            this.txtTX11.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX11.Name = "txtTX11";
            this.txtTX11.Size = new System.Drawing.Size(477, 39);
            this.txtTX11.TabIndex = 9;
            // 
            // txtTX15
            // 
            this.txtTX15.Location = new System.Drawing.Point(5, 274);
            this.txtTX15.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX15.Name = "txtTX15";
            this.txtTX15.Size = new System.Drawing.Size(477, 39);
            this.txtTX15.TabIndex = 8;
            // 
            // txtTX14
            // 
            this.txtTX14.Location = new System.Drawing.Point(5, 221);
            this.txtTX14.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX14.Name = "txtTX14";
            this.txtTX14.Size = new System.Drawing.Size(477, 39);
            this.txtTX14.TabIndex = 7;
            // 
            // txtTX13
            // 
            this.txtTX13.Location = new System.Drawing.Point(5, 168);
            this.txtTX13.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX13.Name = "txtTX13";
            this.txtTX13.Size = new System.Drawing.Size(477, 39);
            this.txtTX13.TabIndex = 6;
            // 
            // txtTX12
            // 
            this.txtTX12.Location = new System.Drawing.Point(5, 115);
            this.txtTX12.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX12.Name = "txtTX12";
            this.txtTX12.Size = new System.Drawing.Size(477, 39);
            this.txtTX12.TabIndex = 5;
            // 
            // txtTX10
            // 
            this.txtTX10.Location = new System.Drawing.Point(5, 10);
            this.txtTX10.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX10.Name = "txtTX10";
            this.txtTX10.Size = new System.Drawing.Size(477, 39);
            this.txtTX10.TabIndex = 4;
            // 
            // tabUtil
            // 
            this.tabUtil.Controls.Add(this.chkAddLF);
            this.tabUtil.Controls.Add(this.btnClearTX);
            this.tabUtil.Controls.Add(this.btnOpenTX);
            this.tabUtil.Controls.Add(this.btnSaveTX);
            this.tabUtil.Location = new System.Drawing.Point(8, 46);
            this.tabUtil.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabUtil.Name = "tabUtil";
            this.tabUtil.Size = new System.Drawing.Size(496, 543);
            this.tabUtil.TabIndex = 2;
            this.tabUtil.Text = "Util";
            this.tabUtil.UseVisualStyleBackColor = true;
            // 
            // chkAddLF
            // 
            this.chkAddLF.AutoSize = true;
            this.chkAddLF.Checked = true;
            this.chkAddLF.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAddLF.Location = new System.Drawing.Point(341, 170);
            this.chkAddLF.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.chkAddLF.Name = "chkAddLF";
            this.chkAddLF.Size = new System.Drawing.Size(119, 36);
            this.chkAddLF.TabIndex = 3;
            this.chkAddLF.Text = "Add LF";
            this.chkAddLF.UseVisualStyleBackColor = true;
            // 
            // btnClearTX
            // 
            this.btnClearTX.Location = new System.Drawing.Point(5, 170);
            this.btnClearTX.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnClearTX.Name = "btnClearTX";
            this.btnClearTX.Size = new System.Drawing.Size(153, 46);
            this.btnClearTX.TabIndex = 2;
            this.btnClearTX.Text = "Clear TX";
            this.btnClearTX.UseVisualStyleBackColor = true;
            this.btnClearTX.Click += new System.EventHandler(this.btnClearTX_Click);
            // 
            // btnOpenTX
            // 
            this.btnOpenTX.Location = new System.Drawing.Point(5, 45);
            this.btnOpenTX.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnOpenTX.Name = "btnOpenTX";
            this.btnOpenTX.Size = new System.Drawing.Size(153, 46);
            this.btnOpenTX.TabIndex = 1;
            this.btnOpenTX.Text = "Open TX";
            this.btnOpenTX.UseVisualStyleBackColor = true;
            this.btnOpenTX.Click += new System.EventHandler(this.btnOpenTX_Click);
            // 
            // btnSaveTX
            // 
            this.btnSaveTX.Location = new System.Drawing.Point(341, 45);
            this.btnSaveTX.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnSaveTX.Name = "btnSaveTX";
            this.btnSaveTX.Size = new System.Drawing.Size(153, 46);
            this.btnSaveTX.TabIndex = 0;
            this.btnSaveTX.Text = "Save TX";
            this.btnSaveTX.UseVisualStyleBackColor = true;
            this.btnSaveTX.Click += new System.EventHandler(this.btnSaveTX_Click);
            // 
            // tabTXs
            // 
            this.tabTXs.Controls.Add(this.txtTXs4);
            this.tabTXs.Controls.Add(this.txtTXs3);
            this.tabTXs.Controls.Add(this.label2);
            this.tabTXs.Controls.Add(this.nudTXsDelay);
            this.tabTXs.Controls.Add(this.btnTXs);
            this.tabTXs.Controls.Add(this.txtTXs1);
            this.tabTXs.Controls.Add(this.txtTXs2);
            this.tabTXs.Controls.Add(this.txtTXs0);
            this.tabTXs.Location = new System.Drawing.Point(8, 46);
            this.tabTXs.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabTXs.Name = "tabTXs";
            this.tabTXs.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabTXs.Size = new System.Drawing.Size(496, 543);
            this.tabTXs.TabIndex = 5;
            this.tabTXs.Text = "TXs";
            this.tabTXs.UseVisualStyleBackColor = true;
            // 
            // txtTXs4
            // 
            this.txtTXs4.Location = new System.Drawing.Point(5, 221);
            this.txtTXs4.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTXs4.Name = "txtTXs4";
            this.txtTXs4.Size = new System.Drawing.Size(477, 39);
            this.txtTXs4.TabIndex = 17;
            // 
            // txtTXs3
            // 
            this.txtTXs3.Location = new System.Drawing.Point(10, 168);
            this.txtTXs3.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTXs3.Name = "txtTXs3";
            this.txtTXs3.Size = new System.Drawing.Size(477, 39);
            this.txtTXs3.TabIndex = 16;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(346, 458);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(112, 32);
            this.label2.TabIndex = 15;
            this.label2.Text = "delay mS";
            // 
            // nudTXsDelay
            // 
            this.nudTXsDelay.Location = new System.Drawing.Point(346, 410);
            this.nudTXsDelay.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.nudTXsDelay.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudTXsDelay.Name = "nudTXsDelay";
            this.nudTXsDelay.Size = new System.Drawing.Size(128, 39);
            this.nudTXsDelay.TabIndex = 14;
            this.nudTXsDelay.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // btnTXs
            // 
            this.btnTXs.Location = new System.Drawing.Point(10, 406);
            this.btnTXs.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnTXs.Name = "btnTXs";
            this.btnTXs.Size = new System.Drawing.Size(309, 46);
            this.btnTXs.TabIndex = 13;
            this.btnTXs.Text = "Send Sequence";
            this.btnTXs.UseVisualStyleBackColor = true;
            this.btnTXs.Click += new System.EventHandler(this.btnTXs_Click);
            // 
            // txtTXs1
            // 
            this.txtTXs1.Location = new System.Drawing.Point(10, 62);
            this.txtTXs1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTXs1.Name = "txtTXs1";
            this.txtTXs1.Size = new System.Drawing.Size(477, 39);
            this.txtTXs1.TabIndex = 12;
            // 
            // txtTXs2
            // 
            this.txtTXs2.Location = new System.Drawing.Point(10, 115);
            this.txtTXs2.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTXs2.Name = "txtTXs2";
            this.txtTXs2.Size = new System.Drawing.Size(477, 39);
            this.txtTXs2.TabIndex = 11;
            // 
            // txtTXs0
            // 
            this.txtTXs0.Location = new System.Drawing.Point(10, 10);
            this.txtTXs0.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTXs0.Name = "txtTXs0";
            this.txtTXs0.Size = new System.Drawing.Size(477, 39);
            this.txtTXs0.TabIndex = 10;
            // 
            // tabTXA
            // 
            this.tabTXA.Controls.Add(this.chkPace);
            this.tabTXA.Controls.Add(this.txtTXA0);
            this.tabTXA.Controls.Add(this.txtTXA1_pace);
            this.tabTXA.Location = new System.Drawing.Point(8, 46);
            this.tabTXA.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabTXA.Name = "tabTXA";
            this.tabTXA.Size = new System.Drawing.Size(496, 543);
            this.tabTXA.TabIndex = 4;
            this.tabTXA.Text = "TXA";
            this.tabTXA.UseVisualStyleBackColor = true;
            // 
            // chkPace
            // 
            this.chkPace.AutoSize = true;
            this.chkPace.Location = new System.Drawing.Point(5, 280);
            this.chkPace.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.chkPace.Name = "chkPace";
            this.chkPace.Size = new System.Drawing.Size(159, 36);
            this.chkPace.TabIndex = 2;
            this.chkPace.Text = "Pace (1ms)";
            this.chkPace.UseVisualStyleBackColor = true;
            // 
            // txtTXA0
            // 
            this.txtTXA0.Location = new System.Drawing.Point(5, 5);
            this.txtTXA0.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTXA0.Name = "txtTXA0";
            this.txtTXA0.Size = new System.Drawing.Size(487, 39);
            this.txtTXA0.TabIndex = 1;
            // 
            // txtTXA1_pace
            // 
            this.txtTXA1_pace.Location = new System.Drawing.Point(5, 58);
            this.txtTXA1_pace.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTXA1_pace.Multiline = true;
            this.txtTXA1_pace.Name = "txtTXA1_pace";
            this.txtTXA1_pace.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTXA1_pace.Size = new System.Drawing.Size(487, 210);
            this.txtTXA1_pace.TabIndex = 0;
            // 
            // tabWDMS
            // 
            this.tabWDMS.Controls.Add(this.chkRTS);
            this.tabWDMS.Controls.Add(this.chkDTR);
            this.tabWDMS.Controls.Add(this.btnRdRtsDtr);
            this.tabWDMS.Controls.Add(this.btnEspRst);
            this.tabWDMS.Location = new System.Drawing.Point(8, 46);
            this.tabWDMS.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabWDMS.Name = "tabWDMS";
            this.tabWDMS.Size = new System.Drawing.Size(496, 543);
            this.tabWDMS.TabIndex = 3;
            this.tabWDMS.Text = "wDMS";
            this.tabWDMS.UseVisualStyleBackColor = true;
            // 
            // chkRTS
            // 
            this.chkRTS.AutoSize = true;
            this.chkRTS.Location = new System.Drawing.Point(353, 101);
            this.chkRTS.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.chkRTS.Name = "chkRTS";
            this.chkRTS.Size = new System.Drawing.Size(85, 36);
            this.chkRTS.TabIndex = 3;
            this.chkRTS.Text = "RTS";
            this.chkRTS.UseVisualStyleBackColor = true;
            this.chkRTS.CheckedChanged += new System.EventHandler(this.chkRTS_CheckedChanged);
            // 
            // chkDTR
            // 
            this.chkDTR.AutoSize = true;
            this.chkDTR.Location = new System.Drawing.Point(249, 101);
            this.chkDTR.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.chkDTR.Name = "chkDTR";
            this.chkDTR.Size = new System.Drawing.Size(89, 36);
            this.chkDTR.TabIndex = 2;
            this.chkDTR.Text = "DTR";
            this.chkDTR.UseVisualStyleBackColor = true;
            this.chkDTR.CheckedChanged += new System.EventHandler(this.chkDTR_CheckedChanged);
            // 
            // btnRdRtsDtr
            // 
            this.btnRdRtsDtr.Location = new System.Drawing.Point(5, 96);
            this.btnRdRtsDtr.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnRdRtsDtr.Name = "btnRdRtsDtr";
            this.btnRdRtsDtr.Size = new System.Drawing.Size(234, 46);
            this.btnRdRtsDtr.TabIndex = 1;
            this.btnRdRtsDtr.Text = "Read RTS DTR";
            this.btnRdRtsDtr.UseVisualStyleBackColor = true;
            this.btnRdRtsDtr.Click += new System.EventHandler(this.btnRdRtsDtr_Click);
            // 
            // btnEspRst
            // 
            this.btnEspRst.Location = new System.Drawing.Point(5, 40);
            this.btnEspRst.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnEspRst.Name = "btnEspRst";
            this.btnEspRst.Size = new System.Drawing.Size(234, 46);
            this.btnEspRst.TabIndex = 0;
            this.btnEspRst.Text = "wDMS Reset";
            this.btnEspRst.UseVisualStyleBackColor = true;
            this.btnEspRst.Click += new System.EventHandler(this.btnEspRst_Click);
            // 
            // txtB0
            // 
            this.txtB0.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtB0.Location = new System.Drawing.Point(1147, 1054);
            this.txtB0.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtB0.Name = "txtB0";
            this.txtB0.Size = new System.Drawing.Size(74, 39);
            this.txtB0.TabIndex = 13;
            this.txtB0.Text = "0";
            this.txtB0.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnSendB0
            // 
            this.btnSendB0.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSendB0.Location = new System.Drawing.Point(1219, 1053);
            this.btnSendB0.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnSendB0.Name = "btnSendB0";
            this.btnSendB0.Size = new System.Drawing.Size(153, 46);
            this.btnSendB0.TabIndex = 14;
            this.btnSendB0.Text = "Send Byte";
            this.btnSendB0.UseVisualStyleBackColor = true;
            this.btnSendB0.Click += new System.EventHandler(this.btnSendB0_Click);
            // 
            // txtB1
            // 
            this.txtB1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtB1.Location = new System.Drawing.Point(1407, 1058);
            this.txtB1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtB1.Name = "txtB1";
            this.txtB1.Size = new System.Drawing.Size(74, 39);
            this.txtB1.TabIndex = 15;
            this.txtB1.Text = "0";
            this.txtB1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnSendB1
            // 
            this.btnSendB1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSendB1.Location = new System.Drawing.Point(1493, 1054);
            this.btnSendB1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnSendB1.Name = "btnSendB1";
            this.btnSendB1.Size = new System.Drawing.Size(153, 46);
            this.btnSendB1.TabIndex = 16;
            this.btnSendB1.Text = "Send Byte";
            this.btnSendB1.UseVisualStyleBackColor = true;
            this.btnSendB1.Click += new System.EventHandler(this.btnSendB1_Click);
            // 
            // txtBa0
            // 
            this.txtBa0.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBa0.Location = new System.Drawing.Point(1157, 1114);
            this.txtBa0.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtBa0.Name = "txtBa0";
            this.txtBa0.Size = new System.Drawing.Size(58, 39);
            this.txtBa0.TabIndex = 17;
            this.txtBa0.Text = "0";
            this.txtBa0.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtBa2
            // 
            this.txtBa2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBa2.Location = new System.Drawing.Point(1297, 1114);
            this.txtBa2.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtBa2.Name = "txtBa2";
            this.txtBa2.Size = new System.Drawing.Size(58, 39);
            this.txtBa2.TabIndex = 18;
            this.txtBa2.Text = "0";
            this.txtBa2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtBa1
            // 
            this.txtBa1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBa1.Location = new System.Drawing.Point(1227, 1114);
            this.txtBa1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtBa1.Name = "txtBa1";
            this.txtBa1.Size = new System.Drawing.Size(58, 39);
            this.txtBa1.TabIndex = 19;
            this.txtBa1.Text = "0";
            this.txtBa1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtBa3
            // 
            this.txtBa3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBa3.Location = new System.Drawing.Point(1367, 1114);
            this.txtBa3.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtBa3.Name = "txtBa3";
            this.txtBa3.Size = new System.Drawing.Size(58, 39);
            this.txtBa3.TabIndex = 20;
            this.txtBa3.Text = "0";
            this.txtBa3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnSendBx4
            // 
            this.btnSendBx4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSendBx4.Location = new System.Drawing.Point(1446, 1110);
            this.btnSendBx4.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnSendBx4.Name = "btnSendBx4";
            this.btnSendBx4.Size = new System.Drawing.Size(195, 46);
            this.btnSendBx4.TabIndex = 21;
            this.btnSendBx4.Text = "Send Bytex4";
            this.btnSendBx4.UseVisualStyleBackColor = true;
            this.btnSendBx4.Click += new System.EventHandler(this.btnSendBx4_Click);
            // 
            // cmbCom
            // 
            this.cmbCom.FormattingEnabled = true;
            this.cmbCom.Location = new System.Drawing.Point(172, 45);
            this.cmbCom.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.cmbCom.Name = "cmbCom";
            this.cmbCom.Size = new System.Drawing.Size(552, 40);
            this.cmbCom.TabIndex = 22;
            // 
            // cmbBps
            // 
            this.cmbBps.FormattingEnabled = true;
            this.cmbBps.Items.AddRange(new object[] {
            "9600",
            "19200",
            "38400",
            "57600",
            "62500",
            "115200",
            "125000",
            "200000",
            "250000",
            "1000000"});
            this.cmbBps.Location = new System.Drawing.Point(172, 91);
            this.cmbBps.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.cmbBps.Name = "cmbBps";
            this.cmbBps.Size = new System.Drawing.Size(243, 40);
            this.cmbBps.TabIndex = 23;
            // 
            // lblRate
            // 
            this.lblRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRate.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRate.Location = new System.Drawing.Point(583, 99);
            this.lblRate.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblRate.Name = "lblRate";
            this.lblRate.Size = new System.Drawing.Size(509, 149);
            this.lblRate.TabIndex = 25;
            this.lblRate.Text = "Rate: 0 L/s 0 C/s\r\nTotal: 123 Lines 123 Chars";
            // 
            // tabcMain
            // 
            this.tabcMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabcMain.Controls.Add(this.tabSerial);
            this.tabcMain.Controls.Add(this.tabw);
            this.tabcMain.Location = new System.Drawing.Point(20, 19);
            this.tabcMain.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabcMain.Multiline = true;
            this.tabcMain.Name = "tabcMain";
            this.tabcMain.SelectedIndex = 0;
            this.tabcMain.Size = new System.Drawing.Size(1110, 1227);
            this.tabcMain.TabIndex = 26;
            // 
            // tabSerial
            // 
            this.tabSerial.Controls.Add(this.btnTbinTest);
            this.tabSerial.Controls.Add(this.btnBin);
            this.tabSerial.Controls.Add(this.btnAscii);
            this.tabSerial.Controls.Add(this.lblRate);
            this.tabSerial.Controls.Add(this.btnComScan);
            this.tabSerial.Controls.Add(this.cmbBps);
            this.tabSerial.Controls.Add(this.btnOpenClose);
            this.tabSerial.Controls.Add(this.cmbCom);
            this.tabSerial.Controls.Add(this.btnClear);
            this.tabSerial.Controls.Add(this.txtTerm);
            this.tabSerial.Controls.Add(this.txtTermBin);
            this.tabSerial.Location = new System.Drawing.Point(8, 46);
            this.tabSerial.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabSerial.Name = "tabSerial";
            this.tabSerial.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabSerial.Size = new System.Drawing.Size(1094, 1173);
            this.tabSerial.TabIndex = 0;
            this.tabSerial.Text = "Serial";
            this.tabSerial.UseVisualStyleBackColor = true;
            // 
            // btnTbinTest
            // 
            this.btnTbinTest.Location = new System.Drawing.Point(444, 99);
            this.btnTbinTest.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnTbinTest.Name = "btnTbinTest";
            this.btnTbinTest.Size = new System.Drawing.Size(124, 46);
            this.btnTbinTest.TabIndex = 29;
            this.btnTbinTest.Text = "TbinTest";
            this.btnTbinTest.UseVisualStyleBackColor = true;
            this.btnTbinTest.Click += new System.EventHandler(this.btnTbinTest_Click);
            // 
            // btnBin
            // 
            this.btnBin.Location = new System.Drawing.Point(414, 210);
            this.btnBin.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnBin.Name = "btnBin";
            this.btnBin.Size = new System.Drawing.Size(153, 46);
            this.btnBin.TabIndex = 28;
            this.btnBin.Text = "Bin";
            this.btnBin.UseVisualStyleBackColor = true;
            this.btnBin.Click += new System.EventHandler(this.btnBin_Click);
            // 
            // btnAscii
            // 
            this.btnAscii.Location = new System.Drawing.Point(250, 210);
            this.btnAscii.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnAscii.Name = "btnAscii";
            this.btnAscii.Size = new System.Drawing.Size(153, 46);
            this.btnAscii.TabIndex = 27;
            this.btnAscii.Text = "ASCII";
            this.btnAscii.UseVisualStyleBackColor = true;
            this.btnAscii.Click += new System.EventHandler(this.btnAscii_Click);
            // 
            // txtTermBin
            // 
            this.txtTermBin.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTermBin.Location = new System.Drawing.Point(10, 266);
            this.txtTermBin.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTermBin.Multiline = true;
            this.txtTermBin.Name = "txtTermBin";
            this.txtTermBin.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTermBin.Size = new System.Drawing.Size(1073, 897);
            this.txtTermBin.TabIndex = 26;
            // 
            // tabw
            // 
            this.tabw.Controls.Add(this.chkWiFi_repeatSuppress);
            this.tabw.Controls.Add(this.chkWiFi_autoConnect);
            this.tabw.Controls.Add(this.btnWifi_clearLsb);
            this.tabw.Controls.Add(this.chkWifi_LowSpeedOnly);
            this.tabw.Controls.Add(this.btnWifi_APscan);
            this.tabw.Controls.Add(this.btnWifi_Clear);
            this.tabw.Controls.Add(this.lblPCRssi);
            this.tabw.Controls.Add(this.txtWifi_BSSID);
            this.tabw.Controls.Add(this.txtWifi_IPlocal);
            this.tabw.Controls.Add(this.label12);
            this.tabw.Controls.Add(this.txtWifi_IPmask);
            this.tabw.Controls.Add(this.label38);
            this.tabw.Controls.Add(this.txtWifi_IPbc);
            this.tabw.Controls.Add(this.label36);
            this.tabw.Controls.Add(this.label34);
            this.tabw.Controls.Add(this.label35);
            this.tabw.Controls.Add(this.txtWifi_SSID);
            this.tabw.Controls.Add(this.lsbWifi_Avail_IP);
            this.tabw.Controls.Add(this.btnWiFi_Connect);
            this.tabw.Controls.Add(this.txtWifi_terminal);
            this.tabw.Location = new System.Drawing.Point(8, 46);
            this.tabw.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabw.Name = "tabw";
            this.tabw.Padding = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.tabw.Size = new System.Drawing.Size(1094, 1173);
            this.tabw.TabIndex = 1;
            this.tabw.Text = "wDMS";
            this.tabw.UseVisualStyleBackColor = true;
            // 
            // chkWiFi_repeatSuppress
            // 
            this.chkWiFi_repeatSuppress.AutoSize = true;
            this.chkWiFi_repeatSuppress.Checked = true;
            this.chkWiFi_repeatSuppress.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkWiFi_repeatSuppress.Location = new System.Drawing.Point(635, 301);
            this.chkWiFi_repeatSuppress.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.chkWiFi_repeatSuppress.Name = "chkWiFi_repeatSuppress";
            this.chkWiFi_repeatSuppress.Size = new System.Drawing.Size(222, 36);
            this.chkWiFi_repeatSuppress.TabIndex = 82;
            this.chkWiFi_repeatSuppress.Text = "Repeat Suppress";
            this.chkWiFi_repeatSuppress.UseVisualStyleBackColor = true;
            // 
            // chkWiFi_autoConnect
            // 
            this.chkWiFi_autoConnect.AutoSize = true;
            this.chkWiFi_autoConnect.Checked = true;
            this.chkWiFi_autoConnect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkWiFi_autoConnect.Location = new System.Drawing.Point(635, 253);
            this.chkWiFi_autoConnect.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.chkWiFi_autoConnect.Name = "chkWiFi_autoConnect";
            this.chkWiFi_autoConnect.Size = new System.Drawing.Size(193, 36);
            this.chkWiFi_autoConnect.TabIndex = 81;
            this.chkWiFi_autoConnect.Text = "Auto Connect";
            this.chkWiFi_autoConnect.UseVisualStyleBackColor = true;
            // 
            // btnWifi_clearLsb
            // 
            this.btnWifi_clearLsb.Location = new System.Drawing.Point(900, 253);
            this.btnWifi_clearLsb.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnWifi_clearLsb.Name = "btnWifi_clearLsb";
            this.btnWifi_clearLsb.Size = new System.Drawing.Size(153, 46);
            this.btnWifi_clearLsb.TabIndex = 80;
            this.btnWifi_clearLsb.Text = "Clear";
            this.btnWifi_clearLsb.UseVisualStyleBackColor = true;
            this.btnWifi_clearLsb.Click += new System.EventHandler(this.btnWifi_clearLsb_Click);
            // 
            // chkWifi_LowSpeedOnly
            // 
            this.chkWifi_LowSpeedOnly.AutoSize = true;
            this.chkWifi_LowSpeedOnly.Checked = true;
            this.chkWifi_LowSpeedOnly.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkWifi_LowSpeedOnly.Location = new System.Drawing.Point(356, 30);
            this.chkWifi_LowSpeedOnly.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.chkWifi_LowSpeedOnly.Name = "chkWifi_LowSpeedOnly";
            this.chkWifi_LowSpeedOnly.Size = new System.Drawing.Size(130, 36);
            this.chkWifi_LowSpeedOnly.TabIndex = 79;
            this.chkWifi_LowSpeedOnly.Text = "2.4 only";
            this.chkWifi_LowSpeedOnly.UseVisualStyleBackColor = true;
            // 
            // btnWifi_APscan
            // 
            this.btnWifi_APscan.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnWifi_APscan.Location = new System.Drawing.Point(10, 11);
            this.btnWifi_APscan.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.btnWifi_APscan.Name = "btnWifi_APscan";
            this.btnWifi_APscan.Size = new System.Drawing.Size(336, 72);
            this.btnWifi_APscan.TabIndex = 78;
            this.btnWifi_APscan.Text = "WiFi AP Scan";
            this.btnWifi_APscan.UseVisualStyleBackColor = true;
            this.btnWifi_APscan.Click += new System.EventHandler(this.btnWifi_APscan_Click);
            // 
            // btnWifi_Clear
            // 
            this.btnWifi_Clear.Location = new System.Drawing.Point(889, 510);
            this.btnWifi_Clear.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnWifi_Clear.Name = "btnWifi_Clear";
            this.btnWifi_Clear.Size = new System.Drawing.Size(153, 46);
            this.btnWifi_Clear.TabIndex = 77;
            this.btnWifi_Clear.Text = "Clear";
            this.btnWifi_Clear.UseVisualStyleBackColor = true;
            this.btnWifi_Clear.Click += new System.EventHandler(this.btnWifi_Clear_Click);
            // 
            // lblPCRssi
            // 
            this.lblPCRssi.AutoSize = true;
            this.lblPCRssi.Location = new System.Drawing.Point(356, 136);
            this.lblPCRssi.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lblPCRssi.Name = "lblPCRssi";
            this.lblPCRssi.Size = new System.Drawing.Size(60, 32);
            this.lblPCRssi.TabIndex = 75;
            this.lblPCRssi.Text = "RSSI";
            // 
            // txtWifi_BSSID
            // 
            this.txtWifi_BSSID.Font = new System.Drawing.Font("Consolas", 12F);
            this.txtWifi_BSSID.Location = new System.Drawing.Point(232, 507);
            this.txtWifi_BSSID.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.txtWifi_BSSID.Name = "txtWifi_BSSID";
            this.txtWifi_BSSID.Size = new System.Drawing.Size(391, 45);
            this.txtWifi_BSSID.TabIndex = 69;
            // 
            // txtWifi_IPlocal
            // 
            this.txtWifi_IPlocal.Font = new System.Drawing.Font("Consolas", 12F);
            this.txtWifi_IPlocal.Location = new System.Drawing.Point(228, 258);
            this.txtWifi_IPlocal.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.txtWifi_IPlocal.Name = "txtWifi_IPlocal";
            this.txtWifi_IPlocal.Size = new System.Drawing.Size(396, 45);
            this.txtWifi_IPlocal.TabIndex = 67;
            // 
            // label12
            // 
            this.label12.BackColor = System.Drawing.Color.Transparent;
            this.label12.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label12.Font = new System.Drawing.Font("Consolas", 12F);
            this.label12.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label12.Location = new System.Drawing.Point(84, 262);
            this.label12.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(132, 35);
            this.label12.TabIndex = 74;
            this.label12.Text = "Local";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtWifi_IPmask
            // 
            this.txtWifi_IPmask.Font = new System.Drawing.Font("Consolas", 12F);
            this.txtWifi_IPmask.Location = new System.Drawing.Point(232, 320);
            this.txtWifi_IPmask.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.txtWifi_IPmask.Name = "txtWifi_IPmask";
            this.txtWifi_IPmask.Size = new System.Drawing.Size(391, 45);
            this.txtWifi_IPmask.TabIndex = 68;
            // 
            // label38
            // 
            this.label38.BackColor = System.Drawing.Color.Transparent;
            this.label38.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label38.Font = new System.Drawing.Font("Consolas", 12F);
            this.label38.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label38.Location = new System.Drawing.Point(84, 325);
            this.label38.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(132, 35);
            this.label38.TabIndex = 73;
            this.label38.Text = "Mask";
            this.label38.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtWifi_IPbc
            // 
            this.txtWifi_IPbc.Font = new System.Drawing.Font("Consolas", 12F);
            this.txtWifi_IPbc.Location = new System.Drawing.Point(232, 382);
            this.txtWifi_IPbc.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.txtWifi_IPbc.Name = "txtWifi_IPbc";
            this.txtWifi_IPbc.Size = new System.Drawing.Size(391, 45);
            this.txtWifi_IPbc.TabIndex = 70;
            // 
            // label36
            // 
            this.label36.BackColor = System.Drawing.Color.Transparent;
            this.label36.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label36.Font = new System.Drawing.Font("Consolas", 12F);
            this.label36.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label36.Location = new System.Drawing.Point(-11, 384);
            this.label36.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(228, 42);
            this.label36.TabIndex = 72;
            this.label36.Text = "Broadcast";
            this.label36.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label34
            // 
            this.label34.BackColor = System.Drawing.Color.Transparent;
            this.label34.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label34.Font = new System.Drawing.Font("Consolas", 12F);
            this.label34.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label34.Location = new System.Drawing.Point(84, 512);
            this.label34.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(132, 35);
            this.label34.TabIndex = 71;
            this.label34.Text = "BSSID";
            this.label34.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label35
            // 
            this.label35.BackColor = System.Drawing.Color.Transparent;
            this.label35.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.label35.Font = new System.Drawing.Font("Consolas", 12F);
            this.label35.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label35.Location = new System.Drawing.Point(84, 450);
            this.label35.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(132, 35);
            this.label35.TabIndex = 63;
            this.label35.Text = "SSID";
            this.label35.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtWifi_SSID
            // 
            this.txtWifi_SSID.Font = new System.Drawing.Font("Consolas", 12F);
            this.txtWifi_SSID.Location = new System.Drawing.Point(232, 445);
            this.txtWifi_SSID.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.txtWifi_SSID.Name = "txtWifi_SSID";
            this.txtWifi_SSID.Size = new System.Drawing.Size(651, 45);
            this.txtWifi_SSID.TabIndex = 40;
            // 
            // lsbWifi_Avail_IP
            // 
            this.lsbWifi_Avail_IP.FormattingEnabled = true;
            this.lsbWifi_Avail_IP.Location = new System.Drawing.Point(540, 11);
            this.lsbWifi_Avail_IP.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.lsbWifi_Avail_IP.Name = "lsbWifi_Avail_IP";
            this.lsbWifi_Avail_IP.ScrollAlwaysVisible = true;
            this.lsbWifi_Avail_IP.Size = new System.Drawing.Size(511, 228);
            this.lsbWifi_Avail_IP.TabIndex = 38;
            // 
            // btnWiFi_Connect
            // 
            this.btnWiFi_Connect.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnWiFi_Connect.Location = new System.Drawing.Point(10, 96);
            this.btnWiFi_Connect.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.btnWiFi_Connect.Name = "btnWiFi_Connect";
            this.btnWiFi_Connect.Size = new System.Drawing.Size(336, 72);
            this.btnWiFi_Connect.TabIndex = 24;
            this.btnWiFi_Connect.Text = "WiFi Connect";
            this.btnWiFi_Connect.UseVisualStyleBackColor = true;
            this.btnWiFi_Connect.Click += new System.EventHandler(this.btnWiFi_ScanStart_Click);
            // 
            // txtWifi_terminal
            // 
            this.txtWifi_terminal.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtWifi_terminal.Location = new System.Drawing.Point(10, 568);
            this.txtWifi_terminal.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtWifi_terminal.Multiline = true;
            this.txtWifi_terminal.Name = "txtWifi_terminal";
            this.txtWifi_terminal.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtWifi_terminal.Size = new System.Drawing.Size(1075, 559);
            this.txtWifi_terminal.TabIndex = 0;
            // 
            // txt_debug
            // 
            this.txt_debug.Location = new System.Drawing.Point(1147, 1221);
            this.txt_debug.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txt_debug.Name = "txt_debug";
            this.txt_debug.Size = new System.Drawing.Size(376, 39);
            this.txt_debug.TabIndex = 76;
            // 
            // btnSendBx4b
            // 
            this.btnSendBx4b.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSendBx4b.Location = new System.Drawing.Point(1446, 1166);
            this.btnSendBx4b.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.btnSendBx4b.Name = "btnSendBx4b";
            this.btnSendBx4b.Size = new System.Drawing.Size(195, 46);
            this.btnSendBx4b.TabIndex = 81;
            this.btnSendBx4b.Text = "Send Bytex4";
            this.btnSendBx4b.UseVisualStyleBackColor = true;
            this.btnSendBx4b.Click += new System.EventHandler(this.btnSendBx4b_Click);
            // 
            // txtBa7
            // 
            this.txtBa7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBa7.Location = new System.Drawing.Point(1367, 1170);
            this.txtBa7.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtBa7.Name = "txtBa7";
            this.txtBa7.Size = new System.Drawing.Size(58, 39);
            this.txtBa7.TabIndex = 80;
            this.txtBa7.Text = "0";
            this.txtBa7.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtBa5
            // 
            this.txtBa5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBa5.Location = new System.Drawing.Point(1227, 1170);
            this.txtBa5.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtBa5.Name = "txtBa5";
            this.txtBa5.Size = new System.Drawing.Size(58, 39);
            this.txtBa5.TabIndex = 79;
            this.txtBa5.Text = "0";
            this.txtBa5.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtBa6
            // 
            this.txtBa6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBa6.Location = new System.Drawing.Point(1297, 1170);
            this.txtBa6.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtBa6.Name = "txtBa6";
            this.txtBa6.Size = new System.Drawing.Size(58, 39);
            this.txtBa6.TabIndex = 78;
            this.txtBa6.Text = "0";
            this.txtBa6.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtBa4
            // 
            this.txtBa4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtBa4.Location = new System.Drawing.Point(1157, 1170);
            this.txtBa4.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtBa4.Name = "txtBa4";
            this.txtBa4.Size = new System.Drawing.Size(58, 39);
            this.txtBa4.TabIndex = 77;
            this.txtBa4.Text = "0";
            this.txtBa4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtTX_6
            // 
            this.txtTX_6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTX_6.Location = new System.Drawing.Point(1141, 368);
            this.txtTX_6.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.txtTX_6.Name = "txtTX_6";
            this.txtTX_6.Size = new System.Drawing.Size(511, 39);
            this.txtTX_6.TabIndex = 82;
            this.txtTX_6.Text = "/stop";
            // 
            // frmTerminal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(13F, 32F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1672, 1283);
            this.Controls.Add(this.txtTX_6);
            this.Controls.Add(this.btnSendBx4b);
            this.Controls.Add(this.txtBa7);
            this.Controls.Add(this.txtBa5);
            this.Controls.Add(this.txtBa6);
            this.Controls.Add(this.txtBa4);
            this.Controls.Add(this.tabcMain);
            this.Controls.Add(this.txt_debug);
            this.Controls.Add(this.btnSendBx4);
            this.Controls.Add(this.txtBa3);
            this.Controls.Add(this.txtBa1);
            this.Controls.Add(this.txtBa2);
            this.Controls.Add(this.txtBa0);
            this.Controls.Add(this.btnSendB1);
            this.Controls.Add(this.txtB1);
            this.Controls.Add(this.btnSendB0);
            this.Controls.Add(this.txtB0);
            this.Controls.Add(this.tabcTX);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtTX_1);
            this.Controls.Add(this.txtTX_2);
            this.Controls.Add(this.txtTX_3);
            this.Controls.Add(this.txtTX_4);
            this.Controls.Add(this.txtTX_5);
            this.Controls.Add(this.txtTX_0);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "frmTerminal";
            this.Text = "Terminal (2026-10-26)";
            this.Load += new System.EventHandler(this.frmTerminal_Load);
            this.tabcTX.ResumeLayout(false);
            this.tabTX1.ResumeLayout(false);
            this.tabTX1.PerformLayout();
            this.tabTX2.ResumeLayout(false);
            this.tabTX2.PerformLayout();
            this.tabUtil.ResumeLayout(false);
            this.tabUtil.PerformLayout();
            this.tabTXs.ResumeLayout(false);
            this.tabTXs.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudTXsDelay)).EndInit();
            this.tabTXA.ResumeLayout(false);
            this.tabTXA.PerformLayout();
            this.tabWDMS.ResumeLayout(false);
            this.tabWDMS.PerformLayout();
            this.tabcMain.ResumeLayout(false);
            this.tabSerial.ResumeLayout(false);
            this.tabSerial.PerformLayout();
            this.tabw.ResumeLayout(false);
            this.tabw.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnBin;
        private System.Windows.Forms.Button btnAscii;
        private System.Windows.Forms.TextBox txtTermBin;
        private System.Windows.Forms.Button btnTbinTest;
    }
}
