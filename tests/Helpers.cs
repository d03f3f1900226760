using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using SelleLin;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

/// <summary>
/// One STA thread with a Windows Forms message loop for every test: bodies run there with the
/// Windows Forms synchronization context, as the program runs its handlers. A timer on it closes
/// every message box (keeping its text in Messages) and answers file dialogs with FileAnswer.
/// </summary>
public static class UI
{
    static readonly SynchronizationContext ctx;
    public static readonly ConcurrentQueue<string> Messages = new();
    /// <summary>Exceptions thrown out of event handlers on the UI thread; Run fails with the first.</summary>
    public static readonly ConcurrentQueue<Exception> Errors = new();
    /// <summary>File name typed into the next file dialog; null cancels it.</summary>
    public static string? FileAnswer;

    static UI()
    {
        var ready = new ManualResetEventSlim();
        SynchronizationContext? c = null;
        var t = new Thread(() =>
        {
            Application.EnableVisualStyles();   // as the programs start
            var keep = new Control();
            keep.CreateControl();
            c = new WindowsFormsSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(c);
            Application.ThreadException += (_, e) => Errors.Enqueue(e.Exception);
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (_, _) => CloseDialogs();
            timer.Start();
            ready.Set();
            Application.Run();
        });
        t.SetApartmentState(ApartmentState.STA);
        t.IsBackground = true;
        t.Start();
        ready.Wait();
        ctx = c!;
    }

    static void CloseDialogs()
    {
        foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
        {
            string type = f.GetType().Name;
            if (type == "MessageBoxForm")
            {
                var field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Messages.Enqueue(field?.GetValue(f) as string ?? f.Text);
                f.BeginInvoke(new Action(() => { f.DialogResult = DialogResult.OK; f.Close(); }));
            }
            else if (type == "DialogForm")
                f.BeginInvoke(new Action(() => AnswerFileDialog(f)));
        }
    }

    static void AnswerFileDialog(Form f)
    {
        object dialog = Fld(f, "owner");
        if (FileAnswer == null)
        {
            Call(dialog, "OnClickCancelButton", null, EventArgs.Empty);
            return;
        }
        var box = (Control)Fld(dialog, "fileNameComboBox");
        box.Text = FileAnswer;
        FileAnswer = null;
        Call(dialog, "OnClickOpenSaveButton", null, EventArgs.Empty);
    }

    /// <summary>Runs body on the UI thread and waits for it; its exceptions come back here.</summary>
    public static void Run(Func<Task> body, int timeoutMs = 60000)
    {
        var tcs = new TaskCompletionSource<bool>();
        ctx.Post(async _ =>
        {
            try { await body(); tcs.SetResult(true); }
            catch (Exception e) { tcs.SetException(e); }
        }, null);
        bool done = tcs.Task.Wait(timeoutMs);
        if (Errors.TryDequeue(out var error))
            throw new Exception("UI handler failed", error);
        if (!done)
            throw new TimeoutException("UI body did not finish");
        tcs.Task.GetAwaiter().GetResult();
    }

    public static void Run(Action body) => Run(() => { body(); return Task.CompletedTask; });

    /// <summary>Takes the message-box texts shown so far.</summary>
    public static List<string> TakeMessages()
    {
        var l = new List<string>();
        while (Messages.TryDequeue(out var m)) l.Add(m);
        return l;
    }

    /// <summary>Waits on the UI thread until cond holds or timeoutMs passes.</summary>
    public static async Task<bool> Until(Func<bool> cond, int timeoutMs = 5000)
    {
        var sw = Stopwatch.StartNew();
        while (!cond())
        {
            if (sw.ElapsedMilliseconds > timeoutMs) return false;
            await Task.Delay(10);
        }
        return true;
    }

    /// <summary>A field of an object by name, public or not (the Designer's controls are private).</summary>
    public static object Fld(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (f != null) return f.GetValue(o)!;
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    public static T Fld<T>(object o, string name) => (T)Fld(o, name);

    /// <summary>Calls a method by name, public or not.</summary>
    public static object? Call(object o, string name, params object?[] args)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var m = t.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
            if (m != null) return m.Invoke(o, args);
        }
        throw new MissingMethodException(o.GetType().Name, name);
    }
}

/// <summary>Settings and a three-point table in slot 2 of channel 1, as a sensor would load them.</summary>
public static class Fixtures
{
    public static clsDMS Dms()
    {
        var dms = new clsDMS();
        dms.C.listToConfig(Util.lineSplit("getConfig serial 1234 fwVer 2.1 avg 1 avgMax 2 sampleClkPer 0.001 uom mm calTable 2 calTableMax 3 gain 3 gain.2 4 HWstr \"a b\" calTableAvail \"1 2\" RCflag true"));
        var cal = new clsDMS.clsCalTable { Slot = 2, Descr = "two", Gain = 7, Channel = 1 };
        cal.AddPnt(0, clsUOM.E_UOM.mm, 0.1, 10);
        cal.AddPnt(10, clsUOM.E_UOM.mm, 0.5, 200);
        cal.AddPnt(20, clsUOM.E_UOM.mm, 0.9, 30);
        dms.dCalTablesA[0][2] = cal;
        return dms;
    }
}

/// <summary>
/// A pseudo-terminal pair made by socat: the program side is linked as /dev/ttyUSB&lt;n&gt; (so
/// Mono lists it), and the test plays the device on the other end through Port, or the other end
/// runs a command (the DMS stand-in).
/// </summary>
public sealed class Pty : IDisposable
{
    readonly Process socat;
    readonly string peer;
    public string Dev { get; }
    public SerialPort? Port { get; }

    public Pty(int n, string? exec = null)
    {
        Dev = "/dev/ttyUSB" + n;
        peer = "/tmp/ttyPeer" + n;
        File.Delete(Dev);
        File.Delete(peer);
        string other = exec == null ? $"pty,raw,echo=0,link={peer}" : $"EXEC:\"{exec}\",pty,raw,echo=0";
        socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={Dev} {other}") { UseShellExecute = false })!;
        var sw = Stopwatch.StartNew();
        while (!(File.Exists(Dev) && (exec != null || File.Exists(peer))) && sw.ElapsedMilliseconds < 5000)
            Thread.Sleep(20);
        if (exec == null)
        {
            Port = new SerialPort(peer, 19200) { ReadTimeout = 2000, NewLine = "\n" };
            Port.Open();
        }
    }

    /// <summary>A pair whose other end runs the DMS sensor stand-in, with a target at distanceMm.</summary>
    public static Pty Dms(int n, double distanceMm = 5)
        => new(n, $"mono {Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DmsSensor.exe")} {distanceMm.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

    /// <summary>Bytes the program sent, waiting up to timeoutMs for count of them.</summary>
    public byte[] Read(int count, int timeoutMs = 2000)
    {
        var l = new List<byte>();
        var sw = Stopwatch.StartNew();
        while (l.Count < count && sw.ElapsedMilliseconds < timeoutMs)
        {
            if (Port!.BytesToRead > 0) l.Add((byte)Port.ReadByte());
            else Thread.Sleep(2);
        }
        return l.ToArray();
    }

    public string ReadText(int count, int timeoutMs = 2000) => new string(Read(count, timeoutMs).Select(b => (char)b).ToArray());

    /// <summary>One command from the program, up to '\r' or '\n' (not included).</summary>
    public string ReadLine(int timeoutMs = 3000)
    {
        var sb = new System.Text.StringBuilder();
        var sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < timeoutMs)
        {
            if (Port!.BytesToRead == 0) { Thread.Sleep(1); continue; }
            char c = (char)Port.ReadByte();
            if (c == '\r' || c == '\n') return sb.ToString();
            sb.Append(c);
        }
        throw new TimeoutException("no command from the program: " + sb);
    }

    /// <summary>Plays a line device in the background: each command (empty ones skipped) is kept
    /// in Commands and answered with reply(command) when that is not null.</summary>
    public void Respond(Func<string, string?> reply)
    {
        new Thread(() =>
        {
            while (Port!.IsOpen)
            {
                string cmd;
                try { cmd = ReadLine(int.MaxValue); } catch (Exception) { return; }
                if (cmd == "") continue;
                Commands.Enqueue(cmd);
                string? r = reply(cmd);
                if (r != null) Write(r);
            }
        }) { IsBackground = true }.Start();
    }

    public readonly ConcurrentQueue<string> Commands = new();

    public void Write(string s) => Port!.Write(s);

    public void Write(byte[] b) => Port!.Write(b, 0, b.Length);

    public void Dispose()
    {
        try { Port?.Close(); } catch (Exception) { }
        try { socat.Kill(); socat.WaitForExit(2000); } catch (Exception) { }
        File.Delete(Dev);
        File.Delete(peer);
    }
}
