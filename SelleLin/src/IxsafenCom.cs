/*
 * Finds communication ports of several kinds, lists them in WinForms combo boxes, and reads the
 * local Wi-Fi connection. Combo boxes are registered once with AddCmbBox. FindComsAsync then marks
 * them as scanning, runs the serial, FTDI and VISA finders on a worker thread, and fills every
 * registered box from the shared g_coms list. Each finder first drops its own port type from
 * g_coms and then appends what it finds, so a finder can also be run on its own. clsComConnect is
 * the item stored in the boxes, and helpers read the chosen port and baud rate back. clsWifi
 * gathers SSIDs, BSSIDs, signal levels and the connected adapter's IPv4 address, mask and
 * broadcast address.
 */
using FTD2XX_NET;
using ManagedNativeWifi;
using System.Net.NetworkInformation;



namespace SelleLin
{

    public static class ComUtil
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string dllToLoad);
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);
        /// <summary>
        /// FindComsAsync sets this on every run to whether FTD2XX.DLL could be loaded. When it is
        /// false, the FTDI finder is skipped.
        /// </summary>
        public static bool FTDIflag = false;

        public enum eComTypes { RS232 = 0, FTDI = 1, VISA = 2 , WIFI=3}

        /// <summary>
        /// Holds the result of the last scan. Each finder replaces it with a filtered copy from
        /// FindAll, so a reference taken before a scan does not see later results.
        /// </summary>
        public static List<clsComConnect> g_coms { get; set; } = new List<clsComConnect>();
        /// <summary>
        /// cmbLoadBPSlist uses this list when no other list is passed.
        /// </summary>
        public static int[] BPSlistDefault = new[] { 9600, 19200, 38400, 57600, 62500, 115200, 125000, 200000, 250000, 1000000 };

        /// <summary>
        /// An overlapping call to FindComsAsync sees this flag and returns at once instead of
        /// scanning a second time.
        /// </summary>
        private static bool  inProg_FindComsAsync { get; set; } = false;
        /// <summary>
        /// FindComsAsync clears and refills every box in this list on each scan.
        /// </summary>
        public static List<ComboBox> g_cmbBox { get; set; } = new List<ComboBox>();

        /// <summary>
        /// Returns false only for a null box. A box already in the list, by reference, is not added
        /// again.
        /// </summary>
        public static bool AddCmbBox(ComboBox cmb)
        {
            if (cmb == null)
                return false;

            if (!g_cmbBox.Exists(val => val == cmb))
                g_cmbBox.Add(cmb);

            return true;
        }

        public static void FindComs_RS()
        {
            // Only RS232 entries are removed first, so a repeated call replaces the serial ports
            // without touching FTDI or VISA entries.
            g_coms = g_coms.FindAll(c => c.comType!= eComTypes.RS232);

            // Each port name is used as short name and as connect string, and it is shown after a
            // "COM: " prefix.
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                var com = new clsComConnect();
                com.Name = "COM: " + port;
                com.ShortName = port;
                com.ConnectString = port;
                com.comType = eComTypes.RS232;
                g_coms.Add(com);
            }

        }

        public static void FindComs_FTDI()
        {
            g_coms = g_coms.FindAll(c => c.comType != eComTypes.FTDI);

            // Create new instance of the FTDI device class
            FTDI myFtdiDevice = new FTDI();
            uint ftdiDeviceCount = 0;

            // Determine the number of FTDI devices connected to the machine
            myFtdiDevice.GetNumberOfDevices(ref ftdiDeviceCount);

            // GetDeviceList fills one node per device counted above, so the array is sized with
            // that count.
            FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceInfo2 = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];
            myFtdiDevice.GetDeviceList(ftdiDeviceInfo2);

            foreach (FTDI.FT_DEVICE_INFO_NODE info in ftdiDeviceInfo2)
            {
                // A device is listed only if its description, after leading spaces, starts with
                // one of these prefixes. The description then serves as name, short name and
                // connect string.
                if (info.Description.TrimStart().StartsWith(
                      "muDMS")
                   || info.Description.TrimStart().StartsWith(
                      "mu2DMS")
                   || info.Description.TrimStart().StartsWith(
                      "bDMS")
                   || info.Description.TrimStart().StartsWith(
                      "microDMS")
                   || info.Description.TrimStart().StartsWith(
                      "Welralor")
                   || info.Description.TrimStart().StartsWith(
                      "UCM")
                   || info.Description.TrimStart().StartsWith(
                      "12DMS")
                   || info.Description.TrimStart().StartsWith(
                      "wDMS")
                   )
                {
                    var com = new clsComConnect();
                    com.Name = "USB: " + info.Description;
                    com.ShortName = info.Description;
                    com.ConnectString = info.Description;
                    com.comType = eComTypes.FTDI;
                    g_coms.Add(com);
                }
            }
        }

        public static void FindComs_VISA()
        {
            // If the VISA library throws, the catch below swallows the exception. The old VISA
            // entries have already been removed, so none are listed for this call.
            g_coms = g_coms.FindAll(c => c.comType != eComTypes.VISA);

            //Add visa usb's
            try
            {
                // The USB?* pattern matches VISA resource names that begin with USB.
                string[] ports = NationalInstruments.VisaNS.ResourceManager.GetLocalManager().FindResources("USB?*");
                foreach (string port in ports)
                {
                    var com = new clsComConnect();
                    com.Name = "VISA: " + port;
                    com.ShortName = port;
                    com.ConnectString = port;
                    com.comType = eComTypes.VISA;
                    g_coms.Add(com);
                }
            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// With nothing selected, this shows a prompt and returns null. It also returns null when
        /// the selected item is not a clsComConnect.
        /// </summary>
        public static clsComConnect? cmbRead(ComboBox cmb)
        {
            if (cmb.SelectedIndex < 0)
            {
                System.Windows.Forms.MessageBox.Show("select com port");
                return null;
            }

            return cmb.SelectedItem as clsComConnect;
        }


        /// <summary>
        /// A box may hold int or string items. With no box, no selection or another item type, the
        /// given default is returned. A string item that is not a number makes Int32.Parse throw.
        /// </summary>
        public static int cmbBPSrd(ComboBox? cmb, int bps = 19200)
        {
            if (cmb != null
                && cmb.SelectedItem != null)
            {
                if (cmb.SelectedItem is int) bps = (int)cmb.SelectedItem;
                if (cmb.SelectedItem is string) bps = Int32.Parse((string)cmb.SelectedItem);

            }

            return bps;
        }

        /// <summary>
        /// Keeps the current choice across the reload: the rate is read before Items.Clear and then
        /// looked up in the new list. For example, with 115200 selected and the default list, the
        /// box gets index 5. A rate missing from the list gives IndexOf -1, which leaves the box
        /// unselected.
        /// </summary>
        public static void cmbLoadBPSlist(ComboBox cmb, int[]? bpsList = null)
        {

            int curbps = cmbGetBPS(cmb);

            cmb.Items.Clear();

            if (bpsList == null)
            {
                foreach (var bps in BPSlistDefault)
                    cmb.Items.Add(bps);

                cmb.SelectedIndex = Array.IndexOf(BPSlistDefault, curbps);
                return;
            }

            foreach (var bps in bpsList)
                cmb.Items.Add(bps);


            cmb.SelectedIndex = Array.IndexOf(bpsList, curbps);


        }

        /// <summary>
        /// Returns 19200 when nothing is selected. Otherwise the item is cast to int, which fits
        /// boxes filled by cmbLoadBPSlist with int items.
        /// </summary>
        public static int cmbGetBPS(ComboBox cmb)
        {
            if (cmb.SelectedIndex < 0 || cmb.SelectedItem == null)
                return 19200;

            return (int)cmb.SelectedItem;

        }

        /// <summary>
        /// Call this from the UI thread. The boxes are changed before and after the await, and only
        /// the finders run on a worker thread.
        /// </summary>
        public static async Task FindComsAsync(bool CanLeaveUnselected = false)
        {

            //if previous has not finished, be pacient
            if (inProg_FindComsAsync)
                return;

            //set find so cnt1 doesnt interact
            inProg_FindComsAsync = true;

            //Check ftd2xx.dll 
            var ftdLib = LoadLibrary("FTD2XX.DLL");
            // LoadLibrary returns zero when the DLL cannot be loaded. The handle is freed right
            // away because it only serves as a probe.
            if (ftdLib == IntPtr.Zero)
                FTDIflag = false;
            else
                FTDIflag = true;
            FreeLibrary(ftdLib);


            //change ui, load clear all existing, give each id
            Color[] cmbBcolor = new Color[g_cmbBox.Count];
            // Each box's back colour is saved by index so it can be restored after the scan.
            // DropDown style lets Text show a message that is not an item.
            for (int i = 0; i < g_cmbBox.Count(); i++)
            {
                g_cmbBox[i].Items.Clear();
                g_cmbBox[i].DropDownStyle = ComboBoxStyle.DropDown;
                g_cmbBox[i].Text = "Scanning...";
                cmbBcolor[i] = g_cmbBox[i].BackColor;
                g_cmbBox[i].BackColor = Color.Yellow;
            }

            //Clear coms
            g_coms.Clear();

            //Run pots find 
            try
            {
                // The finders run one after another on a worker thread and each replaces g_coms
                // with its updated list.
                await Task.Run(() =>
                {
                    FindComs_RS();
                    if(FTDIflag)
                        FindComs_FTDI();
                    FindComs_VISA();
                });
            }
            catch (Exception ex)
            {
                // A finder that throws still lets the boxes be restored and the flag cleared below.
                MessageBox.Show("Com scan failed: " + ex.Message);
            }

            //Load coms to combo
            for (int i = 0; i < g_cmbBox.Count(); i++)
            {
                // Switching back to DropDownList means the user can only pick a listed port.
                g_cmbBox[i].BackColor = cmbBcolor[i];
                g_cmbBox[i].Text = "";
                g_cmbBox[i].DropDownStyle = ComboBoxStyle.DropDownList;
                // The items are the clsComConnect objects themselves, and a box shows each one
                // through ToString, which returns Name.
                g_cmbBox[i].Items.AddRange(g_coms.ToArray());

                // Unless CanLeaveUnselected is true, the first entry is selected. Because serial
                // ports are added first, that entry is the first serial port whenever one exists.
                if (!CanLeaveUnselected)
                    if (g_cmbBox[i].Items.Count > 0) 
                        g_cmbBox[i].SelectedIndex = 0;

            }


            //if prev was delayed and this one completes first
            inProg_FindComsAsync = false;

        }


        public class clsWifi
        {
            public string strSSID { get; set; } = "";
            public string strBSSID { get; set; } = "";
            /// <summary>
            /// The address fields start as IPAddress.None and keep that value when no matching
            /// adapter is found.
            /// </summary>
            public System.Net.IPAddress ipAddr { get; set; } = System.Net.IPAddress.None;
            public System.Net.IPAddress ipMask { get; set; } = System.Net.IPAddress.None;
            public System.Net.IPAddress ipBC { get; set; } = System.Net.IPAddress.None;
            public Guid? netGuid { get; set; }

            /// <summary>
            /// One entry per BSS seen in the scan, so one SSID can appear several times with
            /// different BSSIDs.
            /// </summary>
            public List<(string SSID, string BSSID, int rssi)> lstSSID { get; set; } = new List<(string SSID, string BSSID, int rssi)>();




            /// <summary>
            /// Picks the connected SSID, lists visible networks, finds the matching adapter's IPv4
            /// address and mask, and finishes through Exit, which works out the broadcast address.
            /// </summary>
            public static clsWifi Load(bool lowFreqOnly = false)
            {
                clsWifi rtn = new clsWifi();

                clsWifi Exit()
                {
                    byte[] ip = rtn.ipAddr.GetAddressBytes();
                    byte[] sm = rtn.ipMask.GetAddressBytes();
                    byte[] bc = new byte[4];

                    for (int i = 0; i < ip.Length; i++)
                    {
                        bc[i] = (byte)(ip[i] | ~sm[i]);
                    }

                    rtn.ipBC = new System.Net.IPAddress(bc);

                    return rtn;
                }



                // Among the connected SSIDs, the last one starting with "wDMS" wins. If there is
                // none, the first SSID is kept.
                var ssids = NativeWifi.EnumerateConnectedNetworkSsids();
                foreach (var ssid in ssids)
                {
                    if (ssid.ToString().StartsWith("wDMS"))
                        rtn.strSSID = ssid.ToString();
                    if (rtn.strSSID == "")
                        rtn.strSSID = ssid.ToString();
                }


                var networks = NativeWifi.EnumerateBssNetworks();
                rtn.lstSSID.Clear();

                foreach (var network in networks)
                {
                    if (!String.IsNullOrEmpty(network.Ssid.ToString()))
                    {
                        // Channels 1 to 14 are the 2.4 GHz band, so lowFreqOnly drops networks on
                        // other bands from lstSSID. The SSID match below still sees every network.
                        if (lowFreqOnly)
                        {
                            if (network.Channel > 0 && network.Channel < 15)
                                rtn.lstSSID.Add((network.Ssid.ToString(), network.Bssid.ToString(), network.Rssi));
                        }
                        else rtn.lstSSID.Add((network.Ssid.ToString(), network.Bssid.ToString(), network.Rssi));

                        // Matching is by SSID text, so if several access points share the SSID,
                        // the last one listed sets strBSSID and netGuid.
                        if (network.Ssid.ToString() == rtn.strSSID)
                        {
                            rtn.strBSSID = network.Bssid.ToString();
                            rtn.netGuid = network.InterfaceInfo.Id;
                        }
                     }
                }

                //Find ipaddress
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                var rtnInterfaces = new List<NetworkInterface>();
                //Find ipAddr and ip submask of this I.face
                foreach (NetworkInterface n in interfaces)
                {
                    if (n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211
                        && n.OperationalStatus == OperationalStatus.Up)
                    {
                        // NetworkInterface.Id holds a GUID in braces and Guid.ToString gives none,
                        // so the braces are trimmed and both sides upper-cased before comparing. A
                        // null netGuid gives an empty string, so no interface matches.
                        string test = n.Id.ToUpper().Trim(new[] { '{', '}' });
                        string id = rtn.netGuid.ToString().ToUpper();
                        if (test != id)
                            continue;

                        rtnInterfaces.Add(n);

                        // If the adapter has several IPv4 addresses, the last one listed is kept.
                        foreach (var item in n.GetIPProperties().UnicastAddresses)
                            if (item.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                rtn.ipAddr = item.Address;
                                rtn.ipMask = item.IPv4Mask;
                            }
                    }
                }//next interface   

                return Exit();


            }

            /// <summary>
            /// Returns the RSSI of the last scanned entry with this SSID, or 0 when none is seen.
            /// </summary>
            public static int RSSI(string strSSID)
            {
                var networks = NativeWifi.EnumerateBssNetworks();
                int rtn = 0;

                foreach (var network in networks)
                {
                    if (network.Ssid.ToString() == strSSID)
                    {
                        rtn = network.Rssi;
                    }
                }

                return rtn;
            }



        }//WIFI



    }



    /// <summary>
    /// A port entry as stored in the combo boxes. ToString returns Name, which is what a box
    /// displays.
    /// </summary>
    public class clsComConnect
    {

        public string Name { get; set; } = "";
        public string ShortName { get; set; } = "";
        public string ConnectString { get; set; } = "";
        public ComUtil.eComTypes comType { get; set; }
        public clsCom.clsIPdata? IPdata { get;  set; }
        public int BPS { get; set; } = 19200;
        public ComboBox? Cmb {  get; set; } = null;


        public clsComConnect() { }

        /// <summary>
        /// Takes the box's selected item if there is one, which must be a clsComConnect or the cast
        /// throws. Copy then also replaces Cmb with the selected item's own Cmb value.
        /// </summary>
        public clsComConnect(ComboBox cmb) 
        {
            if (cmb == null) 
                return;
            Cmb = cmb;
            if( cmb.SelectedIndex >= 0 && cmb.SelectedItem != null)
                Copy( (clsComConnect)cmb.SelectedItem );
        }
            
        public clsComConnect( clsComConnect comcon)
        {
            Copy(comcon);
        }

        /// <summary>
        /// A null source resets only ConnectString and comType. All other fields keep their values.
        /// </summary>
        public void Copy( clsComConnect? c)
        {

            if (c == null) 
            {
                ConnectString = "";
                comType = ComUtil.eComTypes.RS232;
                return;
            }

            BPS = c.BPS;
            ConnectString = c.ConnectString;
            Name = c.Name;
            ShortName = c.ShortName;
            comType = c.comType;
            Cmb = c.Cmb;
            IPdata = c.IPdata;
        }

        public override string ToString()
        {
            return Name;
        }

    }



    /// <summary>
    /// A message that holds text or raw bytes, together with the sender's address and port when
    /// known.
    /// </summary>
    public class Packet 
    {
        /// <summary>
        /// string or hex in string
        /// </summary>
        public string Str { get; set; }

        /// <summary>
        /// should always store byte array for calc
        /// </summary>
        public byte[] bA { get; set; } = [];

        /// <summary>
        /// Host IP if available
        /// </summary>
        public System.Net.IPAddress IP { get; set; }

        /// <summary>
        /// Host port if available
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Packet with string
        /// </summary>
        public Packet(string str = "", System.Net.IPAddress? iP = null , int port = -1 )
        {
            Str = str;
            // An unknown sender is stored as IPAddress.None and an unknown port as -1, so both
            // fields always hold a value.
            if (iP != null) IP = iP;
            else IP = System.Net.IPAddress.None;

            Port = port;
        }

        /// <summary>
        /// Packet build with byte array
        /// </summary>
        public Packet(byte[] ba, System.Net.IPAddress? iP = null, int port = -1)
        {
            // A byte packet has empty Str, and a text packet keeps the empty bA, so Equals can
            // compare both kinds field by field.
            Str = "";
            bA = ba;
            if (iP != null) IP = iP;
            else IP = System.Net.IPAddress.None;

            Port = port;
        }

        /// <summary>
        /// Evaluate if this has same values as passed in packet
        /// </summary>
        public bool Equals(Packet? p)
        {
            // Compares Str, IP text, Port and then each byte, and returns false at the first
            // difference. This is an overload, not an override of object.Equals, so only calls
            // typed as Packet reach it.
            if (p == null)
                return false;
            if (Str != p.Str) 
                return false;
            if (IP.ToString() != p.IP.ToString())
                return false;
            if (Port != p.Port)
                return false;
            // Checking the lengths first keeps p.bA[i] within range in the loop.
            if (bA.Length != p.bA.Length)
                return false;
            for(int i=0; i < this.bA.Length; i++)
            {
                if (this.bA[i] != p.bA[i])
                    return false;
            }
            
            return true;
        }





    }


}
