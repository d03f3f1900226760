/*
 * Turns Intel HEX firmware text into fixed-size pages and writes them to a sensor bootloader over
 * a clsCom serial port. HexToImage checks each record's checksum and copies type 00 data into the
 * shared memimage buffer, which starts filled with 0xFF. It then cuts that buffer into
 * pagedatalist. Both update methods call it first and then send pagedatalist in order. FWupdate_v1
 * uses a binary handshake whose prefix and start strings come from HWspecLoad, while FWupdate_v2
 * uses text commands and reads tagged reply lines through GetLine. Each update method opens its
 * own clsCom and closes it through a local Finish on every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;

namespace SelleLin
{
    /// <summary>
    /// Its fields (pageSize, memimage, hexlinelist, pagedatalist and the bootloader strings) are
    /// instance state shared by HexToImage, HWspecLoad and both update methods, so a call sees
    /// whatever the previous call left there.
    /// </summary>
    public class clsFW
    {
        /// <summary>
        /// Returns the number of pages built, or 0 after a "Checksum error" message; both update
        /// methods treat 0 as failure. On that early return hexlinelist keeps the records parsed so
        /// far, while memimage and pagedatalist still hold the previous call's results.
        /// </summary>
        public int HexToImage(string hexData) //hexdata = fw file contents
        {
            hexData = hexData.Trim();
            // Splitting on both CR and LF and dropping empty entries gives one entry per record
            // for CRLF and LF files alike.
            string[] hexLines = hexData.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            hexlinelist.Clear();

            foreach (string line in hexLines)
            {
                HexLine nextline = new HexLine();
                // Substring(1) drops the record's leading ':' start code, so the rest is pairs of
                // hex digits.
                nextline.strline = line.Substring(1).Trim();

                nextline.intvals = new byte[nextline.strline.Length / 2];
                for (int i = 0; i < nextline.strline.Length / 2; i++)
                {
                    string temp = nextline.strline.Substring(i * 2, 2);
                    // intvals holds every byte of the record in file order: count, two address
                    // bytes, record type, data, then checksum.
                    nextline.intvals[i] = Convert.ToByte(temp, 16);
                }
                nextline.chksum = nextline.intvals.Last();
                int ChkSum = 0;
                for (int i = 0; i < nextline.intvals.Count() - 1; i++)
                {
                    ChkSum += nextline.intvals[i];
                }
                // The expected checksum is the two's complement of the low byte of the sum of all
                // bytes before it. For example, bytes 03 00 30 00 02 33 7A sum to 0xE2, ~0xE2 &
                // 0xFF is 0x1D, and +1 gives 0x1E. The second mask handles a sum whose low byte is
                // 0x00: complement gives 0xFF, +1 gives 0x100, and the mask turns that into 0x00.
                ChkSum = ~ChkSum;
                ChkSum = ChkSum & 0xFF;
                ChkSum += 1;
                ChkSum = ChkSum & 0xFF;
                nextline.chksumPC = (byte)(ChkSum);

                nextline.count = nextline.intvals[0];
                // The address is big-endian: bytes 0x12, 0x34 give 0x1234 (4660).
                nextline.addr = (UInt16)(nextline.intvals[1] * 256 + nextline.intvals[2]);
                nextline.rectype = nextline.intvals[3];

                nextline.data = new byte[nextline.count];
                for (int i = 0; i < nextline.count; i++)
                {
                    // Data starts after the four header bytes (count, address high, address low,
                    // type).
                    nextline.data[i] = nextline.intvals[i + 4];
                }

                if (nextline.chksum != nextline.chksumPC)
                {
                    MessageBox.Show("Checksum error");
                    return 0;
                }
                hexlinelist.Add(nextline);
            }

            // Prefilling with 0xFF means any address no data record writes shows up as 0xFF in its
            // page.
            for (int i = 0; i < memimage.Count(); i++)
            {
                memimage[i] = 0xFF;
            }

            foreach (HexLine line in hexlinelist)
            {
                // Only type 00 records change the image. Other record types stay in hexlinelist
                // but are not applied, so only the 16-bit record address places data.
                if (line.rectype == 0) //data field
                {
                    for (int i = 0; i < line.data.Count(); i++)
                    {
                        memimage[line.addr + i] = line.data[i];
                    }
                }
            }

            pagedatalist.Clear();

            // Pages are made until the page start reaches the image length. A 0x10000-byte image
            // with 256-byte pages gives pages 0 to 255, each a full copy. Pages that are all 0xFF
            // are included too, so the count depends only on the image size and pageSize.
            for (int page = 0; ((page) * pageSize) < memimage.Count(); page++)
            {
                PageData nextpage = new PageData();
                nextpage.data = new byte[pageSize];
                nextpage.strHex = "";
                Array.Copy(memimage, page * pageSize, nextpage.data, 0, pageSize);
                // strHex is the page as uppercase hex with no separators: bytes 0x0A, 0xFF become
                // "0AFF". FWupdate_v2 sends this text and compares it with the echo.
                nextpage.strHex = BitConverter.ToString(nextpage.data).Replace("-", string.Empty);
                nextpage.page = (UInt16)page;
                pagedatalist.Add(nextpage);
            }
            return pagedatalist.Count();
        }//end image

        /// <summary>
        /// Bytes per page when cutting memimage; HWspecLoad sets it before FWupdate_v1 parses.
        /// </summary>
        public int pageSize = 256;
        /// <summary>
        /// FWupdate_v1 waits for this text from the bootloader, and FWupdate_v2 replaces it with
        /// "BL?".
        /// </summary>
        public string BLprefix = "s";
        /// <summary>
        /// FWupdate_v1 writes this string once the bootloader is found, to start paging.
        /// </summary>
        public string BLstart = "Y";

        public List<HexLine> hexlinelist = new List<HexLine>();
        /// <summary>
        /// 64 KiB covers the whole 16-bit record address range.
        /// </summary>
        public byte[] memimage = new byte[0x10000];
        public List<PageData> pagedatalist = new List<PageData>();
        public string[] fwNames;

        public clsFW()
        {
        }
        public class PageData
        {
            public UInt16 page;
            public byte[] data;
            public string strHex;
        }
        /// <summary>
        /// One parsed HEX record: the raw text, all its bytes, the checksum from the file (chksum)
        /// beside the computed one (chksumPC), and the decoded header and data.
        /// </summary>
        public class HexLine
        {
            public string strline;
            public byte[] intvals;
            public byte chksum;
            public byte chksumPC;
            public byte count;
            public UInt16 addr;
            public byte rectype;
            public byte[] data;

            /// <summary>
            /// Builds a one-line debug text with header fields in decimal, followed by each data
            /// byte in decimal.
            /// </summary>
            public override string ToString()
            {
                System.Text.StringBuilder Result = new System.Text.StringBuilder(); //better memory usage, faster

                Result.Append("addr:" + addr.ToString() + " rec:" + rectype.ToString() + " chksum:" + chksum.ToString() + " chkPC:" + chksumPC.ToString());
                Result.Append(" count:" + count.ToString() );
                Result.Append(" data:");
                for (int i = 0; i < count; i++)
                {
                    Result.Append(" " + data[i].ToString() );
                }

                return Result.ToString();
            }
        }

        /// <summary>
        /// Sets pageSize back to 256 and replaces memimage with a new 64 KiB array, then sets the
        /// BLprefix and BLstart pair FWupdate_v1 uses for its handshake.
        /// </summary>
        public void HWspecLoad( )
        {

            pageSize = 256;
            memimage = new byte[0x00010000];

                       
            switch( "dms")
            {
                case "dms":
                    BLprefix = "s";
                    BLstart = "Y";
                    break;
                case "dmsF":
                    BLprefix = "f";
                    BLstart = "F";
                    break;
                case "dmsv3":
                    BLprefix = "u";
                    BLstart = "U";
                    break;
                case "bt":
                    pageSize = 512;
                    BLprefix = "b";
                    BLstart = "B";
                    break;
                case "radiant":
                    BLprefix = "d";
                    BLstart = "D";
                    break;
                case "oMod":
                    memimage = new byte[0x00004000];
                    pageSize = 128;
                    BLprefix = "";
                    BLstart = "";
                    break;
                case "ucm":
                    BLprefix = "";
                    BLstart = "";
                    break;
                default:
                    MessageBox.Show("prefix and start codes not found");
                    break;

            }//end switch
        }

        /// <summary>
        /// Full binary bootloader session: parse, reboot the sensor, catch the bootloader prompt,
        /// then for each page wait for "p", send it and check the echo. Returns true only when
        /// every page was confirmed.
        /// </summary>
        public async Task<bool> FWupdate_v1(ComboBox cmb, string strFW, string HWtype, TextBox txt)
        {
            clsCom Com = new clsCom();

            // Every exit goes through here so the port is closed. A non-empty msg is shown first.
            async Task<bool> Finish(string msg = "", bool rtn = false)
            {
                if (msg != "") MessageBox.Show(msg);
                await Com.Close();
                return rtn;
            }

            HWspecLoad();
            // strFW is the HEX text handed to HexToImage. The file dialog is only asked to fill it
            // when the caller passed an empty string, thanks to the short-circuit &&.
            if (strFW == "" && clsLog.FileDialogRead(clsLog.E_FileFilter.hex, out strFW, "") == false) 
                return await Finish("firmware not found", false);

            if (strFW.Trim() == "")  
                return await Finish("firmware not found", false);
            
            if (HexToImage(strFW.Trim()) == 0)
                return await Finish("", false);
            txt.Text = "page count:" + pagedatalist.Count.ToString();

            if (await Com.Open(cmb) == false) return await Finish("Com port open failed\r\nPort may already be open from terminal or another application", false);
            // After "/reboot" the sensor restarts into its bootloader, which should print BLprefix
            // within 5 s.
            Com.WriteLn("/reboot"); //this forces a reboot, so ok if comm port open for a long time
            txt.AppendText("\r\nSearching for sensor...");
            var (Success,_) = await Com.SendExpect("", BLprefix, 5000);
            if (Success == false)
            {
                if (MessageBox.Show("Error at auto-reset\nManual power reset required\nRemove sensor power, press OK, then apply power (off then back on)\nPower reset must be within 8 seconds of pressing OK", "Manual Reset", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    return await Finish("", false);
                txt.AppendText("\r\nWaiting for manual power reset...");    
                // The manual fallback allows 9 s, a little longer than the 8 s the operator is
                // told.
                if ((await Com.SendExpect("", BLprefix, 9000)).ok == false)
                    return await Finish("sensor not found\r\ncheck connection and power", false);
            }

            // Com.Write returning non-zero is treated as a failed write.
            if (Com.Write(BLstart) != 0) 
                return await Finish("write error", false);
            
            txt.AppendText("\r\nprogramming sensor...");
            string strsuffix = "";
            for (int pagecnt = 0; pagecnt < pagedatalist.Count(); pagecnt++)
            {
                //It is necessary to delete the last suffix and put the new one in
                string temp1 = txt.Text;
                // Cuts the previous "page:N" off the end and appends the new one, so the box shows
                // only the current page. For example, "...sensor...page:4" loses 6 characters and
                // then gets "page:5".
                txt.Text = temp1.Substring(0, txt.Text.Length - strsuffix.Length);
                strsuffix = "page:" + pagecnt.ToString();
                txt.AppendText(strsuffix); 

                // The bootloader asks for each page by sending "p". Without it within 4 s the
                // session ends.
                var (Success1,_) = await Com.SendExpect("", "p",4000);
                if (Success1 == false) return await Finish("page (p) not received", false);

                byte[] PageNum = new byte[2];
                // The page number goes first as two big-endian bytes: page 258 is sent as 0x01,
                // 0x02.
                PageNum[0] = (byte)((pagedatalist[pagecnt].page >> 8) & 0xFF);
                PageNum[1] = (byte)((pagedatalist[pagecnt].page >> 0) & 0xFF);
                Com.WriteBA(PageNum,0,-1);
                Com.WriteBA(pagedatalist[pagecnt].data,0,-1);

                // The bootloader must echo exactly the page bytes within 5 s. "+" acknowledges a
                // match, and any difference ends the session.
                if (Enumerable.SequenceEqual(await Com.ReadDirectBA(pagedatalist[pagecnt].data.Length,5000), pagedatalist[pagecnt].data))
                {   Com.Write("+");   }
                else
                {   return await Finish("failed page confirm", false);  }
            }
            // The two 0xAA bytes follow the last page.
            Com.WriteBA(  new byte[] { 0xAA ,0xAA} ,0,-1); 
         
            txt.AppendText("\r\nFirmware complete");
            return await Finish("", true);

            }//end update
        /// <summary>
        /// Text-command variant: the same reboot and manual-reset fallback, then each page is sent
        /// as a "/FW page N data HEX" line and checked against the "data" field of the FW_BL reply.
        /// Unlike FWupdate_v1 it does not call HWspecLoad, so pages follow the current pageSize.
        /// </summary>
        public async Task<bool> FWupdate_v2( ComboBox cmb, string strFW, TextBox txt1 )
        {
            clsCom Com = new clsCom();

            async Task<bool> Finish(string msg = "", bool rtn = false)
            {
                if (msg != "") MessageBox.Show(msg);
                await Com.Close();
                return rtn;
            }

            if (strFW == "" && clsLog.FileDialogRead(clsLog.E_FileFilter.hex, out strFW, "") == false) return await Finish("firmware not found", false);
            if (HexToImage(strFW.Trim()) == 0) return await Finish("", false);
            txt1.Text = "page count:" + pagedatalist.Count.ToString();
            if (await Com.Open(cmb) == false) return await Finish("Com port open failed\r\nPort may already be open from terminal or another application", false);
            Com.WriteLn("/reboot"); //this forces a reboot, so ok if comm port open for a long time
            txt1.AppendText("\r\nSearching for sensor...");
            // Overwrites the shared field; FWupdate_v1 resets it through HWspecLoad.
            BLprefix = "BL?";
            // Blocks the calling thread for 100 ms before clearing receive data, so reboot output
            // sent before the prompt is not matched.
            Task.Delay(100).Wait();
            Com.ClearRxDirect(); //old data in buffer was not cleared 2/11-2023
            if ((await Com.SendExpect("", BLprefix, 5000)).ok == false)
            {
                if (MessageBox.Show("Error at auto-reset\nManual power reset required\nPress OK then toggle sensor power (off then back on)\nPower reset must be within 8 seconds of pressing OK", "Manual Reset", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    return await Finish("", false);
                txt1.AppendText("\r\nWaiting for manual power reset...");
                if ((await Com.SendExpect("", BLprefix, 9000)).ok == false)
                    return await Finish("Sensor not found\r\nCheck connection and power", false);
            }
            Task.Delay(100).Wait();
            // Asks the running bootloader to enter firmware mode; its reply line starts with
            // FW_BL.
            if (Com.Write("/FW start 1\n") != 0) return await Finish("write error" ,false);
            txt1.AppendText("\r\nprogramming sensor...");

            string strsuffix = ""; //a placeholder
            List<string> list;

            //assure the expected response is seen...
            list = new List<string>();
            // Up to three tries, each resending the start command after a miss. Each GetLine can
            // wait up to three 1500 ms reads.
            for (int cnt = 0; cnt < 3; cnt++)
            {
                list = await GetLine(Com, "FW_BL");
                if (list != null) break;
                Com.Write("/FW start 1\n");  // try again
            }
            if (list == null) return await Finish("null returned, FW prompt not found", false);

            for (int pagecnt = 0; pagecnt < pagedatalist.Count(); pagecnt++)
            {
                //It is necessary to delete the last suffix and put the new one in
                txt1.Text = txt1.Text.Substring(0, txt1.Text.Length - strsuffix.Length);
                strsuffix = "page:" + pagecnt.ToString();
                txt1.AppendText(strsuffix);

                // The page goes as one text line with the page number in decimal and the data as
                // strHex.
                Com.WriteLn("/FW page " + pagedatalist[pagecnt].page.ToString() + " data " + pagedatalist[pagecnt].strHex);

                list = await GetLine(Com, "FW_BL"); 

                // The reply's data value must equal the sent hex text exactly, including case and
                // length.
                string fldHex = Util.keyToValStr("data", list, true);
                if (fldHex != pagedatalist[pagecnt].strHex)
                {
                    if (MessageBox.Show( "unequal page, \r\n page sent: " + pagedatalist[pagecnt].strHex.Length + "/\r\n" + pagedatalist[pagecnt].strHex + "\r\n page recv: " + fldHex.Length + "\r\n" + fldHex,"Firmware",MessageBoxButtons.OKCancel )==DialogResult.Cancel)
                        return await Finish("",false);
                    // OK on the mismatch dialog resends the same page: the decrement cancels the
                    // loop's increment.
                    pagecnt--; //try again
                }//end if
                if (list == null) MessageBox.Show("blank line at x2"); 

            }//end for pages
            

            Com.WriteLn("/reboot"); //this forces a reboot, activates new firmware
            txt1.AppendText("\r\nFirmware complete");

            return await Finish("", true);
        }//end update

        /// <summary>
        /// Reads up to three lines, 1500 ms each, split by Util.lineSplit. Returns the first one
        /// whose first field equals cmdName, or null after three misses.
        /// </summary>
        public async Task<List<string>> GetLine(clsCom com, string cmdName)
        {
            List<string> rec = new List<string>();
            int cnt = 0;
            while (cnt < 3)
            {
                rec = Util.lineSplit(await com.ReadLn(1500));
                if (rec != null && rec.Count >= 1) if (rec[0] == cmdName) return rec;
                cnt++;
            }
            // With an empty cmdName, the last split result is returned after three misses instead
            // of null.
            if (cmdName == "") return rec; //empty list is the return if blank line
            else return null;
        }


    }//end class
}//end namespace
