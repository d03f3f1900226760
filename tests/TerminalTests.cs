/*
 * Drives frmTerminal as a user would, by raising its private handlers and reading its private
 * controls through reflection, while pty plays the device. Bytes the form sends are read back from
 * pty, and bytes written to pty must show in the form's views. Each test starts the form with
 * Start, and most then open the port with Open. Dispose closes the port through the same button
 * before closing the form.
 */
using System.Diagnostics;
using ComTerminal;
using SelleLin;

namespace Tests;

/// <summary>The terminal's jobs, through frmTerminal's own handlers as the Designer wires them,
/// against the test playing the device on the other end of a pseudo-terminal.</summary>
public class TerminalTests : IDisposable
{
    /// <summary>
    /// Not readonly, because the command-answering test swaps in the device from Pty.Dms before
    /// opening.
    /// </summary>
    Pty pty = new(43);
    /// <summary>
    /// Set only by Start; Dispose reads the com field from it, so every test calls Start.
    /// </summary>
    frmTerminal frm = null!;

    /// <summary>
    /// Presses Open/Close if a test left the port open, and waits for Closed before closing the
    /// form, so the receive loop does not outlive the form. After that, the pty, the FTDI variable
    /// and any leftover messages are cleared.
    /// </summary>
    public void Dispose()
    {
        UI.Run(async () =>
        {
            var com = UI.Fld<clsCom>(frm, "com");
            if (com.openState == clsCom.E_OpenState.Open)
            {
                Btn("btnOpenClose").PerformClick();
                await UI.Until(() => com.openState == clsCom.E_OpenState.Closed);
            }
            frm.Close();
        });
        pty.Dispose();
        Environment.SetEnvironmentVariable("FTD2XX_DEVICES", null);
        UI.TakeMessages();
    }

    T Ctl<T>(string name) => UI.Fld<T>(frm, name);
    Button Btn(string name) => Ctl<Button>(name);
    clsCom Com => UI.Fld<clsCom>(frm, "com");

    /// <summary>Starts the form as Program does and waits for its Load to list ports and rates.</summary>
    async Task Start()
    {
        frm = new frmTerminal();
        frm.Show();
        // Load fills the lists after Show returns, so the wait is for a listed port and a selected
        // rate.
        Assert.True(await UI.Until(() => Ctl<ComboBox>("cmbCom").Items.Count > 0 && Ctl<ComboBox>("cmbBps").SelectedIndex >= 0));
    }

    /// <summary>Starts the form, selects the test's port and presses Open/Close.</summary>
    void Open()
    {
        UI.Run(async () =>
        {
            await Start();
            var cmbCom = Ctl<ComboBox>("cmbCom");
            // Picks the entry whose ConnectString is this test's device; other ports on the
            // machine may be listed too.
            cmbCom.SelectedItem = cmbCom.Items.Cast<clsComConnect>().First(c => c.ConnectString == pty.Dev);
            Btn("btnOpenClose").PerformClick();
            Assert.True(await UI.Until(() => Com.openState == clsCom.E_OpenState.Open));
        });
    }

    /// <summary>Raises a button's Click as a press does; PerformClick skips buttons on hidden tab pages.</summary>
    void Click(string name) => UI.Call(Btn(name), "OnClick", EventArgs.Empty);

    /// <summary>
    /// Calls the protected OnKeyDown, so the control's KeyDown handlers run as they would for a
    /// real key press.
    /// </summary>
    static void Key(Control c, Keys key) => UI.Call(c, "OnKeyDown", new KeyEventArgs(key));

    [Fact]
    public void Start_ListsSerialPortsAndFtdiAdaptersAndSelects19200()
    {
        // The FTDI listing reads this variable, so an adapter named "muDMS T" appears next to the
        // serial ports.
        Environment.SetEnvironmentVariable("FTD2XX_DEVICES", "muDMS T=" + pty.Dev);
        UI.Run(async () =>
        {
            await Start();
            var cmbCom = Ctl<ComboBox>("cmbCom");
            var cmbBps = Ctl<ComboBox>("cmbBps");
            Assert.Contains(cmbCom.Items.Cast<clsComConnect>(), c => c.ConnectString == pty.Dev);
            Assert.Contains(cmbCom.Items.Cast<clsComConnect>(), c => c.Name == "USB: muDMS T");
            Assert.Equal(0, cmbCom.SelectedIndex);
            Assert.Equal(19200, cmbBps.SelectedItem);
        });
    }

    [Fact]
    public void OpenClose_ShowsAsciiHexAndRate_SecondPressCloses()
    {
        Open();
        // Sends 'h', 'i', LF, byte 1, 'A', CR and LF.
        pty.Write(new byte[] { (byte)'h', (byte)'i', 10, 1, (byte)'A', 13, 10 });
        UI.Run(async () =>
        {
            var txtTerm = Ctl<TextBox>("txtTerm");
            var txtTermBin = Ctl<TextBox>("txtTermBin");
            var lblRate = Ctl<Label>("lblRate");
            // The hex view shows each byte as two digits and a space, so seven bytes make 21
            // characters.
            Assert.True(await UI.Until(() => txtTermBin.Text.Length >= 21));
            // Each LF shows as CR LF and the unprintable byte 1 as a dot. The lone CR stays as it
            // is before the next CR LF, which gives nine characters.
            Assert.Equal("hi\r\n.A\r\r\n", txtTerm.Text);
            Assert.Equal("68 69 0A 01 41 0D 0A ", txtTermBin.Text);
            Assert.True(await UI.Until(() => lblRate.Text.Contains("RXd:")));
            // While the port is open, the label shows rates and the "RXd:" part. The totals count
            // two lines, one per LF, and nine characters: the length shown in txtTerm, not the
            // seven bytes received.
            Assert.Matches(@"^\d+ L/s \d+ C/s\r\n2 Lines 9 Chars \d+ sec", lblRate.Text);
            Btn("btnOpenClose").PerformClick();
            Assert.True(await UI.Until(() => !lblRate.Text.Contains("RXd:")));
            Assert.Matches(@"^2 Lines 9 Chars \d+ sec$", lblRate.Text);
            // reopening starts one receive loop again: every byte reaches the view
            Btn("btnOpenClose").PerformClick();
            Assert.True(await UI.Until(() => Com.openState == clsCom.E_OpenState.Open));
            Click("btnClear");
            await Task.Run(() => pty.Write(new string('x', 200)));
            // The wait is for exactly 200 characters, and the text must then be those 200 x's with
            // nothing doubled or missing.
            Assert.True(await UI.Until(() => txtTerm.Text.Length == 200));
            Assert.Equal(new string('x', 200), txtTerm.Text);
        });
    }

    [Fact]
    public void TypingSendsEachKey_EnterAsLF()
    {
        Open();
        UI.Run(() =>
        {
            var txtTerm = Ctl<TextBox>("txtTerm");
            foreach (char c in "ok\r")
            {
                var e = new KeyPressEventArgs(c);
                // Handled set to true means the form sends the key itself and the TextBox does not
                // insert it.
                UI.Call(txtTerm, "OnKeyPress", e);
                Assert.True(e.Handled);
            }
        });
        // The Enter key's CR goes out as LF, so three keys give "ok\n".
        Assert.Equal("ok\n", pty.ReadText(3));
    }

    [Fact]
    public void TxBoxes_SendOnEnterAndDoubleClick_WithAddLF_AndPacing()
    {
        Open();
        UI.Run(() =>
        {
            Ctl<CheckBox>("chkAddLF").Checked = true;
            // With chkAddLF on, Enter sends the box's default "/idn" plus LF. With it off, a
            // double click on txtTX_2 sends "/T" alone, seven bytes in all.
            Key(Ctl<TextBox>("txtTX_0"), Keys.Enter);
            Ctl<CheckBox>("chkAddLF").Checked = false;
            UI.Call(Ctl<TextBox>("txtTX_2"), "OnDoubleClick", EventArgs.Empty);
        });
        Assert.Equal("/idn\n/T", pty.ReadText(7));
        string msg = new string('p', 60) + "!";
        var sw = Stopwatch.StartNew();
        UI.Run(() =>
        {
            Ctl<CheckBox>("chkPace").Checked = true;
            Ctl<CheckBox>("chkAddLF").Checked = true;
            var pace = Ctl<TextBox>("txtTXA1_pace");
            pace.Text = msg;
            Key(pace, Keys.Enter);
        });
        // The paced send still delivers all 61 characters and the added LF; the 5000 ms limit
        // leaves room for the delays.
        Assert.Equal(msg + "\n", pty.ReadText(msg.Length + 1, 5000));
        Assert.True(sw.ElapsedMilliseconds >= 30, "paced send takes a delay every two characters");
    }

    [Fact]
    public void SendBytes_AndRangeWarning()
    {
        Open();
        UI.Run(() =>
        {
            Ctl<TextBox>("txtB0").Text = "65";
            // "65" goes out as byte 65 and "0x" as 0. The range warning is raised along the way.
            Click("btnSendB0");
            Ctl<TextBox>("txtB1").Text = "0x";
            Click("btnSendB1");
            string[] v = { "1", "2", "254", "255" };
            for (int i = 0; i < 4; i++) Ctl<TextBox>("txtBa" + i).Text = v[i];
            Click("btnSendBx4");
            for (int i = 4; i < 8; i++) Ctl<TextBox>("txtBa" + i).Text = (i * 10).ToString();
            Click("btnSendBx4b");
        });
        // Ten bytes: the two single bytes, then txtBa0..3 (1, 2, 254, 255) and txtBa4..7 (40, 50,
        // 60, 70).
        Assert.Equal(new byte[] { 65, 0, 1, 2, 254, 255, 40, 50, 60, 70 }, pty.Read(10));
        Assert.Contains("Byte out of range", UI.TakeMessages());
    }

    [Fact]
    public void SendSequence_WithDelay()
    {
        Open();
        var sw = Stopwatch.StartNew();
        UI.Run(async () =>
        {
            // 100 ms between entries. Boxes 0 and 4 hold text and box 1 is emptied.
            Ctl<NumericUpDown>("nudTXsDelay").Value = 100;
            Ctl<TextBox>("txtTXs0").Text = "a";
            Ctl<TextBox>("txtTXs1").Text = "";
            Ctl<TextBox>("txtTXs4").Text = "e";
            var btn = Btn("btnTXs");
            string text = btn.Text;
            Click("btnTXs");
            // The button text shows the sequence is running and returns to its own text when done,
            // which is the signal the test waits for.
            Assert.StartsWith("Sending", btn.Text);
            Assert.True(await UI.Until(() => btn.Text == text));
        });
        // At least 400 ms means at least four 100 ms delays were taken between entries. Each entry
        // goes out with an LF, as the start and end of the text show.
        Assert.True(sw.ElapsedMilliseconds >= 400);
        string sent = pty.ReadText(100, 300);
        Assert.StartsWith("a\n", sent);
        Assert.EndsWith("e\n", sent);
    }

    [Fact]
    public void SaveOpenAndClearTX()
    {
        string file = Path.Combine(Path.GetTempPath(), "tx_" + Guid.NewGuid() + ".txt");
        UI.Run(async () =>
        {
            await Start();
            Ctl<TextBox>("txtTX00").Text = "saved line";
            // UI.FileAnswer is what the next file dialog returns; null acts as Cancel.
            UI.FileAnswer = file;
            Click("btnSaveTX");
            // Each box is saved as one line ending in CR LF.
            Assert.Contains("saved line\r\n", File.ReadAllText(file));
            // Clear empties the user boxes but restores the default commands, such as "/idn" in
            // txtTX_0. Opening the file restores both the saved text and those defaults.
            Click("btnClearTX");
            Assert.Equal("", Ctl<TextBox>("txtTX00").Text);
            Assert.Equal("/idn", Ctl<TextBox>("txtTX_0").Text);
            UI.FileAnswer = file;
            Click("btnOpenTX");
            Assert.Equal("saved line", Ctl<TextBox>("txtTX00").Text);
            Assert.Equal("/getConfig", Ctl<TextBox>("txtTX_1").Text);
            UI.FileAnswer = null;   // cancel: nothing changes
            Click("btnOpenTX");
            Assert.Equal("saved line", Ctl<TextBox>("txtTX00").Text);
        });
        File.Delete(file);
    }

    [Fact]
    public void ClearAndAsciiBinViews()
    {
        UI.Run(async () =>
        {
            await Start();
            var txtTerm = Ctl<TextBox>("txtTerm");
            var txtTermBin = Ctl<TextBox>("txtTermBin");
            var parent = txtTerm.Parent;
            txtTerm.Text = "abc";
            txtTermBin.Text = "61 ";
            // In WinForms a lower child index lies nearer the front. btnBin brings the hex view in
            // front of the text view, and btnAscii reverses that.
            Click("btnBin");
            Assert.True(parent.Controls.GetChildIndex(txtTermBin) < parent.Controls.GetChildIndex(txtTerm));
            Click("btnAscii");
            Assert.True(parent.Controls.GetChildIndex(txtTerm) < parent.Controls.GetChildIndex(txtTermBin));
            Click("btnClear");
            Assert.Equal("", txtTerm.Text + txtTermBin.Text);
        });
    }

    [Fact]
    public void RtsDtr_EspReset_ReadRtsDtr_TbinTest()
    {
        Open();
        UI.Run(async () =>
        {
            var port = Com.com;
            // The first assignment brings checkbox and port into step. The second must flip the
            // port's RTS.
            Ctl<CheckBox>("chkRTS").Checked = !port.RtsEnable;
            bool rts = port.RtsEnable;
            Ctl<CheckBox>("chkRTS").Checked = !rts;
            Assert.Equal(!rts, port.RtsEnable);
            Ctl<CheckBox>("chkDTR").Checked = !port.DtrEnable;
            Assert.Equal(Ctl<CheckBox>("chkDTR").Checked, port.DtrEnable);

            // Right after the click, DTR is low and RTS high; 400 ms later they are reversed.
            Click("btnEspRst");
            Assert.False(port.DtrEnable);
            Assert.True(port.RtsEnable);
            await Task.Delay(400);
            Assert.True(port.DtrEnable);
            Assert.False(port.RtsEnable);

            UI.TakeMessages();
            Click("btnRdRtsDtr");
            // The report comes from the link's modem status, which reads False for both lines
            // here.
            Assert.Contains("RTS:False DTR:False", UI.TakeMessages());

            Click("btnTbinTest");
        });
        // btnTbinTest sends this fixed ten-byte frame.
        Assert.Equal(new byte[] { 170, 170, 8, 0, 1, 2, 3, 4, 210, 4 }, pty.Read(10));
    }

    [Fact]
    public void DmsStandIn_AnswersTheCommandBoxes()
    {
        // The plain pty is replaced before Open, so the form connects to a device that answers
        // commands.
        pty.Dispose();
        pty = Pty.Dms(44);
        Open();
        UI.Run(async () =>
        {
            var txtTerm = Ctl<TextBox>("txtTerm");
            Ctl<CheckBox>("chkAddLF").Checked = true;
            Key(Ctl<TextBox>("txtTX_0"), Keys.Enter);
            // The reply to "/idn" arrives as a full line, shown with CR LF in the view.
            Assert.True(await UI.Until(() => txtTerm.Text.Contains("\r\n")));
            Assert.StartsWith("idn DMS serial 1234", txtTerm.Text);
            Key(Ctl<TextBox>("txtTX_1"), Keys.Enter);
            Assert.True(await UI.Until(() => txtTerm.Text.Contains("RCflag")));
            Assert.Contains("getConfig serial 1234", txtTerm.Text);
        });
    }

    [Fact]
    public void ClosedPort_SendsNothingAndSaysSo()
    {
        UI.Run(async () =>
        {
            await Start();
            UI.TakeMessages();
            // On a closed port, neither a byte button nor a command box sends anything; each
            // raises "Com port closed" once.
            Click("btnSendB0");
            Key(Ctl<TextBox>("txtTX_0"), Keys.Enter);
            Assert.Equal(new[] { "Com port closed", "Com port closed" }, UI.TakeMessages());
        });
    }
}
