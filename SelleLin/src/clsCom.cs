/*
 * Gives one link to a device over an RS232 serial port, an FTDI chip, a VISA session or WiFi UDP,
 * with one set of open, close, read and write calls chosen by Connect.comType. Open closes any
 * earlier link, sets up the hardware, marks the link Open and starts SerRxLoop on the thread pool.
 * For RS232 and FTDI, that loop polls the device and copies every byte into qSerRXdirect, text
 * lines into qSerRXcli and checksummed binary packets into qTbARXcli. The read methods, SendExpect
 * and the caller consume those channels under timeouts, while VISA reads straight from its
 * session. A static UDP loop, shared by all instances, keeps a table of WiFi devices keyed by
 * sender address, hands each datagram to that device's channel and sends whatever is queued on
 * WifiTx.
 */
using FTD2XX_NET;
using ManagedNativeWifi;
using MathNet.Numerics.LinearAlgebra.Factorization;
using MathNet.Numerics.LinearAlgebra.Solvers;
using NationalInstruments.VisaNS;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Channels;
using static SelleLin.ComUtil;

namespace SelleLin;
public class clsCom
{
    /// <summary>
    /// Non-empty text lines from SerRxLoop with CR and LF removed, read by ReadLn and emptied by
    /// RXclear and Close.
    /// </summary>
    public Channel<string> qSerRXcli = Channel.CreateUnbounded<string>();
    /// <summary>
    /// Payloads of binary packets whose checksum matched, with the two checksum bytes removed.
    /// </summary>
    public Channel<byte[]> qTbARXcli = Channel.CreateUnbounded<byte[]>();
    /// <summary>
    /// Every received byte, packet bytes included, in arrival order; ReadDirect, ReadDirectBA and
    /// SendExpect consume it.
    /// </summary>
    public Channel<byte> qSerRXdirect = Channel.CreateUnbounded<byte>();
    public Task? T_SerRxLoop { get; set; }
    /// <summary>
    /// Set true by Open just before SerRxLoop starts and cleared by SerRxLoop when it ends; Close
    /// polls it to wait for the loop.
    /// </summary>
    public bool SerRxLoopRunning { get; set; }
    public MessageBasedSession mbSession { get; set; }
    public SerialPort com { get; set; }
    private FTDI ftdi { get; set; }
    private FTDI.FT_STATUS ftstatus { get; set; }
    public clsComConnect Connect;
    /// <summary>
    /// SerRxLoop keeps running only while this is Open, so Close ends it by changing the state.
    /// </summary>
    public E_OpenState openState { get; set; }
    public enum E_OpenState { Closed, Opening, Open, Closing }
    /// <summary>
    /// Creates the FTDI object used for every FTDI call; the other constructors run this first and
    /// then replace Connect.
    /// </summary>
    public clsCom()
    {
        Connect = new clsComConnect();
        ftdi = new FTDI();
    }
    /// <summary>
    /// The connection comes from the combo box selection, and the baud rate comes from cmbBPSrd
    /// only when a second box is given.
    /// </summary>
    public clsCom(ComboBox cmb, ComboBox? cmbBPS = null) : this()
    {
        Connect = new clsComConnect(cmb);
        if (cmbBPS != null)
            Connect.BPS = cmbBPSrd(cmbBPS);
    }
    public clsCom(clsComConnect comcon) : this()
    {
        Connect = new clsComConnect(comcon);
    }
    public override string ToString()
    {
        return Connect.Name; // just for combo boxes at the moment ....
    }
    /// <summary>
    /// Only the line channel is drained; direct bytes and binary packets stay queued.
    /// </summary>
    public void RXclear()
    {
        while (qSerRXcli.Reader.TryRead(out _)) ;
    }
    /// <summary>
    /// One WiFi device seen by the UDP loop, stored in dicWiFiRx under its sender address; every
    /// datagram from that address goes into WiFiRxCh, and lastWiFiRx drives the keepalive check.
    /// </summary>
    public class clsIPdata
    {
        public int serial { get; set; }
        public bool Online { get; set; }
        public IPAddress IP { get; set; }
        public Channel<Packet> WiFiRxCh { get; set; } = Channel.CreateUnbounded<Packet>();
        public DateTime lastWiFiRx { get; set; }

        public override string ToString()
        {
            return serial.ToString() + " " + IP.ToString();
        }
    }
    /// <summary>
    /// Outgoing packets with no port set (zero or negative) go to TxPort; the UDP loop binds RxPort
    /// locally to receive.
    /// </summary>
    public const int TxPort = 60123;
    public const int RxPort = 60124;
    /// <summary>
    /// Shared by every instance and the loop; the loop clears it when it starts and when it
    /// finishes.
    /// </summary>
    public static ConcurrentDictionary<IPAddress, clsIPdata> dicWiFiRx { get; set; } = new ConcurrentDictionary<IPAddress, clsIPdata>();
    /// <summary>
    /// Scans the table in order and returns the first device with this serial, or null when none
    /// matches.
    /// </summary>
    public static clsIPdata SerialToIPdata(int serial)
    {
        foreach (clsIPdata d in dicWiFiRx.Values)
        {
            if (serial == d.serial)
                return d;
        }
        return null;
    }
    /// <summary>
    /// Any code may queue packets here; only the UDP loop reads and sends them, so nothing is sent
    /// while the loop is not running.
    /// </summary>
    public static Channel<Packet> WifiTx { get; set; } = Channel.CreateUnbounded<Packet>();
    /// <summary>
    /// Goes from off to start during setup and to run once the socket is bound; setting it to
    /// anything but run ends the loop.
    /// </summary>
    public static Util.E_loopState WifiLoopState { get; set; }
    public static IPAddress ipLocal { get; set; }
    public static IPAddress ipMask { get; set; }
    public static IPAddress ipBroadcast { get; set; }
    public static string SSID { get; set; }
    public static string BSSID { get; set; }
    /// <summary>
    /// When true, an unknown sender is registered only once it answers getConfig with a nonzero
    /// serial, and silent devices are sent keepalives.
    /// </summary>
    public static bool WiFiAutoConnect { get; set; }
    /// <summary>
    /// Only one loop may run at a time; a second call returns false while WifiLoopState is not
    /// off. The loop runs until something else moves WifiLoopState off run, and Finish then clears the
    /// device table, refreshes the UI and closes the socket.
    /// </summary>
    public static async Task<bool> UdpQ_TxRx_loop(Action uiUpdate)
    {
        // Declared before Finish so that every exit path, failed or normal, closes and disposes
        // the socket if one was created.
        UdpClient udp = null;
        async Task<bool> Finish(string msg = "", bool rtn = false)
        {
            if (msg != "")
                MessageBox.Show(msg);
            // A failed start leaves the state at off, so a later call can start the loop.
            if (!rtn)
                WifiLoopState = Util.E_loopState.off;
            // Clearing the table also drops each device's channel; the UI callback then shows the
            // empty list.
            dicWiFiRx.Clear();
            uiUpdate.Invoke();
            if (udp != null)
            {
                udp.Close();
                udp.Dispose();
            }
            return rtn;
        }
        // Any state other than off means a loop is starting or running.
        if (WifiLoopState != Util.E_loopState.off) 
            return false;
        // Start marks the loop as busy during setup, so a call made before the socket is bound
        // still returns false.
        WifiLoopState = Util.E_loopState.start;
        dicWiFiRx.Clear();
        // Settings come from clsWifi.Load; without an SSID and an address the loop fails before
        // binding any port.
        clsWifi wifi = clsWifi.Load();
        udp = null;
        if (wifi.strSSID == "" || wifi.ipAddr == IPAddress.None)
            return await Finish("network SSID and IP not found");
        ipLocal = wifi.ipAddr;
        ipMask = wifi.ipMask;
        ipBroadcast = wifi.ipBC;
        SSID = wifi.strSSID;
        BSSID = wifi.strBSSID;
        uiUpdate.Invoke();
        try
        {
            // Binding fails with SocketException when RxPort is already in use, for example by a
            // second copy of the program; Finish then resets the state to off.
            udp = new UdpClient(RxPort);
        }
        catch (SocketException ex)
        {
            return await Finish("UDP port " + RxPort + " not available: " + ex.Message);
        }
        uiUpdate.Invoke();
        // Times the once-a-second keepalive check.
        Stopwatch swPing = Stopwatch.StartNew();
        WifiLoopState = Util.E_loopState.run;
        while (WifiLoopState == Util.E_loopState.run)
        {
            // Each pass waits 10 ms and then re-checks the state, so a stop request takes effect
            // within about one pass.
            await Task.Delay(10);
            // Rx from Q
            while( udp.Available > 0 )
            {
                UdpReceiveResult result = await udp.ReceiveAsync();
                // The empty text and null address are overwritten at once by the initializer; the
                // reply port is the sender's own port and the text is ASCII with surrounding
                // whitespace trimmed.
                Packet p = new Packet("", null, -1) {  IP = result.RemoteEndPoint.Address, 
                                                    Port = result.RemoteEndPoint.Port, 
                                                    Str = Encoding.ASCII.GetString(result.Buffer).Trim() 
                                                     };
                // Only the first datagram from an address that is not yet in the table takes this
                // path.
                if( !dicWiFiRx.ContainsKey(p.IP) )
                {
                    int serial = 0;
                    if ( WiFiAutoConnect)
                    {
                        // With auto-connect on, anything other than a getConfig reply is dropped
                        // and a getConfig request is queued to the sender, so a device only
                        // appears once it has identified itself.
                        if ( !p.Str.StartsWith("getConfig "))
                        {
                            WifiTx.Writer.TryWrite(new Packet("getConfig", p.IP, -1));
                            continue;
                        }
                        List<string> li = Util.lineSplit(p.Str);
                        serial = Util.keyToValInt("serial", li);
                        // A serial of 0 counts as not yet known, so the request is sent again and
                        // the datagram is dropped.
                        if( serial == 0 )
                        {
                            WifiTx.Writer.TryWrite(new Packet("getConfig", p.IP, -1));
                            continue;
                        }
                    }
                    else
                    {
                        // Without auto-connect the sender is registered at once with whatever
                        // serial the text yields.
                        List<string> li = Util.lineSplit(p.Str);
                        serial = Util.keyToValInt("serial", li);
                    }
                    clsIPdata d = new clsIPdata();
                    d.serial = serial;
                    d.IP = p.IP;
                    // The loop is the only code that adds entries, so the indexer below always
                    // finds the entry just added or already present.
                    dicWiFiRx.TryAdd(p.IP, d);
                    uiUpdate.Invoke();
                }
                // Every accepted datagram, including the getConfig reply that registered the
                // device, goes to that device's channel.
                dicWiFiRx[p.IP].WiFiRxCh.Writer.TryWrite(p);
                dicWiFiRx[p.IP].lastWiFiRx = DateTime.Now;
            }
            while (WifiTx.Reader.Count > 0)
            {
                if ( WifiTx.Reader.TryRead(out var p ))
                {
                    // Packets queued with port -1, as the ones built here are, go to the device's
                    // TxPort.
                    if (p.Port <= 0)
                        p.Port = TxPort;
                    IPEndPoint ep = new IPEndPoint(p.IP, p.Port);
                    byte[] bytes = Encoding.ASCII.GetBytes(p.Str);
                    await udp.SendAsync(bytes, bytes.Length, ep);
                }
                else
                {
                    // Reached only if the count said an item was waiting but TryRead found none; p
                    // is then null, so the message has no address.
                    MessageBox.Show("WifiTx dequeue failed" + p?.IP.ToString());
                }
            }
            // At most once a second, any device silent for more than 7 seconds is sent "ka" while
            // auto-connect is on; devices are never removed from the table here.
            if( swPing.ElapsedMilliseconds > 1000 )
            {
                swPing.Restart();
                foreach( KeyValuePair<IPAddress, clsIPdata> kvp in dicWiFiRx )
                {
                    if( ( DateTime.Now - kvp.Value.lastWiFiRx).TotalSeconds > 7 )
                    {
                        if( WiFiAutoConnect )
                            WifiTx.Writer.TryWrite(new Packet("ka", kvp.Value.IP, -1));
                    }
                }
            }

        }
        // Normal exit after something moved the state off run; passing true keeps that state and
        // returns true.
        return await Finish("", true);
    }
    /// <summary>
    /// Latest valid packet payload; the same array is also written to qTbARXcli.
    /// </summary>
    public byte[] bAtest;
    public void ClearRxDirect()
    {
        while (qSerRXdirect.Reader.TryRead(out _)) ;
    }

    #region read
    /// <summary>
    /// bToRd chooses the mode: a negative value reads up to CR or LF and drops the terminator, zero
    /// takes as many bytes as are queued now, and a positive value reads exactly that many. For
    /// example, zero with 5 bytes queued returns those 5 bytes; on timeout whatever was gathered is
    /// returned.
    /// </summary>
    public async Task<string> ReadDirect(int bToRd, int timeOut = 1500)
    {
        #region cur code
        bool EOL = bToRd < 0;
        if (bToRd == 0)
            bToRd = qSerRXdirect.Reader.Count;
        // A zero count with nothing queued returns "" at once, before the open-state check.
        if( bToRd == 0 )
            return "";
        StringBuilder sb = new StringBuilder();
        string Finish(string msg = "")
        {
            if (msg != "")
                MessageBox.Show(msg);
            return sb.ToString();
        }
        Stopwatch sw = Stopwatch.StartNew();
        if (openState != E_OpenState.Open)
            return Finish("com closed (ReadDirect)");
        switch (Connect.comType)
        {
            case eComTypes.RS232:
            case eComTypes.FTDI:
                while (sw.ElapsedMilliseconds < timeOut)
                {
                    if (qSerRXdirect.Reader.Count > 0)
                    {
                        qSerRXdirect.Reader.TryRead( out byte b );
                        // In line mode a CR or LF returns at once, even when nothing came before
                        // it, so a CRLF pair leaves the LF queued for the next read.
                        if( EOL )
                        {
                            if( b == '\n' || b == '\r')
                                return sb.ToString();
                        }
                        // Each byte becomes one char by direct cast, so bytes above 0x7F map to
                        // the matching Latin-1 code points.
                        sb.Append((char)(b));
                        if (sb.Length == bToRd)
                            return sb.ToString();
                    }
                    else
                        await Task.Delay(1);
                }
                // Timeout falls through to Finish, which returns the partial text without a
                // message.
                break;
            case eComTypes.VISA:
                return Finish("ReadDirect not supported for VISA");
            case eComTypes.WIFI:
                return Finish("ReadDirect not supported for WIFI");
        }
        return Finish();
        #endregion
    }
    /// <summary>
    /// Reads one VISA response under the session timeout; on error it shows the message and returns
    /// an empty array.
    /// </summary>
    public byte[] ReadBA_Visa()
    {
        try
        {
            return mbSession.ReadByteArray();
        }
        catch (System.Exception ex)
        {
            MessageBox.Show("VISA read error:" + ex.Message);
            return [];
        }
    }
    /// <summary>
    /// Same as ReadBA_Visa but returns the response as a string, or "" on error.
    /// </summary>
    public string ReadLn_Visa()
    {
        try
        {
            return mbSession.ReadString();
        }
        catch (System.Exception ex)
        {
            MessageBox.Show("VISA read error:" + ex.Message);
            return "";
        }
    }


    /// <summary>
    /// Byte version of ReadDirect for RS232 and FTDI, gathering up to bToRd bytes from the direct
    /// queue until the timeout. It does not check openState, and a zero count taken from an empty
    /// queue stays zero, so since the count is compared only after each byte is added, every byte
    /// arriving before the timeout is returned.
    /// </summary>
    public async Task<byte[]> ReadDirectBA(int bToRd, int timeout_ms = 1500)
    {
        #region current code
        byte[] Finish(string str = "")
        {
            if (str != "")
                MessageBox.Show(str);
            return [];
        }
        if ( Connect.comType != eComTypes.RS232 && Connect.comType != eComTypes.FTDI)
            return Finish("ReadBA not supported on this com type");

        List<byte> bL = new List<byte>();
        if (bToRd == 0)
            bToRd = qSerRXdirect.Reader.Count;
        Stopwatch sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds <= timeout_ms)
        {
            if (qSerRXdirect.Reader.Count > 0)
            {
                qSerRXdirect.Reader.TryRead(out byte b);
                bL.Add(b);
                if (bL.Count == bToRd)
                    break;
            }
            else
                await Task.Delay(1);
        }

        return bL.ToArray();
        #endregion
    }
    #endregion

    #region write
    #region write: string in
    /// <summary>
    /// Adds LF unless the text already ends with it, so a line is never sent with two terminators.
    /// </summary>
    public int WriteLn(string str)
    {
        if (str.EndsWith("\n"))
            return Write(str);
        return Write(str + "\n");
    }

    /// <summary>
    /// Returns 0 on success, 1 when the link is not open, 2 for an RS232 exception, 3 for a bad
    /// FTDI status, 4 for a partial FTDI write and 5 for a VISA exception; SendExpect reports any
    /// nonzero code.
    /// </summary>
    public int Write(string data)
    {
        #region current
        int Finish(string msg = "", int rtn = 0)
        {
            if (msg != "")
                MessageBox.Show(msg);
            return rtn;
        }
        if (openState != E_OpenState.Open)
            return Finish("Write called for closed port", 1);
        uint written = 0;
        switch (Connect.comType)
        {
            case eComTypes.RS232:
                try
                {
                    // With a null port nothing is written and the result is still 0.
                    com?.Write(data);
                }
                catch (System.Exception e)
                {
                    return Finish("RS232 write exception:" + e.Message, 2);
                }
                break;
            case eComTypes.FTDI:
                written = 0;
                ftstatus = ftdi.Write(data, data.Length, ref written);
                if( ftstatus != FTDI.FT_STATUS.FT_OK )
                    return Finish("FTDI write ftstatus error",3);
                // written counts the bytes the driver took; fewer than the string length counts as
                // a failure.
                if (written < data.Length)
                    return Finish("FTDI partial write",4);
                break;
            case eComTypes.VISA:
                try
                {
                    mbSession.Write(data);
                }
                catch (System.Exception e)
                {
                    return Finish("VISA write exception:" + e.Message, 5);
                }
                break;
            case eComTypes.WIFI:
                break;
        }
        return Finish();
        #endregion
    }
    #endregion

    #region write: ByteArray in
    /// <summary>
    /// A negative bytesToSend means data.Length; returns 0 on success or when there is nothing to
    /// send, and 1 on any failure.
    /// </summary>
    public int WriteBA(byte[] data, int offSet = 0, int bytesToSend = -1)
    {
        if (bytesToSend < 0)
            bytesToSend = data.Length;
        if( bytesToSend == 0)
            return 0;
        if (openState != E_OpenState.Open)
            return 1;
        uint written = 0;
        switch (Connect.comType)
        {
            case eComTypes.RS232:
                try
               {
                    com.Write(data, offSet, bytesToSend);
                }
                catch (System.Exception e)
                {
                    MessageBox.Show("Write exception:" + e.Message);
                    return 1;
                }
                break;
            case eComTypes.FTDI:
                written = 0;
                // The FTDI call takes a new array holding only the requested slice, because the
                // driver writes from index 0.
                ftstatus = ftdi.Write(data.Skip(offSet).Take(bytesToSend).ToArray(), bytesToSend, ref written);
                if (ftstatus != FTDI.FT_STATUS.FT_OK)
                    return 1;
                if (written < bytesToSend)
                    return 1;
                break;
            // Other link types only show a message, and the method still returns 0.
            default:
                MessageBox.Show("writeBA not supported for this com type");
                break;
        }
        return 0;
    }
    #endregion
    #endregion

    #region SendExpect - loop on RXqueue for timeout or expect
    /// <summary>
    /// Clears the direct byte queue, writes send (skipped when empty), then gathers incoming bytes
    /// until expect appears, returning true with all text gathered so far. For example, with expect
    /// "OK" and incoming "AT\r\nOK" it returns (true, "AT\r\nOK"). On timeout it returns (false,
    /// "") and drops what was gathered; an empty expect matches after the first byte.
    /// </summary>
    public async Task<(bool ok, string reply)> SendExpect(string send, string expect, int timeOut = 1500)
    {
        (bool,string) Finish(string msg = "")
        {
            if (msg != "")
                MessageBox.Show(msg);
            return (false, "");
        }
        if (openState != E_OpenState.Open)
            return Finish("Expect called on closed port");
        StringBuilder sb = new StringBuilder();
        if (send != "")
        {
            // Clearing before the write means only bytes that arrive after the send can match.
            ClearRxDirect();
            int iStat = Write(send);
            if (iStat != 0)
                return Finish("Write failed with code:" + iStat.ToString());
        }
        Stopwatch sw = Stopwatch.StartNew();
        while (sw.ElapsedMilliseconds < timeOut)
        {
            if (qSerRXdirect.Reader.Count > 0)
            {
                qSerRXdirect.Reader.TryRead( out byte b );
                sb.Append((char)b);
                if (sb.ToString().Contains(expect))
                    return (true, sb.ToString());

            }
            else
                await Task.Delay(1);
        }

        return Finish();
    }

    #endregion

    #region read ln
    /// <summary>
    /// VISA reads the line synchronously from the session. Other types take a line assembled by
    /// SerRxLoop, waiting up to timeOut ms, and return "" if none arrives.
    /// </summary>
    public async Task<string> ReadLn(int timeOut = 1500)
    {
        if (openState != E_OpenState.Open)
            return "";
        if (Connect.comType == eComTypes.VISA)
            return ReadLn_Visa();
        // Waits on the line channel filled by SerRxLoop; a null result means no line arrived in
        // time and becomes "".
        string? str = await X_util.X_dqTimed(qSerRXcli, timeOut);
        if (str != null)
            return str;
        return "";
    }
    #endregion

    #region ReadLnDirect
    /// <summary>
    /// Uses ReadDirect in line mode on the raw byte queue, not on the lines SerRxLoop assembled.
    /// </summary>
    public async Task<string> ReadLnDirect(int timeOut = 1500)
    {
        return await ReadDirect(-1, timeOut);
    }
    #endregion

    #region RTS, DTR, Esp32, Ch340BL
    /// <summary>
    /// Does nothing unless the link is open, and only RS232 and FTDI have the line; other types
    /// ignore the call.
    /// </summary>
    public void RTS(bool assert)
    {
        if (openState != E_OpenState.Open)
            return;
        switch( Connect.comType )
        {
            case eComTypes.RS232:
                if (com != null)
                    com.RtsEnable = assert;
                break;
            case eComTypes.FTDI:
                ftdi.SetRTS(assert);
                break;
        }
    }
    public void DTR(bool assert)
    {
        if (openState != E_OpenState.Open)
            return;
        switch (Connect.comType)
        {
            case eComTypes.RS232:
                if (com != null)
                    com.DtrEnable = assert;
                break;
            case eComTypes.FTDI:
                ftdi.SetDTR(assert);
                break;
        }
    }
    /// <summary>
    /// Order and timing matter: DTR low with RTS high is held for 200 ms, then DTR goes high and
    /// RTS low, both through DTR and RTS, so the same open-state and link-type limits apply.
    /// </summary>
    public async Task<bool> Esp32BL()
    {
        if (openState != E_OpenState.Open)
            return false;
        // BL
        DTR(false);     // CH480 on
        RTS(true);      // CH340 BL/ off
        await Task.Delay(200);

        // enable
        DTR(true);      // CH340 off
        RTS(false);     // CH340 BL/ on
        return true;
    }
    /// <summary>
    /// Holds both lines low for 200 ms, raises RTS for 200 ms, then raises DTR, ending with both
    /// asserted as Open leaves an FTDI link.
    /// </summary>
    public async Task<bool> Esp32Reset()
    {
        if (openState != E_OpenState.Open)
            return false;
        DTR(false);     // CH480 on
        RTS(false);      // CH340 BL/ on
        await Task.Delay(200);
        RTS(true);
        await Task.Delay(200);
        DTR(true);      // CH340 off
        return true;
    }

    #endregion

    #region Open - overloads, uses connect, hardware-specific Open calls...
    /// <summary>
    /// Copies the settings into the existing Connect before reopening.
    /// </summary>
    public async Task<bool> Open(clsComConnect connect)
    {
        Connect.Copy(connect);
        return await Open();
    }
    public async Task<bool> Open(int BPS)
    {
        Connect.BPS = BPS;
        return await Open();
    }
    /// <summary>
    /// Replaces Connect with a new object built from the combo box, unlike the copy made by the
    /// first overload.
    /// </summary>
    public async Task<bool> Open( ComboBox cmb, ComboBox? cmbBPS = null)
    {
        Connect = new clsComConnect(cmb);

        if( cmbBPS != null )
            Connect.BPS = cmbBPSrd(cmbBPS);
        return await Open();
    }

    /// <summary>
    /// Awaiting Close first means any earlier SerRxLoop has stopped before a new one starts. Any
    /// failure goes through Finish, which closes again and leaves the state Closed; on success the
    /// state becomes Open before the loop starts, because the loop only runs while Open.
    /// </summary>
    public async Task<bool> Open()
    {
        await Close();
        openState = E_OpenState.Opening; // only place this should be set
        bool OK = true;
        RXclear();
        async Task<bool> Finish(string msg, bool rtn = false)
        {
            if( !rtn )
                await Close();
            if (msg != "")
                MessageBox.Show(msg);
            return rtn;
        }
        switch (Connect.comType)
        {
            case eComTypes.RS232:
                if (Connect.ConnectString == "")
                    return await Finish("Open Failed: invalid RS232 port string");
                // A rate below 300, including an unset 0, falls back to 19200.
                if (Connect.BPS < 300)
                    Connect.BPS = 19200;
                com = new SerialPort(Connect.ConnectString, Connect.BPS);
                // Lines end in LF, and blocking reads and writes on this port give up after one
                // second.
                com.NewLine = "\n";
                com.ReadTimeout = 1000;
                com.WriteTimeout = 1000;
                try
                {
                    if (com.IsOpen)
                        com.Close();
                    com.Open();
                }
                catch (System.Exception e)
                {
                    return await Finish("Open Failed:" + e.ToString());
                }
                break;
            case eComTypes.FTDI:
                // The device name can override the baud rate; later checks win, so a name
                // containing both "micro" and "UCM" ends at 19200.
                if( Connect.Name.Contains("muDMS"))
                    Connect.BPS = 250000;
                if (Connect.Name.Contains("mu2DMS"))
                    Connect.BPS = 250000;
                if (Connect.Name.Contains("micro"))
                    Connect.BPS = 1000000;
                if (Connect.Name.Contains("UCM"))
                    Connect.BPS = 19200;
                if (Connect.Name.Contains("wDMS"))
                    Connect.BPS = 115200;
                if (Connect.Name.Contains("12DMS"))
                    Connect.BPS = 115200;

                if (Connect.BPS < 300)
                    Connect.BPS = 19200;
                try
                {
                    if (ftdi.IsOpen)
                        ftdi.Close();
                    // The FTDI device is chosen by matching its description to ConnectString.
                    ftstatus = ftdi.OpenByDescription(Connect.ConnectString);
                    if (ftstatus != FTDI.FT_STATUS.FT_OK)
                        return await Finish("Open Failed:FTDI status");
                    ftdi.SetBaudRate((uint)Connect.BPS);
                    ftdi.SetTimeouts(2000, 2000);
                    // 8 data bits, one stop bit and no parity, with no flow control set below.
                    ftdi.SetDataCharacteristics(0x08, 0x00, 0x00);
                    ftdi.SetFlowControl(0x00, 0x00, 0x00);
                    ftdi.SetDTR(true);
                    ftdi.SetRTS(true); // CH340 BL/ off ---> CH340 EN off for esp32
                }
                catch (System.Exception e)
                {
                    return await Finish("Open Failed:" + e.ToString());
                }
                break;
            case eComTypes.VISA:
                await Close();
                try
                {
                    // ConnectString is the VISA resource name, and the 2000 ms timeout applies to
                    // the VISA read methods.
                    mbSession = (MessageBasedSession)ResourceManager.GetLocalManager().Open(Connect.ConnectString);
                    mbSession.Timeout = 2000;
                }
                catch (System.Exception e)
                {
                    return await Finish("Open Failed:" + e.ToString());
                }
                break;
            case eComTypes.WIFI:
                // WiFi opens no handle here; it only needs an assigned device and a running UDP
                // loop.
                if( Connect.IPdata == null )
                    return await Finish("open failed: IP not assigned");
                if( WifiLoopState != Util.E_loopState.run)
                    return await Finish("open failed: WiFi loop not running");
                break;
            default:
                // An unrecognised link type fails the open.
                OK = false;
                break;
        }

        if (!OK)
            return await Finish("Open Failed");
        openState = E_OpenState.Open;
        // Set before the task starts so that a Close coming straight after still waits for the
        // loop.
        SerRxLoopRunning = true;
        T_SerRxLoop = Task.Run(SerRxLoop);
        return await Finish("", true);
    }
    #endregion

    #region Close
    /// <summary>
    /// Closing is set first so that SerRxLoop's while condition fails, then the handle is closed
    /// and the line channel emptied. The method waits up to 200 passes of 10 ms, about 2 seconds,
    /// for the loop to clear SerRxLoopRunning, and shows a message if it has not. It always returns
    /// 0.
    /// </summary>
    public async Task<int> Close()
    {
        openState = E_OpenState.Closing;
        switch (Connect.comType)
        {
            case eComTypes.RS232:
                try
                {
                    if (com != null)
                        com.Close();
                }
                catch (System.Exception ) { }
                break;
            case eComTypes.FTDI:
                ftdi.Close();
                break;
            case eComTypes.VISA:
                if (mbSession != null)
                    mbSession.Dispose();
                mbSession = null;
                break;
            case eComTypes.WIFI:
                break;
        }
        while (qSerRXcli.Reader.TryRead(out _)) ;
        openState = E_OpenState.Closed;
        for (int i = 0; i < 200; i++)               //wait a little for Tasks to end ... 
        {
            if (!SerRxLoopRunning)
                break;
            await Task.Delay(10);
        }
        if (SerRxLoopRunning)
            MessageBox.Show("Close failed (RxTxLoop)");
        return 0;
    }
    #endregion

    #region modem status
    /// <summary>
    /// FTDI only. The tuple is (CTS, CD), taken from bit 1 and bit 0 of the status byte. For
    /// example, a status of 0x02 gives (true, false). If the driver call fails it returns (false,
    /// false).
    /// </summary>
    public (bool, bool) getModemStatus()
    {
        byte modemStatus = 1;
        if (ftdi.GetModemStatus(ref modemStatus) != FTDI.FT_STATUS.FT_OK)
        {
            Console.WriteLine("Failed to get modem status");
            return (false, false);
        }
        bool CD = (modemStatus & 1) != 0;
        bool CTS = (modemStatus & 2) != 0;
        return (CTS, CD);
    }

    #endregion

    // SerRx: external loop for RS232 and FTDI
    enum E_bPacketState { off, ASCII, rdAA2, rdLen1, rdLen2, rdPacket }
    /// <summary>
    /// Polls the RS232 or FTDI device while the link is Open and passes each batch to procRx. Link
    /// types without a case here end at once and clear SerRxLoopRunning.
    /// </summary>
    private async Task<int> SerRxLoop()
    {
        #region current
        int Finish(string msg = "")
        {
            if (msg != "")
                MessageBox.Show(msg);
            SerRxLoopRunning = false;
            return 0;
        }
        StringBuilder sb = new StringBuilder();
        // Parser state lives outside procRx, so a packet split across two reads is still
        // assembled.
        byte[] bApacket = [];
        int bApacketLen = 0;
        E_bPacketState bpackState = E_bPacketState.off;
        int bpackCS = 0;
        uint bytesRead = 0, bytesAvail = 0;
        long TOstart = Stopwatch.GetTimestamp();
        // Caps how many bytes a single read can take.
        byte[] bA = new byte[9999];
        // Runs once per batch, before its bytes are parsed: a packet still incomplete one second
        // after its first 0xAA is abandoned.
        void checkTO()
        {
            if( bpackState != E_bPacketState.off)
            {
                TimeSpan ts = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - TOstart) / (double)Stopwatch.Frequency);
                if (ts.TotalMilliseconds > 1000)
                    bpackState = E_bPacketState.off;
            }
        }
        // Frames are 0xAA 0xAA, a 16-bit little-endian length, then that many bytes, the last two
        // being the little-endian sum of the bytes before them. For example, AA AA 04 00 01 02 03
        // 00 has length 4 and checksum 3, which equals 1+2, so [01 02] is queued.
        void procRx()
        {
            checkTO();
            for(int x = 0; x < bytesRead; x++ )
            {
                qSerRXdirect.Writer.TryWrite(bA[x]);
                #region get full packet aa aa xxxx ........ cs cs
                switch (bpackState)
                {
                    case E_bPacketState.off:
                        if (bA[x] == 0xaa)
                        {
                            TOstart = Stopwatch.GetTimestamp();
                            bpackState = E_bPacketState.rdAA2;
                        }
                        break;
                    case E_bPacketState.rdAA2:
                        if( bA[x] == 0xaa )
                            bpackState = E_bPacketState.rdLen1;
                        else
                            bpackState = E_bPacketState.off;
                        break;
                    case E_bPacketState.rdLen1:
                        bApacketLen = bA[x];
                        bpackState = E_bPacketState.rdLen2;
                        break;
                    case E_bPacketState.rdLen2:
                        bApacketLen += bA[x] * 256;
                        // Lengths below 2 cannot hold a checksum and are dropped; continue keeps
                        // the byte out of the text.
                        if (bApacketLen < 2)
                        {
                            bpackState = E_bPacketState.off;
                            continue;
                        }
                        else
                        {
                            bApacket = new byte[bApacketLen];
                            bApacketLen = 0;
                            bpackState = E_bPacketState.rdPacket;
                        }
                        break;
                    case E_bPacketState.rdPacket:
                        bApacket[bApacketLen++] = bA[x];
                        if (bApacketLen >= bApacket.Length)
                        {
                            bpackState = E_bPacketState.off;
                            int i = bApacket.Length - 2;
                            bpackCS = bApacket[i];
                            bpackCS += bApacket[i + 1] * 256;
                            ushort cs = 0;
                            // The ushort sum wraps at 65536, matching the 16-bit checksum field.
                            for (int j = 0; j < i; j++)
                                cs += bApacket[j];
                            // A packet with a bad checksum is dropped without notice, and continue
                            // keeps its last byte out of the text.
                            if (bpackCS != cs)
                                continue;
                            bAtest = new byte[bApacket.Length - 2];
                            Array.Copy(bApacket, 0, bAtest, 0, bApacket.Length - 2);
                            qTbARXcli.Writer.TryWrite(bAtest);
                            continue;
                        }
                        break;
                }
                #endregion

                // Only bytes seen while the parser is idle become text, so frame bytes never reach
                // a line. NUL bytes are skipped, and CR or LF ends a line, so "OK\r\n" yields "OK"
                // once. A lone 0xAA followed by another byte loses the 0xAA but keeps the second
                // byte.
                if (bpackState == E_bPacketState.off && bA[x] != 0)
                {
                    if (bA[x] == '\n' || bA[x] == '\r')
                    { 
                        if (sb.Length > 0)
                            qSerRXcli.Writer.TryWrite(sb.ToString());
                        sb.Clear();
                    }
                    else
                        sb.Append((char)bA[x]);
                }
            }
        }
        switch( Connect.comType )
        {
            case eComTypes.RS232:
                if (com == null)
                    return Finish("com is null");
                while (openState==E_OpenState.Open)
                {
                    // Reads no more than is already buffered, so the read returns without waiting.
                    bytesAvail = (uint)com.BytesToRead;
                    if (bytesAvail > 0)
                    {
                        if (bytesAvail > bA.Length)
                            bytesAvail = (uint)bA.Length;
                        bytesRead = (uint)await com.BaseStream.ReadAsync(bA, 0, (int)bytesAvail);
                        procRx();
                    }
                    else
                        await Task.Delay(1);
                }
                break;
            case eComTypes.FTDI:
                while (openState == E_OpenState.Open)
                {
                    // A failed status is treated like no data, and the loop just waits 1 ms.
                    ftstatus = ftdi.GetRxBytesAvailable(ref bytesAvail);
                    if (ftstatus == FTDI.FT_STATUS.FT_OK && bytesAvail > 0)
                    {
                        if (bytesAvail > bA.Length)
                            bytesAvail = (uint)bA.Length;
                        ftstatus = ftdi.Read(bA, bytesAvail, ref bytesRead);
                        procRx();
                    }
                    else
                        await Task.Delay(1);
                }
                break;
        }
        // Clearing the running flag lets a waiting Close return.
        return Finish();
        #endregion
    }
}
