/*
 * Drives clsDMS sessions end to end. A session starts SyncLoop against the simulated sensor that
 * Pty.Dms runs and waits for the run state. It then checks readings, pending configuration writes,
 * the tare reset, calibration upload and reload, and stopping by setting runState to off. Other
 * tests feed hand-written T lines, binary frames, configuration and getCal text straight to the
 * parsers, or run the example program under mono against the simulated sensor. The pty field holds
 * whichever pseudo-terminal a test created so that Dispose can close it, and Dispose also drains
 * the messages.
 */
using SelleLin;
using static SelleLin.clsDMS;
using static SelleLin.clsUOM;

namespace Tests;

/// <summary>clsDMS sessions as a program runs them, against the DMS sensor stand-in (its target at
/// 7.5 mm) or the test playing the sensor on a pseudo-terminal.</summary>
public class DmsTests : IDisposable
{
    Pty? pty;

    public void Dispose()
    {
        pty?.Dispose();
        UI.TakeMessages();
    }

    /// <summary>
    /// Every session talks to the pseudo-terminal at 115200 bit/s and gets a "Send cal" button on
    /// btnDMScalSend.
    /// </summary>
    static clsDMS NewDms(Pty p) => new(new clsComConnect { Name = "COM: " + p.Dev, ConnectString = p.Dev, BPS = 115200 })
    {
        btnDMScalSend = new Button { Text = "Send cal" },
    };

    /// <summary>A running session on the stand-in: SyncLoop started as a program starts it.</summary>
    async Task<(clsDMS dms, Task<int> loop)> Session(bool button = true)
    {
        // The simulated sensor keeps its target at 7.5 mm.
        pty = Pty.Dms(45, 7.5);
        var dms = NewDms(pty);
        var loop = dms.SyncLoop(button ? new Button { Text = "DMS" } : null);
        // The session waits up to 15 s for the run state; on failure the messages gathered so far,
        // joined with "|", become the assertion text.
        Assert.True(await dms.WaitForRunState(15000), string.Join("|", UI.Messages));
        return (dms, loop);
    }

    static async Task<int> Stop(clsDMS dms, Task<int> loop)
    {
        // Setting runState to off is how a session ends; the awaited loop yields its exit code, 0
        // on a clean stop.
        dms.runState = E_runState.off;
        return await loop;
    }

    static clsCalTable Table(int slot, params double[] pts)
    {
        // Points come in triples of distance in mm, signal and SNR, so Table(7, 0, 0, 0, 1, 1, 1,
        // 2, 2, 2) gives slot 7 three points at 0, 1 and 2 mm. Gain is fixed at 10 and the
        // description is "t" plus the slot.
        var cal = new clsCalTable { Slot = slot, Descr = "t" + slot, Gain = 10 };
        for (int i = 0; i < pts.Length; i += 3) cal.AddPnt(pts[i], E_UOM.mm, pts[i + 1], (int)pts[i + 2]);
        return cal;
    }

    [Fact]
    public void SyncLoop_RunsToCalibratedReadings_AndStopsOnRunStateOff()
    {
        UI.Run(async () =>
        {
            var (dms, loop) = await Session();
            Assert.True(dms.configInitialized && dms.calsInitialized);
            // Serial 1234 and two channels come from the simulated sensor's configuration.
            Assert.Equal(1234, dms.C.getKVI(E_Key.serial));
            Assert.Equal(2, dms.C.getKVI(E_Key.chCnt));
            Assert.Equal(21, dms.dCalTablesA[1][1].Pnts.Count);   // three packets, tpc 3
            // Waiting for three readings in history makes sure Tui holds a processed reading
            // before it is checked.
            Assert.True(await UI.Until(() => dms.qThistory.Count > 2));
            var t = dms.Tui;
            Assert.InRange(t.Timestamp, DateTime.Now.AddSeconds(-5), DateTime.Now);   // binary readings are stamped
            Assert.Equal(21.5, t.temp, 3);
            Assert.Equal(1.45, t.chA[0].signal, 3);                // 0.725 of Dpeak 2
            // Channel 2 measures the 7.5 mm target through its calibration.
            Assert.Equal(7.5, t.chA[1].distnC.ToDbl(E_UOM.mm), 2);
            Assert.Equal(7.5, t.chA[0].tareN.ToDbl(E_UOM.mm), 2);  // no tare yet
            Assert.Equal(72.5, t.chA[0].snrpC, 1);
            // The newest reading is also published on the qTlast channel.
            Assert.True(dms.qTlast.Reader.TryPeek(out _));
            // After the stop the session must be off, the port closed, and a further wait for the
            // run state must fail quickly.
            Assert.Equal(0, await Stop(dms, loop));
            Assert.Equal(E_runState.off, dms.runState);
            Assert.Equal(clsCom.E_OpenState.Closed, dms.Com.openState);
            Assert.False(await dms.WaitForRunState(100));
            Assert.Empty(UI.TakeMessages());
        });
    }

    [Fact]
    public void Example_PrintsCalibratedReadings()
    {
        pty = Pty.Dms(48, 3.25);
        // The example is built for net48 next to the tests and runs under mono with the device
        // path as its only argument.
        string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../examples/DmsExample/bin/Debug/net48/DmsExample.exe"));
        var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", exe + " " + pty.Dev) { UseShellExecute = false, RedirectStandardOutput = true })!;
        // Reading stdout to the end before WaitForExit keeps a full pipe from blocking the child
        // process.
        string output = p.StandardOutput.ReadToEnd();
        Assert.True(p.WaitForExit(30000));
        Assert.Equal(0, p.ExitCode);
        Assert.Contains("sensor 1234, distances in mm", output);
        // Five readings of the 3.25 mm target are expected, printed with three decimals.
        Assert.Equal(5, output.Split('\n').Count(l => l.Contains("distance 3.250")));
        Assert.Contains("closed, code 0", output);
    }

    [Fact]
    public void SyncLoop_SensorSilent_EndsInErrorWithCode1()
    {
        // Nothing answers on this pseudo-terminal, so the first ping gets no reply.
        pty = new Pty(46);
        UI.Run(async () =>
        {
            var dms = NewDms(pty);
            // SyncLoop gives up by itself, returning 1 with the session in error.
            Assert.Equal(1, await dms.SyncLoop(new Button()));
            Assert.Equal(E_runState.error, dms.runState);
            Assert.Contains("sensor not responding:open ping", UI.TakeMessages());
        });
    }

    [Fact]
    public void PendingWrites_TareReset_AndNewTargetReady()
    {
        UI.Run(async () =>
        {
            var (dms, loop) = await Session(button: false);      // SyncLoop takes no state button
            Assert.True(dms.C.setKV(E_Key.avg, new U_kVal(5)));
            Assert.Equal(5, dms.C.getKVI(E_Key.avg));            // a pending write shadows the read value
            // Setting tareResetFlag to 1 asks the running loop for a tare, and the loop sets the
            // flag back to 0 once done.
            dms.tareResetFlag = 1;
            // The wait covers all three conditions: pending writes sent, the tare flag cleared,
            // and channel 1's tare-relative distance near 0.
            Assert.True(await UI.Until(() => dms.C.ccdKVwr.IsEmpty && dms.tareResetFlag == 0 && Math.Abs(dms.Tui.chA[0].tareN.Scalar) < 0.01));
            // The stored tare point is the target, 7.5 mm, so the reading's tare-relative distance
            // becomes 7.5 − 7.5 = 0.
            Assert.Equal(7.5, dms.C.getKVD(E_Key.tareN, 1), 2);
            Assert.Equal(7.5, dms.Tui.chA[1].tareN.ToDbl(E_UOM.mm), 2);   // channel 2 keeps no tare
            // While the loop runs, NewTargetReady(3) returns a fresh reading.
            var fresh = await dms.NewTargetReady(3);
            Assert.Equal(7.5, fresh.chA[0].distnC.ToDbl(E_UOM.mm), 2);
            Assert.Equal(0, await Stop(dms, loop));
            // the sensor kept what was written
            Assert.True(await dms.Com.Open());
            // Reading the configuration again on a fresh open proves that the avg value reached
            // the sensor.
            Assert.False((await dms.GetConfig()).Err);
            Assert.Equal(5, dms.C.getKVI(E_Key.avg));
            await dms.Com.Close();
            // Without the loop no reading arrives, so after 100 ms an empty reading comes back
            // together with a timeout message.
            var none = await dms.NewTargetReady(3, 100);
            Assert.Equal(0, none.chA[0].signal);
            Assert.Contains("NewTargetReady timeout", UI.TakeMessages());
        });
    }

    [Fact]
    public void SetCal_UploadsNewTable_ThenReloads()
    {
        UI.Run(async () =>
        {
            var (dms, loop) = await Session();
            var cal = Table(3, 1, 0.1, 10, 2, 0.2, 20, 3, 0.35, 30);
            cal.Channel = 2;
            // Marking the new table with send = true hands it to the running loop, which uploads
            // it and then reloads the calibration tables.
            dms.CalNewA = [new clsCalNew { send = true, Cal = cal }];
            // Channel 2's tables live at index 1 of dCalTablesA.
            Assert.True(await UI.Until(() => dms.calsInitialized && dms.dCalTablesA[1].ContainsKey(3), 10000));
            var back = dms.dCalTablesA[1][3];
            Assert.Equal("t3", back.Descr);
            Assert.Equal(3, back.Pnts.Count);
            Assert.Equal(0.35, back.Pnts[2].signal);
            // Channel 1 must not gain the table.
            Assert.False(dms.dCalTablesA[0].ContainsKey(3));
            Assert.Equal(0, await Stop(dms, loop));
            Assert.Empty(UI.TakeMessages());
        });
    }

    [Fact]
    public void GetCals_OneChannel_KeepsTheOthers()
    {
        UI.Run(async () =>
        {
            var (dms, loop) = await Session();
            Assert.Equal(0, await Stop(dms, loop));
            Assert.True(await dms.Com.Open());
            // Slot 7 is planted in both channels so that a reload of channel 2 alone can be told
            // apart.
            dms.dCalTablesA[0][7] = Table(7, 0, 0, 0, 1, 1, 1, 2, 2, 2);
            dms.dCalTablesA[1][7] = Table(7, 0, 0, 0, 1, 1, 1, 2, 2, 2);
            Assert.False((await dms.GetCals(2)).Err);
            Assert.True(dms.dCalTablesA[0].ContainsKey(7));
            // Channel 2 is replaced with what the sensor holds, slot 1 only, while channel 1 keeps
            // the planted slot.
            Assert.Equal(new[] { 1 }, dms.dCalTablesA[1].Keys);
            await dms.Com.Close();
        });
    }

    [Fact]
    public void LabelledTLines_CalibratedWithAndWithoutRCflag()
    {
        pty = new Pty(47);
        UI.Run(async () =>
        {
            var dms = NewDms(pty);
            Assert.True(await dms.Com.Open());
            // One channel in mm, SNR scaled to 200, calibration slot 1, Dpeak 2, near tare 1 mm,
            // far tare 0, and RCflag off.
            string cfg = "getConfig chCnt 1 uom mm Tformat 15 snrMax 200 calTable 1 Dpeak 2 tareN 1 tareF 0 RCflag false";
            Assert.Equal(0, dms.C.listToConfig(Util.lineSplit(cfg)));
            // Signal rises from 0.2 at 0 mm to 0.6 at 10 mm and falls to 0.4 at 20 mm, so one
            // signal maps to both a near and a far distance.
            dms.dCalTablesA[0][1] = Table(1, 0, 0.2, 100, 10, 0.6, 200, 20, 0.4, 100);
            dms.streamOn = 1;
            await Task.Run(() => pty.Write("T temp 20 signal 0.8 snr 150\r\nsa\r\n"));
            // GetTarget reports one reading, which is queued on qT and added to history.
            Assert.Equal(1, await dms.GetTarget());
            Assert.True(dms.qT.TryPeek(out var t));
            Assert.Single(dms.qThistory);
            Assert.Equal(20, t.temp);
            Assert.Equal(75, t.chA[0].snr100);                   // snr as a share of snrMax
            Assert.Equal(5, t.chA[0].distnC.ToDbl(E_UOM.mm), 6);   // 0.8 / Dpeak = 0.4
            // The same 0.4 on the falling side lies at 20 mm, the far distance.
            Assert.Equal(20, t.chA[0].distfC.ToDbl(E_UOM.mm), 6);
            // The near distance minus the 1 mm near tare gives 4.
            Assert.Equal(4, t.chA[0].tareN.ToDbl(E_UOM.mm), 6);
            Assert.Equal(40, t.chA[0].snrpC, 6);
            // Going back from 5 mm gives the table signal 0.4, without the Dpeak factor.
            Assert.Equal(0.4, dms.distToSig(new DistUOM(5, E_UOM.mm), dms.dCalTablesA[0][1]), 6);

            Assert.Equal(0, dms.C.listToConfig(Util.lineSplit("RCflag true")));
            Assert.True(dms.C.RCflag);
            var r = new clsT();
            r.chA[0].signal = 0.5;
            r.chA[0].snr = 60;
            // With RCflag on, 0.5 lies three quarters of the way from 0.2 to 0.6, so near is 7.5
            // mm. It lies half way back from 0.6 to 0.4, so far is 15 mm. The table's SNR at 7.5
            // mm interpolates to 100 + 0.75 × 100 = 175.
            Assert.True(dms.sigToDist(ref r, dms.dCalTablesA[0][1], 1));
            Assert.Equal(7.5, r.chA[0].distnC.Scalar, 6);        // the signal is used as it is
            Assert.Equal(15, r.chA[0].distfC.Scalar, 6);
            Assert.Equal(6000.0 / 175, r.chA[0].snrpC, 6);       // 60 of the table's 175
            // A one-point table has no interval to interpolate in, so the conversion fails.
            Assert.False(dms.sigToDist(ref r, Table(1, 0, 0, 0), 1));
            await dms.Com.Close();
        });
    }

    [Fact]
    public void BinaryFrame_TformatFields()
    {
        var C = new clsConfigDMS();
        C.initKVprop();
        C.listToConfig(Util.lineSplit("getConfig chCnt 2 Tformat 15 snrMax 255"));
        var t = new clsT();
        byte[] frame = { 0xd7, 0x00, 1, 0x00, 0x00, 0x18, 51, 0x00, 0x00, 0x10, 255 };
        Assert.Equal(0, t.binArrayToT(frame, E_UOM.mm, C));
        Assert.Equal(21.5, t.temp, 6);
        Assert.Equal(1.5, t.chA[0].signal);
        Assert.Equal(20, t.chA[0].snr100);
        Assert.Equal(1.0, t.chA[1].signal);
        C.listToConfig(Util.lineSplit("Tformat 49 chCnt 1"));
        var d = new clsT();
        // Tformat 49 on one channel reads a leading byte followed by two floats as the near and
        // far distances. BitConverter writes them in the machine's byte order.
        var f2 = new List<byte> { 1 };
        f2.AddRange(BitConverter.GetBytes(2.5f));
        f2.AddRange(BitConverter.GetBytes(9f));
        Assert.Equal(0, d.binArrayToT(f2.ToArray(), E_UOM.mm, C));
        Assert.Equal(2.5, d.chA[0].distn.Scalar);
        Assert.Equal(9, d.chA[0].distf.Scalar);
    }

    [Fact]
    public void ConfigRules_TypedGettersChannelsAndPendingWrites()
    {
        UI.Run(() =>
        {
            var C = new clsConfigDMS();
            // Quoted values keep their spaces, ".2" addresses channel 2 of a channel key, and
            // calTableAvail holds a list.
            string cfg = "getConfig serial 77 fwVer 1.5 uom mI HWstr \"a b\" gain 3 gain.2 4 calTableAvail \"1 2 5\" RCflag 1 avg 1 avgMax 2 sampleClkPer 0.001";
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // a comma-decimal machine
            // Restoring the culture in finally keeps the de-DE setting from leaking into other
            // tests, whatever the parse does.
            try { Assert.Equal(0, C.listToConfig(Util.lineSplit(cfg))); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal(77, C.getKVI(E_Key.serial));
            Assert.Equal(1.5, C.getKVD(E_Key.fwVer));
            Assert.Equal(E_UOM.mI, C.getKVuom());
            Assert.Equal("a b", C.getKVstr(E_Key.HWstr));
            Assert.Equal(4, C.getKVI(E_Key.gain, 2));
            // The list key returns its items for channel 1.
            Assert.Equal(new[] { 1, 2, 5 }, C.getKVIA(E_Key.calTableAvail, 1));
            Assert.True(C.getKVB(E_Key.RCflag));
            Assert.Equal(-1, C.getKVI(E_Key.opticPwr, 0, -1));     // not read: the default
            Assert.True(C.KVavail(E_Key.gain, 1));
            Assert.Empty(UI.TakeMessages());
            Assert.Equal(-1, C.getKVI(E_Key.gain, 0, -1));        // channel key without channel
            Assert.False(C.setKV(E_Key.serial, new U_kVal(1), 2)); // non-channel key with channel
            // Each of the two misuses shows one message.
            Assert.Equal(2, UI.TakeMessages().Count);
            Assert.False(C.setKV(E_Key.gain, new U_kVal(3), 1));   // equal to the read value
            Assert.True(C.setKV(E_Key.gain, new U_kVal(7), 1));
            Assert.True(C.setKV(E_Key.gain, new U_kVal(6), 1));    // the newer value replaces the pending one
            Assert.False(C.setKV(E_Key.gain, new U_kVal(6), 1));   // a repeat is not queued again
            Assert.Equal(6, C.getKVI(E_Key.gain, 1));

            var cmb = new ComboBox();
            C.cmbAvgLoad(cmb);
            Assert.Equal(3, cmb.Items.Count);
            // The combo is expected to hold three entries, with the read avg of 1 selected.
            Assert.Equal(1, ((clsConfigDMS.clsCmbAvg)cmb.SelectedItem).avg);
            Assert.Equal(500, ((clsConfigDMS.clsCmbAvg)cmb.SelectedItem).ss, 6);
            C.listToConfig(Util.lineSplit("avg 9"));
            C.cmbAvgSet(cmb);
            // avg 9 is not among the entries, so nothing is selected.
            Assert.Equal(-1, cmb.SelectedIndex);

            C.setKV(E_Key.gain, new U_kVal(8), 2);
            C.setKV(E_Key.fwVer, new U_kVal(0.000123456789));
            C.setKV(E_Key.uom, new U_kVal(E_UOM.mm));
            // Four keys are now pending: gain for channels 1 and 2, fwVer and uom. With lines
            // capped at 30 characters, they spread over several setConfig lines.
            var lines = C.strBldSetCmd(out var keys, 30);
            Assert.Equal(4, keys.Count);
            Assert.True(lines.Count > 1);
            Assert.All(lines, l => Assert.True(l.StartsWith("setConfig ") && l.Length <= 30, l));
            string all = string.Join(" ", lines);
            Assert.Contains("gain 6", all);
            Assert.Contains("gain.2 8", all);
            // fwVer is written shortened to 0.0001234568 rather than in full.
            Assert.Contains("fwVer 0.0001234568", all);
            Assert.Contains("uom mm", all);
            // Building the lines takes the pending writes off the queue.
            Assert.True(C.ccdKVwr.IsEmpty);
            // With nothing pending, a bare "setConfig" remains.
            Assert.Equal(new[] { "setConfig" }, C.strBldSetCmd(out _));
        });
    }

    [Fact]
    public void SetLineComp_ComparesEchoByKeyType()
    {
        var dms = new clsDMS();
        Assert.True(dms.setLineComp("setConfig avg 3", "setConfig avg 3"));
        // A difference as small as 1.0000001 against 1 still matches, and uom compares without
        // case. Integers and the Dpeak.2 values must match exactly. A line that is not setConfig,
        // a key without a value, or an empty line never matches.
        Assert.True(dms.setLineComp("setConfig fwVer 1.0000001 avg 3", "setConfig fwVer 1 avg 3"));
        Assert.True(dms.setLineComp("setConfig uom mm", "setConfig uom MM"));
        Assert.False(dms.setLineComp("setConfig avg 4", "setConfig avg 3"));
        Assert.False(dms.setLineComp("setConfig Dpeak.2 2.5", "setConfig Dpeak.2 2.6"));
        Assert.False(dms.setLineComp("getConfig avg 3", "setConfig avg 3"));
        Assert.False(dms.setLineComp("setConfig avg", "setConfig avg 3"));
        Assert.False(dms.setLineComp("", "setConfig avg 3"));
    }

    [Fact]
    public void CalTableParsing_ErrorCodesAndText()
    {
        UI.Run(() =>
        {
            var dms = new clsDMS();
            // Parse returns 0 for a valid table; otherwise it returns a code for the field that
            // failed, from 2 for channel up to 11 for a count mismatch.
            int Parse(string s) => dms.LstToCalTble(Util.lineSplit(s), out _, E_UOM.mm);
            string pts = " points \"0 0.1 5 1 0.2 6 2 0.3 7\"";
            // Points are triples of distance, signal and SNR, three here to match pntCnt 3.
            Assert.Equal(0, Parse("getCal calTable 2 channel 2 descr x gain 9 RCgain 5 pntCnt 3" + pts));
            Assert.Equal(2, Parse("getCal channel x"));
            Assert.Equal(3, Parse("getCal RCgain x"));
            Assert.Equal(4, Parse("getCal calTable x"));
            // A 25-character description is too long.
            Assert.Equal(5, Parse("getCal descr \"1234567890123456789012345\""));
            Assert.Equal(6, Parse("getCal gain x"));
            Assert.Equal(7, Parse("getCal pntCnt x"));
            // Two numbers cannot form a triple.
            Assert.Equal(8, Parse("getCal points \"1 2\""));
            Assert.Equal(9, Parse("getCal points \"1 x 2\""));
            Assert.Equal(10, Parse("getCal points \"1 2 x\""));
            // pntCnt 4 against three points gives code 11 and a message with both counts.
            Assert.Equal(11, Parse("getCal pntCnt 4" + pts));
            Assert.Contains("cal pntCnt mismatch:4:3", UI.TakeMessages());

            // The table is split over two getCal lines, numbered by pn 1 and pn 2 and separated by
            // a blank line; the second line switches the points to mI.
            string text = "getCal calTable 4 channel 1 descr \"two lines\" gain 20 uom mm tpc 2 pn 1\n\ngetCal pn 2 uom mI points \"1000 0.5 9 2000 0.6 8 3000 0.7 7\"\n";
            Assert.Equal(0, dms.TxtToCalTble(text, out var cal));
            Assert.Equal(4, cal.Slot);
            Assert.Equal("two lines", cal.Descr);
            Assert.Equal(3, cal.Pnts.Count);
            // 1000 mI × 0.0254 = 25.4 mm.
            Assert.Equal(25.4, cal.Pnts[0].Distance.ToDbl(E_UOM.mm), 6);
        });
    }

    [Fact]
    public void CalTables_ComboGridCopyDistToSigAndReport()
    {
        UI.Run(() =>
        {
            var dms = new clsDMS();
            // Four slots, with channel 1 configured on slot 2 and channel 2 on slot 9.
            dms.C.listToConfig(Util.lineSplit("getConfig calTableMax 4 calTable 2 calTable.2 9"));
            var cal = Table(2, 0, 0.1, 10, 10, 0.5, 20, 20, 0.9, 30);
            cal.Channel = 2;
            cal.RCgain = 1234;
            // The table sits in channel 1's dictionary even though its Channel says 2.
            dms.dCalTablesA[0][2] = cal;
            var cmb = new ComboBox();
            Assert.Equal(0, dms.CalTablesToComboBox(cmb, 1));
            // Every slot up to calTableMax gets an entry, either "slot: description" or "empty",
            // and the configured slot 2 is selected.
            Assert.Equal(new[] { "1: empty", "2: t2", "3: empty", "4: empty" }, cmb.Items.Cast<object>().Select(o => o.ToString()));
            Assert.Equal(1, cmb.SelectedIndex);
            Assert.Same(cal, dms.cmbToCal(cmb, 1));
            dms.dCalTablesA[1][1] = cal;
            // Channel 2's configured slot 9 lies beyond the four entries, so nothing gets
            // selected.
            Assert.Equal(-1, ((Func<int>)(() => { dms.CalTablesToComboBox(cmb, 2); return cmb.SelectedIndex; }))());
            // A null combo box returns 1.
            Assert.Equal(1, dms.CalTablesToComboBox(null, 1));
            cmb.SelectedIndex = 2;
            // An empty slot gives a table with Slot 0 and a message naming slot 3.
            Assert.Equal(0, dms.cmbToCal(cmb, 1).Slot);
            Assert.Contains("cal table not found for slot:3", UI.TakeMessages());

            // The copy constructor keeps the channel, RCgain and points.
            var copy = new clsCalTable(cal);
            Assert.Equal(2, copy.Channel);
            Assert.Equal(1234, copy.RCgain);
            Assert.Equal(3, copy.Pnts.Count);

            // 5 mm lies half way from 0.1 at 0 mm to 0.5 at 10 mm, giving 0.3; 50 mm is outside
            // the table and gives 0.
            Assert.Equal(0.3, dms.distToSig(new DistUOM(5, E_UOM.mm), cal), 6);
            Assert.Equal(0, dms.distToSig(new DistUOM(50, E_UOM.mm), cal));

            var calNew = new clsCalNew { Cal = cal };
            calNew.lstConfirmErr.Add(new DistUOM(0.01, E_UOM.mm));
            calNew.lstConfirmErr.Add(new DistUOM(0.02, E_UOM.mm));
            // The v1 report is a CSV with CRLF rows: a title row, a header row, then the data
            // rows, 53 rows in all here.
            var rows = dms.CSVv1(calNew).Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal("test, v1", rows[0]);
            Assert.Equal(53, rows.Length);
            Assert.Equal("distance,signal,snr,confirm dist,,,,", rows[1]);
            // Point rows start with the distance in mI and the signal, both to 8 places.
            Assert.StartsWith(new DistUOM(10, E_UOM.mm).ToStr(E_UOM.mI, 8) + "," + X_tagBtn.X_toStr(0.5, 8) + ",20,", rows[3]);
            Assert.EndsWith(",10,,model,,,", rows[2]);
            // RCgain appears in the fifth column of one of the rows.
            Assert.Contains("1234", rows.Skip(1).Select(r => r.Split(',')[4]));
        });
    }
}
