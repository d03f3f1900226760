/*
 * Drives the wDMS tab of the terminal form and the shared UDP state of clsCom with no receive loop
 * running: tests put clsIPdata entries into dicWiFiRx, write Packets into a device's WiFiRxCh, and
 * read whatever the code queued on WifiTx. Every test shares these statics, so the constructor and
 * Dispose both set the loop state to off and empty the device table, and the constructor also
 * drains WifiTx. Controls and private handlers are reached by field name through UI.Fld and
 * UI.Call, after ShowWdmsTab has created the form.
 */
using System.Net;
using ComTerminal;
using SelleLin;

namespace Tests;

/// <summary>The wDMS tab and clsCom's UDP device statics. The loop itself cannot start here (no
/// wireless adapter), so tests place devices and packets where the loop would.</summary>
public class WifiTests : IDisposable
{
    /// <summary>
    /// Set by ShowWdmsTab; Dispose closes it only when a fact opened the form.
    /// </summary>
    frmTerminal frm = null!;
    /// <summary>
    /// Two distinct loopback addresses serve as device keys in dicWiFiRx.
    /// </summary>
    static readonly IPAddress Dev1 = IPAddress.Parse("127.0.0.2"), Dev2 = IPAddress.Parse("127.0.0.3");

    public WifiTests()
    {
        clsCom.WifiLoopState = Util.E_loopState.off;
        clsCom.dicWiFiRx.Clear();
        while (clsCom.WifiTx.Reader.TryRead(out _)) ;
        UI.TakeMessages();
    }

    public void Dispose()
    {
        clsCom.WifiLoopState = Util.E_loopState.off;
        clsCom.dicWiFiRx.Clear();
        if (frm != null) UI.Run(() => frm.Close());
        UI.TakeMessages();
    }

    /// <summary>
    /// Ctl fetches a form field by name, and Click calls the button's OnClick directly, so handlers
    /// run without any mouse input.
    /// </summary>
    T Ctl<T>(string name) => UI.Fld<T>(frm, name);
    void Click(string name) => UI.Call(Ctl<Button>(name), "OnClick", EventArgs.Empty);

    async Task ShowWdmsTab()
    {
        frm = new frmTerminal();
        frm.Show();
        // Waits until cmbBps has a selection, which marks the form as loaded, before switching to
        // the tabw page.
        await UI.Until(() => Ctl<ComboBox>("cmbBps").SelectedIndex >= 0);
        Ctl<TabControl>("tabcMain").SelectedTab = Ctl<TabPage>("tabw");
    }

    /// <summary>
    /// Registers the device in dicWiFiRx under its IP, as the loop would, and returns it so the
    /// test can feed its channel.
    /// </summary>
    static clsCom.clsIPdata AddDevice(IPAddress ip, int serial)
    {
        var d = new clsCom.clsIPdata { IP = ip, serial = serial };
        clsCom.dicWiFiRx[ip] = d;
        return d;
    }

    [Fact]
    public void ScanStart_FailsWithoutWifi_AndCanBeStartedAgain()
    {
        UI.Run(async () =>
        {
            await ShowWdmsTab();
            var btn = Ctl<Button>("btnWiFi_Connect");
            // Pressing twice checks that a failed start restores the button text and the loop
            // state, so that the next press can try again.
            for (int press = 0; press < 2; press++)
            {
                Click("btnWiFi_Connect");
                Assert.True(await UI.Until(() => UI.Messages.Count >= 2 && btn.Text == "WiFi Connect"));
                Assert.Equal(new[] { "network SSID and IP not found", "WiFi loop failed to start" }, UI.TakeMessages());
                Assert.Equal(Util.E_loopState.off, clsCom.WifiLoopState);
                Assert.Equal("WiFi Connect", btn.Text);
            }
            await Task.Delay(2300);   // a scan left running would report the PC RSSI every 2 s
            Assert.Equal("RSSI", Ctl<Label>("lblPCRssi").Text);
            // Calling the loop directly fails the same way, but reports only the missing-network
            // message, without the form's failed-start line.
            Assert.False(await clsCom.UdpQ_TxRx_loop(() => { }));   // the library's own failed start
            Assert.Equal(Util.E_loopState.off, clsCom.WifiLoopState);
            Assert.Equal(new[] { "network SSID and IP not found" }, UI.TakeMessages());
        });
    }

    [Fact]
    public void ApScan_Clear_AndListSelectionClear()
    {
        UI.Run(async () =>
        {
            await ShowWdmsTab();
            var term = Ctl<TextBox>("txtWifi_terminal");
            term.Text = "old";
            Click("btnWifi_APscan");
            Assert.Equal("old", term.Text);   // the stand-in sees no access point
            Assert.Empty(UI.TakeMessages());
            Click("btnWifi_Clear");
            Assert.Equal("", term.Text);
            // A listed device gives the clear button a real selection to remove.
            AddDevice(Dev1, 11);
            UI.Call(frm, "WiFiDataUpdate");
            var lsb = Ctl<ListBox>("lsbWifi_Avail_IP");
            lsb.SelectedIndex = 0;
            Click("btnWifi_clearLsb");
            Assert.Empty(lsb.SelectedItems);
        });
    }

    [Fact]
    public void DataUpdate_ShowsAddressesSsidColourAndDevices()
    {
        UI.Run(async () =>
        {
            await ShowWdmsTab();
            // These statics are what WiFiDataUpdate copies into the text boxes.
            clsCom.ipLocal = IPAddress.Parse("127.0.0.1");
            clsCom.ipMask = IPAddress.Parse("255.0.0.0");
            clsCom.ipBroadcast = IPAddress.Parse("127.255.255.255");
            clsCom.SSID = "wDMS-7";
            clsCom.BSSID = "aa:bb";
            AddDevice(Dev1, 11);
            AddDevice(Dev2, 12);
            UI.Call(frm, "WiFiDataUpdate");
            Assert.Equal("127.0.0.1", Ctl<TextBox>("txtWifi_IPlocal").Text);
            Assert.Equal("255.0.0.0", Ctl<TextBox>("txtWifi_IPmask").Text);
            Assert.Equal("127.255.255.255", Ctl<TextBox>("txtWifi_IPbc").Text);
            Assert.Equal("aa:bb", Ctl<TextBox>("txtWifi_BSSID").Text);
            var ssid = Ctl<TextBox>("txtWifi_SSID");
            Assert.Equal("wDMS-7", ssid.Text);
            // The SSID box turns yellow for "home" but not for "wDMS-7".
            Assert.NotEqual(Util.Colors.Yellow, ssid.BackColor);
            // Entries read as serial then IP; they are sorted here because dictionary order is not
            // fixed.
            Assert.Equal(new[] { "11 127.0.0.2", "12 127.0.0.3" }, Ctl<ListBox>("lsbWifi_Avail_IP").Items.Cast<object>().Select(o => o.ToString()).OrderBy(s => s));
            clsCom.SSID = "home";
            UI.Call(frm, "WiFiDataUpdate");
            Assert.Equal(Util.Colors.Yellow, ssid.BackColor);
        });
    }

    [Fact]
    public void UdpScan_PrintsPackets_SuppressingRepeats()
    {
        UI.Run(async () =>
        {
            await ShowWdmsTab();
            var d = AddDevice(Dev1, 11);
            // With repeat suppression on, only the first T 1 and the first T 2 reach the terminal,
            // so even the T 1 that follows T 2 is dropped.
            foreach (var s in new[] { "T 1", "T 1", "T 2", "T 1" })
                d.WiFiRxCh.Writer.TryWrite(new Packet(s, Dev1, 60123));
            // The scan keeps running while the state is run; setting it to off later ends the
            // task, which returns 0.
            clsCom.WifiLoopState = Util.E_loopState.run;
            var scan = (Task<int>)UI.Call(frm, "WiFiUDPscan")!;
            var term = Ctl<TextBox>("txtWifi_terminal");
            // An empty channel shows that every packet was read; the short delay lets the terminal
            // text catch up before the comparison.
            Assert.True(await UI.Until(() => d.WiFiRxCh.Reader.Count == 0));
            await Task.Delay(150);
            Assert.Equal("127.0.0.2:T 1\r\n127.0.0.2:T 2\r\n", term.Text);
            // With suppression off, a T 2 already printed earlier is printed again.
            Ctl<CheckBox>("chkWiFi_repeatSuppress").Checked = false;
            d.WiFiRxCh.Writer.TryWrite(new Packet("T 2", Dev1, 60123));
            Assert.True(await UI.Until(() => term.Text.EndsWith("T 2\r\n127.0.0.2:T 2\r\n")));
            clsCom.WifiLoopState = Util.E_loopState.off;
            Assert.Equal(0, await scan);
        });
    }

    [Fact]
    public void SendText_QueuesOnePacketPerDevice_OrPerSelectedDevice()
    {
        UI.Run(async () =>
        {
            await ShowWdmsTab();
            AddDevice(Dev1, 11);
            AddDevice(Dev2, 12);
            UI.Call(frm, "WiFiDataUpdate");
            var box = Ctl<TextBox>("txtTX_0");
            // Enter sends the box's text, seen here as /idn, as one packet per listed device; the
            // order is not fixed, so the addresses are sorted.
            UI.Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            var sent = new List<Packet>();
            while (clsCom.WifiTx.Reader.TryRead(out var p)) sent.Add(p);
            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, sent.Select(p => p.IP.ToString()).OrderBy(s => s));
            Assert.All(sent, p => Assert.Equal("/idn", p.Str));
            var lsb = Ctl<ListBox>("lsbWifi_Avail_IP");
            lsb.SelectedItem = lsb.Items.Cast<clsCom.clsIPdata>().First(x => x.serial == 12);
            // Double-click sends only to the selected device, leaving exactly one packet on
            // WifiTx.
            UI.Call(box, "OnDoubleClick", EventArgs.Empty);
            Assert.True(clsCom.WifiTx.Reader.TryRead(out var only));
            Assert.Equal(Dev2, only.IP);
            Assert.False(clsCom.WifiTx.Reader.TryRead(out _));
        });
    }

    [Fact]
    public void WifiLink_OpensOnlyWithDeviceAndLoop_AndDmsTalksThroughIt()
    {
        UI.Run(async () =>
        {
            var d = AddDevice(Dev1, 11);
            var dms = new clsDMS(new clsComConnect { comType = ComUtil.eComTypes.WIFI, Name = "wDMS 11" });
            // Open fails first because IPdata is unset, then because the loop is off, and each
            // failure adds its message in that order.
            Assert.False(await dms.Com.Open());
            dms.Com.Connect.IPdata = d;
            Assert.False(await dms.Com.Open());
            Assert.Equal(new[] { "open failed: IP not assigned", "open failed: WiFi loop not running" }, UI.TakeMessages());
            clsCom.WifiLoopState = Util.E_loopState.run;
            Assert.True(await dms.Com.Open());
            // The reply is queued on the device channel before the command is sent, so TxRxCLI
            // reads it straight back, while the command itself goes onto WifiTx addressed to Dev1.
            d.WiFiRxCh.Writer.TryWrite(new Packet("idn DMS serial 11", Dev1, 60123));
            var line = await dms.TxRxCLI("idn");
            Assert.False(line.Err);
            Assert.Equal("idn DMS serial 11", line.strCLI);
            Assert.True(clsCom.WifiTx.Reader.TryRead(out var p));
            Assert.Equal("idn", p.Str);
            Assert.Equal(Dev1, p.IP);
            await dms.Com.Close();
        });
    }
}
