// Stand-in for FTDI's D2XX wrapper (FTD2XX_NET): only the members SelleLin calls.
// FTDI adapters are USB serial ports, so the I/O goes through System.IO.Ports.SerialPort.
// Which adapters exist comes from the environment variable FTD2XX_DEVICES,
// "Description=/dev/port;Description=/dev/port"; none when it is unset.
using System.IO.Ports;
using System.Text;

namespace FTD2XX_NET;

public class FTDI
{
    public enum FT_STATUS { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR }

    public class FT_DEVICE_INFO_NODE
    {
        public string Description = "";
    }

    SerialPort? port;

    public bool IsOpen => port != null && port.IsOpen;

    static List<(string descr, string path)> Devices()
    {
        var list = new List<(string, string)>();
        foreach (string entry in (Environment.GetEnvironmentVariable("FTD2XX_DEVICES") ?? "").Split(';'))
        {
            int eq = entry.IndexOf('=');
            if (eq > 0)
                list.Add((entry.Substring(0, eq), entry.Substring(eq + 1)));
        }
        return list;
    }

    public FT_STATUS GetNumberOfDevices(ref uint devcount)
    {
        devcount = (uint)Devices().Count;
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
    {
        var devices = Devices();
        for (int i = 0; i < devicelist.Length && i < devices.Count; i++)
            devicelist[i] = new FT_DEVICE_INFO_NODE { Description = devices[i].descr };
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS OpenByDescription(string description)
    {
        var match = Devices().Where(d => d.descr == description).ToList();
        if (match.Count == 0)
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        try
        {
            port = new SerialPort(match[0].path);
            port.Open();
        }
        catch (Exception)
        {
            port = null;
            return FT_STATUS.FT_IO_ERROR;
        }
        return FT_STATUS.FT_OK;
    }

    FT_STATUS Do(Action<SerialPort> action)
    {
        if (!IsOpen)
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        try
        {
            action(port!);
        }
        catch (Exception)
        {
            return FT_STATUS.FT_IO_ERROR;
        }
        return FT_STATUS.FT_OK;
    }

    public FT_STATUS Close()
    {
        FT_STATUS st = Do(p => p.Close());
        port = null;
        return st;
    }

    public FT_STATUS SetBaudRate(uint BaudRate) => Do(p => p.BaudRate = (int)BaudRate);

    public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout) => Do(p => { p.ReadTimeout = (int)ReadTimeout; p.WriteTimeout = (int)WriteTimeout; });

    public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
        => Do(p => { p.DataBits = DataBits; p.StopBits = StopBits == 0 ? System.IO.Ports.StopBits.One : System.IO.Ports.StopBits.Two; p.Parity = (Parity)Parity; });

    /// <summary>
    /// Both arguments and the Xon/Xoff characters are ignored here, and handshaking is always
    /// turned off, whereas D2XX applies the flow control it is asked for.
    /// </summary>
    public FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff) => Do(p => p.Handshake = Handshake.None);

    public FT_STATUS SetDTR(bool Enable) => Do(p => p.DtrEnable = Enable);

    public FT_STATUS SetRTS(bool Enable) => Do(p => p.RtsEnable = Enable);

    /// <summary>Bit 0 carrier detect, bit 1 clear to send, as clsCom.getModemStatus reads them.</summary>
    public FT_STATUS GetModemStatus(ref byte ModemStatus)
    {
        byte st = 0;
        // The bit layout here differs from D2XX, whose modem status byte reports clear to send at
        // 0x10 and carrier detect at 0x80.
        FT_STATUS rtn = Do(p => st = (byte)((p.CDHolding ? 1 : 0) | (p.CtsHolding ? 2 : 0)));
        ModemStatus = st;
        return rtn;
    }

    public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
    {
        uint n = 0;
        FT_STATUS rtn = Do(p => n = (uint)p.BytesToRead);
        RxQueue = n;
        return rtn;
    }

    public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
    {
        int n = 0;
        FT_STATUS rtn = Do(p => n = p.Read(dataBuffer, 0, (int)numBytesToRead));
        numBytesRead = (uint)n;
        return rtn;
    }

    public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
    {
        FT_STATUS rtn = Do(p => p.Write(dataBuffer, 0, numBytesToWrite));
        numBytesWritten = rtn == FT_STATUS.FT_OK ? (uint)numBytesToWrite : 0;
        return rtn;
    }

    public FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        => Write(Encoding.ASCII.GetBytes(dataBuffer), numBytesToWrite, ref numBytesWritten);
}
