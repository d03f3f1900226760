/*
 * Drives a motorised linear stage over a clsCom serial port, moving to and reading positions in mI
 * through clsUOM.DistUOM. The Init overloads all end in the clsComConnect overload, which closes
 * the current port, reopens it at 9600 baud and, for NEAT, sends two setup commands. GotoDist
 * converts a target to device counts, sizes its reply timeout from the travel distance, and for
 * NEAT polls Wait until motion ends. For AIR the class remembers the last commanded position in
 * AirX_mI, which ReadDist returns, while NEAT positions are read from the device. Init must run
 * before any move or read, and the Report helpers show a message box and return the value the
 * caller passes on.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO.Ports;
using System.Timers;


namespace SelleLin
{
    public class clsStage
    {

        public enum E_stageType { none, NEAT, AIR, NEWPORT } ;

        /// <summary>
        /// Chooses which command set every method below uses.
        /// </summary>
        public E_stageType StageType { get; set; } = E_stageType.AIR;
        public clsComConnect ComCon = new clsComConnect();
        /// <summary>
        /// Init replaces this with a new clsCom for AIR and NEAT, so a port assigned from outside
        /// only lasts until the next Init.
        /// </summary>
        public clsCom Com { get; set; } = new clsCom(); //can assign external comm port
        /// <summary>
        /// The AIR stage position is not read from the device; it is set to 0 by HomeX and to the
        /// target by a successful GotoDist, and stays NaN until one of them runs.
        /// </summary>
        private double AirX_mI { get; set; } = double.NaN; //reference location for airtrack
        public bool FullRange { get; set; } = true;

        /// <summary>
        /// Casts the selected item straight to E_stageType, so the combo must hold enum values as
        /// cmbLoad puts them. With no selection the default is returned.
        /// </summary>
        public static E_stageType cmbRead( ComboBox cmb, E_stageType def = E_stageType.NEAT )
        {
            if (cmb.SelectedIndex < 0) return def;
            return (E_stageType)cmb.SelectedItem;
        }

        public static void cmbLoad( ComboBox cmb, E_stageType def=E_stageType.NEAT)
        {
            cmb.DataSource = Enum.GetValues(typeof(E_stageType));
            cmb.SelectedItem = def;
            cmb.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public clsStage() { }

        public async Task<bool> Init()
        {
            return await Init(ComCon,StageType);
        }

        public async Task<bool> Init( ComboBox cmbCom, ComboBox cmbType  )
        {
            // Enum.Parse turns the item's text back into the enum and throws if the text is not a
            // member name.
            StageType = (E_stageType)Enum.Parse(typeof(E_stageType), cmbType.SelectedItem.ToString());
            return await Init(cmbCom, StageType);
        }

        public async Task<bool> Init( ComboBox cmbStageCom, E_stageType stage=E_stageType.none )
        {
            if (stage == E_stageType.none) stage = StageType;
            // With no port selected, nothing is closed or opened and false is returned.
            if (cmbStageCom.SelectedItem == null) return false;
            return await Init((clsComConnect)cmbStageCom.SelectedItem,stage);
        }

        public async Task<bool> Init(clsComConnect comCon, E_stageType stage = E_stageType.none )
        {
            // Passing none keeps the current StageType.
            if (stage == E_stageType.none) stage = StageType;
            StageType = stage;
            ComCon = comCon;
            // The old port is closed before a new clsCom is built, so only one port stays open per
            // stage.
            await Com.Close();
            switch (stage)
            {

                //---------------------------------------------------------------------------
                case E_stageType.NEWPORT:
                    return await ReportResult("newport init not ready",false);

                //---------------------------------------------------------------------------
                case E_stageType.AIR:

                    Com = new clsCom(ComCon);
                    // AIR returns the open result directly: a failure shows no message and does
                    // not go through ReportResult.
                    return await Com.Open(9600);

                //---------------------------------------------------------------------------
                case E_stageType.NEAT:
                    Com = new clsCom(ComCon); //commands are sent
                    if (await Com.Open(9600) == false) return await ReportResult("NEAT open failed",false);
                    // NEAT answers each accepted command with "*". MED and MFD must both be
                    // acknowledged within 1.5 s for Init to succeed, and a failure closes the port
                    // through ReportResult.
                    var (OK_MED,_) = await Com.SendExpect("MED\r", "*", 1500);
                    if (OK_MED == false) return await ReportResult("NEAT init failed (-1)", false);

                    var (OK_MFD, _2) = await Com.SendExpect("MFD\r", "*", 1500);
                    if (OK_MFD == false) return await ReportResult("NEAT init failed (-2)", false);

                    return await ReportResult("", true);

                //---------------------------------------------------------------------------
                case E_stageType.none:
                    return await ReportResult("warning: stage was init with type=none",false); ;

                //---------------------------------------------------------------------------
                default:
                    return true;
            }
        }

        /// <summary>
        ///  sends stage to the home position
        /// </summary>
        /// <param name="warn">warn the operator to ensure clearance before homeing</param>
        /// <returns>false if there was a problem</returns>
        public async Task<bool> Home(bool Warn=true) { return await Home(Warn, new clsUOM.DistUOM(0d, clsUOM.E_UOM.mI)); }
        /// <summary>
        /// Homes once and, when MaxDist is above 0, offers a run out to MaxDist and back home. The
        /// one-argument overload passes 0 mI, so that step is skipped there. Any Cancel returns
        /// false.
        /// </summary>
        public async Task<bool> Home(bool Warn, clsUOM.DistUOM MaxDist)
        {
            DialogResult Choice = DialogResult.OK;
            if (Warn) Choice = MessageBox.Show("Stage will now move to home position." + "\r\n" + "Loosen sensor tip to prevent damage.", "", MessageBoxButtons.OKCancel);
            if (Choice == DialogResult.Cancel) return false;

            //---------------------------------

            if (!await HomeX()) return false;

            //determine dist, 

            if (MaxDist > 0)
            {
                Choice = MessageBox.Show("Move to Max Distance?", "", MessageBoxButtons.YesNoCancel);
                if (Choice == DialogResult.Cancel) return false;
                if (Choice == DialogResult.Yes)
                {
                    //goto max dist if it exists
                    await GotoDist(MaxDist);
                    double mIpos = (await ReadMils());

                    // The format shows thousands groups and three decimals: 1234.5 becomes
                    // "1,234.500".
                    Choice = MessageBox.Show("Stage will now move to home position." + "\r\n" + "Loosen sensor tip to prevent damage." + "\r\n" + "Stage distance = " + mIpos.ToString("###,##0.000"), "", MessageBoxButtons.OKCancel);
                    if (Choice == DialogResult.Cancel) return false;

                    //---------------------------------

                    if (!await HomeX()) return false;
                }
            }

            return true;
        }

        public async Task<bool> HomeX()
        {

            switch (StageType)
            {
                //---------------------------------------------------------------------------
                case E_stageType.AIR:
                    {
                        // The wait grows with distance from home: 1000 mI gives 1000*12+2000 =
                        // 14000 ms, while an unknown position (3000 mI) would give 38000 ms, cut
                        // to 26000.
                        double mi = await ReadMils();
                        if (double.IsNaN(mi)) mi = 3000;
                        int Waitms = (int)mi * 12 + 2000;
                        if (Waitms > 26000) Waitms = 26000; //cut off at 26 s

                        // Each setup command must get the "-->" prompt back within 200 ms.
                        var (OK1, _a) = await Com.SendExpect("\rSTOP\r", "-->", 200);
                        if (OK1 == false)
                        { MessageBox.Show("stage did not respond (stop)"); return false; }
                        await Task.Delay(10); //give stage time to stop???

                        var (OK2, _2) = await Com.SendExpect("PFBOFF 0\r", "-->", 200);
                        if (OK2 == false)
                        { MessageBox.Show("stage did not respond (PFBOFF)"); return false; }
                        await Task.Delay(10);

                        // "MA 0" moves to absolute position 0, and "!" marks completion. Choosing
                        // OK after a missed reply still sets AirX_mI to 0 and returns true.
                        var (OK3, _3) = await Com.SendExpect("MA 0 3 1\r", "!", Waitms);
                        if (OK3 == false)
                        {
                            if (MessageBox.Show("stage did not respond (H1)", "", MessageBoxButtons.OKCancel) == DialogResult.Cancel) return false;
                        }
                        AirX_mI = 0d;
                        goto default;
                    }

                //---------------------------------------------------------------------------
                case E_stageType.NEAT:

                    // NEAT allows 2 ms per mI plus 2.5 s: a reading of 1000 mI gives 4500 ms for
                    // Wait.
                    double MaxVal = (await ReadDist()).ToDbl(clsUOM.E_UOM.mI);
                    int wait_ms = (int)MaxVal * 2 + 2500;

                    // MH+ starts the homing move and is acknowledged with "*"; completion is then
                    // polled through Wait.
                    var (OK4, _4) = await Com.SendExpect("MH+\r", "*", 1500);
                    if (OK4 == false)
                    { MessageBox.Show("stage not responding (Home-1)"); return false; }
                    bool OK = await Wait(wait_ms);
                    if (OK == false)
                    { MessageBox.Show("stage not responding (Home-2)"); return false; }
                    return true;


                //---------------------------------------------------------------------------
                //---------------------------------------------------------------------------
                //---------------------------------------------------------------------------
                default:
                    return true;
            }
        }

        //NEAT-stage.  Just wait until the stage says its done... this relies on delays being usefull being set
        public async Task<bool> Wait(int maxWait_ms)
        {
            switch (StageType)
            {

                case E_stageType.AIR:
                    await Task.Delay(10); //stage doesnt have a stop bit, so libery with this value
                    goto default;

                //---------------------------------------------------------------------------
                case E_stageType.NEAT:

                    Stopwatch sw = Stopwatch.StartNew();
                    do
                    {
                        var (Done, _) = await Com.SendExpect("RS\r", "F", 100);
                        if (Done) return true;
                    } while (sw.ElapsedMilliseconds <= maxWait_ms);

                    return false; //should always be ok, but just in case, timed out already

                //---------------------------------------------------------------------------
                //---------------------------------------------------------------------------
                //---------------------------------------------------------------------------
                default:
                    return true;
            }
        }

        /// <summary>
        /// sends stage to mills and waits until done
        /// </summary>
        /// <param name="dist">dist, mills, wavelength, or whatever</param>
        /// <param name="uom">the unit type for the distance number</param>
        /// <param name="noContact">prevents travel beyond distance where light touches sensor</param>
        /// <returns>return codes are specific for each stage type</returns>
        public async Task<int> GotoDist(double dist, clsUOM.E_UOM uom, bool noContact = false)
        {
            return await GotoDist(new clsUOM.DistUOM(dist, uom), noContact);
        }

        /// <summary>
        /// Return codes: 0 success; for AIR 1 out of range and 2 no "!" reply; for NEAT 2 out of
        /// range, 3 no "*" acknowledgement and 4 motion not finished in time. NEWPORT and none show
        /// a message and return 0.
        /// </summary>
        public async Task<int> GotoDist(clsUOM.DistUOM distUOM,bool noContact=false)
        {
            if (noContact) distUOM = clsUOM.MinNoContact(distUOM);
            double MaxWav = distUOM.ToDbl(clsUOM.E_UOM.mI);

            // CurWav is the distance to travel in mI, used only to size the move timeouts. An
            // unknown position (NaN, AIR never homed or moved) is taken as 3000 mI, as HomeX does.
            double CurWav = Math.Abs(await ReadMils() - MaxWav);
            if (double.IsNaN(CurWav)) CurWav = 3000;

            switch (StageType)
            {


                //---------------------------------------------------------------------------
                case E_stageType.NEWPORT:
                    MessageBox.Show("newport stage driver not ready");
                    await Task.Delay(1000);
                    break;


                //---------------------------------------------------------------------------
                case E_stageType.AIR: //this is different since the direction has been flipped for airtrack

                    // Only the upper bound is checked: targets above 3000 mI are refused before
                    // any command is sent.
                    if (MaxWav > 3000) return ReportCode("max range exceeded", 1); //mills
                    int Waitms = (int)CurWav * 15 + 2000;
                    // AIR counts are 1270 per mI with the direction reversed: 100 mI becomes "MA
                    // -127000 3 1".
                    int Dist = (int)(MaxWav * -1270);
                    var (OK3,_) = await Com.SendExpect("MA " + Dist.ToString("#######0") + " 3 1\r", "!", Waitms);  //2 1 sets option to ne errors if cant complete
                    if (OK3 == false) return ReportCode("stage did not respond -2", 2);
                    // The remembered AIR position changes only after the stage replied "!".
                    AirX_mI = MaxWav;
                    return ReportCode("", 0); //rtns OK

                //---------------------------------------------------------------------------
                case E_stageType.NEAT:
                    if (MaxWav > 2000) return ReportCode("max range exceeded", 2); //mills
                    // Travel of 500 mI gives 500*7+1000 = 4500 ms, used both for the "*"
                    // acknowledgement and for Wait.
                    int waitms = (int)CurWav * 7 + 1000;
                    // NEAT counts are 100 per mI, reversed: 12.5 mI becomes "MA -1250".
                    int Dist2 = (int)(MaxWav * -100); //.01 mill resolution
                    var (OK4,_4) = await Com.SendExpect("MA " + Dist2.ToString("#######0") + "\r", "*", waitms);
                    if (OK4 == false) return ReportCode("stage not responding (-3)", 3);
                    bool OK5 = await Wait(waitms);
                    if (OK5 == false) return ReportCode("stage not responding", 4);
                    return ReportCode("", 0); //rtns OK

                //---------------------------------------------------------------------------
                case E_stageType.none:
                    MessageBox.Show("move command sent to stageType=none");
                    break;

            }//end switch

            return ReportCode("", 0); //rtns OK
        }//end gotomills

        public async Task<int> GotoMills(double mI) { return await GotoDist(mI,clsUOM.E_UOM.mI); }

        /// <summary>
        /// returns current dist setting of translation stage
        /// </summary>
        /// <returns></returns>
        public async Task<clsUOM.DistUOM> ReadDist()
        {
            switch (StageType)
            {
                //---------------------------------------------------------------------------
                case E_stageType.NEWPORT:
                    await Task.Delay(1);
                    return ReportZeroDist("");

                //---------------------------------------------------------------------------
                case E_stageType.AIR:
                    return new clsUOM.DistUOM(AirX_mI,clsUOM.E_UOM.mI);

                //---------------------------------------------------------------------------
                case E_stageType.NEAT:

                    // NEAT is queried up to three times, 10 ms apart. A reply counts only if it
                    // has at least three characters and contains "E"; otherwise 0 mm comes back
                    // with a "NEAT fmt error" message.
                    string TempS = "";

                    int cnt = 0;
                    while (cnt < 3)
                    {
                        if (cnt > 0) await Task.Delay(10);
                        var (Success,Result2) = await Com.SendExpect("RE\r", "*", 2000);
                        if (Success && Success && Result2.Length >= 3 && Result2.Contains("E")) { TempS = Result2; break; }
                        cnt++;
                    }
                    if (cnt == 3) return ReportZeroDist("NEAT fmt error");

                    // The last two characters of the reply are dropped, and the number is taken
                    // from after the first "E".
                    TempS = TempS.Substring(0, TempS.Length - 2).Trim();
                    TempS = TempS.Substring(TempS.IndexOf("E") + 1);
                    X_util.X_toInt(TempS, "", 0, int.MinValue, int.MaxValue);
                    // The encoder counts 0.01 mI, as GotoDist sends, so "-123456" gives 1234.56 mI.
                    // The sign is flipped as in GotoDist.
                    double Val = (Convert.ToDouble(TempS) / -100);
                    return new clsUOM.DistUOM(Val, clsUOM.E_UOM.mI);

                //---------------------------------------------------------------------------
                case E_stageType.none:
                    await Task.Delay(1);
                    return ReportZeroDist("");

                //---------------------------------------------------------------------------
                default:
                    return ReportZeroDist("");
            }
        }//end Read_mm

        /// <summary>
        /// Both convert ReadDist's result, so the failure value 0 mm reads as 0 here too. NaN
        /// appears only for an AIR stage not yet homed or moved.
        /// </summary>
        public async Task<double> ReadMils() { return (await ReadDist()).ToDbl(clsUOM.E_UOM.mI); }
        public async Task<double> ReadMM() { return (await ReadDist()).ToDbl(clsUOM.E_UOM.mm); }

        /// <summary>
        /// A failed result also closes the port, so a failed Init leaves nothing open.
        /// </summary>
        async Task<bool> ReportResult(string msg = "", bool rtn=true)
        {
            if (msg!="") MessageBox.Show(msg);
            if (rtn == false) await Com.Close();
            return rtn;
        }

        /// <summary>
        /// Shows msg when non-empty and passes rcode through as GotoDist's return value.
        /// </summary>
        internal static int ReportCode( string msg = "", int rcode=0)
        {
            if (msg != "") MessageBox.Show(msg);
            return rcode;
        }

        /// <summary>
        /// The fallback position is always 0 in mm, after showing msg when non-empty.
        /// </summary>
        internal static clsUOM.DistUOM ReportZeroDist(string msg = "")
        {
            if (msg != "") MessageBox.Show(msg);
            return new clsUOM.DistUOM(0d, clsUOM.E_UOM.mm);
        }
    }
}//end namespace
