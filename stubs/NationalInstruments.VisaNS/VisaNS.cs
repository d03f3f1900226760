// Stand-in for NI-VISA (NationalInstruments.VisaNS): only the members SelleLin calls.
// Resources come from the environment variable VISA_RESOURCES, "NAME=/dev/port;NAME=/dev/port";
// a session talks to its port through System.IO.Ports.SerialPort, reads end at '\n', and a read
// past Timeout throws as VISA does.
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;

namespace NationalInstruments.VisaNS;

public class VisaException : Exception
{
    public VisaException(string message) : base(message) { }
}

public class ResourceManager
{
    public static ResourceManager GetLocalManager() => new ResourceManager();

    static Dictionary<string, string> Resources()
    {
        var d = new Dictionary<string, string>();
        foreach (string entry in (Environment.GetEnvironmentVariable("VISA_RESOURCES") ?? "").Split(';'))
        {
            int eq = entry.IndexOf('=');
            if (eq > 0)
                d[entry.Substring(0, eq)] = entry.Substring(eq + 1);
        }
        return d;
    }

    /// <summary>VISA patterns: '?' is any one character, '*' repeats what stands before it.</summary>
    public string[] FindResources(string pattern)
    {
        var re = new Regex("^" + Regex.Escape(pattern).Replace("\\?", ".").Replace("\\*", "*") + "$", RegexOptions.IgnoreCase);
        return Resources().Keys.Where(k => re.IsMatch(k)).ToArray();
    }

    public Session Open(string resourceName)
    {
        if (!Resources().TryGetValue(resourceName, out string? path))
            throw new VisaException("VI_ERROR_RSRC_NFOUND: " + resourceName);
        var port = new SerialPort(path);
        port.Open();
        return new MessageBasedSession(port);
    }
}

public class Session : IDisposable
{
    public int Timeout { get; set; } = 2000;
    public virtual void Dispose() { }
}

public class MessageBasedSession : Session
{
    readonly SerialPort port;

    internal MessageBasedSession(SerialPort port) => this.port = port;

    public void Write(string data) => port.Write(data);

    public byte[] ReadByteArray()
    {
        var bytes = new List<byte>();
        port.ReadTimeout = Timeout;
        try
        {
            do
                bytes.Add((byte)port.ReadByte());
            while (bytes[bytes.Count - 1] != '\n');
        }
        catch (TimeoutException)
        {
            throw new VisaException("VI_ERROR_TMO: timeout expired before operation completed");
        }
        return bytes.ToArray();
    }

    public string ReadString() => Encoding.ASCII.GetString(ReadByteArray());

    public override void Dispose() => port.Close();
}
