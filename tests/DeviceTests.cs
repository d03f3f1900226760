/*
 * Plays the far end of a pseudo-terminal to exercise the firmware updaters, the ESP32 updaters,
 * the gauge and the stage drivers. Device scripts either run on Task.Run, reading commands and
 * writing replies in the order the protocol needs, or answer each command line through a
 * Pty.Respond callback. The code under test runs inside UI.Run, and waiting on the device task
 * afterwards rethrows any assertion that failed on that side. Every test instance owns a fresh
 * pseudo-terminal and a unique temporary firmware path. Dispose removes both, clears
 * FTD2XX_DEVICES so the FTDI class sees no adapters, and drains the collected messages.
 */
using SelleLin;
using static SelleLin.clsUOM;

namespace Tests;

/// <summary>Firmware updaters, the ESP32 updaters, the gauge and the stages, each against the
/// test playing its device on the other end of a pseudo-terminal.</summary>
public class DeviceTests : IDisposable
{
    /// <summary>
    /// xUnit creates one instance per test, so each test gets its own pseudo-terminal.
    /// </summary>
    readonly Pty pty = new(52);
    /// <summary>
    /// A GUID in the name keeps concurrent runs from sharing a file.
    /// </summary>
    readonly string file = Path.Combine(Path.GetTempPath(), "fw_" + Guid.NewGuid() + ".bin");

    public void Dispose()
    {
        pty.Dispose();
        File.Delete(file);
        Environment.SetEnvironmentVariable("FTD2XX_DEVICES", null);
        UI.TakeMessages();
    }

    /// <summary>
    /// Each access returns a fresh connection pointing at the pseudo-terminal's device path.
    /// </summary>
    clsComConnect Conn => new() { Name = "COM: " + pty.Dev, ConnectString = pty.Dev };

    /// <summary>
    /// The updaters and Init take the connection from a combo box, so this one holds only Conn,
    /// already selected.
    /// </summary>
    ComboBox Cmb()
    {
        var cmb = new ComboBox();
        cmb.Items.Add(Conn);
        cmb.SelectedIndex = 0;
        return cmb;
    }

    /// <summary>An Intel-HEX data record with its checksum.</summary>
    static string Record(int addr, int type, params byte[] data)
    {
        // Count, address high byte, address low byte and record type come first, then the data.
        // The checksum is the two's complement of the byte sum, so Record(0, 1) is 00 00 00 01
        // plus FF, the end-of-file record ":00000001FF".
        var b = new List<byte> { (byte)data.Length, (byte)(addr >> 8), (byte)addr, (byte)type };
        b.AddRange(data);
        b.Add((byte)(-b.Sum(x => x) & 0xff));
        return ":" + string.Concat(b.Select(x => x.ToString("X2")));
    }

    /// <summary>
    /// Four bytes at 0x0000, two at 0x0102, then the end record; with 256-byte pages the second
    /// record falls on page 1 at offset 2.
    /// </summary>
    static readonly string Hex = Record(0x0000, 0, 1, 2, 3, 4) + "\r\n" + Record(0x0102, 0, 0xaa, 0xbb) + "\r\n" + Record(0, 1);

    [Fact]
    public void HexToImage_PagesFillAndChecksumError()
    {
        UI.Run(() =>
        {
            var fw = new clsFW();
            // The image is expected to be 256 pages with gaps filled with 0xff, and each page
            // keeps a hex string of its data.
            Assert.Equal(256, fw.HexToImage(Hex));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xff }, fw.pagedatalist[0].data.Take(5));
            Assert.Equal(0xaa, fw.pagedatalist[1].data[2]);
            Assert.StartsWith("01020304FF", fw.pagedatalist[0].strHex);
            Assert.Equal(1, fw.pagedatalist[1].page);
            // The bytes sum to 0x0E, so the correct checksum is F2. F3 makes the parse return 0
            // and show a checksum message.
            Assert.Equal(0, fw.HexToImage(":0400000001020304F3"));
            Assert.Equal(new[] { "Checksum error" }, UI.TakeMessages());
        });
    }

    [Fact]
    public void FirmwareUpdateV1_PagesEchoedAndConfirmed()
    {
        var fw = new clsFW();
        var pages = new List<byte[]>();
        var device = Task.Run(() =>
        {
            // This script expects the following order: the updater sends /reboot, the device
            // answers "boot s", the updater replies Y, and then the device asks for each page with
            // "p".
            Assert.Equal("/reboot", pty.ReadLine());
            pty.Write("boot s");
            Assert.Equal("Y", pty.ReadText(1));
            for (int p = 0; p < 256; p++)
            {
                pty.Write("p");
                // Each page arrives as 258 bytes: the page number big-endian in two bytes, then
                // 256 data bytes. The device echoes the data and expects "+" as confirmation.
                byte[] got = pty.Read(258, 5000);
                Assert.Equal(p, got[0] * 256 + got[1]);
                byte[] data = got.Skip(2).ToArray();
                pages.Add(data);
                pty.Write(data);
                Assert.Equal("+", pty.ReadText(1));
            }
            // After page 255 the updater ends with two 0xaa bytes.
            Assert.Equal(new byte[] { 0xaa, 0xaa }, pty.Read(2));
        });
        // 256 round trips need far more than the default wait, hence 120 s.
        UI.Run(async () =>
        {
            var txt = new TextBox();
            Assert.True(await fw.FWupdate_v1(Cmb(), Hex, "dms", txt));
            Assert.EndsWith("page:255\r\nFirmware complete", txt.Text);
        }, 120000);
        device.Wait();
        // The first page carries the image bytes 1, 2, 3, 4 followed by 0xff fill.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 0xff }, pages[0].Take(5));
        Assert.Empty(UI.TakeMessages());
    }

    [Fact]
    public void FirmwareUpdateV1_WrongEcho_Fails()
    {
        var fw = new clsFW();
        var device = Task.Run(() =>
        {
            pty.ReadLine();
            // A bare "s" is enough to get the Y reply.
            pty.Write("s");
            pty.ReadText(1);
            for (int p = 0; p < 2; p++)
            {
                pty.Write("p");
                byte[] data = pty.Read(258, 5000).Skip(2).ToArray();
                // Flipping one bit in the second page's echo must make the updater stop with
                // "failed page confirm", so the device reads no "+" for that page.
                if (p == 1) data[0] ^= 1;
                pty.Write(data);
                if (p == 0) pty.ReadText(1);
            }
        });
        UI.Run(async () => Assert.False(await fw.FWupdate_v1(Cmb(), Hex, "dms", new TextBox())));
        device.Wait();
        Assert.Equal(new[] { "failed page confirm" }, UI.TakeMessages());
        // a checksum error stops both updaters before the port opens, whatever pages are left over
        UI.Run(async () =>
        {
            Assert.False(await fw.FWupdate_v1(Cmb(), ":0400000001020304F3", "dms", new TextBox()));
            Assert.False(await fw.FWupdate_v2(Cmb(), ":0400000001020304F3", new TextBox()));
        });
        Assert.Equal(new[] { "Checksum error", "Checksum error" }, UI.TakeMessages());
    }

    [Fact]
    public void FirmwareUpdateV2_AfterManualPowerReset_TextPagesEchoed()
    {
        var fw = new clsFW();
        var device = Task.Run(() =>
        {
            Assert.Equal("/reboot", pty.ReadLine());
            Thread.Sleep(5500);                  // no boot loader within 5 s: the operator power cycles
            pty.Write("BL?\r\n");
            // Once the boot loader shows up, the updater starts the transfer with "/FW start 1"
            // and waits for "FW_BL ready".
            Assert.Equal("/FW start 1", pty.ReadLine());
            pty.Write("FW_BL ready\r\n");
            for (int p = 0; p < 256; p++)
            {
                string cmd = pty.ReadLine();
                Assert.StartsWith($"/FW page {p} data ", cmd);
                // Field 4 of "/FW page p data HEX" is the hex text. The reply repeats it after
                // "FW_BL", which is the echo the updater checks.
                pty.Write($"FW_BL page {p} data {cmd.Split(' ')[4]}\r\n");
            }
            Assert.Equal("/reboot", pty.ReadLine());
        });
        UI.Run(async () =>
        {
            var txt = new TextBox();
            Assert.True(await fw.FWupdate_v2(Cmb(), Hex, txt));
            Assert.EndsWith("page:255\r\nFirmware complete", txt.Text);
            // The first line the boot loader sent is kept as its prefix.
            Assert.Equal("BL?", fw.BLprefix);
        }, 120000);
        device.Wait();
        // Missing the auto-reset raises exactly one message, and the update still completes.
        Assert.StartsWith("Error at auto-reset", UI.TakeMessages().Single());
    }

    class Progress : IProgress<int>
    {
        /// <summary>
        /// Records every reported percentage in order.
        /// </summary>
        public readonly List<int> Seen = new();
        public void Report(int value) => Seen.Add(value);
    }

    [Fact]
    public void Esp32SerialPortUpdater_SendsChunksWithProgress()
    {
        var fwBytes = Enumerable.Range(0, 2500).Select(i => (byte)i).ToArray();
        File.WriteAllBytes(file, fwBytes);
        var device = Task.Run(() =>
        {
            Assert.Equal("update", pty.ReadLine());
            pty.Write("Starting firmware update...\r\n");
            // The whole 2500-byte file must arrive unchanged after the start reply.
            return pty.Read(2500, 5000);
        });
        var progress = new Progress();
        UI.Run(async () => Assert.True(await new Esp32SerialPortUpdater().UpdateFirmware(pty.Dev, file, progress)));
        Assert.Equal(fwBytes, device.Result);
        // The values match 1024-byte chunks: 1024 × 100 / 2500 = 40.96 and 2048 × 100 / 2500 =
        // 81.92, truncated, then 100 at the end.
        Assert.Equal(new[] { 40, 81, 100 }, progress.Seen);
        Assert.Equal(new[] { "Firmware update complete." }, UI.TakeMessages());
        UI.Run(async () =>
        {
            // With nothing answering, a 300 ms wait ends in false and a message; a missing file
            // gives false with its own message.
            Assert.False(await new Esp32SerialPortUpdater().UpdateFirmware(pty.Dev, file, null, 300));
            Assert.False(await new Esp32SerialPortUpdater().UpdateFirmware(pty.Dev, file + ".none"));
        });
        Assert.Equal(new[] { "ESP32 did not respond with ready signal.", "Firmware file not found." }, UI.TakeMessages());
    }

    [Fact]
    public void Esp32SerialUpdaterV1_OverFtdi_SendsEachByteOnce()
    {
        var fwBytes = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
        File.WriteAllBytes(file, fwBytes);
        // The FTDI class maps the description "wDMS 9" to this pseudo-terminal, so opening by that
        // description reaches the device script.
        Environment.SetEnvironmentVariable("FTD2XX_DEVICES", "wDMS 9=" + pty.Dev);
        var device = Task.Run(() =>
        {
            // The updater opens with FLASHUPDATE sent twice, 22 characters with no line end.
            Assert.Equal("FLASHUPDATEFLASHUPDATE", pty.ReadText(22));
            pty.Write("Start Firmware Update\r\n");
            // Reading for up to 100 bytes more than the file holds lets the equality check catch
            // any byte sent twice.
            return pty.Read(2600, 3000);
        });
        UI.Run(async () =>
        {
            var txt = new TextBox();
            var con = new clsComConnect { Name = "USB: wDMS 9", ConnectString = "wDMS 9", comType = ComUtil.eComTypes.FTDI };
            Assert.True(await new Esp32SerialUpdater_v1().UpdateFirmware(con, file, txt));
            // Progress goes to the text box here, one "Update:" line per step.
            Assert.EndsWith("Update:81\r\nUpdate:100\r\n", txt.Text);
        });
        Assert.Equal(fwBytes, device.Result);
    }

    [Fact]
    public void Gauge_InitAndAveragedNumDen()
    {
        int idn = 0, nd = 0;
        // The first /idn gets no reply, so Init has to ask twice to see "idn GC". /test ND answers
        // num 2 den 10, then 3/11, 4/12 and 5/13, one step per request.
        pty.Respond(c => c == "/idn" ? (++idn == 1 ? null : "idn GC\r\n")
                      : c == "/test ND" ? $"test num {2 + nd} den {10 + nd++}\r\n" : null);
        UI.Run(async () =>
        {
            var gc = new clsGC();
            // Before Init the gauge answers (0, 0) and reports that it is not open.
            Assert.Equal((0, 0), await gc.getND());
            Assert.Equal(new[] { "GC not open" }, UI.TakeMessages());
            Assert.True(await gc.Init(Cmb()));
            Assert.Equal(2, idn);
            Assert.Equal((3, 11), await gc.getND(2));   // (3+4)/2, (11+12)/2: the first reply was discarded
            // A count of 0 still takes one reading, the next in line.
            Assert.Equal((5, 13), await gc.getND(0));
            await gc.Com.Close();
        });
    }

    [Fact]
    public void NeatStage_InitHomeMoveRead()
    {
        string pos = "-25000";                // the encoder, in the 0.01 mI steps that MA takes
        pty.Respond(c =>
        {
            // MA sets the encoder value the stage will report. RS answers F, and RE reports the
            // position as E followed by the count.
            if (c.StartsWith("MA ")) { pos = c.Substring(3); return "*"; }
            return c switch { "MED" or "MFD" or "MH+" => "*", "RS" => "F", "RE" => $"E{pos}\r*", _ => null };
        });
        UI.Run(async () =>
        {
            var stage = new clsStage();
            var type = new ComboBox();
            var form = new Form();
            form.Controls.Add(type);
            form.Show();
            // The stage type list is expected to start on NEAT.
            clsStage.cmbLoad(type);
            Assert.Equal(clsStage.E_stageType.NEAT, clsStage.cmbRead(type));
            Assert.True(await stage.Init(Cmb(), clsStage.cmbRead(type)));
            Assert.Equal(clsStage.E_stageType.NEAT, stage.StageType);
            // −25000 steps of 0.01 mI on a flipped axis read as 250 mI.
            Assert.Equal(250, await stage.ReadMils(), 6);
            Assert.True(await stage.Home(false));
            Assert.Equal(0, await stage.GotoMills(250));          // 0.01 mI steps, axis flipped
            // 1 mm is 39.37 mI, sent as MA −3937. Reading back gives 3937 × 0.01 × 0.0254 =
            // 0.99999 mm, which matches 1 to three decimals.
            Assert.Equal(0, await stage.GotoDist(1, E_UOM.mm));
            Assert.Equal(1, await stage.ReadMM(), 3);             // read back as sent
            // 2500 mI is out of range, so the call returns 2, shows the message and sends no MA,
            // as the command log shows.
            Assert.Equal(2, await stage.GotoMills(2500));
            Assert.Equal(new[] { "max range exceeded" }, UI.TakeMessages());
            // The full command log pins down the order: two setup commands, position reads, homing
            // with MH+, and each move followed by RS and RE.
            Assert.Equal(new[] { "MED", "MFD", "RE", "RE", "MH+", "RS", "RE", "MA -25000", "RS", "RE", "MA -3937", "RS", "RE", "RE" }, pty.Commands);
            await stage.Com.Close();
            form.Close();
        });
    }

    [Fact]
    public void AirStage_HomeMoveAndRange()
    {
        // The air stage answers "-->" to STOP and PFBOFF 0 and "!" to a move; any other command
        // gets no reply.
        pty.Respond(c => c is "STOP" or "PFBOFF 0" ? "-->" : c.StartsWith("MA ") ? "!" : null);
        UI.Run(async () =>
        {
            var stage = new clsStage { StageType = clsStage.E_stageType.NEAT };
            // Init takes a connection directly here and replaces the preset NEAT type.
            Assert.True(await stage.Init(Conn, clsStage.E_stageType.AIR));
            Assert.Equal(clsStage.E_stageType.AIR, stage.StageType);
            // Until the stage is homed, the position reads as NaN.
            Assert.True(double.IsNaN(await stage.ReadMils()));
            Assert.Equal(0, await stage.GotoMills(100));          // before any home: the position is unknown
            Assert.Equal(100, await stage.ReadMils());
            // Homing resets the position to 0.
            Assert.True(await stage.HomeX());
            Assert.Equal(0, await stage.ReadMils());
            // 3500 mI is beyond the range, so the call returns 1, sends nothing and shows the
            // message; the log holds only the two earlier moves.
            Assert.Equal(1, await stage.GotoMills(3500));
            Assert.True(await stage.Wait(1000));
            Assert.Equal(new[] { "MA -127000 3 1", "STOP", "PFBOFF 0", "MA 0 3 1" }, pty.Commands);
            Assert.Equal(new[] { "max range exceeded" }, UI.TakeMessages());
            await stage.Com.Close();
        });
    }
}
