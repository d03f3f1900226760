/*
 * Keeps a sensor connected over a serial port or WiFi. It turns the sensor's line-based command
 * protocol into configuration, calibration tables and a stream of calibrated readings. SyncLoop
 * pings the device and then calls Sync about every 100 ms. Each Sync opens the link if needed,
 * uploads queued calibration tables and configuration writes, reloads configuration and
 * calibration tables while their initialized flags are false, and pulls streamed readings through
 * GetTarget into qT, qThistory and the single-slot qTlast. Every request goes through TxRxCLI,
 * which sends a line and waits for a reply whose first word echoes the command; once SetCal starts
 * an upload it clears both initialized flags on exit, so the next Sync reloads them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SelleLin
{
    public partial class clsDMS
    {
        /// <summary>
        /// Error messages with a status code raised by Sync. It holds at most 100 entries; because
        /// it is DropOldest, a write is not refused when it is full and the oldest entry is
        /// discarded instead.
        /// </summary>
        public Channel<(int status, string str)> ErrorQ = Channel.CreateBounded<(int status, string str)>
            (new BoundedChannelOptions(100)
            {
                FullMode = BoundedChannelFullMode.DropOldest,
                SingleReader = false,
                SingleWriter = false
            });

        public E_runState runState { get; set; }
        public E_runStateCmd runStateCmd { get; set; }
        /// <summary>
        /// Matches a reported state to a command value by name. States with no command counterpart
        /// (open, ping, init, close, error) give false.
        /// </summary>
        public bool runStateEqual(E_runState rs, E_runStateCmd cmd)
        {
            if (rs == E_runState.off && cmd == E_runStateCmd.off) return true;
            if (rs == E_runState.run && cmd == E_runStateCmd.run) return true;
            if (rs == E_runState.lowPwr && cmd == E_runStateCmd.lowPwr) return true;
            if (rs == E_runState.exit && cmd == E_runStateCmd.exit) return true;
            return false;
        }

        //function state control for confirmation of what DMS function has just been executed
        public enum E_DMSfunc { none, ping, getConfig, setConfig, getCal, setCal, getTarget }
        /// <summary>
        /// Records which operation ran last. GetConfig, SetConfig, GetCals, SetCal and GetTarget
        /// set it on entry, and nothing here resets it.
        /// </summary>
        public E_DMSfunc DMSfunc { get; set; }

        public int debugLevel { get; set; }
        private int debugSyncCnt;

        /// <summary>
        /// Limits the stream keep-alive check in GetTarget to once every 2 s.
        /// </summary>
        Stopwatch swStreamCheck;

        /// <summary>
        /// Status button that SyncLoop and GetCals fill with progress text, skipping it when null.
        /// SyncLoop stores here the button it is passed.
        /// </summary>
        public Button btnDMSstate { get; set; }
        /// <summary>
        /// Turned yellow while SetCal runs and reset to its default colour by ResetExit.
        /// </summary>
        public Button btnDMScalSend { get; set; }

        //communications variables

        public clsCom Com { get; set; }

        //data reading / processing variables
        public clsConfigDMS C { get; set; }

        /// <summary>
        /// Every calibrated reading produced by GetTarget, capped at 10 000 entries. NewTargetReady
        /// empties it and then waits for new ones.
        /// </summary>
        public ConcurrentQueue<clsT> qT { get; set; }

        /// <summary>
        /// Capacity one with DropOldest, so it holds at most the newest reading. Sync and GetTarget
        /// drain it after failures, so a peek does not return an old reading.
        /// </summary>
        public Channel<clsT> qTlast { get; set; }

        public Channel<(int status, string str)> qErr { get; set; }

        public clsT Tui { get; set; }             //Target Telegram for User Interface Update. acceptable to update slower than clsT

        /// <summary>
        /// Receives the same readings as qT and is also capped at 10 000 entries, but
        /// NewTargetReady never clears it.
        /// </summary>
        public ConcurrentQueue<clsT> qThistory { get; set; }

        /// <summary>
        /// GetTarget increments it when nothing arrives or nothing parses.
        /// </summary>
        public int TfailCnt { get; set; }                 //counter of target read fails.  used for diagnostics. starts at 0

        /// <summary>
        /// One dictionary per channel, indexed by channel minus one and keyed by calibration slot
        /// number. The constructor sizes it from clsT's 12-entry channel array, and GetCals stores
        /// only tables that pass ValidData.
        /// </summary>
        public Dictionary<int, clsCalTable>[] dCalTablesA { get; set; }

        //support dynamic calibration
        public clsCalNew[] CalNewA { get; set; } = Array.Empty<clsCalNew>();
        /// <summary>
        /// One pending calibration upload. Setting send makes the next Sync call SetCal once config
        /// and cals are initialized; SetCal then clears send and sets sending as it starts the
        /// upload.
        /// </summary>
        public class clsCalNew
        {
            public bool send { get; set; } = false;
            public bool sending { get; set; } = false;
            public clsCalTable Cal { get; set; } = new clsCalTable();
            public List<clsT> lstConfirm { get; set; } = new List<clsT>();
            public List<clsUOM.DistUOM> lstDist { get; set; } = new List<clsUOM.DistUOM>();
            /// <summary>
            /// Read by CSVv1 for its confirm column, with one entry per point after the first.
            /// </summary>
            public List<clsUOM.DistUOM> lstConfirmErr { get; set; } = new List<clsUOM.DistUOM>();
        }

        //--------------Report Generation ----------------------
        public string CSVv1(clsCalNew calNew)
        {
            // Uses at least 52 rows so the 50 label and value rows of column 4 fit, and more when
            // the points need them. For example, 10 points give 52 rows and 60 points give 61.
            int rows = Math.Max(52, (calNew.Cal.Pnts.Count + 1));
            var arr = new string[rows, 8]; //four pairs of columns
            arr[0, 0] = "distance";
            arr[0, 1] = "signal";
            arr[0, 2] = "snr";
            arr[0, 3] = "confirm dist";
            for (int i = 0; i < calNew.Cal.Pnts.Count; i++)
            {
                arr[i + 1, 0] = calNew.Cal.Pnts[i].Distance.ToStr(clsUOM.E_UOM.mI, 8);
                arr[i + 1, 1] = X_tagBtn.X_toStr(calNew.Cal.Pnts[i].signal, 8);
                arr[i + 1, 2] = calNew.Cal.Pnts[i].snr.ToString();
                // Row 1, the first point, has no confirm value. Point i uses lstConfirmErr[i-1],
                // so that list must hold at least Pnts.Count-1 entries.
                if (i > 0)
                {
                    arr[i + 1, 3] = calNew.lstConfirmErr[i - 1].ToString(clsUOM.E_UOM.mI);
                }
            }

            //static values
            int rw = 0;
            // rw is incremented before each write, so the labels start at row 1 beside the point
            // data and run down column 4 to row 20.
            arr[rw += 1, 4] = "model";
            arr[rw += 1, 4] = "serial";
            arr[rw += 1, 4] = "date";
            arr[rw += 1, 4] = "descr";
            arr[rw += 1, 4] = "uom";
            arr[rw += 1, 4] = "slope-near";
            arr[rw += 1, 4] = "Yint-near";
            arr[rw += 1, 4] = "Lin-Start-near";
            arr[rw += 1, 4] = "Lin-End-near";
            arr[rw += 1, 4] = "slope-far";
            arr[rw += 1, 4] = "Yint-far";
            arr[rw += 1, 4] = "Lin-Start-far";
            arr[rw += 1, 4] = "Lin-End-far";
            arr[rw += 1, 4] = "channel";
            arr[rw += 1, 4] = "slot";    //"calTable"
            arr[rw += 1, 4] = "gain";

            arr[rw += 1, 4] = "RCgain";
            // Column 5 gets only these two labels, at rows 17 and 18; columns 6 and 7 stay empty.
            arr[rw, 5] = "RCgain";

            arr[rw += 1, 4] = "Channel";
            arr[rw, 5] = "Channel";
            arr[rw += 1, 4] = "Slot";
            arr[rw += 1, 4] = "noise";

            //UI Calc Results
            arr[rw += 1, 4] = calNew.Cal.RCgain.ToString(); //value = "RCgain";
            arr[rw += 1, 4] = calNew.Cal.Channel.ToString(); //"Channel";
            arr[rw += 1, 4] = calNew.Cal.Slot.ToString(); //"Slot";

            arr[rw += 1, 4] = "PeakDist";
            arr[rw += 1, 4] = "PolyOrder-near";
            arr[rw += 1, 4] = "PolyR-near";
            arr[rw += 1, 4] = "PolySE-near";
            arr[rw += 1, 4] = "PolyStart-near";
            arr[rw += 1, 4] = "PolyEnd-near";
            arr[rw += 1, 4] = "Coef0-near";
            arr[rw += 1, 4] = "Coef1-near";
            arr[rw += 1, 4] = "Coef2-near";
            arr[rw += 1, 4] = "Coef3-near";
            arr[rw += 1, 4] = "Coef4-near";
            arr[rw += 1, 4] = "Coef5-near";
            arr[rw += 1, 4] = "PolyOrder-far";
            arr[rw += 1, 4] = "PolyR-far";
            arr[rw += 1, 4] = "PolySE-far";
            arr[rw += 1, 4] = "PolyStart-far";
            arr[rw += 1, 4] = "PolyEnd-far";
            arr[rw += 1, 4] = "Coef0-far";
            arr[rw += 1, 4] = "Coef1-far";
            arr[rw += 1, 4] = "Coef2-far";
            arr[rw += 1, 4] = "Coef3-far";
            arr[rw += 1, 4] = "Coef4-far";
            arr[rw += 1, 4] = "Coef5-far";
            arr[rw += 1, 4] = "Frequency";
            arr[rw += 1, 4] = "TipSn";
            arr[rw += 1, 4] = "GainRan";
            arr[rw += 1, 4] = "GainAdj";


            //------------ generate string -------------------------
            var sb = new StringBuilder();

            // A header line comes first, then each row on its own CRLF-started line with 8
            // comma-separated cells. Unset cells become empty strings.
            sb.Append("test, v1");
            for (int r = 0; r < rows; r++)
            {
                sb.Append("\r\n");
                for (int c = 0; c < 8; c++)
                {
                    if (c > 0) sb.Append(',');
                    sb.Append(arr[r, c] ?? "");
                }
            }
            return sb.ToString();
        }



        public bool calsInitialized { get; set; }     //allow check that calibration slots have been loaded
        public bool configInitialized { get; set; }    //allow check that config has been loaded
        private bool calsReloaded_ { get; set; }         //indicate that calibration table has changed

        /// <summary>
        /// Builds a default clsCom and config, the reading queues, the per-channel calibration
        /// dictionaries and a running stream-check timer. The other constructors run this first and
        /// then replace Com.
        /// </summary>
        public clsDMS()
        {
            this.Com = new clsCom();
            this.C = new clsConfigDMS();
            this.C.initKVprop();
            this.qT = new ConcurrentQueue<clsT>();
            this.qThistory = new ConcurrentQueue<clsT>();
            this.qTlast = Channel.CreateBounded<clsT>(new BoundedChannelOptions(1) { FullMode = BoundedChannelFullMode.DropOldest });
            // The channel count comes from the length of clsT's channel array, so the two stay in
            // step.
            this.dCalTablesA = new Dictionary<int, clsCalTable>[new clsT().chA.Length];
            for (int i = 0; i < this.dCalTablesA.Length; i++)
            {
                this.dCalTablesA[i] = new Dictionary<int, clsCalTable>();
            }
            this.swStreamCheck = Stopwatch.StartNew();
            this.Tui = new clsT();
        }

        /// <summary>
        /// Same state as the parameterless constructor, with Com built from the given combo boxes.
        /// </summary>
        public clsDMS(ComboBox? cmb, ComboBox? cmbBPS = null) : this()
        {
            this.Com = new clsCom(cmb,cmbBPS);
        }

        public clsDMS(clsComConnect comcon) : this()
        {
            this.Com = new clsCom(comcon);
        }


        public int LoopCnt { get; set; }          //collect count of execution of SyncLoop start 0
        public int SyncSamples { get; set; }      //collect count of valid samples start 0
        public double SamplePerSec { get; set; }  // collect rate
        public bool ForceUIupdate { get; set; }

        public int streamOn { get; set; }         //0=stop.  1=ASCII stream,2=BIN
        public DateTime swStreamAlive { get; set; }     //updated when stream received.

        /// <summary>
        /// Reads the flag that SyncLoop sets after a calibration reload. By default it clears the
        /// flag, so each reload is reported once; with reset false the flag stays set.
        /// </summary>
        public bool getForceUIupdate(bool reset = true)
        {
            if (ForceUIupdate)
            {
                if (reset) ForceUIupdate = false;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Bit ch marks channel ch+1. For example, 0b101 asks Sync to re-tare channels 1 and 3.
        /// </summary>
        public ushort tareResetFlag { get; set; }      //bit field for tare reset. 1=reset ch

        /// <summary>
        /// True for the states in which the loop is no longer active: exit, error and off.
        /// </summary>
        public bool ExitState()
        {
            if (this.runState == E_runState.exit) return true;
            if (this.runState == E_runState.error) return true;
            if (this.runState == E_runState.off) return true;
            return false;
        }

        /// <summary>
        /// Polls every 10 ms. It returns true once the state reaches run, and false on exit, error,
        /// off or timeout; a timeoutMs of 0 waits with no limit.
        /// </summary>
        public async Task<bool> WaitForRunState(int timeoutMs = 5000)
        {
            var sw = Stopwatch.StartNew();

            while (sw.ElapsedMilliseconds < timeoutMs || timeoutMs==0)
            {
                await Task.Delay(10);

                if (this.runState == E_runState.exit) return false;
                if (this.runState == E_runState.error) return false;
                if (this.runState == E_runState.off) return false;
                if (this.runState == E_runState.run) return true;
            }

            return false; // timed out
        }
        /// <summary>
        /// Drives the connection until runState leaves run: a ping, a full initial Sync, then one
        /// Sync per pass with a 100 ms pause. Every failure goes through CloseExit. It returns 1
        /// for a failed ping, 2 for a failed init, 3 for a failed loop Sync, and 0 when runState is
        /// changed from outside.
        /// </summary>
        public async Task<int> SyncLoop(Button btn=null)
        {
            if (btn==null)
            {
                btn = this.btnDMSstate;
            }
            else
            {
                this.btnDMSstate = btn;
            }
            this.runState = E_runState.open;
            if (btn != null) X_tagBtn.X_TextFast(btn, "Loading...");
            if (btn != null) X_tagBtn.X_BackColor(btn, Util.Colors.Yellow);
            this.runState = E_runState.ping;
            // The ping Sync only opens the link and sends a confirmed stop; it loads nothing.
            var rtn = await this.Sync(false,false,E_SyncFunc.ping);
            if (rtn.Err)
            {
                return await CloseExit("sensor not responding:open ping",1);
            }
            this.runState = E_runState.init;
            if (btn != null) X_tagBtn.X_TextFast(btn, "Loading...DMS found");
            // A default Sync loads configuration and calibration tables, since both flags are
            // still false, and reads the first readings. A result with zero samples counts as
            // failure.
            rtn = await this.Sync();
            if (rtn.Err)
            {
                return await CloseExit("init failed:sn"+this.C.getKVI(E_Key.serial,0,int.MinValue).ToString(),2);
            }

            this.runState = E_runState.run;
            if (btn != null) btn.Text = X_tagBtn.X_getTagBtn(btn).TextDef;
            clsDMS.clsT tempReading;
            (bool isempty, tempReading) = await X_util.X_TryPeek(this.qTlast.Reader, 500);
            // Tui takes the peeked value whether or not the peek found a reading.
            this.Tui = tempReading;


            Stopwatch sw = Stopwatch.StartNew();
            int readingsUsed = 0;
            while (this.runState == E_runState.run)
            {
                // Counts from 0 to 100 and wraps: at 100 the next step gives 0.
                this.LoopCnt = ((this.LoopCnt + 1)>100)? 0: (this.LoopCnt + 1);
                rtn = await this.Sync();
                if (rtn.Err || rtn.ComErr)
                {
                    return await CloseExit("sync error",3);
                }
                else
                {
                    this.SyncSamples += rtn.Samples;
                    readingsUsed += rtn.Samples;
                    // Elapsed.Seconds is only the whole-second part, so the rate is recomputed
                    // about every 2 s. For example, 40 samples over 2.0 s give 20.
                    if (sw.Elapsed.Seconds > 1)
                    {
                        this.SamplePerSec = (double)readingsUsed / sw.Elapsed.TotalSeconds;
                        sw.Restart();
                        readingsUsed = 0;
                    }
                    if (rtn.CalsReloaded)
                    {
                        this.ForceUIupdate = true;
                    }

                    (isempty, tempReading) = await X_util.X_TryPeek(this.qTlast.Reader, 500);
                    this.Tui = tempReading;

                    // Paces the loop. Readings arrive streamed, so a longer pause only brings more
                    // readings per GetTarget call.
                    await Task.Delay(100);
                }
            }
            return await CloseExit("", 0);
        }

        /// <summary>
        /// Shows any message and closes Com. It sets runState to off for status 0 and to error
        /// otherwise, then returns the status.
        /// </summary>
        private async Task<int> CloseExit(string msg = "", int status = -1)
        {
            if (msg!="")
            {
                MessageBox.Show(msg);
            }
            await this.Com.Close();
            if (status!=0)
            {
                this.runState = E_runState.error;
            }
            else
            {
                this.runState = E_runState.off;
            }
            return status;
        }

        /// <summary>
        /// One pass of the protocol in a fixed order: validate the link, open it, handle the ping,
        /// stop and lowPwr functions, upload pending calibrations, load config and cals when
        /// needed, apply tare resets and pending writes, then read targets. Config is loaded before
        /// the later steps because they read its keys. Every path except stop and lowPwr returns
        /// through SyncExit.
        /// </summary>
        public async Task<SyncRtn> Sync(bool ForceInit = false, bool ForceCalLoad = false, E_SyncFunc f = E_SyncFunc.sync)
        {
            int samples = 0;

            //validate Com is passed a valid sensor & config
            if (this.Com==null)
            {
                return await SyncExit("Com=null");
            }
            if (this.Com.Connect==null)
            {
                return await SyncExit("Com.Connect=null");
            }
            if (this.Com.Connect.comType == ComUtil.eComTypes.WIFI && this.Com.Connect.IPdata == null)
            {
                return await SyncExit("IP dictionary not setup");
            }

            // Opening is attempted once. The second state check catches a link that is still not
            // open after Open reported success.
            if (this.Com.openState != clsCom.E_OpenState.Open)
            {
                if (!await this.Com.Open() )
                {
                    return await SyncExit("com open failed");
                }
            }

            if (this.Com.openState != clsCom.E_OpenState.Open)
            {
                return await SyncExit("Connection closed: "+this.Com.Connect.Name);
            }

            // Receive data is cleared on both sides of the stop, so leftover stream lines are not
            // taken later as a command reply.
            if (f == E_SyncFunc.ping)
            {
                this.Com.RXclear();
                var rtn2 = await this.Stop();
                if (rtn2.ComErr)
                {
                    return await SyncExit("Com error", 1, true);
                }
                this.Com.RXclear();
                if (rtn2.Err)
                {
                    return await SyncExit("", 1, true);
                }
                return await SyncExit("", 0, true);
            }
            if (f == E_SyncFunc.stop)
            {
                return await this.Stop();
            }
            // Writes an optic power of 0 into the config and pushes it with SetConfig, returning
            // that result directly.
            if (f == E_SyncFunc.lowPwr)
            {
                this.C.setKV(E_Key.opticPwr, new U_kVal(0), 0);
                return await this.SetConfig();
            }

            //check if anything in CalNewA is to be sent
            bool sent = false;
            foreach (var calnew in this.CalNewA)
            {
                if (calnew.send == true)
                {
                    sent = true;
                }
            }
            // Uploads wait until both flags are set, because SetCal reads calTableMax from the
            // loaded config.
            if (sent && this.calsInitialized && this.configInitialized)
            {
                var rtn2 = await this.SetCal();
                if (rtn2.Err)
                {
                    return await SyncExit("SetCal failed");
                }
            }

            //first thing to load is NV config, because other functions are predicated on these values
            if (ForceInit || (!this.configInitialized))
            {
                var rtn2 = await this.GetConfig();
                if (rtn2.Err)
                {
                    return await SyncExit("GetConfig failed");
                }
            }

            // A failed calibration load gets one more attempt before Sync gives up.
            if (!this.calsInitialized | ForceCalLoad)
            {
                var rtn2 = await this.GetCals();
                if (rtn2.Err)
                {
                    rtn2 = await this.GetCals();
                    if (rtn2.Err)
                    {
                        return await SyncExit("GetCal failed");
                    }
                }
            }

            // The new tare values are the latest reading's calibrated near and far distances,
            // converted to the configured uom and stored for channel ch+1. The flag is cleared
            // only when a reading was available; otherwise the reset waits for a later Sync.
            if (this.tareResetFlag != 0)
            {
                var (ok, peekT) = await X_util.X_TryPeek(this.qTlast.Reader, 500);
                if (ok)
                {
                    for (int ch = 0; ch < peekT.chA.Length; ch++)
                    {
                        if ((this.tareResetFlag & (1 << ch)) == 0) continue;
                        this.C.setKV(E_Key.tareN, new U_kVal(peekT.chA[ch].distnC.ToDbl(this.C!.getKVuom(E_Key.uom, clsUOM.E_UOM.mm))), ch + 1);
                        this.C.setKV(E_Key.tareF, new U_kVal(peekT.chA[ch].distfC.ToDbl(this.C!.getKVuom(E_Key.uom, clsUOM.E_UOM.mm))), ch + 1);
                    }
                    this.tareResetFlag = 0;
                }

            }

            // Pending config writes are sent on each Sync. SetConfig drops only the writes it can
            // confirm, so unconfirmed ones are sent again on the next pass.
            if (!this.C.ccdKVwr.IsEmpty)
            {
                var rtn = await this.SetConfig();
                if (rtn.Err)
                {
                    return await SyncExit("SetConfig failed");
                }
            }

            // Zero readings fail the Sync, and SyncLoop treats that as fatal.
            samples = await this.GetTarget();
            if (samples == 0)
            {
                return await SyncExit("GetTarget failed:sn" + this.C.getKVI(E_Key.serial, 0, int.MinValue));
            }

            return await SyncExit("", 0);

            // Single exit for Sync. It shows and queues any message and drains qTlast on error or
            // ping. It reports a calibration reload once, clearing calsReloaded_ as it passes the
            // reload on. Samples carries the count from GetTarget, which is 0 on earlier exits.
            async Task<SyncRtn> SyncExit(string str = "", int status = -1, bool ping = false)
            {
                var rtnExit = new SyncRtn(false);
                rtnExit.Samples = samples;
                if (str != "")
                {
                    MessageBox.Show(str);
                    this.ErrorQ.Writer.TryWrite((status, str));
                }
                if (status != 0)
                {
                    while (this.qTlast.Reader.TryRead(out _)) { }
                    await Task.Delay(1);
                }
                if (ping)
                {
                    while (this.qTlast.Reader.TryRead(out _)) { }
                }
                bool reloaded = false;
                if (this.calsReloaded_ && this.calsInitialized)
                {
                    reloaded = true;
                    this.calsReloaded_ = false;
                }
                rtnExit.Err = status != 0;
                rtnExit.CalsReloaded = reloaded;
                return rtnExit;
            }
        }

        /// <summary>
        /// Ends SetCal after an upload has started, whether it succeeded or not. It clears both
        /// initialized flags so the next Sync reloads configuration and calibration tables from the
        /// sensor, and it resets the send button colour.
        /// </summary>
        private async Task<SyncRtn> ResetExit(string msg = "", bool err = true)
        {
            if (msg != "")
            {
                MessageBox.Show(msg);
            }
            await Task.Delay(1);
            this.configInitialized = false;
            this.calsInitialized = false;

            X_tagBtn.X_BackColor(this.btnDMScalSend, X_tagBtn.X_getTagBtn(this.btnDMScalSend).BackColorDef);

            return new SyncRtn(err);
        }
        public enum E_SyncFunc {sync,stop,lowPwr,ping}
        /// <summary>
        /// Result of a Sync step. Err marks any failure, ComErr a failed transmit (only Stop fills
        /// it), CalsReloaded a reload reported once, and Samples the number of readings taken.
        /// </summary>
        public class SyncRtn
        {
            public SyncRtn(bool err = false)
            {
                this.Err = err;
            }

            public bool Err { get; set; }
            public bool ComErr { get; set; }
            public bool CalsReloaded { get; set; }
            public int Samples { get; set; }
        }

        /// <summary>
        /// With confirm, it waits for a stop echo through TxRxCLI. Without it, the command is only
        /// transmitted and the result carries no error. streamOn becomes 0 either way.
        /// </summary>
        public async Task<SyncRtn> Stop(bool confirm = true)
        {
            var rtn = new SyncRtn(false);
            CLI_line line;
            if (confirm == true)
            {
                line = await TxRxCLI("stop");
            }
            else
            {
                TxCLI("stop");
                line = new CLI_line(false);
            }
            this.streamOn = 0;
            rtn.ComErr = line.ComErr;
            rtn.Err = line.Err;

            return rtn;
        }


        /// <summary>
        /// Uploads each channel flagged in CalNewA as a chain of setCal lines: a header with
        /// channel, slot, gain and uom, the description, one line per point, then a check read.
        /// Stop is sent first so stream lines do not sit among the replies. Any failure, including
        /// a channel that fails validation, ends the whole upload through ResetExit with Err set.
        /// </summary>
        public async Task<SyncRtn> SetCal()
        {
            bool send = false;
            for (int i = 0; i < CalNewA.Length; i++)
            {
                send |= CalNewA[i].send;
            }

            if (!send)
            {
                return new SyncRtn(false);
            }

            this.DMSfunc = E_DMSfunc.setCal;

            X_tagBtn.X_getTagBtn(btnDMScalSend);
            X_tagBtn.X_BackColor(btnDMScalSend, Util.Colors.Yellow);

            await Stop();

            StringBuilder strSet = new StringBuilder();
            List<CLI_line> cliList = new List<CLI_line>();
            List<string> cliStr = new List<string>();

            for (int chx = 0; chx < CalNewA.Length; chx++)
            {
                if (CalNewA[chx].send)
                {
                    // Cleared before validation, so a rejected table is not tried again on the
                    // next Sync.
                    CalNewA[chx].send = false; //disable outstanding requests
                    CalNewA[chx].sending = true; //now in progress

                    //minimum essential checks and bypass
                    if (!CalNewA[chx].Cal.ValidData(false, this.C.getKVI(E_Key.calTableMax, 0, int.MinValue)))
                        return await ResetExit($"setCal called but CalNew not valid:ch{chx}");

                    //TX "setCal channel {ch}   calTable {slot} gain {gain} uom {uom} mp 1\n";
                    var uomCal = CalNewA[chx].Cal.Pnts[0].Distance.UOM;
                    // Produces a line such as setCal channel 1 calTable 3 gain 100 uom <uom> mp 1.
                    // The units of the first point are used for every point below.
                    strSet.Clear(); strSet.Append("setCal");
                    strSet.Append(" channel " + CalNewA[chx].Cal.Channel.ToString());
                    strSet.Append(" calTable " + CalNewA[chx].Cal.Slot.ToString());
                    strSet.Append(" gain " + CalNewA[chx].Cal.Gain.ToString());
                    strSet.Append(" uom " + clsUOM.UOMenumStr(uomCal));
                    strSet.Append(" mp 1");

                    var line = await TxRxCLI(strSet.ToString());
                    if (line.Err) return await ResetExit("strSet error on TxRx first line");
                    if (Util.keyToValStr("error", line.lstCLI) != "")
                    {
                        return await ResetExit("error returned from sensor");
                    }

                    //TX "setCal mp 1 descr \"{descr}\"\n";
                    strSet.Clear(); strSet.Append("setCal mp 1 descr \"" + CalNewA[chx].Cal.Descr + "\"");
                    line = await TxRxCLI(strSet.ToString());
                    if (line.Err) return await ResetExit("strSet error on TxRx descr line");
                    if (Util.keyToValStr("error", line.lstCLI) != "")
                    {
                        return await ResetExit("error returned from sensor");
                    }

                    var pnts = CalNewA[chx].Cal.Pnts;
                    for (int i = 0; i < pnts.Count; i++)//linear 1 channel example:  points \"500 3.9 5070\" mp 1
                    {
                        // Each point goes on its own line as distance (G7), signal (up to six
                        // decimals) and snr inside quotes, for example setCal points " 500 3.9
                        // 5070" mp 1.
                        strSet.Clear(); strSet.Append("setCal points \"");
                        strSet.Append(" " + pnts[i].Distance.ToDbl(uomCal).ToString("G7"));
                        strSet.Append(" " + pnts[i].signal.ToString("0.######"));
                        strSet.Append(" " + pnts[i].snr.ToString());
                        strSet.Append("\"");
                        // Every point line except the last carries mp 1; the last carries mp 0.
                        if (i < pnts.Count - 1)
                        {
                            strSet.Append(" mp 1");
                        }
                        else
                        {
                            strSet.Append(" mp 0");
                        }
                        var line2 = await TxRxCLI(strSet.ToString());
                        if (line2.Err) return await ResetExit($"strSet error on TxRx point {i}");
                        if (Util.keyToValStr("error", line2.lstCLI) != "")
                        {
                            return await ResetExit($"error returned from sensor on point {i}");
                        }
                        cliStr.Add(strSet.ToString());
                        cliList.Add(line2);
                    }

                    //check if error
                    var line3 = await TxRxCLI(strSet.ToString(), true);
                    // The read just above sends nothing because TXsuppress is set. It waits for a
                    // further line starting with setCal, which is taken as the sensor's final
                    // answer; an error key there fails the upload.
                    if (line3.Err) return await ResetExit("strSet error on final");
                    strSet.Append("");
                    if (Util.keyToValStr("error", line3.lstCLI) != "")
                    {
                        return await ResetExit("error returned from sensor");
                    }
                }
            }

            return await ResetExit("", false);
        }

        //--------------------------------
        public async Task<List<string>> RXasciiT(bool wait = true)
        {
            // Collects streamed text readings for up to 1 s. It returns as soon as the queue runs
            // dry after at least one reading; with wait false, it returns at once when nothing is
            // queued.
            const int TOms = 1000;
            var strL = new List<string>();

            if (this.Com.Connect.comType == ComUtil.eComTypes.WIFI)
            {
                if (this.Com.Connect.IPdata == null) return strL;

                var sw = Stopwatch.StartNew();

                while (sw.ElapsedMilliseconds<=TOms)
                {
                    if (this.Com.Connect.IPdata.WiFiRxCh.Reader.TryRead(out var packet))
                    {
                        processLocalString(packet.Str);
                    }
                    else
                    {
                        if (strL.Count>0) break;
                        if (!wait) return strL;
                        await Task.Delay(1);
                    }
                }
            }
            else
            {
                var sw = Stopwatch.StartNew();
                
                while (sw.ElapsedMilliseconds <= TOms)
                {
                    if (this.Com.qSerRXcli.Reader.TryRead(out string? s))
                    {
                        processLocalString(s);
                    }
                    else
                    {
                        if (strL.Count>0) break;
                        if (!wait)
                        {
                            return strL; //instantaneous check
                        }
                        await Task.Delay(1);
                    }
                }
            }
                
            return strL;

            //local functions ---------------
            void processLocalString(string? str)
            {
                if ( str == null) return;
                if ( str == "") return;
                // A leading '>' is dropped. "sa" replies only refresh swStreamAlive, and any line
                // not starting with "T " is discarded.
                if (str.StartsWith(">")) str = str.Substring(1);
                if (str == "sa" || str.StartsWith("sa cs"))
                {
                    this.swStreamAlive = DateTime.Now;
                    return;
                }
                if (!str.StartsWith("T ")) return;
                strL.Add(str);
            }
        }

        /// <summary>
        /// Reads cnt reply lines, waiting up to TOms for that many to be queued. A negative cnt
        /// with nothing queued returns an empty list at once. A cnt of 0 or below takes whatever is
        /// queued, or waits for one line if none is; for example, cnt = -1 with 3 lines queued
        /// reads 3.
        /// </summary>
        public async Task<List<string>> RxCLI(int cnt = 1, int TOms = 1000)
        {
            var strL = new List<string>();
            if (this.Com.Connect.comType == ComUtil.eComTypes.WIFI)
            {
                if (this.Com.Connect.IPdata == null) return strL;

                int avail1 = this.Com.Connect.IPdata.WiFiRxCh.Reader.Count;

                if (cnt < 0 && avail1 == 0) return strL;
                if (cnt <= 0) cnt = avail1;
                if (cnt == 0) cnt = 1;

                if (cnt > avail1)
                {
                    var sw = Stopwatch.StartNew();
                    while (sw.ElapsedMilliseconds <= TOms)
                    {
                        int avail2 = this.Com.Connect.IPdata.WiFiRxCh.Reader.Count;
                        if (avail2 >= cnt) break;
                        await Task.Delay(1);
                    }
                }

                for (int i = 0; i < cnt; i++)
                {
                    if (this.Com.Connect.IPdata.WiFiRxCh.Reader.TryRead(out var packet))
                    {
                        processLocalString(packet.Str);
                    }
                }
            }
            else
            {
                int avail1 = this.Com.qSerRXcli.Reader.Count;

                if (cnt < 0 && avail1 == 0) return strL;
                if (cnt <= 0) cnt = avail1;
                if (cnt == 0) cnt = 1;

                if (cnt > avail1)
                {
                    var sw = Stopwatch.StartNew();
                    while (sw.ElapsedMilliseconds <= TOms)
                    {
                        int avail2 = this.Com.qSerRXcli.Reader.Count;
                        if (avail2 >= cnt) break;
                        await Task.Delay(1);
                    }
                }

                for (int i = 0; i < cnt; i++)
                {
                    if (this.Com.qSerRXcli.Reader.TryRead(out string? s))
                    {
                        processLocalString(s);
                    }
                }
            }

            return strL;

            //local functions ---------------
            void processLocalString(string? str)
            {
                if (str == null) return;
                if (str == "") return;
                if (str.StartsWith(">")) str = str.Substring(1);
                strL.Add(str);
                // Unlike RXasciiT, every non-empty line is kept, including "sa" replies.
                if (str == "sa" || str.StartsWith("sa cs"))
                {
                    this.swStreamAlive = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// WiFi commands go to the shared clsCom.WifiTx channel, addressed by IP. Serial commands
        /// get a leading '/' if they lack one, and success means WriteLn returned 0.
        /// </summary>
        public bool TxCLI(string cmd)
        {
            int rtn = 0;
            if (this.Com.Connect.comType == ComUtil.eComTypes.WIFI)
            {
                if (this.Com.Connect.IPdata == null) return false;
                if (!clsCom.WifiTx.Writer.TryWrite(new Packet(cmd, this.Com.Connect.IPdata.IP))) return false;
                return true;
            }
            else
            {
                if (cmd.StartsWith("/"))
                {
                    rtn = this.Com.WriteLn(cmd);
                }
                else
                {
                    rtn = this.Com.WriteLn("/" + cmd);
                }
            }
            return (rtn == 0);
        }
        /// <summary>
        /// Sends cmd (unless TXsuppress is set) and returns the first received line whose first
        /// token equals the command word. Lines that do not match are read past without using an
        /// attempt. Each empty read costs one attempt (two allowed, one without retry); it sends
        /// stop, resends cmd unless cmd is stop itself, and marks streaming off.
        /// </summary>
        public async Task<CLI_line> TxRxCLI(string cmd, bool TXsuppress = false, bool retry = true, int TOms = 1000)
        {
            string cmdRtn = cmd;
            CLI_line rtn = new CLI_line();
            rtn.Err = false; //set as true when no matching response, or other

            if (cmdRtn.StartsWith("/"))
                cmdRtn = cmdRtn.Substring(1); //remove header for checking

            // For example, "/getCal calTable 3 channel 1" gives the command word getCal.
            if (cmdRtn.Contains(" "))
            {
                //remove parameters from command, just want actual command
                cmdRtn = cmdRtn.Split(' ')[0];
            }

            if (cmd != "")
            {
                if (!TXsuppress)
                {
                    if (!TxCLI(cmd))
                    {
                        rtn.ComErr = true;
                        return rtn;
                    }
                }

            }

            int attemptsMax = 2;
            int attempts = attemptsMax;
            if (!retry) attempts = 1;
            
            while (attempts>0)
            {
                rtn.strCLI = X_util.X_Index(await RxCLI(1,TOms), 0, "");
                // The resend after a stop also happens when TXsuppress is set, because the command
                // is sent again from cmd.
                if (rtn.strCLI == null || rtn.strCLI == "")
                {
                    if (!this.TxCLI("stop"))
                    {
                        rtn.ComErr = true;
                        return rtn;
                    }
                    //garbled.  either stop is not responding, or cmd is not responding
                    if ((cmd != "stop" && cmd != "/stop")) this.TxCLI(cmd);
                    this.streamOn = 0;

                    attempts--;
                    continue;
                }

                // With an empty cmd, the first non-empty line is returned unchecked and lstCLI
                // stays empty.
                if (cmd == "") return rtn; //bypass check of response


                rtn.lstCLI = Util.lineSplit(rtn.strCLI);
                //responses that do not match the command are skipped
                if (X_util.X_SafeGet(rtn.lstCLI, 0) == cmdRtn) return rtn;
            }
            // Reached only after every allowed empty read has been used up.
            rtn.Err = true;

            return rtn;
        }


        /// <summary>
        /// Requests the full configuration and passes its tokens to C.listToConfig.
        /// configInitialized is set only when that returns 0, so after a failure the next Sync
        /// tries again.
        /// </summary>
        public async Task<SyncRtn> GetConfig()
        {
            this.DMSfunc = E_DMSfunc.getConfig;

            var line = await TxRxCLI("getConfig");
            if (line.Err)
            {
                return new SyncRtn(line.Err);
            }
            int rtnCode = C.listToConfig(line.lstCLI);
            if (rtnCode != 0)
            {
                return new SyncRtn(true);
            }

            this.configInitialized = true;

            return new SyncRtn();
        }

        /// <summary>
        /// Loads calibration tables from the sensor. ch 0 loads channels 1 to chCnt, and a positive
        /// ch loads only that channel. The tables of the channels it loads are cleared first.
        /// </summary>
        public async Task<SyncRtn> GetCals(int ch = 0)
        {
            int startCh = 1;

            // chCnt defaults to 1 when the key is missing.
            int endCh = this.C.getKVI(E_Key.chCnt, 0, 1);
            if (ch > 0)
            {
                startCh = ch;
                endCh = ch;
            }

            this.DMSfunc = E_DMSfunc.getCal;


            // The dictionaries are indexed from 0, so channel 1 is entry 0.
            for (int i = startCh - 1; i < endCh; i++)
            {
                this.dCalTablesA[i].Clear();
            }

            //make button separate is to allow cal load without disrupting UI
            string btnStr = this.btnDMSstate?.Text ?? "";
            // Finish restores the button's earlier text.
            if (this.btnDMSstate != null) X_tagBtn.X_TextFast(this.btnDMSstate, "Loading Cals...");

            var lst = new List<int>();//calTable list

            await this.Stop();
            //cal tables

            for (int chx = startCh; chx <= endCh; chx++)
            {
                // The reply's keys go through C.listToConfig; after that, calTableAvail for this
                // channel lists the slots to fetch.
                var PktCpl1 = await TxRxCLI("getCal calTableAvail " + chx.ToString());
                if (PktCpl1.Err) return new SyncRtn(PktCpl1.Err);
                if(this.C.listToConfig(PktCpl1.lstCLI)!=0) return new SyncRtn(true);
                lst = this.C.getKVIA(E_Key.calTableAvail,chx).ToList(); 
                //lst is a list of the cal-tables available to be queried for. 

                int attempts = 2;
                bool ok = true;
                // All slots of the channel are fetched. On the first failure, Stop is sent and the
                // full list is tried once more.
                while (attempts > 0)
                {
                    ok = true;
                    foreach (var cali in lst)
                    {
                        if (this.btnDMSstate != null) this.btnDMSstate.Text = $"Loading...ch {chx} cal:{cali}";

                        if (await LoadCal(cali, chx) != 0)
                        {
                            //failed - stop and try one more time before
                            //declaring error
                            ok = false;
                            await this.Stop();
                            break;
                        }
                    }
                    if (ok) break;
                    attempts--;
                }
                // A channel that fails twice aborts the remaining channels.
                if (!ok) return Finish($"Error: Cal table load ch {chx}", true);


            }
            // Both flags are set on success. calsReloaded_ lets SyncExit report the reload once.
            this.calsInitialized = true;
            this.calsReloaded_ = true;
            return Finish("",false);

            // On error it clears every channel's tables, not only the requested range. It marks
            // calibration as not loaded while still flagging a reload, so the UI refreshes.
            SyncRtn Finish(string msg = "",bool err = true)
            {
                
                if (this.btnDMSstate != null) X_tagBtn.X_TextFast(this.btnDMSstate, btnStr);
                if (!err) return new SyncRtn(false);

                for (int i = 0; i < this.dCalTablesA.Length; i++)
                {
                    this.dCalTablesA[i].Clear();
                }
                this.calsInitialized = false;
                this.calsReloaded_ = true;

                if (msg != "") MessageBox.Show(msg);
                return new SyncRtn(err);
            }

            // Fetches one slot. The first reply gives tpc, the total packet count, and the
            // remaining packets arrive without new requests, so they are read with TXsuppress.
            // Packets whose pn is 0 are dropped, and a count mismatch is only reported. It returns
            // the parser's code, or 0 otherwise.
            async Task<int> LoadCal(int cali, int chx)
            {
                int chIdx = chx - 1;
                var cLines = new List<CLI_line>();

                var line1 = await TxRxCLI($"getCal calTable {cali} channel {chx}");
                if (line1.Err) return 1;
                cLines.Add(line1);

                int tpcCnt = Util.keyToValInt("tpc", line1.lstCLI, 1);
                if (tpcCnt > 1)
                {
                    List<int> rxed = new List<int>();
                    rxed.Add(1);
                    for (int packetNum = 2; packetNum <= tpcCnt; packetNum++)
                    {
                        //remaining packets follow without a new request
                        var line = await TxRxCLI("getCal", true);
                        if (!line.Err)
                        {
                            int pncnt = Util.keyToValInt("pn", line.lstCLI, 0);
                            if (pncnt != 0)
                            {
                                rxed.Add(pncnt);
                                cLines.Add(line);
                            }
                        }
                    }
                    // Only reported; the table is still parsed from the packets that did arrive.
                    if (rxed.Count != tpcCnt)
                    {
                        MessageBox.Show("cal table packet count mismatch:calTable " + cali.ToString() + ":tpc " + tpcCnt.ToString() + ":packets rx " + rxed.Count.ToString());
                    }
                }

                var lineRX = new List<string>();
                foreach (var cLine in cLines)
                {
                    lineRX.AddRange(cLine.lstCLI);
                }

                // The tokens from all packets are joined and parsed as one list. Points without a
                // uom key use the configured uom.
                var rtnCode = LstToCalTble(lineRX, out var calT, this.C.getKVuom(E_Key.uom, clsUOM.E_UOM.mm));
                if (rtnCode != 0) return rtnCode;


                // A reloaded slot replaces the old table. An invalid table is dropped, but the
                // call still returns 0.
                if (this.dCalTablesA[chIdx].ContainsKey(calT.Slot))
                {
                    this.dCalTablesA[chIdx].Remove(calT.Slot);
                }

                if (calT.ValidData(false,this.C.getKVI(E_Key.calTableMax, 0, int.MinValue)))
                {
                    this.dCalTablesA[chIdx].Add(calT.Slot, calT);
                }
                return 0;
            }
        }

        /// <summary>
        /// Parses calibration text with one key/value group per line, using the same parser as a
        /// sensor reply. Points use uom mI by default unless the text has a uom key.
        /// </summary>
        public int TxtToCalTble(string txt, out clsCalTable cal, clsUOM.E_UOM uom = clsUOM.E_UOM.mI)
        {
            // Split into non-empty lines
            var lines = txt.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                           .Where(line => !string.IsNullOrWhiteSpace(line))
                           .ToArray();

            var chunks = new List<string>();
            foreach (var l in lines)
            {
                if (!string.IsNullOrWhiteSpace(l))
                {
                    chunks.Add(l.Trim());
                }
            }

            var kvL = new List<string>();
            foreach (var line in chunks)
            {
                kvL.AddRange(Util.lineSplit(line));
            }

            return LstToCalTble(kvL, out cal, uom);
        }
        /// <summary>
        /// Walks a token list of keyword/value pairs into a new table, with Channel defaulting to
        /// 1. It returns 0 on success, or a code for the first bad value: 2 channel, 3 RCgain, 4
        /// calTable, 5 descr length, 6 gain, 7 pntCnt, 8 points not in triplets, 9 signal, 10 snr,
        /// 11 point count different from pntCnt.
        /// </summary>
        public int LstToCalTble(List<string> lstCLI, out clsCalTable cal, clsUOM.E_UOM uom)
        {
            List<clsCalPnt> Pntst = new List<clsCalPnt>();
            cal = new clsCalTable();
            cal.Channel = 1;//default is 1

            int pntCntExpected = 0;

            int i = 0;
            for (i = 0; i < lstCLI.Count; i++)
            {
                // The command word can appear at the start of each packet and is skipped.
                if (lstCLI[i] == "getCal") continue;

                if (lstCLI[i] == "/getCal") continue;

                switch (lstCLI[i])
                {
                    case "uom":
                        // Applies only to points parsed after it; points already read keep the
                        // earlier uom.
                        uom = clsUOM.UOMstrEnum(lstCLI[++i], uom); //input uom
                        break;
                    case "channel":
                        if (!int.TryParse(lstCLI[++i], out cal.Channel))
                        {
                            return 2;
                        }
                        break;

                    case "calTable":
                        if (!int.TryParse(lstCLI[++i], out cal.Slot))
                        {
                            return 4;
                        }
                        break;
                    // The length must be 1 to 24, the same limit ValidData uses.
                    case "descr":
                        cal.Descr = lstCLI[++i];
                        if (cal.Descr.Length > 24 || cal.Descr.Length == 0)
                        {
                            return 5;
                        }
                        break;
                    case "gain":
                        if (!int.TryParse(lstCLI[++i], out cal.Gain))
                        {
                            return 6;
                        }
                        break;
                    case "RCgain":
                        if (!int.TryParse(lstCLI[++i], out cal.RCgain))
                        {
                            return 3;
                        }
                        break;
                    case "pntCnt":
                        if (!int.TryParse(lstCLI[++i], out pntCntExpected))
                        {
                            return 7;
                        }
                        break;


                    // The value is a quoted group of triplets (distance, signal, snr); for
                    // example, " 500 3.9 5070" gives one point. Several points keys append in
                    // order.
                    case "points":
                        string[] lst = Util.lineSplit(lstCLI[++i]).ToArray();

                        if (lst.Length % 3 > 0)
                        {
                            return 8;
                        }
                        for (int k = 0; k < lst.Length; k += 3) //new point each loop
                        {
                            clsCalPnt pnt = new clsCalPnt();

                            // An unparseable distance becomes NaN instead of failing the parse.
                            pnt.Distance.Scalar = Util.strToDbl(lst[k], double.NaN, double.MinValue, double.MaxValue);
                            pnt.Distance.UOM = uom;
                            if (!double.TryParse(lst[k + 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out pnt.signal))
                            {
                                return 9;
                            }
                            if (!int.TryParse(lst[k + 2], out pnt.snr))
                            {
                                return 10;
                            }
                            Pntst.Add(pnt);
                        }
                        cal.Pnts.AddRange(Pntst);
                        Pntst.Clear();
                        break;

                    // The values of tpc, cs and pn are skipped.
                    case "tpc":
                        i++; //total packet count
                        break;
                    case "cs":
                        i++; //checksum
                        break;
                    case "pn":
                        i++;
                        break;

                    // An unknown label is shown, and the loop moves on to the next token.
                    default:
                        MessageBox.Show("unknown cal label:" + lstCLI[i]);
                        break;
                }
            }

            // The count is checked only when pntCnt was given and is positive.
            if (pntCntExpected > 0)
            {
                if (pntCntExpected != cal.Pnts.Count)
                {
                    MessageBox.Show("cal pntCnt mismatch:" + pntCntExpected.ToString() + ":" + cal.Pnts.Count.ToString());
                    return 11;
                }
            }

            return 0;
        }

        /// <summary>
        /// Sends the command lines built from pending writes, reloads the configuration, and
        /// removes each pending write whose reloaded value matches. Line errors and mismatches are
        /// only shown; the call returns Err only when configuration has not been loaded.
        /// </summary>
        public async Task<SyncRtn> SetConfig()
        {
            //check that getConfig has been setup
            this.DMSfunc = E_DMSfunc.setConfig;


            // Writes need the loaded configuration as their base. Without it the call fails before
            // sending anything.
            if (!this.configInitialized)
            {
                MessageBox.Show("Error:setConfig called before getConfig");
                return new SyncRtn(true);
            }

            var cliLst = this.C.strBldSetCmd(out var kLst, 0xff, false); //build command for each group
            foreach (var line in cliLst)
            {
                var rtn = await this.TxRxCLI(line);
                if (rtn.Err)
                {
                    MessageBox.Show("SetConfig error on line:" + line);
                }
                // The reply should echo the values sent. setLineComp compares them by key type
                // rather than as text.
                if (!setLineComp(rtn.strCLI, line))
                {
                    MessageBox.Show("SetConfig mismatch on line:" + line + ":rtn:" + rtn.strCLI);
                }

            }

            // The reload is what confirms the writes; the comparison below uses the values just
            // read back.
            await this.GetConfig(); //reload to accept new values

            foreach (var item in this.C.ccdKVwr)
            {
                var fSet = item.Key;
                var valSet = item.Value;
                U_kVal valRef;
                if (!this.C.ccdKV.TryGetValue(fSet, out valRef))
                {
                    MessageBox.Show($"Key {fSet} not found in ccdKV. critical error.");
                    continue;
                }
                bool equal;
                // The comparison follows the key's type: exact for integers, Util.FloatEqual for
                // doubles, equality for uom. Any other type never matches, so such writes stay
                // pending.
                var dKVp = C.dKVprop[fSet.key]; //get the key properties. does not need channel
                switch (dKVp.type)
                {
                    case E_kVtype.i:
                        equal = valSet.I(0) == valRef.I(0);
                        break;
                    case E_kVtype.dbl:
                        equal = Util.FloatEqual(valSet.D(0d), valRef.D(0d));
                        break;
                    case E_kVtype.uom:
                        equal = (valSet.uom() == valRef.uom());
                        break;
                    default:
                        equal = false;
                        break;
                }
                if (equal)
                {
                    this.C.ccdKVwr.TryRemove(item.Key, out _);
                }
            }

            return new SyncRtn();
        }
        /// <summary>
        /// True when both lines have the same command word and equal values for every key in str1,
        /// compared by key type. Identical strings match at once, and token counts must be odd (a
        /// command plus pairs). Keys not found in E_Key, or of other types, are not compared. For
        /// example, "cmd k 1.50" and "cmd k 1.5" match when k is double-typed.
        /// </summary>
        public bool setLineComp(string str1, string str2)
        {
            if (C.dKVprop.Count() == 0) C.initKVprop();
            if (str1 == str2) return true;
            //split into individual lines
            var l1 = Util.lineSplit(str1);
            var l2 = Util.lineSplit(str2);
            if (l1.Count == 0 || l2.Count == 0) return false;
            if (l1.Count % 2 == 0 || l2.Count % 2 == 0) return false; //must have odd lines
            if (l1[0] != l2[0]) return false; //command keyword must match
            l1.RemoveAt(0);
            l2.RemoveAt(0);
            for (int i = 0; i <= l1.Count - 2; i += 2)
            {
                string key = l1[i].Trim();
                if (Enum.TryParse<E_Key>(Util.ExtractChannel(key).cleanedKey, out var fK))
                {
                    var kp = this.C.dKVprop[fK];
                    if (kp.type == E_kVtype.i)
                    {
                        int v1 = Util.keyToValInt(key, l1);
                        int v2 = Util.keyToValInt(key, l2);
                        if (v1 != v2)
                        {
                            return false;
                        }
                    }

                    if (kp.type == E_kVtype.dbl)
                    {
                        double v1 = Util.keyToValDbl(key, l1);
                        double v2 = Util.keyToValDbl(key, l2);
                        if (!Util.FloatEqual(v1, v2))
                        {
                            return false;
                        }
                    }

                    if (kp.type == E_kVtype.uom)
                    {
                        if (Util.keyToValUOM(key, l2) != Util.keyToValUOM(key, l1))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Discards queued readings, then polls every 10 ms until at least cnt new ones arrive. It
        /// returns the newest and empties qT. Only GetTarget fills qT, so this needs the sync loop
        /// running alongside. On timeout it shows a message and returns an empty reading.
        /// </summary>
        public async Task<clsT> NewTargetReady(int cnt = 3, int timeOut = 2000)
        {
            this.qT.X_Clear(); //remove items already in queue

            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeOut)
            {
                await Task.Delay(10);

                if (this.qT.Count >= cnt)
                {
                    //remove all but the last
                    var rtn = new clsT();
                    while (true)
                    {
                        if (!this.qT.TryDequeue(out var dequeued)) break;
                        rtn = dequeued;
                    }
                    return rtn;
                }
            }

            MessageBox.Show("NewTargetReady timeout");
            return new clsT();
        }

        /// <summary>
        /// With wait, it polls up to 500 times with 1 ms delays until a binary packet is queued. In
        /// both cases it then takes every packet queued at that moment.
        /// </summary>
        private async Task<List<byte[]>> RXbinT(bool wait = false)
        {
            int TOms = 500;
            var bAL = new List<byte[]>();
            
            if (wait)
            {
                for (int i = 0; i < TOms; i++)
                {
                    //exit when bin package has been found
                    if (this.Com.qTbARXcli.Reader.Count > 0)
                    {
                        break;
                    }
                    await Task.Delay(1);
                }
            }

            //read all packets available
            while (this.Com.qTbARXcli.Reader.Count > 0)
            {
                if (this.Com.qTbARXcli.Reader.TryRead(out var bA))
                {
                    bAL.Add(bA);    
                }
            }
            return bAL;

        }



        /// <summary>
        /// Starts binary streaming if it is off, then drains text and binary packets without
        /// waiting; if there are none, it waits on the active stream type. Each parsed reading is
        /// converted through its channel's selected calibration table, tared and queued, and the
        /// last one is latched into qTlast. It returns the number of readings, or 0 on any failure.
        /// </summary>
        public async Task<int> GetTarget()
        {
            int rtnSampleCnt = 0; //counter of targets received
            this.DMSfunc = E_DMSfunc.getTarget;
            if (this.streamOn == 0)
            {
                if (!await StreamStart())
                {
                    return 0;
                }
            }

            var strL = await RXasciiT(false);
            var bAL = await RXbinT();

            // The second attempt waits only for the kind of packet the current stream mode
            // produces.
            if (strL.Count == 0 && bAL.Count == 0)
            {
                if (this.streamOn == 1)
                {
                    strL = await RXasciiT(true);
                }
                if (this.streamOn == 2)
                {
                    bAL = await RXbinT(true);
                    strL = await RXasciiT(false);
                }
                if (strL.Count == 0 && bAL.Count == 0)
                {
                    TfailCnt++;
                    return 0;
                }
            }

            // Text lines must start with "T ", and readings whose parser returns nonzero are
            // skipped.
            var tList = new List<clsT>(strL.Count + bAL.Count);
            var uom = this.C.getKVuom(E_Key.uom, clsUOM.E_UOM.mm);
            foreach (var item in strL)
            {
                if (item.StartsWith("T "))
                {
                    var lst = Util.lineSplit(item);
                    var t = new clsT();
                    if (t.ListStrToT(lst, uom, this.C) == 0)
                        tList.Add(t);
                }
            }
            //binary processing
            foreach (byte[] ba in bAL)
            {
                var t = new clsT();
                if (t.binArrayToT(ba, uom, this.C) == 0) tList.Add(t);
            }

            // With nothing usable, qTlast is drained so the previous reading is not reused.
            if (tList.Count == 0)
            {
                while (this.qTlast.Reader.TryRead(out _)) { }
                TfailCnt++;
                return 0;
            }

            var lastCal = new clsCalTable[this.dCalTablesA.Length];
            for (int i = 0; i < this.dCalTablesA.Length; i++)
            {
                // Channel c uses the slot named by its calTable config key. A slot that is not
                // loaded leaves a null entry, and that channel's signal is not converted.
                this.dCalTablesA[i].TryGetValue(this.C.getKVI(E_Key.calTable, i + 1), out lastCal[i]);
            }

            //after verified strings are created, add to queue and add float
            var uomCal = this.C.getKVuom(E_Key.uom, clsUOM.E_UOM.mm); //this is the input uom.  output is set by uom variable
            for (int q = 0; q < tList.Count; q++)
            {
                var t = tList[q];

                // chA is an array, so the struct copy in t shares it with tList[q]; writes to
                // t.chA elements change the stored reading too.
                for (int c = 0; c < t.chA.Length; c++)
                {

                    if (lastCal[c] != null)
                    {
                        this.sigToDist(ref t, lastCal[c],c+1);
                    }

                    // Tare values are stored in the configured uom and subtracted from the
                    // calibrated distances; a missing key gives a tare of 0.
                    var tareN = new clsUOM.DistUOM(this.C.getKVD(E_Key.tareN, (c + 1), 0d), uomCal);
                    var tareF = new clsUOM.DistUOM(this.C.getKVD(E_Key.tareF, (c + 1), 0d), uomCal);

                    t.chA[c].tareN = t.chA[c].distnC - tareN;
                    t.chA[c].tareF = t.chA[c].distfC - tareF;

                }
                this.qT.Enqueue(t);

                this.qThistory.Enqueue(t);


                tList[q] = t;

            }

            // Both queues get every reading, but qTlast keeps only the last one of the batch.
            rtnSampleCnt = tList.Count;
            //latch last
            this.qTlast.Writer.TryWrite(tList.Last());

            //remove oldest if more than 10,000
            while (this.qT.Count > 10000)
            {
                this.qT.TryDequeue(out _);
            }

            while (this.qThistory.Count > 10000)
            {
                this.qThistory.TryDequeue(out _);
            }

            // Every 2 s, if no "sa" line has been seen for 20 s, it sends "sa". RXasciiT and RxCLI
            // refresh swStreamAlive when the reply arrives.
            if (this.swStreamCheck.ElapsedMilliseconds>2000)
            {
                this.swStreamCheck.Restart();
                var del = DateTime.Now - this.swStreamAlive;
                if (del.TotalSeconds>20)
                {
                    this.TxCLI("sa");
                }
            }

            return rtnSampleCnt;
        }

        /// <summary>
        /// Picks the table for channel ch from the combo box selection, falling back to the
        /// configured slot when nothing is selected. A missing slot gives a blank table and, with
        /// warn set, a message.
        /// </summary>
        public clsCalTable cmbToCal(ComboBox cmb, int ch, bool warn = true)
        {
            if (cmb == null) return new clsCalTable();
           

            int i = this.C.getKVI(E_Key.calTable,ch);
            if (cmb.SelectedIndex>=0)
            {
                if (cmb.SelectedItem != null)
                {
                    i = ((clsCalTable)cmb.SelectedItem).Slot;
                }
                else
                {
                    MessageBox.Show("invalid cal data in combo box");
                }
            }

            int ch2 = ch - 1;
            if (!this.dCalTablesA[ch2].TryGetValue(i, out var calTable))
            {
                if (warn)
                {
                    MessageBox.Show("cal table not found for slot:" + i.ToString());
                }
                return new clsCalTable();
            }
            return calTable;
        }
        /// <summary>
        /// Fills the box with one entry per slot from 1 to calTableMax, using blank tables for
        /// unloaded slots so that entry index equals slot minus 1. It then selects the configured
        /// slot. It returns 1 without filling when cmb or the tables are missing.
        /// </summary>
        public int CalTablesToComboBox(ComboBox cmb,int ch = 1)
        {
            if (cmb == null) return 1;
            cmb.Items.Clear();
            if (this.dCalTablesA == null) return 1;
            int chx = ch-1;

            for (int i = 1; i <= (this.C.getKVI(E_Key.calTableMax, 0, int.MinValue)); i++)
            {
                if (dCalTablesA[chx].TryGetValue(i, out clsCalTable? val))
                {
                    cmb.Items.Add(val);
                }
                else
                {
                    var cal = new clsCalTable();
                    cal.Slot = i;
                    cmb.Items.Add(cal);
                }
            }
            if (this.C.getKVI(E_Key.calTable, ch) >= 1 &&
                this.C.getKVI(E_Key.calTable, ch) <= this.C.getKVI(E_Key.calTableMax, 0, int.MinValue))
            {
                // For example, slot 3 selects index 2.
                cmb.SelectedIndex = this.C.getKVI(E_Key.calTable, ch)-1;
            }
            else
            {
                cmb.SelectedIndex = -1;
            }
            return 0;
        }
        /// <summary>
        /// Runs the calibration backwards: it finds the first pair of points whose distances
        /// bracket dist and interpolates the signal in mm. For example, points (100 mm, 2.0) and
        /// (200 mm, 4.0) at 150 mm give 2.0 + 50·2.0/100 = 3.0. It returns 0.0 for an invalid table
        /// or a distance outside every segment.
        /// </summary>
        public double distToSig(clsUOM.DistUOM dist, clsCalTable calTable)
        {
            var list = calTable.Pnts;
            if (!calTable.ValidData(true, 24)) return 0.0;

            double rtn = 0.0;
            var uomX = clsUOM.E_UOM.mm;
            for (int i = 0; i < list.Count-1; i++)
            {
                if (Util.InRange<double>(dist.ToDbl(uomX), list[i].Distance.ToDbl(uomX), list[i+1].Distance.ToDbl(uomX)))
                {
                    rtn = list[i].signal + ((dist - list[i].Distance).ToDbl(uomX) * (list[i + 1].signal - list[i].signal) / ((list[i + 1].Distance - list[i].Distance).ToDbl(uomX)));
                    break;
                }

            }
            return rtn;
        }


        /// <summary>
        /// Converts channel ch's signal to calibrated distances in mm by linear interpolation over
        /// the table. It needs at least 3 points and returns false otherwise. It returns true once
        /// the segments are scanned, even if none matched, in which case the distances keep their
        /// earlier values.
        /// </summary>
        public bool sigToDist(ref clsT target, clsCalTable calTable, int ch = 1)
        {
            ref var x = ref target.chA[ch - 1];
            var RCflag = this.C.RCflag;

            if (calTable == null) return false;
            if (calTable.Pnts == null) return false;
            if (calTable.Pnts.Count<3)
            {
                return false;
            }

            var uomX = clsUOM.E_UOM.mm;
            var list = calTable.Pnts;

            double sig = x.signal;
            // Without RCflag, the signal is divided by the channel's Dpeak value and snrpC is that
            // ratio in percent. For example, 3.0 / 6.0 gives 0.5 and an snrpC of 50.
            if (!RCflag)
            {
                var peak = this.C.getKVD(E_Key.Dpeak, ch, double.NaN);
                sig = sig / peak;
                x.snrpC = sig * 100.0;
            }

            // Every segment is tested without breaking, so one signal can give both a near and a
            // far distance, and a later matching segment of the same kind overwrites an earlier
            // one. For example, signals 2.0 and 4.0 at 100 and 200 mm with sig 3.0 give 100 +
            // 1.0·100/2.0 = 150 mm.
            for (int i = 0; i < list.Count - 1; i++)
            {
                int bool_i = Util.InRange(sig, list[i].signal, list[i + 1].signal);

                if (bool_i != 0)
                {
                    double dist = (sig - list[i].signal) * (list[i + 1].Distance - list[i].Distance).ToDbl(uomX) / (
                                   list[i + 1].signal - list[i].signal);

                    // A result of 1 from Util.InRange writes the near distance; any other nonzero
                    // result writes the far one.
                    if (bool_i == 1)
                    {
                        x.distnC.Scalar =  list[i].Distance.ToDbl(uomX) + dist;
                        x.distnC.UOM = clsUOM.E_UOM.mm;
                        double snrCal = list[i].snr + (sig - list[i].signal) * (list[i + 1].snr - list[i].snr) / (list[i + 1].signal - list[i].signal);

                        // With RCflag, snrpC is the measured snr as a percentage of the snr
                        // interpolated from the table at this signal.
                        if (RCflag)
                        {
                            x.snrpC = x.snr * 100.0 / snrCal;
                        }
                        continue;
                    }

                    x.distfC.Scalar = list[i].Distance.ToDbl(uomX) + dist;
                    x.distfC.UOM = clsUOM.E_UOM.mm;
                    continue;
                }
            }
            return true;
        }



        /// <summary>
        /// Stops the stream, makes sure the Tformat config value reads 15, then starts binary
        /// streaming with "T stream 2". It returns false if any step fails. On success it resets
        /// the stream-alive time, so the keep-alive check starts fresh.
        /// </summary>
        private async Task<bool> StreamStart()
        {
            var stopRtn = await this.Stop();
            if (stopRtn.ComErr || stopRtn.Err)
            {
                return false;
            }

            // After setting the value, it polls every 50 ms for up to 1 s until the config reads
            // back 15.
            if (this.C.getKVI(E_Key.Tformat, 0, 0) != 15)
            {
                //set binary always
                this.C.setKV(E_Key.Tformat, new U_kVal(15), 0);
                Stopwatch sw = Stopwatch.StartNew();
                while (sw.Elapsed.TotalMilliseconds < 1000)
                {
                    await Task.Delay(50);
                    if (this.C.getKVI(E_Key.Tformat, 0, 0) == 15)
                    {
                        break;
                    }
                }
            }
            if (this.C.getKVI(E_Key.Tformat, 0, 0) != 15)
            {
                MessageBox.Show("Error: Tformat not set to 15");
                return false;
            }

            this.streamOn = 2; //binary streaming.
            var rtn = await this.TxRxCLI("T stream "+this.streamOn.ToString()); //start Tx streaming
            if (rtn.Err || rtn.ComErr ||rtn.TO) return false;

            this.swStreamAlive = DateTime.Now;

            return true;
        }

        /// <summary>
        /// One calibration slot for one channel: metadata plus an ordered list of points. Dt and
        /// the Dt_ fields are a snapshot made by toDT, kept apart from the live fields.
        /// </summary>
        public class clsCalTable
        {
            public int Slot;
            public string Descr;
            public int Gain;
            public int RCgain;
            public List<clsCalPnt> Pnts;
            public DataTable Dt;
            public clsUOM.E_UOM Dt_UOM;
            public int Dt_Slot;
            public string Dt_Descr;
            public int Dt_Gain;
            public int Dt_RCgain;
            public int Channel = 1;
            public int Dt_Channel = 1;

            /// <summary>
            /// Slot 0 is outside ValidData's range, so a default table is not valid until a slot is
            /// set.
            /// </summary>
            public clsCalTable()
            {
                Slot = 0;
                Descr = "empty";
                Gain = 100;
                Pnts = new List<clsCalPnt>();
            }

            /// <summary>
            /// The points are copied into a new list and Dt through DataTable.Copy, so editing the
            /// copy leaves the source's list and table untouched. A null source gives defaults.
            /// </summary>
            public clsCalTable(clsCalTable cal) : this()
            {
                if (cal == null) return;
                Slot = cal.Slot;
                Descr = cal.Descr;
                Gain = cal.Gain;
                RCgain = cal.RCgain;
                Channel = cal.Channel;
                Pnts = cal.Pnts.ToList();
                Dt_Channel = cal.Dt_Channel;
                Dt_Descr = cal.Dt_Descr;
                Dt_Gain = cal.Dt_Gain;
                Dt_RCgain = cal.Dt_RCgain;
                Dt_Slot = cal.Dt_Slot;
                Dt_UOM = cal.Dt_UOM;
                Dt = cal.Dt?.Copy();
            }

            public bool AddPnt(clsCalPnt calPnt)
            {
                return AddPnt(calPnt.Distance, calPnt.signal, calPnt.snr);
            }

            public bool AddPnt(double scalar, clsUOM.E_UOM uom, double newSignal, int newSnr)
            {
                clsUOM.DistUOM dist;
                dist.Scalar = scalar;
                dist.UOM = uom;
                return AddPnt(dist, newSignal, newSnr);
            }

            /// <summary>
            /// Appends with no ordering or duplicate check and returns true.
            /// </summary>
            public bool AddPnt(clsUOM.DistUOM newDist, double newSignal, int newSnr)
            {
                if (Pnts == null)
                {
                    Pnts = new List<clsCalPnt>();
                }
                clsCalPnt pnt = default(clsCalPnt);
                pnt.Distance = newDist;
                pnt.signal = newSignal;
                pnt.snr = newSnr;
                Pnts.Add(pnt);
                return true;
            }

            /// <summary>
            /// Needs at least 3 points, a description of 1 to 24 characters, gain 1 to 100 and slot
            /// 1 to maxCal. With errDisplay set, the first failing rule is shown.
            /// </summary>
            public bool ValidData(bool errDisplay = true, int maxCal = 24)
            {
                if (Pnts == null) return false;
                if (Pnts.Count < 3)
                {
                    if (errDisplay) MessageBox.Show("Cal point count must be 3 or greater");
                    return false;
                }
                if (Descr.Length > 24 || Descr.Length == 0)
                {
                    if (errDisplay) MessageBox.Show("Cal description must not be blank or greater than 24 characters");
                    return false;
                }
                if (Gain < 1 || Gain > 100)
                {
                    if (errDisplay) MessageBox.Show("Cal gain out of range");
                    return false;
                }
                if (Slot < 1 || Slot > maxCal)
                {
                    if (errDisplay) MessageBox.Show("Cal slot out of range");
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Rebuilds Dt with distances converted to uom, and records the metadata in the Dt_
            /// fields at the same moment.
            /// </summary>
            public DataTable toDT(clsUOM.E_UOM uom)
            {
                Dt = new DataTable("CalTable");
                Dt.Columns.Add("Distance", typeof(double));
                Dt.Columns.Add("Signal", typeof(double));
                Dt.Columns.Add("SNR", typeof(uint));
                if (Pnts != null)
                {
                    for (int i = 0; i < Pnts.Count; i++)
                    {
                        DataRow row = Dt.NewRow();
                        row["Distance"] = Pnts[i].Distance.ToDbl(uom);
                        row["Signal"] = Pnts[i].signal;
                        row["SNR"] = Pnts[i].snr;
                        Dt.Rows.Add(row);
                    }
                }
                Dt_Channel = Channel;
                Dt_Descr = Descr;
                Dt_Gain = Gain;
                Dt_RCgain = RCgain;
                Dt_Slot = Slot;
                Dt_UOM = uom;
                return Dt;
            }

            /// <summary>
            /// Used as the combo box display text, for example "3: &lt;descr&gt;".
            /// </summary>
            public override string ToString()
            {
                return Slot.ToString() + ": " + Descr;
            }
        }

        /// <summary>
        /// One reading: a timestamp, a temperature, per-channel values, and the fields held in GC
        /// and w. Copies of this struct share the same chA array.
        /// </summary>
        public struct clsT
        {
            public DateTime Timestamp;
            public double temp;
            public Tch[] chA;
            public Tgc GC;
            public Tw w;

            public clsT()
            {
                Timestamp = default(DateTime);
                temp = 0.0;
                GC = default(Tgc);
                w = default(Tw);
                // Holds 12 channels; labelsToT rejects channels outside 1 to 12, and dCalTablesA
                // is sized from this length.
                chA = new Tch[12];
            }

            /// <summary>
            /// Reads one binary packet laid out by the Tformat bits: an optional temperature, a
            /// sample-count byte, then for each sample and channel the fields whose bits are set.
            /// Each sample overwrites the same entries, so the last sample's values remain. It
            /// always returns 0.
            /// </summary>
            public int binArrayToT(byte[] bA, clsUOM.E_UOM uom, clsConfigDMS C)
            {
                int Tfmt = C.getKVI(E_Key.Tformat, 0, 255);
                int chCnt = C.getKVI(E_Key.chCnt, 0, 1);
                int idx = 0;
                Timestamp = DateTime.Now;
                temp = 0.0;
                if ((Tfmt & 2) != 0)
                {
                    // An Int16 in tenths; for example, 253 gives 25.3.
                    temp = BitConverter.ToInt16(bA, idx);
                    temp *= 0.1;
                    idx += 2;
                }
                int sampleCnt = bA[idx++];
                for (int s = 0; s < sampleCnt; s++)
                {
                    for (int ch = 1; ch <= chCnt; ch++)
                    {
                        int i = ch - 1;
                        if ((Tfmt & 4) != 0)
                        {
                            // Three little-endian bytes divided by 1048576. For example, bytes 00
                            // 00 08 give 524288 and a signal of 0.5.
                            uint raw = bA[idx] | (uint)bA[idx + 1] << 8 | (uint)bA[idx + 2] << 16;
                            chA[i].signal = raw / 1048576f;
                            idx += 3;
                        }
                        if ((Tfmt & 8) != 0)
                        {
                            chA[i].snr = bA[idx++];
                            chA[i].snr100 = 100.0 * chA[i].snr / C.getKVI(E_Key.snrMax, 0, 255);
                        }
                        if ((Tfmt & 16) != 0)
                        {
                            chA[i].distn.Scalar = BitConverter.ToSingle(bA, idx);
                            chA[i].distn.UOM = uom;
                            idx += 4;
                        }
                        if ((Tfmt & 32) != 0)
                        {
                            chA[i].distf.Scalar = BitConverter.ToSingle(bA, idx);
                            chA[i].distf.UOM = uom;
                            idx += 4;
                        }
                    }
                }
                return 0;
            }

            /// <summary>
            /// Parses a tokenized text reading, choosing the labelled or positional form by bit 1
            /// of Tformat, then derives tilt angles from gX, gY and gZ. It returns 1 for an empty
            /// list, or the sub-parser's code.
            /// </summary>
            public int ListStrToT(List<string> lstKV, clsUOM.E_UOM uom, clsConfigDMS C)
            {
                int Tfmt = C.getKVI(E_Key.Tformat, 0, 255);
                int chCnt = C.getKVI(E_Key.chCnt, 0, 1);
                Timestamp = DateTime.Now;
                if (lstKV.Count == 0) return 1;

                int rtn;
                if ((Tfmt & 1) == 1)
                {
                    rtn = labelsToT(lstKV, uom, C);
                }
                else
                {
                    rtn = noLabelsToT(lstKV, uom, C, Tfmt, chCnt);
                }
                if (rtn != 0) return rtn;

                // atan2 in degrees, shifted by 90 and wrapped into 0 to 360. For example, gY=0
                // with gZ=1 gives 90, and gY=0 with gZ=-1 gives 270. In the positional form w
                // stays zero, which gives 90.
                double angleY = Math.Atan2(w.gY, w.gZ);
                w.angleYC = angleY * (180.0 / Math.PI);
                w.angleYC += 90.0;
                if (w.angleYC < 0.0) w.angleYC += 360.0;

                double angleX = Math.Atan2(w.gX, w.gZ);
                w.angleXC = angleX * (180.0 / Math.PI);
                w.angleXC += 90.0;
                if (w.angleXC < 0.0) w.angleXC += 360.0;

                return 0;
            }

            /// <summary>
            /// Positional form: after the leading token come an optional temperature, then for each
            /// channel the signal, snr, distn and distf allowed by the Tformat bits. It returns 1
            /// to 5 when the list ends before the named field.
            /// </summary>
            private int noLabelsToT(List<string> lstKV, clsUOM.E_UOM uom, clsConfigDMS C, int Tfmt, int chCnt)
            {
                int idx = 1;
                if ((Tfmt & 2) != 0)
                {
                    if (lstKV.Count < idx + 1) return 1;
                    Util.strToDbl(out temp, lstKV[idx++], double.NaN, double.MinValue, double.MaxValue);
                }
                for (int ch = 0; ch < chCnt; ch++)
                {
                    if ((Tfmt & 4) != 0)
                    {
                        if (lstKV.Count < idx + 1) return 2;
                        Util.strToDbl(out chA[ch].signal, lstKV[idx++], double.NaN, double.MinValue, double.MaxValue);
                    }
                    if ((Tfmt & 8) != 0)
                    {
                        if (lstKV.Count < idx + 1) return 3;
                        Util.strToInt(out chA[ch].snr, lstKV[idx++], 0, int.MinValue, int.MaxValue);
                        chA[ch].snr100 = 100.0 * chA[ch].snr / C.getKVI(E_Key.snrMax, 0, 255);
                    }
                    if ((Tfmt & 16) != 0)
                    {
                        if (lstKV.Count < idx + 1) return 4;
                        Util.strToUOM(out chA[ch].distn, lstKV[idx++], uom);
                    }
                    if ((Tfmt & 32) != 0)
                    {
                        if (lstKV.Count < idx + 1) return 5;
                        Util.strToUOM(out chA[ch].distf, lstKV[idx++], uom);
                    }
                }
                return 0;
            }

            /// <summary>
            /// Labelled form: key/value pairs after an optional command word, detected by an odd
            /// token count (five tokens skip the first). Keys may carry a channel part split off by
            /// Util.ExtractChannel. Unknown keys and channels outside 1 to 12 are reported and
            /// skipped.
            /// </summary>
            private int labelsToT(List<string> lstKV, clsUOM.E_UOM uom, clsConfigDMS C)
            {
                if (lstKV.Count < 2) return 2;

                //skip leading command word when present
                int idx = 1;
                if (lstKV.Count % 2 == 0) idx = 0;

                while (idx < lstKV.Count)
                {
                    string key = lstKV[idx++];
                    string val = lstKV[idx++];
                    var (rk, ch) = Util.ExtractChannel(key);
                    if (!Enum.TryParse<E_Key>(rk, out var eK))
                    {
                        MessageBox.Show("Unknown key in target packet: " + rk);
                        continue;
                    }

                    var kp = C.dKVprop[eK];
                    // A channel key given with nothing split off applies to channel 1.
                    if (kp.Ch && ch == 0 && rk == key) ch = 1;
                    if (kp.Ch)
                    {
                        if (ch < 1 || ch > 12)
                        {
                            MessageBox.Show("Invalid channel in target packet: " + rk + " ch=" + ch.ToString());
                            continue;
                        }
                    }
                    int i = ch - 1;

                    if (rk == "temp") Util.strToDbl(out temp, val, double.NaN, double.MinValue, double.MaxValue);
                    if (rk == "vLedI") Util.strToInt(out GC.vLedI, val, 0, int.MinValue, int.MaxValue);
                    if (rk == "signal") Util.strToDbl(out chA[i].signal, val, double.NaN, double.MinValue, double.MaxValue);
                    if (rk == "snr")
                    {
                        Util.strToInt(out chA[i].snr, val, 0, int.MinValue, int.MaxValue);
                        chA[i].snr100 = 100.0 * chA[i].snr / C.getKVI(E_Key.snrMax, 0, 255);
                    }
                    if (rk == "distn") Util.strToUOM(out chA[i].distn, val, uom);
                    if (rk == "distf") Util.strToUOM(out chA[i].distf, val, uom);
                    if (rk == "num") Util.strToInt(out chA[i].num, val, 0, int.MinValue, int.MaxValue);
                    if (rk == "den") Util.strToInt(out chA[i].den, val, 0, int.MinValue, int.MaxValue);
                    if (rk == "gX") Util.strToDbl(out w.gX, val, double.NaN, double.MinValue, double.MaxValue);
                    if (rk == "gY") Util.strToDbl(out w.gY, val, double.NaN, double.MinValue, double.MaxValue);
                    if (rk == "gZ") Util.strToDbl(out w.gZ, val, double.NaN, double.MinValue, double.MaxValue);
                    // A negative value sets batCharging and keeps the magnitude; for example, -45
                    // gives 45 with charging true.
                    if (rk == "batChg")
                    {
                        Util.strToInt(out w.batChg, val, 0, int.MinValue, int.MaxValue);
                        //negative value indicates charging
                        if (w.batChg < 0)
                        {
                            w.batCharging = true;
                        }
                        else
                        {
                            w.batCharging = false;
                        }
                        w.batChg = Math.Abs(w.batChg);
                    }
                    if (rk == "rssi") Util.strToInt(out w.rssi, val, 0, int.MinValue, int.MaxValue);
                }
                return 0;
            }
        }

        /// <summary>
        /// One command reply: strCLI is the raw line and lstCLI its tokens. Err means no matching
        /// reply arrived, and ComErr means a transmit failed.
        /// </summary>
        public class CLI_line
        {
            public bool Err;
            public bool ComErr;
            public bool TO;
            public string strCLI;
            public List<string> lstCLI;

            public CLI_line(bool err = false)
            {
                Err = err;
                ComErr = false;
                strCLI = "";
                lstCLI = new List<string>();
            }
        }

        /// <summary>
        /// E_runStateCmd has a subset of E_runState's names, and runStateEqual pairs the two by
        /// name.
        /// </summary>
        public enum E_runState { off, open, ping, init, run, close, lowPwr, error, exit }
        public enum E_runStateCmd { off, run, lowPwr, exit }

        /// <summary>
        /// signal, snr, distn, distf, num and den come from the sensor. snr100 scales snr by the
        /// snrMax config value. sigToDist writes snrpC, distnC and distfC (in mm), and GetTarget
        /// writes tareN and tareF.
        /// </summary>
        public struct Tch
        {
            public double signal;
            public int snr;
            public clsUOM.DistUOM distn;
            public clsUOM.DistUOM distf;
            public int num;
            public int den;
            public double snr100;
            public double snrpC;
            public clsUOM.DistUOM distnC;
            public clsUOM.DistUOM distfC;
            public clsUOM.DistUOM tareN;
            public clsUOM.DistUOM tareF;
            public clsUOM.DistUOM calDist;
        }

        public struct Tgc
        {
            public int vLedI;
        }

        /// <summary>
        /// Filled from labelled readings. labelsToT derives batCharging, and ListStrToT derives the
        /// two angles.
        /// </summary>
        public struct Tw
        {
            public double gX;
            public double gY;
            public double gZ;
            public int batChg;
            public bool batCharging;
            public int rssi;
            public double angleXC;
            public double angleYC;
        }

        /// <summary>
        /// One calibration point, in the order it travels in a points triplet: distance, signal,
        /// snr.
        /// </summary>
        public struct clsCalPnt
        {
            public clsUOM.DistUOM Distance;
            public double signal;
            public int snr;
        }

    }
}
