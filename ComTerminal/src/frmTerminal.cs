/*
 * Implements a serial terminal and a UDP view of WiFi devices on one form. Opening the port runs
 * ComLoop. It drains received bytes into an ASCII view and a hex view, refreshes them every 200 ms
 * and refreshes the rate label every second, until the button is canceled or the port leaves the
 * Open state. Text boxes found under "txtTX" send their text on Enter or double-click. The text
 * goes to the serial port when the Serial tab is selected, and as UDP packets when the wDMS tab is
 * selected. WiFi Connect starts WiFiSensorScan and WiFiUDPscan side by side, and the two
 * coordinate through clsCom.WifiLoopState.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using SelleLin;
using System.Net;

namespace ComTerminal
{
    public partial class frmTerminal : Form
    {
        public enum E_FileFilter { all, hex, text };
        /// <summary>
        /// Begins as an unconnected clsCom. ComLoop replaces it with a new instance on every open,
        /// so each send handler acts on the most recently opened port.
        /// </summary>
        clsCom com = new clsCom();

        public frmTerminal()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wires every control returned by Util.FindControls for "txtTX" to send its text.
        /// SendText's paced branch only runs if txtTXA1_pace is among them.
        /// </summary>
        void SendTextConfig()
        {
            // Config to send upon double click or enter key in a textboxes named txtTX[0..9]         
            List<Control> txtTX = Util.FindControls(this, "txtTX");
            List<string> txtTXTagList = new List<string>();

            foreach (Control ctrl in txtTX)
            {
                txtTXTagList.Add(ctrl.Name);
            }

            foreach (Control txt in txtTX)
            {
                // Removing a handler that was never added does nothing, so on the first call these
                // removals are harmless.
                txt.KeyDown -= new KeyEventHandler(this.SendTextKey);   //Avoid adding multiple handlers while "Load" called more than once
                txt.KeyDown += new KeyEventHandler(this.SendTextKey);
                txt.DoubleClick -= new EventHandler(this.SendText);
                txt.DoubleClick+= new EventHandler(this.SendText);
                
            }
        }

        /// <summary>
        /// Only Enter sends. SuppressKeyPress keeps the TextBox from handling that Enter key
        /// itself.
        /// </summary>
        private void SendTextKey(object sender, KeyEventArgs e)
        {

            if (e.KeyCode != Keys.Enter)
                return;

            e.SuppressKeyPress = true;

            SendText(sender, e);
        }




        /// <summary>
        /// Routes by the selected main tab, and each tab check is made on its own. The method is
        /// async void because the paced path awaits between writes.
        /// </summary>
        async void SendText(object sender, EventArgs e)
        {
            if (X_tagTab.X_tabSelected(tabcMain, "Serial"))
            {
                if (!isComOpen())
                    return;

                TextBox txt = (TextBox)sender;
                string sendMsg = txt.Text;
                // Paced sending writes two characters and then waits 1 ms. For "abcde" the writes
                // are a, b, wait, c, d, wait, e. The loop breaks before the delay once the text is
                // used up, so there is no trailing wait.
                if (txt.Name.EndsWith("_pace") && chkPace.Checked)
                {
                    //Send two characters then wait 1 ms then send the next two etc
                    int cNum = 0;
                    while (cNum < sendMsg.Length)
                    {
                        com.Write(sendMsg.Substring(cNum++, 1));
                        if (cNum >= sendMsg.Length)
                            break;

                        com.Write(sendMsg.Substring(cNum++, 1));
                        if (cNum >= sendMsg.Length)
                            break;

                        await Task.Delay(1);
                    }
                }
                else
                    com.Write(sendMsg);

                // The LF is written once, after the whole message, in both the paced and unpaced
                // cases.
                if (chkAddLF.Checked)
                {
                    com.Write("\n");
                }

            }

            // Collects the IPs selected in the device list. An empty selection leaves chklist
            // empty, and the filter below then lets every known device receive the packet.
            if (X_tagTab.X_tabSelected(tabcMain, "wDMS"))
            {
                string txtStr = ((TextBox)sender).Text;
                
                
                List<System.Net.IPAddress> chklist = new();
                foreach (clsCom.clsIPdata chkdata in this.lsbWifi_Avail_IP.SelectedItems)
                {
                    chklist.Add(chkdata.IP);
                }

                // The dictionary values are nullable, so null entries are skipped rather than
                // dereferenced.
                foreach (clsCom.clsIPdata? dev in clsCom.dicWiFiRx.Values)
                {
                    if (dev == null)
                        continue;
                    if (chklist.Count > 0 && !chklist.Contains(dev.IP))
                        continue;

                    Packet p = new(txtStr, dev.IP, -1);
                    clsCom.WifiTx.Writer.TryWrite(p);
                }
            }

        }

        /// <summary>
        /// Shows a message box when the port is not open, so callers only need to return on false.
        /// </summary>
        bool isComOpen()
        {
            if (com?.openState == clsCom.E_OpenState.Open)
                return true;

            MessageBox.Show("Com port closed");
            return false;
        }
        /// <summary>
        /// While the port is closed, keys reach the TextBox normally. While it is open, e.Handled
        /// stops the local echo, so typed text appears only if the device sends it back. Enter's CR
        /// is sent as LF.
        /// </summary>
        private void txtTerm_KeyPress(object sender, KeyPressEventArgs e)
        {
            if(com?.openState != clsCom.E_OpenState.Open)
                return;

            e.Handled = true;

            if (e.KeyChar == '\r')
                e.KeyChar = '\n';

            com.Write(e.KeyChar.ToString());
        }

        private void btnSendB0_Click(object sender, EventArgs e)
        {
            if (!isComOpen())
                return;


            // One byte is read from txtB0 through X_toInt, with the limits 0 and 255 passed in,
            // and written as a one-element array.
            byte[] buf = { (byte)txtB0.X_toInt("Byte out of range", 0, 0, 255, false) };
            com.WriteBA(buf);
        }

        private void btnSendB1_Click(object sender, EventArgs e)
        {
            if (!isComOpen())
                return;


            byte[] buf = { (byte)txtB1.X_toInt("Byte out of range", 0, 0, 255, false) };
            com.WriteBA(buf);
        }

        /// <summary>
        /// Writes four bytes in a single WriteBA call. The buffer order Ba0 to Ba3 matches the
        /// left-to-right order of the boxes on screen.
        /// </summary>
        private void btnSendBx4_Click(object sender, EventArgs e)
        {
            if (!isComOpen())
                return;


            byte[] buf = new byte[4];

            buf[0] = (byte)txtBa0.X_toInt("Byte out of range", 0, 0, 255, false);
            buf[1] = (byte)txtBa1.X_toInt("Byte out of range", 0, 0, 255, false);
            buf[2] = (byte)txtBa2.X_toInt("Byte out of range", 0, 0, 255, false);
            buf[3] = (byte)txtBa3.X_toInt("Byte out of range", 0, 0, 255, false);

            com.WriteBA(buf);
        }

        /// <summary>
        /// Same as btnSendBx4_Click, but for the second row of boxes, Ba4 to Ba7.
        /// </summary>
        private void btnSendBx4b_Click(object sender, EventArgs e)
        {
            if (!isComOpen())
                return;


            byte[] buf = new byte[4];

            buf[0] = (byte)txtBa4.X_toInt("Byte out of range", 0, 0, 255, false);
            buf[1] = (byte)txtBa5.X_toInt("Byte out of range", 0, 0, 255, false);
            buf[2] = (byte)txtBa6.X_toInt("Byte out of range", 0, 0, 255, false);
            buf[3] = (byte)txtBa7.X_toInt("Byte out of range", 0, 0, 255, false);

            com.WriteBA(buf);
        }

        /// <summary>
        /// Sends up to five lines in order and skips empty boxes, but still waits after each of the
        /// first four. With the default 100 ms delay, a run takes about 400 ms even if only one box
        /// has text. The dots in the button text show progress, and the original text is restored
        /// at the end.
        /// </summary>
        private async void btnTXs_Click(object sender, EventArgs e)
        {
            string btnText = btnTXs.Text;

            if (txtTXs0.Text != "")
                com.WriteLn(txtTXs0.Text);
            
            btnTXs.Text = "Sending.";
            // The designer limits nudTXsDelay to 0 to 1000 with a default of 100, so the
            // decimal-to-int cast stays small.
            await Task.Delay((int)nudTXsDelay.Value);

            if (txtTXs1.Text != "") 
                com.WriteLn(txtTXs1.Text);

            btnTXs.Text = "Sending..";
            await Task.Delay((int)nudTXsDelay.Value);

            if (txtTXs2.Text != "")
                com.WriteLn(txtTXs2.Text);

            btnTXs.Text = "Sending...";
            await Task.Delay((int)nudTXsDelay.Value);

            if (txtTXs3.Text != "")
                com.WriteLn(txtTXs3.Text);

            btnTXs.Text = "Sending....";
            await Task.Delay((int)nudTXsDelay.Value);

            if (txtTXs4.Text != "")
                com.WriteLn(txtTXs4.Text);

            btnTXs.Text = btnText;
        }

        private async void btnComScan_Click(object sender, EventArgs e)
        {
            await ComUtil.FindComsAsync();
        }

        // ---------------------------------------------------------------------------------------------------------------
        async Task<int> ComLoop(Button btn )
        {
            #region Setup
            // A click while this button's loop is already active returns here with 0. The running
            // loop then ends when X_Canceled reports the button canceled.
            if (X_tagBtn.X_InProg(btn))
                return 0;

            btn.BackColor = Util.Colors.Yellow;

            // A fresh clsCom is bound to the port chosen in cmbCom, and its rate is taken from
            // cmbBps before Open.
            com = new clsCom(cmbCom);
            com.Connect.BPS = ComUtil.cmbGetBPS(cmbBps);

            Stopwatch swTotal = Stopwatch.StartNew();
            // sb holds ASCII text, and bA holds raw bytes for the hex view. Both gather bytes
            // between UI refreshes so the TextBoxes are not appended to once per byte.
            StringBuilder sb = new();

            StringBuilder sbBin = new();
            List<byte> bA = new();

            // Failure still goes through Finish, which closes the port, resets the button and
            // updates the label.
            if (!await com.Open())
            {
                return await Finish("com open failed");
            }

            

            btn.BackColor = Util.Colors.Green;
            Stopwatch swSample = Stopwatch.StartNew();
            Stopwatch swUIupdate = Stopwatch.StartNew();
            int cCnt = 0, lCnt = 0;
            bool updateFlag = true;
            // Restarted here so that the time spent opening is not counted in the running total.
            swTotal.Restart();
            #endregion


            while (!X_tagBtn.X_Canceled(btn, true) && (com.openState == clsCom.E_OpenState.Open))
            {



                // qCnt is a snapshot of the backlog and is added to the per-second character
                // count. The inner loop then reads until the channel is empty.
                int qCnt = com.qSerRXdirect.Reader.Count;
                if (qCnt > 0)
                {
                    cCnt += qCnt;

                    while (com.qSerRXdirect.Reader.Count > 0)
                    {
                        com.qSerRXdirect.Reader.TryRead(out byte b);
                        bA.Add(b);

                        var c = (char)b;
                        // A CR is inserted before each LF so the TextBox breaks the line. Device
                        // "ok\n" shows as "ok\r\n", while a device CRLF becomes "\r\r\n". Lines
                        // are counted by LF.
                        if (c == '\n')
                        {
                            sb.Append("\r");
                            lCnt++;
                        }
                        
                        // Printable ASCII 32 to 126, CR and LF are shown as they are. Any other
                        // byte, such as 0x00 or 0xFF, shows as '.', but the hex view keeps its
                        // true value.
                        if ( (c >= 32 && c <= 126) || c == '\r' || c == '\n')
                            sb.Append(c);
                        else
                            sb.Append('.');
                    }

                    updateFlag = true;
                }

                // The views refresh at most every 200 ms, and only when new bytes arrived.
                // txt_debug still shows the channel backlog on each tick.
                if (swUIupdate.ElapsedMilliseconds > 200)
                {
                    swUIupdate.Restart();
                    if (updateFlag)
                    {
                        txtTerm.AppendText(sb.ToString());
                        sb.Clear();

                        foreach (byte ch in bA)
                        {
                            // Each byte becomes two uppercase hex digits and a space, so 10
                            // becomes "0A ".
                            sbBin.Append(ch.ToString("X2") + " ");
                        }
                        txtTermBin.AppendText(sbBin.ToString());

                        sbBin.Clear();
                        bA.Clear();


                        updateFlag = false;
                    }
                    txt_debug.Text = com.qSerRXdirect.Reader.Count.ToString();
                }


                // Elapsed time is over 1000 ms here, so dhms is at least 1 and the division is
                // safe. For example, 1500 ms and 300 bytes give dhms 1 and "300 C/s".
                if (swSample.ElapsedMilliseconds > 1000)
                {
                    int dhms = (int)(swSample.ElapsedMilliseconds / 1000);
                    swSample.Restart();
                    string rate = $"{lCnt / dhms} L/s {cCnt / dhms} C/s";

                    // cCnt and lCnt are reused to hold totals taken from txtTerm's text. These
                    // totals include the inserted CRs, and they drop back after Clear. Both are
                    // then zeroed to start the next one-second window.
                    cCnt = txtTerm.Text.Length;
                    lCnt = txtTerm.Text.Count(c => c == '\n');
                    dhms = (int)(swTotal.ElapsedMilliseconds / 1000);
                    lblRate.Text = rate + $"\r\n{lCnt} Lines {cCnt} Chars {dhms} sec";
                    lblRate.Text += $"\r\nRXd:{com.qSerRXdirect.Reader.Count} RXb:{com.qTbARXcli.Reader.Count}";

                    cCnt = 0;
                    lCnt = 0;
                }
                // Awaiting yields to the UI thread, so the form stays responsive while this loop
                // runs on it.
                await Task.Delay(1);
            }



            return await Finish("");

            // Closes the port, resets the button and flushes pending ASCII text into txtTerm. It
            // shows msg only when it is not empty, then replaces the label with the final totals.
            async Task<int> Finish(string msg = "", int rcode = 0)
            {
                if (msg != "")
                    MessageBox.Show(msg);

                await com.Close();
                X_tagBtn.X_Reset(btn);
                txtTerm.AppendText(sb.ToString());
                sb.Clear();
                swTotal.Stop();

                cCnt = txtTerm.Text.Length;
                lCnt = txtTerm.Text.Count(c => c == '\n');
                int dhms = (int)(swTotal.ElapsedMilliseconds / 1000);
                lblRate.Text = $"{lCnt} Lines {cCnt} Chars {dhms} sec";
                return rcode;
            }
        }

        private async void btnOpenClose_Click(object sender, EventArgs e)
        {
            await ComLoop( (Button)sender );
        }
        // ---------------------------------------------------------------------------------------------------------------
        async void frmTerminal_Load(object sender, EventArgs e)
        {
            // Fills the port list, wires the send boxes and loads the baud list with 19200
            // selected.
            ComUtil.AddCmbBox(cmbCom);
            await ComUtil.FindComsAsync();

            SendTextConfig();

            ComUtil.cmbLoadBPSlist(cmbBps);
            cmbBps.SelectedIndex = cmbBps.X_IntToIndex(19200);
        }
        /// <summary>
        /// Saves one CRLF-terminated line per box, in the order FindControls returns them, which
        /// btnOpenTX_Click relies on. The fixed txtTX_ boxes are included.
        /// </summary>
        private void btnSaveTX_Click(object sender, EventArgs e)
        {
            List<Control> txtTX = Util.FindControls(this, "txtTX");
            string config = "";
            for (int i = 0; i < txtTX.Count; i++)
            {
                config += txtTX[i].Text + "\r\n";
            }

            clsLog.FileDialogWrite(config);
        }

        private void btnOpenTX_Click(object sender, EventArgs e)
        {
            List<Control> txtTX = Util.FindControls(this, "txtTX");

            // Fill text from File if possible
            if (!FileDialogRead(clsLog.E_FileFilter.text, out string cfgText))
                return;

            if (string.IsNullOrEmpty(cfgText)) return;

            // TrimEnd drops the final newline so no empty last entry is made. Splitting on '\n'
            // leaves any '\r', and the Trim below removes it.
            var cfgArray = cfgText.TrimEnd('\r', '\n').Split('\n');

            int cnt = cfgArray.Count();

            // Extra file lines beyond the number of boxes are ignored. A blank line leaves its
            // box's current text unchanged, so three lines in the file fill only the first three
            // boxes.
            if (cnt > txtTX.Count)
                cnt = txtTX.Count;

            for (int i = 0; i < cnt; i++)
            {
                if( cfgArray[i].Trim().Length > 0)
                    txtTX[i].Text = cfgArray[i].Trim();
            }
        }
        
        /// <summary>
        /// With no fileName, a dialog is opened. The method returns false on a canceled dialog or a
        /// missing file, and otherwise returns true with the whole file in fileText.
        /// </summary>
        public static bool FileDialogRead( clsLog.E_FileFilter filter, out string fileText, string fileName="" )
        {
            fileText = "";

            if (fileName == "")             //No file specified try open dialog
                if (!clsLog.FileDialog(filter, ref fileName, false, false))
                    return false;
            
            if( !File.Exists(fileName))
                return false;

            StreamReader sr = new StreamReader(fileName);
            fileText = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            return true;
        }

        private void btnClearTX_Click(object sender, EventArgs e)
        {
            List<Control> txtTX = Util.FindControls(this, "txtTX");

            foreach (Control txt in txtTX)
            {
                // Boxes whose name starts with "txtTX_" keep their text.
                if (!txt.Name.StartsWith("txtTX_"))
                    txt.Text = "";
            }
        }

        /// <summary>
        /// Clears both views. Because ComLoop derives its totals from txtTerm's text, this also
        /// restarts those counts.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            txtTerm.Clear();
            txtTermBin.Clear();
        }


        private async void btnEspRst_Click(object sender, EventArgs e)
        {
            if (!isComOpen())
                return;

            // Drives DTR low and RTS high for 200 ms, then reverses both lines.
            com.DTR(false);
            com.RTS(true);

            await Task.Delay(200);

            com.DTR(true);
            com.RTS(false);

        }

        private void btnRdRtsDtr_Click(object sender, EventArgs e)
        {
            (bool rts, bool dtr) = com.getModemStatus();
            MessageBox.Show("RTS:" + rts.ToString() + " DTR:" + dtr.ToString());

        }

        /// <summary>
        /// CheckedChanged also fires when Checked is set from code. With the port closed, it only
        /// shows the closed-port message.
        /// </summary>
        private void chkRTS_CheckedChanged(object sender, EventArgs e)
        {
            if (!isComOpen())
                return;

            com?.RTS(chkRTS.Checked);
        }

        private void chkDTR_CheckedChanged(object sender, EventArgs e)
        {
            if (!isComOpen())
                return;

            com?.DTR(chkDTR.Checked);
        }

        /// <summary>
        /// Starts the UDP loop with WiFiDataUpdate as its callback and waits up to 10 × 9 ms for it
        /// to report run. After that it polls every 100 ms and refreshes the PC RSSI every 2 s.
        /// On cancel, Finish() sets the loop state to off, which also ends WiFiUDPscan.
        /// </summary>
        private async Task<int> WiFiSensorScan(Button btn, Label lblPCrssi)
        {
            // Neither exit passes rtn, so both the start failure and the cancel path return -1.
            int Finish(string msg="", int rtn = -1)
            {
                if(msg!= "")
                    MessageBox.Show(msg);

                X_tagLbl.X_Reset(lblPCrssi);
                X_tagBtn.X_Reset(btn);
                clsCom.WifiLoopState = Util.E_loopState.off;
                return rtn;
            }

            // A click during an active scan returns 1 without starting a second loop.
            if (X_tagBtn.X_InProg(btn))    //If in progress - button pressed during cancel
                return 1;

            X_tagBtn.X_BackColor(btnWiFi_Connect, Util.Colors.Green);

            btnWiFi_Connect.Text = "Scanning...";
            // Copied before start and again on every 100 ms poll, so toggling the checkbox takes
            // effect within about 100 ms.
            clsCom.WiFiAutoConnect = chkWiFi_autoConnect.Checked;
            clsCom.UdpQ_TxRx_loop(WiFiDataUpdate);


            for (int i = 0; i < 10; i++)
            {
                if (clsCom.WifiLoopState == Util.E_loopState.run)      //UdpQ_TxRx_loop
                    break;
                await Task.Delay(9);
            }

            if (clsCom.WifiLoopState != Util.E_loopState.run)
                return Finish("WiFi loop failed to start");

            Stopwatch sw = Stopwatch.StartNew();

            while (true)
            {
                await Task.Delay(100);

                if (X_tagBtn.X_Canceled(btn, true))   //cancel
                    break;

                clsCom.WiFiAutoConnect = chkWiFi_autoConnect.Checked;
                // The PC-side RSSI for clsCom.SSID is read only every 2 s, and the label is
                // recolored by strength.
                if (sw.ElapsedMilliseconds > 2000)
                {
                    int rssi = ComUtil.clsWifi.RSSI(clsCom.SSID);
                    lblPCrssi.Text = "PC RSSI:" + rssi.ToString();
                    Util.RSSItoColor(rssi, lblPCrssi);
                    sw.Restart();
                }
            }

            return Finish();
        }

        void WiFiDataUpdate()
        {

            // This callback can arrive from the UDP loop off the UI thread. Invoke re-runs it on
            // the UI thread and blocks the caller until it finishes.
            if (tabcMain.InvokeRequired)
            {
                this.tabcMain.Invoke(new Action(this.WiFiDataUpdate));
                return;
            }


            txtWifi_IPlocal.Text = clsCom.ipLocal?.ToString();
            txtWifi_IPmask.Text = clsCom.ipMask?.ToString();
            txtWifi_IPbc.Text = clsCom.ipBroadcast?.ToString();
            txtWifi_SSID.Text = clsCom.SSID;

            // An SSID not starting with "wDMS" is highlighted yellow. Otherwise X_Reset clears the
            // highlight.
            if (!txtWifi_SSID.Text.StartsWith("wDMS"))    //Checking for wDMS
                txtWifi_SSID.BackColor = Util.Colors.Yellow;
            else
                txtWifi_SSID.X_Reset();

            txtWifi_BSSID.Text = clsCom.BSSID;

            // Rebuilding the list clears any selection, and SendText treats an empty selection as
            // every device.
            lsbWifi_Avail_IP.Items.Clear();
            foreach (clsCom.clsIPdata? dev in clsCom.dicWiFiRx.Values)
            {
                lsbWifi_Avail_IP.Items.Add(dev);
            }
        }

        /// <summary>
        /// Runs while the loop state is run. Every 100 ms it drains each device's channel to
        /// empty and prints each packet with its sender IP.
        /// </summary>
        async Task<int> WiFiUDPscan()
        {
            // Holds the last five printed packets. With Repeat Suppress checked, a packet equal to
            // any of them is not printed, and only printed packets enter the window. For A, A, B,
            // A, only the first A and B print.
            Queue<Packet> lastPacket = new();

            // Ends once WiFiSensorScan's Finish sets the loop state to off.
            while (clsCom.WifiLoopState == Util.E_loopState.run)
            {
                await Task.Delay(100);
                txt_debug.Text = clsCom.dicWiFiRx.Count().ToString();

                foreach (clsCom.clsIPdata? dev in clsCom.dicWiFiRx.Values)
                {
                    if (dev == null)
                        continue;

                    while (dev.WiFiRxCh.Reader.Count > 0)      //Make sure we read data until queue is empty
                    {
                        dev.WiFiRxCh.Reader.TryRead(out var p);

                        if (p!=null)
                        {
                            if (!(chkWiFi_repeatSuppress.Checked && lastPacket.Any(x => x.Equals(p))))     // If among the last packets do not print
                            {
                                txtWifi_terminal.AppendText($"{dev.IP}:{p.Str}\r\n");
                                lastPacket.Enqueue(p);
                                if (lastPacket.Count > 5)
                                    lastPacket.Dequeue();
                            }
                        }
                    }
                }

            }
            return 0;
        }

        /// <summary>
        /// Both tasks start without being awaited and run side by side on the UI context. This
        /// method returns immediately.
        /// </summary>
        private void btnWiFi_ScanStart_Click(object sender, EventArgs e)
        {
            _ = WiFiSensorScan((Button)sender, lblPCRssi);
            _ = WiFiUDPscan();
        }



        private void btnWifi_Clear_Click(object sender, EventArgs e)
        {
            txtWifi_terminal.Clear();
        }

        /// <summary>
        /// The AP scan runs synchronously on the UI thread and prints SSID, BSSID and RSSI,
        /// separated by tabs, one network per line.
        /// </summary>
        private void btnWifi_APscan_Click(object sender, EventArgs e)
        {
            Button btn = (Button)sender;

            if (X_tagBtn.X_InProg(btn))    
                return;

            X_tagBtn.X_BackColor(btn, Util.Colors.Yellow);
            var ssidList = ComUtil.clsWifi.Load(chkWifi_LowSpeedOnly.Checked).lstSSID;
            foreach (var item in ssidList)
            {
                txtWifi_terminal.AppendText($"{item.SSID}\t{item.BSSID}\t{item.rssi}\r\n");
            }
            X_tagBtn.X_Reset(btn);

        }

        private void btnWifi_clearLsb_Click(object sender, EventArgs e)
        {
            // Clearing the selection makes SendText target every known device.
            lsbWifi_Avail_IP.ClearSelected();
        }

        private void btnAscii_Click(object sender, EventArgs e)
        {
            // txtTerm and txtTermBin share the same location and size, so sending one to the back
            // shows the other.
            this.txtTermBin.SendToBack();
        }

        private void btnBin_Click(object sender, EventArgs e)
        {
            this.txtTerm.SendToBack();
        }

        private void btnTbinTest_Click(object sender, EventArgs e)
        {
            // Writes this fixed 10-byte array as raw bytes through WriteBA.
            byte[] tbinTest1 = { 170, 170, 8, 0, 1, 2, 3, 4, 210, 4 };


            com.WriteBA(tbinTest1);
        }
    }
}
