// Stand-in for a DMS distance sensor (a device). It speaks the sensor's line protocol on standard
// input and output; attach it to a pseudo-terminal with
//   socat pty,raw,echo=0,link=/dev/ttyUSB9 EXEC:"mono DmsSensor.exe [distance_mm]",pty,raw,echo=0
// Commands end in '\n' (a leading '/' is optional); each reply is one line ending "\r\n" whose
// first word is the command word. Its readings come from a target distance (default 5 mm, or the
// first argument) through its own calibration table, so a calibrated session shows that
// distance.
using System.Globalization;
using System.Text;

namespace DmsSensor;

class CalTable
{
    public string Descr = "";
    public string Gain = "10", RCgain = "0", Uom = "mm";
    public List<double[]> Pnts = new();   // distance (in Uom), signal, snr
}

static class Program
{
    const int ChCnt = 2;
    const int PntsPerPacket = 8;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly Stream Out = Console.OpenStandardOutput();
    static readonly object OutLock = new();
    // The sensor's settings, in the order getConfig lists them; channel 1 is "key", channel N "key.N".
    static readonly List<KeyValuePair<string, string>> Config = new();
    // Calibration tables by channel (1-based) and slot.
    static readonly Dictionary<int, SortedDictionary<int, CalTable>> Cals = new();
    static CalTable? pending;
    static int pendingCh, pendingSlot;
    static volatile bool streaming;
    static double distanceMm = 5;

    static void Main(string[] args)
    {
        if (args.Length > 0) distanceMm = double.Parse(args[0], Inv);
        Set("serial", "1234"); Set("fwVer", "2.1"); Set("HWstr", "DMS-stand-in");
        Set("chCnt", ChCnt.ToString()); Set("calTableMax", "24"); Set("uom", "mm");
        Set("Tformat", "15"); Set("snrMax", "255"); Set("avg", "3"); Set("avgMax", "8");
        Set("sampleClkPer", "0.001"); Set("opticPwr", "100"); Set("RCflag", "false");
        for (int ch = 1; ch <= ChCnt; ch++)
        {
            Set(Key("calTable", ch), "1"); Set(Key("gain", ch), "5"); Set(Key("Dpeak", ch), "2");
            Set(Key("tareN", ch), "0"); Set(Key("tareF", ch), "0");
            var cal = new CalTable { Descr = "factory ch" + ch, Gain = "10", RCgain = "1000" };
            for (int i = 0; i <= 20; i++)   // rising from 0 to 10 mm, falling beyond: near and far sides
                cal.Pnts.Add(new[] { i, i <= 10 ? 0.05 + 0.09 * i : 0.95 - 0.08 * (i - 10), 100 + 10 * i });
            Cals[ch] = new SortedDictionary<int, CalTable> { [1] = cal };
        }
        new Thread(StreamLoop) { IsBackground = true }.Start();
        var input = Console.OpenStandardInput();
        var line = new StringBuilder();
        int b;
        while ((b = input.ReadByte()) >= 0)
        {
            if (b == '\n')
            {
                string cmd = line.ToString().Trim();
                line.Clear();
                if (cmd != "") Handle(cmd.StartsWith("/") ? cmd.Substring(1) : cmd);
            }
            else if (b != '\r') line.Append((char)b);
        }
    }

    static string Key(string key, int ch) => ch <= 1 ? key : key + "." + ch;

    static string Get(string key) => Config.First(kv => kv.Key == key).Value;

    static void Set(string key, string val)
    {
        int i = Config.FindIndex(kv => kv.Key == key);
        if (i < 0) Config.Add(new(key, val));
        else Config[i] = new(key, val);
    }

    static string Quote(string s) => s.Contains(' ') || s == "" ? "\"" + s + "\"" : s;

    static void Reply(string line) => Send(Encoding.ASCII.GetBytes(line + "\r\n"));

    static void Send(byte[] bytes)
    {
        lock (OutLock)
        {
            Out.Write(bytes, 0, bytes.Length);
            Out.Flush();
        }
    }

    static List<string> Split(string line)
    {
        var tokens = new List<string>();
        var cur = new StringBuilder();
        bool quoted = false;
        foreach (char c in line)
        {
            if (c == '"') { if (quoted) { tokens.Add(cur.ToString()); cur.Clear(); } quoted = !quoted; }
            else if (c == ' ' && !quoted) { if (cur.Length > 0) { tokens.Add(cur.ToString()); cur.Clear(); } }
            else cur.Append(c);
        }
        if (cur.Length > 0) tokens.Add(cur.ToString());
        return tokens;
    }

    static string Arg(List<string> t, string key, string def = "")
    {
        int i = t.IndexOf(key);
        return i >= 0 && i + 1 < t.Count ? t[i + 1] : def;
    }

    static void Handle(string cmd)
    {
        var t = Split(cmd);
        switch (t[0])
        {
            case "idn":
                Reply($"idn DMS serial {Get("serial")} fwVer {Get("fwVer")} HWstr {Get("HWstr")}");
                break;
            case "stop":
                streaming = false;
                Reply("stop");
                break;
            case "sa":
                Reply("sa");
                break;
            case "reboot":
                streaming = false;
                pending = null;
                Reply("reboot");
                break;
            case "getConfig":
                Reply("getConfig " + string.Join(" ", Config.Select(kv => kv.Key + " " + Quote(kv.Value))));
                break;
            case "setConfig":
                var applied = new StringBuilder("setConfig");
                for (int i = 1; i + 1 < t.Count; i += 2)
                {
                    Set(t[i], t[i + 1]);
                    applied.Append(" " + t[i] + " " + Quote(t[i + 1]));
                }
                Reply(applied.ToString());
                break;
            case "getCal":
                GetCal(t);
                break;
            case "setCal":
                SetCal(t);
                break;
            case "T":
                if (Arg(t, "stream") == "2") { Reply("T stream 2"); streaming = true; }
                else if (t.Count > 1) Reply("T error \"stream mode not supported\"");
                else Reply(LabelledReading());
                break;
            default:
                Reply(t[0] + " error \"unknown command\"");
                break;
        }
    }

    static void GetCal(List<string> t)
    {
        if (t.Contains("calTableAvail"))
        {
            int chA = int.Parse(Arg(t, "calTableAvail", "1"));
            Reply($"getCal {Key("calTableAvail", chA)} \"{string.Join(" ", Cals[chA].Keys)}\"");
            return;
        }
        int slot = int.Parse(Arg(t, "calTable", "0")), ch = int.Parse(Arg(t, "channel", "1"));
        if (!Cals.TryGetValue(ch, out var tables) || !tables.TryGetValue(slot, out var cal))
        {
            Reply($"getCal calTable {slot} channel {ch} error \"no table\"");
            return;
        }
        int tpc = Math.Max(1, (cal.Pnts.Count + PntsPerPacket - 1) / PntsPerPacket);
        for (int pn = 1; pn <= tpc; pn++)
        {
            var pts = cal.Pnts.Skip((pn - 1) * PntsPerPacket).Take(PntsPerPacket)
                         .Select(p => string.Join(" ", p.Select(v => v.ToString(Inv))));
            string head = pn == 1
                ? $"getCal calTable {slot} channel {ch} descr {Quote(cal.Descr)} gain {cal.Gain} RCgain {cal.RCgain} uom {cal.Uom} pntCnt {cal.Pnts.Count}"
                : "getCal";
            Reply($"{head} tpc {tpc} pn {pn} points \"{string.Join(" ", pts)}\"");
        }
    }

    /// <summary>A header line (channel, calTable, gain, uom), a descr line and points lines, all with
    /// mp 1 but the last points line (mp 0); each is echoed, and a final reply follows the last.</summary>
    static void SetCal(List<string> t)
    {
        Reply(string.Join(" ", t.Select(Quote)));
        if (t.Contains("channel"))
        {
            pendingCh = int.Parse(Arg(t, "channel", "1"));
            pendingSlot = int.Parse(Arg(t, "calTable", "0"));
            pending = new CalTable { Gain = Arg(t, "gain", "10"), Uom = Arg(t, "uom", "mm") };
        }
        if (pending == null) return;
        if (t.Contains("descr")) pending.Descr = Arg(t, "descr");
        if (t.Contains("points"))
        {
            var v = Split(Arg(t, "points")).Select(s => double.Parse(s, Inv)).ToArray();
            for (int i = 0; i + 2 < v.Length; i += 3) pending.Pnts.Add(new[] { v[i], v[i + 1], v[i + 2] });
        }
        if (Arg(t, "mp") != "0") return;
        if (pendingCh < 1 || pendingCh > ChCnt || pendingSlot < 1 || pending.Pnts.Count < 3)
            Reply($"setCal channel {pendingCh} calTable {pendingSlot} error \"invalid table\"");
        else
        {
            Cals[pendingCh][pendingSlot] = pending;
            Reply($"setCal channel {pendingCh} calTable {pendingSlot} pntCnt {pending.Pnts.Count}");
        }
        pending = null;
    }

    static double ToMm(string uom) => uom.ToLower() switch { "mi" => 0.0254, "in" or "inch" => 25.4, "um" or "µm" or "micron" => 0.001, _ => 1 };

    /// <summary>Signal and snr of a channel at the target distance, from its configured table: the
    /// first segment that brackets the distance is interpolated. Without RCflag the table signal is
    /// a fraction of Dpeak.</summary>
    static (double signal, int snr) Reading(int ch)
    {
        double sig = 0, snr = 0;
        if (Cals[ch].TryGetValue(int.Parse(Get(Key("calTable", ch))), out var cal))
        {
            var p = cal.Pnts;
            double f = ToMm(cal.Uom);
            for (int i = 0; i + 1 < p.Count; i++)
            {
                double d0 = p[i][0] * f, d1 = p[i + 1][0] * f;
                if (distanceMm < Math.Min(d0, d1) || distanceMm > Math.Max(d0, d1)) continue;
                double k = d1 == d0 ? 0 : (distanceMm - d0) / (d1 - d0);
                sig = p[i][1] + k * (p[i + 1][1] - p[i][1]);
                snr = p[i][2] + k * (p[i + 1][2] - p[i][2]);
                break;
            }
        }
        if (Get("RCflag") != "true") sig *= double.Parse(Get(Key("Dpeak", ch)), Inv);
        return (sig, (int)Math.Round(Math.Min(255, snr)));
    }

    const double TempC = 21.5;

    static string LabelledReading()
    {
        var sb = new StringBuilder("T temp " + TempC.ToString(Inv));
        for (int ch = 1; ch <= ChCnt; ch++)
        {
            var (sig, snr) = Reading(ch);
            sb.Append($" {Key("signal", ch)} {sig.ToString("0.######", Inv)} {Key("snr", ch)} {snr}");
        }
        return sb.ToString();
    }

    /// <summary>Frames aa aa lenLo lenHi payload csLo csHi (len counts payload and checksum), the
    /// payload as Tformat 15 lays it out: Int16 temperature in tenths, a sample count, then per
    /// channel a 24-bit signal (1.0 = 2^20) and an snr byte; the checksum is the payload byte sum.</summary>
    static void StreamLoop()
    {
        while (true)
        {
            Thread.Sleep(50);
            if (!streaming) continue;
            var payload = new List<byte>(BitConverter.GetBytes((short)Math.Round(TempC * 10))) { 1 };
            for (int ch = 1; ch <= ChCnt; ch++)
            {
                var (sig, snr) = Reading(ch);
                uint raw = (uint)Math.Round(sig * 1048576);
                payload.AddRange(new[] { (byte)raw, (byte)(raw >> 8), (byte)(raw >> 16), (byte)snr });
            }
            int len = payload.Count + 2, cs = payload.Sum(x => x) & 0xffff;
            var frame = new List<byte> { 0xaa, 0xaa, (byte)len, (byte)(len >> 8) };
            frame.AddRange(payload);
            frame.AddRange(new[] { (byte)cs, (byte)(cs >> 8) });
            if (streaming) Send(frame.ToArray());
        }
    }
}
