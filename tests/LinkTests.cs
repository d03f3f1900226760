/*
 * Drives clsCom over a pseudo-terminal and checks every byte sent or received at the far end
 * through pty. Serial tests open the pty device directly. The FTDI and VISA tests first set
 * FTD2XX_DEVICES or VISA_RESOURCES, so that the ComUtil listings map their names onto the same
 * device. Each body runs through UI.Run, and messages the library raises are read back with
 * UI.TakeMessages.
 */
using System.Diagnostics;
using SelleLin;

namespace Tests;

/// <summary>clsCom's serial, FTDI and VISA links against the test on the other end of a
/// pseudo-terminal.</summary>
public class LinkTests : IDisposable
{
    /// <summary>
    /// xUnit builds a fresh instance for each test, so each test gets its own pseudo-terminal and
    /// device path in pty.Dev.
    /// </summary>
    readonly Pty pty = new(50);

    /// <summary>
    /// Runs after every test. The environment variables are process-wide and would change what a
    /// later FindComs call lists, and unread messages would turn up in the next test's
    /// TakeMessages.
    /// </summary>
    public void Dispose()
    {
        pty.Dispose();
        Environment.SetEnvironmentVariable("FTD2XX_DEVICES", null);
        Environment.SetEnvironmentVariable("VISA_RESOURCES", null);
        UI.TakeMessages();
    }

    clsCom Serial() => new(new clsComConnect { Name = "COM: " + pty.Dev, ConnectString = pty.Dev });

    /// <summary>
    /// Awaits t and checks how long that took, counting from the call: at least ms minus 50 and at
    /// most maxMs. Within(t, 200, 1000) accepts 150 to 1000 ms, which shows that a timeout waits
    /// its full length and not far longer.
    /// </summary>
    static async Task<T> Within<T>(Task<T> t, int ms, int maxMs)
    {
        var sw = Stopwatch.StartNew();
        T r = await t;
        Assert.InRange(sw.ElapsedMilliseconds, ms - 50, maxMs);
        return r;
    }

    [Fact]
    public void SendExpect_ReadDirect_ReadLn_AndTheirTimeouts()
    {
        UI.Run(async () =>
        {
            var com = Serial();
            Assert.True(await com.Open(250000));                  // a rate outside the standard table
            Assert.Equal(250000, com.com.BaudRate);
            // The responder answers only "/idn". It returns null for anything else, which leaves
            // "/none" unanswered and makes the later SendExpect time out.
            pty.Respond(c => c == "/idn" ? "junk idn DMS\r\n" : null);
            // SendExpect returns the whole received line containing the expected text, with CR LF
            // stripped, not just "DMS".
            var (ok, reply) = await com.SendExpect("/idn\n", "DMS");
            Assert.True(ok);
            Assert.Equal("junk idn DMS", reply);
            Assert.Equal((false, ""), await Within(com.SendExpect("/none\n", "x", 200), 200, 1000));

            await Task.Run(() => pty.Write("abcdef\r\nxy"));
            // "abcdef\r\nxy" is ten bytes. Waiting until all ten sit in the direct queue keeps the
            // reads below from racing the receive loop.
            Assert.True(await UI.Until(() => com.qSerRXdirect.Reader.Count == 10));
            Assert.Equal("abc", await com.ReadDirect(3));
            // ReadLnDirect stops at the CR, so the LF is still queued for the next read.
            Assert.Equal("def", await com.ReadLnDirect());
            Assert.Equal("", await com.ReadDirect(-1));           // the LF right after the CR
            Assert.Equal("xy", await com.ReadDirect(0));          // what is queued, no wait
            Assert.Equal("", await com.ReadDirect(0));
            // The queue is now empty, so asking for five bytes with a 200 ms limit returns "" once
            // the limit passes, not a partial result.
            Assert.Equal("", await Within(com.ReadDirect(5, 200), 200, 1000));
            await Task.Run(() => pty.Write(new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2 }, await com.ReadDirectBA(2));
            Assert.Equal(new byte[] { 3 }, await Within(com.ReadDirectBA(4, 200), 200, 1000));

            // lines come whole from the receive loop; ReadLn waits only as long as it is told
            com.RXclear();
            // The leading CR LF completes the line the receive loop was already building from the
            // earlier writes: "xy" and bytes 1, 2 and 3, which RXclear leaves in place. The blank
            // line between the two later lines is not returned, and a bare "\n" ends "line two".
            await Task.Run(() => pty.Write("\r\nline one\r\n\r\nline two\n"));
            Assert.Equal("xy\u0001\u0002\u0003", await com.ReadLn(1500));   // every byte outside a frame is text
            Assert.Equal("line one", await com.ReadLn(1500));
            Assert.Equal("line two", await com.ReadLn(1500));
            Assert.Equal("", await Within(com.ReadLn(100), 100, 1000));
            await com.Close();
            // On a closed port, Write returns 1 and SendExpect returns (false, ""), and each
            // raises one message. ReadLn returns "" and raises none, so exactly two messages are
            // expected.
            Assert.Equal(1, com.Write("x"));
            Assert.Equal((false, ""), await com.SendExpect("a", "b"));
            Assert.Equal("", await com.ReadLn());
            Assert.Equal(new[] { "Write called for closed port", "Expect called on closed port" }, UI.TakeMessages());
        });
    }

    [Fact]
    public void BinaryFrames_GoodChecksumQueued_BadDropped_TextKept()
    {
        UI.Run(async () =>
        {
            var com = Serial();
            Assert.True(await com.Open());
            // The two frames differ only in the byte before the last, and only the first is
            // accepted. The text lines around them must still come out whole.
            byte[] good = { 0xaa, 0xaa, 5, 0, 1, 2, 3, 6, 0 };
            byte[] bad = { 0xaa, 0xaa, 5, 0, 1, 2, 3, 7, 0 };
            var stream = new List<byte>();
            stream.AddRange(System.Text.Encoding.ASCII.GetBytes("A\r\n"));
            stream.AddRange(bad);
            stream.AddRange(good);
            stream.AddRange(System.Text.Encoding.ASCII.GetBytes("B\r\n"));
            await Task.Run(() => pty.Write(stream.ToArray()));
            // Two entries in the line queue means both text lines arrived; neither frame adds a
            // line.
            Assert.True(await UI.Until(() => com.qSerRXcli.Reader.Count == 2));
            // Only the good frame's payload reaches the frame queue; the bad frame leaves nothing
            // there.
            Assert.True(com.qTbARXcli.Reader.TryRead(out var payload));
            Assert.Equal(new byte[] { 1, 2, 3 }, payload);
            Assert.False(com.qTbARXcli.Reader.TryRead(out _));
            Assert.Equal("A", await com.ReadLn());
            Assert.Equal("B", await com.ReadLn());
            // The direct queue keeps every received byte, frames and text alike, so its count
            // equals the whole stream.
            Assert.Equal(stream.Count, com.qSerRXdirect.Reader.Count);
            await com.Close();
        });
    }

    [Fact]
    public void Esp32BootLoaderAndResetSequences()
    {
        UI.Run(async () =>
        {
            var com = Serial();
            Assert.False(await com.Esp32BL());                    // closed: nothing to do
            Assert.True(await com.Open());
            // This call is not awaited yet. The first step sets DTR low and RTS high at once, and
            // when the task completes the two are reversed.
            var bl = com.Esp32BL();
            Assert.False(com.com.DtrEnable);
            Assert.True(com.com.RtsEnable);
            Assert.True(await bl);
            Assert.True(com.com.DtrEnable);
            Assert.False(com.com.RtsEnable);
            // Esp32Reset drops both lines first. About 300 ms later RTS is high with DTR still
            // low, and by completion DTR is high as well.
            var rst = com.Esp32Reset();
            Assert.False(com.com.DtrEnable);
            Assert.False(com.com.RtsEnable);
            await Task.Delay(300);
            Assert.True(com.com.RtsEnable);
            Assert.False(com.com.DtrEnable);
            Assert.True(await rst);
            Assert.True(com.com.DtrEnable);
            await com.Close();
        });
    }

    [Fact]
    public void Ftdi_ListOpenTalkAndClose_ThroughTheStandIn()
    {
        // Each entry has the form description=device path. Two entries point at the pty device,
        // the Other B entry points at /dev/null, and a space precedes muDMS A.
        Environment.SetEnvironmentVariable("FTD2XX_DEVICES", $" muDMS A={pty.Dev};Other B=/dev/null;wDMS C={pty.Dev}");
        UI.Run(async () =>
        {
            ComUtil.FindComs_FTDI();
            var ftdi = ComUtil.g_coms.Where(c => c.comType == ComUtil.eComTypes.FTDI).ToList();
            // Other B is not listed. Each Name is "USB: " plus the description as given, so the
            // leading space yields two spaces.
            Assert.Equal(new[] { "USB:  muDMS A", "USB: wDMS C" }, ftdi.Select(c => c.Name));

            var com = new clsCom(ftdi[0]);
            Assert.True(await com.Open());
            // Open is given no rate; it comes from the adapter name, and "muDMS A" gives 250000.
            Assert.Equal(250000, com.Connect.BPS);
            // Reads the private ftdi getter and its port field by reflection, to confirm the rate
            // reached the underlying SerialPort.
            Assert.Equal(250000, ((System.IO.Ports.SerialPort)UI.Fld(UI.Call(com, "get_ftdi")!, "port")).BaudRate);
            Assert.Equal(0, com.Write("hello"));
            Assert.Equal(0, com.WriteBA(new byte[] { 9, 8, 7, 6, 5 }, 1, 3));
            Assert.Equal("hello\b\a\u0006", await Task.Run(() => pty.ReadText(9, 300)));   // three bytes from offset 1, no more
            // "ok" and the LF make one text line. The rest is a binary frame, which must land in
            // the frame queue while all eleven bytes still reach the direct queue.
            await Task.Run(() => pty.Write(new byte[] { (byte)'o', (byte)'k', 10, 0xaa, 0xaa, 4, 0, 5, 6, 11, 0 }));
            Assert.Equal("ok", await com.ReadLn(1500));
            Assert.True(await UI.Until(() => com.qTbARXcli.Reader.Count == 1));
            Assert.Equal(11, com.qSerRXdirect.Reader.Count);
            com.RTS(true);
            com.DTR(false);
            Assert.Equal((false, false), com.getModemStatus());
            await com.Close();
            Assert.Equal(clsCom.E_OpenState.Closed, com.openState);
            Assert.Equal(1, com.WriteBA(new byte[] { 1 }));

            // Each name picks the rate before the device is opened. None of these devices exists,
            // so Open fails, yet Connect.BPS already holds the rate; "UCM 1", for example, gives
            // 19200.
            foreach (var (name, bps) in new[] { ("micro X", 1000000), ("UCM 1", 19200), ("12DMS", 115200), ("wDMS", 115200), ("mu2DMS", 250000) })
            {
                var c = new clsCom(new clsComConnect { Name = name, ConnectString = "absent " + name, comType = ComUtil.eComTypes.FTDI });
                Assert.False(await c.Open());
                Assert.Equal(bps, c.Connect.BPS);
            }
            Assert.All(UI.TakeMessages(), m => Assert.Equal("Open Failed:FTDI status", m));
        });
    }

    [Fact]
    public void Visa_ListOpenWriteReadClose_ThroughTheStandIn()
    {
        Environment.SetEnvironmentVariable("VISA_RESOURCES", $"USB0::0x0957::INSTR={pty.Dev};GPIB0::5::INSTR={pty.Dev}");
        UI.Run(async () =>
        {
            ComUtil.FindComs_VISA();
            // Only the USB0 resource is listed; Single would throw if GPIB0 appeared as well.
            var visa = ComUtil.g_coms.Single(c => c.comType == ComUtil.eComTypes.VISA);
            Assert.Equal("VISA: USB0::0x0957::INSTR", visa.Name);
            var com = new clsCom(visa);
            Assert.True(await com.Open());
            pty.Respond(c => c == "*IDN?" ? "METER,42\n" : c == "RAW?" ? "\u0001\u0002\n" : null);
            Assert.Equal(0, com.Write("*IDN?\n"));
            // On a VISA link, ReadLn keeps the trailing LF, and ReadBA_Visa below returns the raw
            // reply bytes with it.
            Assert.Equal("METER,42\n", await com.ReadLn());
            com.Write("RAW?\n");
            Assert.Equal(new byte[] { 1, 2, 10 }, com.ReadBA_Visa());
            var sw = Stopwatch.StartNew();
            // Nothing is pending, so the read waits out the session timeout, returns "" and raises
            // one read-error message.
            Assert.Equal("", await com.ReadLn());
            Assert.InRange(sw.ElapsedMilliseconds, 1950, 4000);       // the session's 2 s timeout
            Assert.StartsWith("VISA read error:", UI.TakeMessages().Single());
            Assert.Equal("", await com.ReadDirect(3));
            Assert.Equal(new[] { "ReadDirect not supported for VISA" }, UI.TakeMessages());
            await com.Close();
            // Close releases the session and sets mbSession to null.
            Assert.Null(com.mbSession);

            var absent = new clsCom(new clsComConnect { ConnectString = "USB9::NONE", comType = ComUtil.eComTypes.VISA });
            Assert.False(await absent.Open());
            // An unknown resource fails to open, and the message carries the VISA status name.
            Assert.Contains("VI_ERROR_RSRC_NFOUND", UI.TakeMessages().Single());
        });
    }
}
