/*
 * Keeps a device configuration as key/value pairs keyed by an E_Key and a channel number, with
 * per-key metadata read by reflection from KVsetting attributes on the enum fields. listToConfig
 * fills ccdKV from a token list of key and value strings. setKV queues changed values in the
 * separate ccdKVwr, and the getKV family reads a pending value before the read one. strBldSetCmd
 * drains ccdKVwr into one or more setConfig or setFactoryConfig command strings, formatting each
 * value through KVwrToStr. initKVprop must have filled dKVprop before setKV or getKV run, since
 * both index it directly and throw for a missing key; listToConfig and strBldSetCmd call it
 * themselves.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using static SelleLin.clsUOM;


namespace SelleLin;

/// <summary>
/// Describes one E_Key enum field: its value type, numeric and string-length limits, and the
/// Factory, RO, Ch and Target flags. initKVprop copies only the type and the four flags into
/// structKVprop, so the limits stay on the attribute.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class KVsettingAttribute : Attribute
{
    public E_kVtype ValType { get; }
    public double MinVal { get; private set; }
    public double MaxVal { get; private set; }
    public int MinStrLen { get; private set; }
    public int MaxStrLen { get; private set; }
    public bool Factory { get; private set; }
    public bool RO { get; private set; }
    public bool Ch { get; private set; }
    public bool Target { get; private set; }
    /// <summary>
    /// The limits are taken as int and widened to the double properties; by default they span the
    /// full int range.
    /// </summary>
    public KVsettingAttribute(E_kVtype valType, int minVal= int.MinValue, int maxVal = int.MaxValue,int maxStrLen=0,int minStrLen = 0,bool factory = false, bool ro= false, bool ch=false, bool target=false)
    {
        ValType = valType;
        MinVal = minVal;
        MaxVal = maxVal;
        MinStrLen = minStrLen;
        MaxStrLen = maxStrLen;
        Factory = factory;
        RO = ro;
        Ch = ch;
        Target = target;
    }
}
/// <summary>
/// Holds one configuration value of any supported type as a boxed object. Each accessor returns the
/// value only when it has the requested type, and otherwise a fallback: 0, empty array, empty
/// string, 0 mm, mm or false. A default instance has a null Value and reads as those fallbacks.
/// Equality is ValueType.Equals, which compares Value through its own Equals: by value for int,
/// double, string and bool, by reference for int[].
/// </summary>
[Union]
public struct U_kVal : IUnion
{
    public object Value { get;}
    public int I(int defaultValue =0)
    {
        return Value is int i ? i : defaultValue;
    }
    public double D(double defaultValue = 0)
    {
        return Value is double d ? d : defaultValue;
    }
    public int[] IA()
    {
        return Value is int[] ia ? ia : [];
    }
    public string str()
    {
        return Value is string s ? s : string.Empty;
    }
    public DistUOM dist()
    {
        return Value is DistUOM d ? d : new(0,E_UOM.mm);
    }
    public E_UOM uom()
    {
        return Value is E_UOM u ? u : E_UOM.mm;
    }
    public bool B(bool defaultValue = false)
    {
        return Value is bool b ? b : defaultValue;
    }
    public U_kVal(string value)
    {
        Value = value;
    }
    public U_kVal(int value)
    {
        Value = value;
    }
    public U_kVal(int[] value)
    {
        Value = value;
    }
    public U_kVal(double value)
    {
        Value = value;
    }
    public U_kVal(DistUOM value)
    {
        Value = value;
    }
    public U_kVal(E_UOM value)
    {
        Value = value;
    }
    public U_kVal(bool value)
    {
        Value = value;
    }
}
/// <summary>
/// Per-key metadata copied from KVsettingAttribute by initKVprop. type drives parsing in
/// listToConfig and formatting in KVwrToStr, and Ch marks a key addressed by channel 1..n instead
/// of channel 0.
/// </summary>
public record struct structKVprop
{
    public E_kVtype type;
    public bool Factory;
    public bool RO;
    public bool Ch;
    public bool Target;
}
public static class EnumSettingExtensions
{
    /// <summary>
    /// Finds the enum member's field by name and returns its attribute. It returns null when the
    /// member has no KVsetting attribute, or when ToString gives no field name, as for an undefined
    /// numeric value.
    /// </summary>
    public static KVsettingAttribute GetSetting(this Enum value)
    {
        FieldInfo? field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttribute<KVsettingAttribute>();
    }
}
public class clsConfigDMS
{
    /// <summary>
    /// Metadata by key, filled by initKVprop; keys without an attribute never get an entry.
    /// </summary>
    public Dictionary<E_Key, structKVprop> dKVprop { get; set; } = [];
    /// <summary>
    /// Values as last read, keyed by key and channel, with channel 0 for non-channel keys.
    /// listToConfig writes it, and setKV compares against it.
    /// </summary>
    public ConcurrentDictionary<(E_Key key, int chan), U_kVal> ccdKV { get; set; } = [];
    /// <summary>
    /// Pending writes not yet sent. getKV prefers these over ccdKV, and strBldSetCmd removes them
    /// as it builds commands.
    /// </summary>
    public ConcurrentDictionary<(E_Key key, int chan), U_kVal> ccdKVwr { get; set; } = [];
    /// <summary>
    /// An RCflag entry decides directly. Without one, the result is true when no RCDcode was read
    /// or when the code starts with r in either case: "R5" gives true and "D5" false.
    /// </summary>
    public bool RCflag => ccdKV.TryGetValue((E_Key.RCflag, 0), out U_kVal rcFlagKV) ? rcFlagKV.B() : !ccdKV.TryGetValue((E_Key.RCDcode, 0), out U_kVal configCode) || configCode.str().ToLower().StartsWith("r");
    /// <summary>
    /// getKVI here sees a pending value before the read one, with 0 as fallback. Asking for 0 when
    /// Tformat is absent therefore returns true without queuing anything.
    /// </summary>
    public bool setTformat(int tfmt, int ch)
    {
        if (getKVI(E_Key.Tformat, ch, 0) == tfmt)
            return true;
        return setKV(E_Key.Tformat, new U_kVal(tfmt), ch);
    }
    /// <summary>
    /// Returns true only when v was queued in ccdKVwr. dKVprop[k] throws KeyNotFoundException for a
    /// key with no metadata, so initKVprop must have run first.
    /// </summary>
    public bool setKV(E_Key k, U_kVal v, int ch = 0)
    {
        structKVprop prop = dKVprop[k];
        if (!prop.Ch && ch != 0) { MessageBox.Show("setKV: channel specified for non-channel key:" + k.ToString()); return false; }
        if (prop.Ch && ch == 0) { MessageBox.Show("setKV: channel not specified for channel key:" + k.ToString()); return false; }
        // The key must already be in ccdKV from a read, or this indexer throws
        // KeyNotFoundException. A value equal to the read one is not queued unless it replaces a
        // pending value.
        if (ccdKV[(k, ch)].Equals(v) && !ccdKVwr.ContainsKey((k, ch)))
            return false;
        // A key that is already pending takes the newer value. Only a repeat of the pending
        // value is not queued, and false is returned.
        if (ccdKVwr.TryGetValue((k, ch), out U_kVal vWr) && vWr.Equals(v))
            return false;
        // Also reached when v equals the read value but differs from a pending one. The pending
        // value is then set back to the read value, and strBldSetCmd drops it without writing.
        ccdKVwr[(k, ch)] = v;
        return true;
    }
    /// <summary>
    /// Unlike setKV, an unknown key here is reported and returns false instead of throwing.
    /// </summary>
    public bool KVchCheck(E_Key k, int ch)
    {
        // chan=0 keys do not have a channel
        // chan=1..n consists of a key and a channel number
        // this helper validates the rule (chan=0 -> ch=0, chan>0 -> ch>0)
        if (dKVprop.TryGetValue(k, out structKVprop kVprop))
        {
            if (kVprop.Ch && ch == 0)
            {
                MessageBox.Show("KVchCheck: channel not specified for channel key:" + k.ToString());
                return false;
            }
            if (!kVprop.Ch && ch != 0)
            {
                MessageBox.Show("KVchCheck: channel specified for non-channel key:" + k.ToString());
                return false;
            }
            return true;
        }
        else
        {
            MessageBox.Show("KVchCheck: key not found in dKVprop:" + k.ToString());
            return false; // key not found, cannot check channel
        }
    }
    /// <summary>
    /// Looks only at read values, so a key that exists only as a pending write counts as
    /// unavailable.
    /// </summary>
    public bool KVavail(E_Key k, int ch = 0)
    {
        if (!KVchCheck(k, ch))
            return false;
        if (ccdKV.ContainsKey((k, ch)))
            return true;
        return false;
    }
    /// <summary>
    /// Pending values come first, so callers see an unsent setKV value as current. disNoKeyErr only
    /// controls the message box when neither dictionary holds the key; the typed getters pass false
    /// and use their defaults instead.
    /// </summary>
    public bool getKV(E_Key k, out U_kVal v, int ch = 0, bool disNoKeyErr = true)
    {
        structKVprop kVprop = dKVprop[k];
        if (!KVchCheck(k, ch))
        {
            v = default;
            return false; // channel check failed, cannot get value
        }
        if (ccdKVwr.TryGetValue((k, ch), out v))
            return true;
        else if (ccdKV.TryGetValue((k, ch), out v))
            return true;
        else
        {
            if (disNoKeyErr)
                _ = MessageBox.Show($"Key {k} does not exist or is not of correct type");

            return false; // key not found, value is default
        }
    }
    /// <summary>
    /// Each typed getter has the same shape: a channel check, then getKV without a message, then
    /// the matching U_kVal accessor. A stored value of another type therefore also yields def.
    /// </summary>
    public string getKVstr(E_Key k, int ch = 0,string def = "")
    {
        if (!KVchCheck(k, ch))
            return def; // channel check failed, cannot get value
        if (getKV(k, out U_kVal v, ch, false))
            return v.str();
        else
            return def; // key not found, return default string
    }
    /// <summary>
    /// With def left at int.MinValue, a missing value can be told apart from a stored 0.
    /// </summary>
    public int getKVI(E_Key k, int ch = 0,int def= int.MinValue)
    {
        if (!KVchCheck(k, ch))
            return def; // channel check failed, cannot get value
        if (getKV(k, out U_kVal v, ch, false))
            return v.I(def);
        else
            return def; // key not found, return default int
    }
    public bool getKVB(E_Key k, int ch = 0,bool def = false)
    {
        if (!KVchCheck(k, ch))
            return def; // channel check failed, cannot get value
        if (getKV(k, out U_kVal v, ch, false))
            return v.B(def);
        else
            return def; // key not found, return default bool
    }
    /// <summary>
    /// The NaN fallback carries through arithmetic, as in the rates that cmbAvgLoad computes.
    /// </summary>
    public double getKVD(E_Key k, int ch = 0,double def= double.NaN)
    {
        if (!KVchCheck(k, ch))
            return def; // channel check failed, cannot get value
        if (getKV(k, out U_kVal v, ch, false))
            return v.D(def);
        else
            return def; // key not found, return default double
    }
    public int[] getKVIA(E_Key k, int ch = 0)
    {
        if (!KVchCheck(k, ch))
            return []; // channel check failed, cannot get value
        if (getKV(k, out U_kVal v, ch, false))
            return v.IA();
        else
            return [];
    }
    /// <summary>
    /// Only non-channel keys can be read here, since the channel is fixed at 0.
    /// </summary>
    public E_UOM getKVuom(E_Key k = E_Key.uom, E_UOM def = E_UOM.mm)
    {
        if (!KVchCheck(k, 0))
            return def; // channel check failed, cannot get value
        if (getKV(k, out U_kVal v, 0, false))
            return v.uom();
        else
            return def; // key not found, return default UOM
    }
    /// <summary>
    /// The non-empty check turns repeat calls into no-ops, so a dictionary that already holds any
    /// entry is left as it is.
    /// </summary>
    public void initKVprop()
    {
        if(dKVprop.Count() != 0)
            return; // properties already initialized, no need to reinitialize

        foreach (E_Key key in Enum.GetValues(typeof(E_Key)))
        {
            KVsettingAttribute? kVsetting = key.GetSetting();
            // Enum members without the attribute are left out of dKVprop, and indexing dKVprop
            // with them later throws.
            if (kVsetting != null)
            {
                structKVprop prop = new structKVprop
                {
                    type = kVsetting.ValType,
                    Factory = kVsetting.Factory,
                    RO = kVsetting.RO,
                    Ch = kVsetting.Ch,
                    Target = kVsetting.Target
                };
                dKVprop[key] = prop;
            }
        }
    }
    /// <summary>
    /// Formats one pending value as key and value for a set command. It switches on kvprop.type
    /// rather than the runtime type of vWr, so a mismatched value prints the accessor's fallback.
    /// </summary>
    public string KVwrToStr(E_Key Ekey, int ch, structKVprop kvprop, U_kVal vWr)
    {
        string val;
        switch (kvprop.type)
        {
            case E_kVtype.str:
                val = vWr.str();
                break;
            case E_kVtype.i:
                val = vWr.I().ToString();
                break;
            case E_kVtype.iA:
                // An int array is quoted and space separated: {1, 2, 3} gives 1 2 3 inside quotes,
                // and an empty array gives just the two quote marks.
                val = "\"";
                foreach (var iVal in vWr.IA())
                {
                    val += iVal.ToString() + " ";
                }
                val = val.TrimEnd() + "\"";
                break;
            case E_kVtype.dbl:
                // G7 with the invariant culture keeps a dot as decimal separator and seven
                // significant digits, so 1234567.8 becomes 1234568.
                val = vWr.D().ToString("G7",CultureInfo.InvariantCulture);
                break;
            case E_kVtype.dist:
                val = vWr.dist().ToStr(E_UOM.mm);
                break;
            case E_kVtype.uom:
                val = vWr.uom().ToString();
                break;
            case E_kVtype.b:
                val = vWr.B() ? "1" : "0";
                break;
            default:
                MessageBox.Show("unknown KV type for KVwrToStr:" + kvprop.type.ToString());
                val = "";
                break;
        }
        // Channels 0 and 1 both print without a suffix, and channel 2 prints as key.2.
        // listToConfig maps a channel key with a channel below 1 back to channel 1.
        if(ch == 0)
            return $"{Ekey} {val}";
        else if(ch==1)
            return $"{Ekey} {val}";
        else
            return $"{Ekey}.{ch} {val}";
    }
    /// <summary>
    /// Returns the command strings in order. lstKV receives every key taken out of ccdKVwr,
    /// including keys whose value matched the read value and added no text. Keys whose Factory flag
    /// differs from factory stay pending for the other kind of command.
    /// </summary>
    public List<string> strBldSetCmd(out List<(E_Key, int)> lstKV, int maxLine = 255, bool factory = false)
    {
        initKVprop();

        var sb = new System.Text.StringBuilder();
        List<string> lst = [];
        lstKV = [];
        // build string starting with setConfig and then key-value pairs of all modified keys
        if (factory)
            sb.Append("setFactoryConfig");
        else
            sb.Append("setConfig");
        // ConcurrentDictionary.Keys returns a snapshot, so removing entries inside the loop does
        // not disturb the enumeration.
        foreach (var keyPair in ccdKVwr.Keys)
        {
            (E_Key Ekey, int ch) = keyPair;
            if(!dKVprop.TryGetValue(Ekey, out structKVprop kvprop))
            {
                MessageBox.Show($"property data not found in prop for key:{Ekey}:{ch}");
                continue; // skip if key not found in properties
            }
            if(kvprop.Factory != factory)
                continue; // skip if factory flag does not match

            // A key with no read value is reported and left pending.
            if (!ccdKV.TryGetValue(keyPair, out U_kVal vRd))
            {
                MessageBox.Show($"property data not found in Rd for key:{Ekey}:{ch}");
                continue; // skip if key not found in config
            }
            lstKV.Add((Ekey, ch)); // add to list of keys we are writing in this command
            if (!ccdKVwr.TryRemove(keyPair, out U_kVal vWr))
            {
                MessageBox.Show($"failed to remove key:{Ekey}:{ch} from write list");
                continue; // failed to remove from write list
            }
            if (!vRd.Equals(vWr)) // only write if value changed
            {
                string strLine = " " + KVwrToStr(Ekey, ch, kvprop, vWr);
                // Example with maxLine 255: if the builder holds 250 characters and the next pair
                // has 6, then 256 exceeds 255. The current command is closed, and the pair starts
                // a new one after the prefix. A single pair longer than maxLine is still appended
                // to a fresh prefix.
                if (sb.Length + strLine.Length > maxLine) // if line too long, finish this cmd and start a new one
                {
                    lst.Add(sb.ToString());
                    _ = sb.Clear();
                    if (factory)
                        sb.Append("setFactoryConfig");
                    else
                        sb.Append("setConfig");
                }
                _ = sb.Append(strLine);
            }
        }
        _ = sb.ToString();
        // The last builder is always added, so when there is nothing to write the list holds one
        // entry with only the prefix.
        lst.Add(sb.ToString());
        return lst;
    }
    /// <summary>
    /// Parses a flat list of alternating key and value tokens into ccdKV. It returns 1 for an empty
    /// list and 0 otherwise. With an odd count the first token is skipped: config avg 3 uom mm
    /// yields avg=3 and uom=mm.
    /// </summary>
    public int listToConfig(List<string> lstKV)
    {
        if (lstKV.Count == 0)
            return 1;
        int i = 1; // first item is always "config"
        if (lstKV.Count % 2 == 0)
        {
            i = 0; // if even number of items, start at 0
        }
        for (; i < lstKV.Count;)
        {
            //first is key, next value (message)
            string strKey = lstKV[i++];
            (string strKey1, int ch) = Util.ExtractChannel(strKey);

            string message = lstKV[i++];
            // Enum.TryParse is case sensitive here. A key that parses but has no attribute
            // metadata makes dKVprop[key] throw.
            if (Enum.TryParse<E_Key>(strKey1, out E_Key key))
            {
                if (dKVprop.Count() == 0)
                    initKVprop(); // initialize properties if not already done

                structKVprop kVprop = dKVprop[key]; // get property data for key
                // If parsing fails below, val stays this empty value and is still stored, so the
                // typed getters then return their defaults.
                U_kVal val = new();
                if (!kVprop.Ch) // non-channel key
                    ch = 0;
                else if (ch<1)
                    ch = 1;// no channel specified, default to channel 1

                switch (kVprop.type)
                {
                    case E_kVtype.i:
                        if (int.TryParse(message, out int iVal))
                        {
                            val = new U_kVal(iVal);
                        }
                        else MessageBox.Show("listToConfig error parsing int for key:" + strKey);
                        break;
                    case E_kVtype.dbl:
                        if (double.TryParse(message, NumberStyles.Float, CultureInfo.InvariantCulture, out double dVal))
                        {
                            val = new U_kVal(dVal);
                        }
                        else MessageBox.Show("listToConfig error parsing double for key:" + strKey);
                        break;
                    case E_kVtype.str:
                        val = new U_kVal(message);
                        break;
                    case E_kVtype.dist:
                        {
                            E_UOM uom = E_UOM.mm; // default to mm
                            val = new U_kVal(clsUOM.DistUOMstr(message, uom));
                            break;
                        }
                    case E_kVtype.uom:
                        val = new U_kVal(clsUOM.UOMstrEnum(message, E_UOM.mm));
                        break;
                    case E_kVtype.b:
                        // strToBool also takes 1/0, the form KVwrToStr writes.
                        if (Util.strToBool(out bool bVal, message))
                        {
                            val = new U_kVal(bVal);
                        }
                        else MessageBox.Show("listToConfig error parsing bool for key:" + strKey);
                        break;
                    case E_kVtype.iA:
                        // Tokens that are not integers are reported and dropped, and the rest are
                        // kept in their order.
                        var parts = Util.lineSplit(message);
                        List<int> lstInts = [];
                        foreach (var part in parts)
                        {
                            if (int.TryParse(part, out int value))
                            {
                                lstInts.Add(value);
                            }
                            else
                            {
                                MessageBox.Show("listToConfig error parsing int array for key:" + strKey);
                            }
                        }
                        val = new U_kVal(lstInts.ToArray()); // store as array of int
                        break;
                }
                // Overwrites the read value only. A pending write for the same key still hides it
                // from getKV.
                _ = ccdKV.AddOrUpdate((key, ch), val, (key, oldValue) => val);
            }
            else
            {
                MessageBox.Show("ccd error, unknown key:" + strKey);
            }

        }
        return 0;
    }
    /// <summary>
    /// A combo box item that pairs an averaging exponent with the sample rate it gives; ToString
    /// supplies the displayed text.
    /// </summary>
    public class clsCmbAvg
    {
        public int avg;
        public double ss;
        public override string ToString()
        {
            return Util.dblToFixedLen(ss,4) + " s/s";
        }
    }
    /// <summary>
    /// Adds one item per exponent 0..avgMax, each with rate 1/(sampleClkPer*2^i): with sampleClkPer
    /// 0.001 and i=3, the rate is 1/0.008 = 125 s/s. A missing avgMax gives int.MinValue, so no
    /// items are added; a missing sampleClkPer gives NaN rates.
    /// </summary>
    public void cmbAvgLoad(ComboBox cmb)
    {
        if (cmb == null)
            return;
        cmb.Items.Clear();
        int avg = getKVI(E_Key.avgMax);
        for (int i = 0; i <= avg; i++)
        {
            clsCmbAvg cmbAvg = new();
            cmbAvg.avg = i;
            double pwr = Math.Pow(2, i);
            cmbAvg.ss = 1 / (getKVD(E_Key.sampleClkPer) * pwr);
            _ = cmb.Items.Add(cmbAvg);
        }
        // After the items are rebuilt, the selection follows the current avg value.
        cmbAvgSet(cmb);
        return;
    }
    /// <summary>
    /// Every item must be a clsCmbAvg, as cmbAvgLoad adds them, or the foreach cast throws.
    /// </summary>
    public void cmbAvgSet(ComboBox cmb)
    {
        int avgIdx = getKVI(E_Key.avg);
        foreach (clsCmbAvg s in cmb.Items)
        {
            if (s.avg == avgIdx)
            {
                cmb.SelectedItem = s;
                return;
            }
        }
        // When no item matches avg, including when avg is missing and reads as int.MinValue, the
        // selection is cleared.
        cmb.SelectedIndex = -1;
        return;
    }
}
