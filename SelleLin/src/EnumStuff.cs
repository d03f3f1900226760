/*
 * Two enums: E_kVtype names kinds of value, and E_Key lists keys, each carrying exactly one
 * KVsetting attribute whose arguments are, in order, an E_kVtype, two ints, two more ints and four
 * booleans. The attribute is the only per-key data held here. Members of both enums take implicit
 * numbers from zero in declaration order.
 */
namespace SelleLin {

    /// <summary>
    /// The first KVsetting argument on each E_Key member is one of these kinds; uom appears only on
    /// the key uom, b only on RCflag, and iA only on bpsRange and calTableAvail.
    /// </summary>
    public enum E_kVtype { 
        str,     //0        
        i,       //1
        iA,      //2
        dbl,     //3
        dist,    //4
        uom,     //5
        /// <summary>
        /// b has no trailing number comment; it follows uom and so is 6.
        /// </summary>
        b,
    }
    /// <summary>
    /// No member has an explicit value, so inserting or reordering one shifts the number of every
    /// member after it.
    /// </summary>
    public enum E_Key {
        /// <summary>
        /// SSID and SSIDpw are the only entries with nonzero fourth and fifth arguments, 32 and 1
        /// here and 32 and 8 on SSIDpw; every other entry passes 0 and 0.
        /// </summary>
        [KVsetting(E_kVtype.str, int.MinValue, int.MaxValue, 32, 1, false, false, false, false)]   SSID,
        [KVsetting(E_kVtype.str, int.MinValue, int.MaxValue, 32, 8, false, false, false, false)]   SSIDpw,

        /// <summary>
        /// avg, avgDef and chCnt share the int pair 1 and 12 as second and third arguments.
        /// </summary>
        [KVsetting(E_kVtype.i, 1, 12, 0, 0, false, false, false, false)]     avg,
        [KVsetting(E_kVtype.i, 1, 12, 0, 0, false, false, false, false)]     avgDef,

        /// <summary>
        /// Every entry whose second boolean is true, from here through calTableAvail, passes
        /// int.MinValue and int.MaxValue as its second and third arguments; calTableAvail is the
        /// only one of them that also sets the third boolean.
        /// </summary>
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]               avgMax,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]               calTableMax,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]               cmdLenMax,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]             fwVer,

        /// <summary>
        /// idNum with 1 and bps with 9600 are the only entries that raise the second argument while
        /// keeping int.MaxValue as the third.
        /// </summary>
        [KVsetting(E_kVtype.i, 1, int.MaxValue, 0, 0, false, false, false, false)]      idNum,



        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]               serial,
        [KVsetting(E_kVtype.str, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]             HWstr,
        [KVsetting(E_kVtype.str, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]             HWcode,

        [KVsetting(E_kVtype.uom, int.MinValue, int.MaxValue, 0, 0, false, false, false, false)]             uom,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, false, false, false)]               setTemp,

        /// <summary>
        /// TformatDef, Tformat, TchSelect and stream share the pair 1 and 255.
        /// </summary>
        [KVsetting(E_kVtype.i, 1, 255, 0, 0, false, false, false, false)]               TformatDef,
        [KVsetting(E_kVtype.i, 1, 255, 0, 0, false, false, false, false)]               Tformat,
        [KVsetting(E_kVtype.i, 1, 255, 0, 0, false, false, false, false)]               TchSelect,
        [KVsetting(E_kVtype.i, 1, 255, 0, 0, false, false, false, false)]               stream,
        [KVsetting(E_kVtype.str, int.MinValue, int.MaxValue, 0, 0, false, false, false, false)]               sign,
        [KVsetting(E_kVtype.iA, int.MinValue, int.MaxValue, 0, 0, false, false, false, false)]                          bpsRange,
        [KVsetting(E_kVtype.i, 9600, int.MaxValue, 0, 0, false, false, false, false)] bps,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]        snrMax,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, false, false, false)]       analog1,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, false, false, false)]       analog2,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]      sampleClkPer,

        [KVsetting(E_kVtype.str, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]             RCDcode,

        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, false, false, false)]       sleepCycle,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]      batVcal,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, false, false, false)]       opticPwr,
        /// <summary>
        /// uiCode is the only entry whose first boolean is true.
        /// </summary>
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, true, false, false, false)]  uiCode,
        [KVsetting(E_kVtype.str, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]                IP,
        [KVsetting(E_kVtype.str, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]                IPmask,


        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]        batChg,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)] rssi,
        [KVsetting(E_kVtype.str, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]                cs,
        [KVsetting(E_kVtype.i, 1, 12, 0, 0, false, false, false, false)]               chCnt,

        /// <summary>
        /// The third flag is set on calTableAvail through tareF and on signal through den. It is
        /// not set on RCflag (one value for the sensor), temp, vLedI or the g and angle entries.
        /// </summary>
        [KVsetting(E_kVtype.b, int.MinValue, int.MaxValue, 0, 0, false, true, false, false)]       RCflag,
        [KVsetting(E_kVtype.iA, int.MinValue, int.MaxValue, 0, 0, false, true, true, false)]      calTableAvail,
        /// <summary>
        /// calTable pairs 1 with 24, while gain below is the only i entry whose second argument is
        /// 0.
        /// </summary>
        [KVsetting(E_kVtype.i, 1, 24, 0, 0, false, false, true, false)] calTable,
        [KVsetting(E_kVtype.i, 0, 12, 0, 0, false, false, true, false)]  gain,
        /// <summary>
        /// Dpeak is the only dbl entry given a pair other than the full int range, here 0 and 100.
        /// </summary>
        [KVsetting(E_kVtype.dbl, 0, 100, 0, 0, false, false, true, false)]    Dpeak,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, false)]    tareN,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, false)]    tareF,
        /// <summary>
        /// temp and vLedI set only the fourth boolean, as do gX through angleYC at the end of the
        /// enum.
        /// </summary>
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, false, true)]    temp,

        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, false, false, true)]      vLedI,

        /// <summary>
        /// signal through den are the entries with both the third and fourth booleans set.
        /// </summary>
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]  signal,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]    snr,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]  snr100,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]  distn,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]  distf,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]  distnC,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]  distfC,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]  snrp,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]  snrpC,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]    num,
        [KVsetting(E_kVtype.i, int.MinValue, int.MaxValue, 0, 0, false, false, true, true)]    den,
        /// <summary>
        /// gX, gY, gZ, angleXC and angleYC carry the same arguments as temp.
        /// </summary>
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, false, true)]    gX,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, false, true)]    gY,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, false, true)]    gZ,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, false, true)]    angleXC,
        [KVsetting(E_kVtype.dbl, int.MinValue, int.MaxValue, 0, 0, false, false, false, true)]    angleYC,
    }
}
