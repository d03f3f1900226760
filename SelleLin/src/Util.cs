/*
 * Static helpers for a WinForms program. They cover lenient parsing of text into numbers, booleans
 * and distances, where K and M suffixes scale the value and results are clamped to a range. Other
 * helpers look up values in flat alternating key/value string lists, where a key may end in a ".n"
 * channel number. Others search control trees by name prefix or by an "_K_" key, size fonts,
 * colour signal strengths, format numbers to a width, and build linear or logarithmic point arrays
 * in distance units. The keyToVal readers pass through keyToValX and ExtractChannel and then the
 * str-to parsers, so they share one list format and one suffix rule. Most failures show a
 * MessageBox and return an empty or default value instead of throwing.
 */
using System.Text;
using System.Data;
using System.Runtime.InteropServices;
using static SelleLin.Util;
using System.Reflection;
using static SelleLin.clsUOM;
/////////////////////////////////////////////////////////////////////////////////////////
//  utility functions
//
namespace SelleLin
{
    /// <summary>
    /// The only shared state is the Test flag and the settable Colors palette; every other member
    /// works only on its arguments.
    /// </summary>
    public static class Util
    {

        public static bool Test = false;
        /// <summary>
        /// Returns false, with val set to defVal, for null, blank or unparsable text. A clamped
        /// value still returns true.
        /// </summary>
        public static bool strToDbl(out double val, string str, double defVal = double.NaN, double min = double.MinValue, double max = double.MaxValue)
        {
            val = defVal;
            if (String.IsNullOrWhiteSpace(str)) return false;

            // Uppercasing lets "k" and "m" act as suffixes too. Text that is only a suffix, such
            // as "K", becomes empty and fails to parse.
            str = str.Trim().ToUpper();
            char last = str.Last();

            double mul = 1;
            if (last == 'K') mul = 1000;
            if (last == 'M') mul = 1e6;

            if (mul != 1) str = str.Substring(0, str.Length - 1);
            if (!double.TryParse(str, out val))
            {
                val = defVal;
                return false;
            }

            // Clamping happens after scaling, so with max 1000 the input "2K" yields 1000.
            val *= mul;
            if (val < min) val = min;
            if (val > max) val = max;
            return true;
        }
        public static double strToDbl(string str, double defVal = double.NaN, double min = double.MinValue, double max = double.MaxValue)
        {
            double val;
            strToDbl(out val, str, defVal, min, max);
            return val;
        }

        /// <summary>
        /// Splits text into a leading numeric part and a trailing unit part, so "12.5 mm" gives
        /// "12.5" and "mm". The scan stops at the first character that is not a digit, '.' or '-',
        /// so a '+' sign or an exponent ends the number early. Blank input leaves val as a
        /// default-constructed DistUOM.
        /// </summary>
        public static bool strToUOM(out DistUOM val, string str, E_UOM uomDef = E_UOM.mI)
        {
            val = new DistUOM();
            if (String.IsNullOrWhiteSpace(str)) return false;
            str = str.Trim();

            int i = 0;
            while (i < str.Length)
            {
                var c = str[i];
                if (char.IsDigit(c) || c == '.' || c == '-')
                {
                    i++;
                    continue;
                }
                break;
            }
            string numPart = str.Substring(0, i).Trim();
            string uomPart = str.Substring(i).Trim();

            // The unit is resolved even when the number fails to parse, so "abc mm" yields 0 in
            // the resolved unit and returns false.
            var uom = UOMstrEnum(uomPart, uomDef);
            bool parsed = double.TryParse(numPart, out double d);
            if (!parsed) d = 0;
            val = new DistUOM(d, uom);
            return parsed;
        }

        /// <summary>
        /// Delegates to strToDbl, so K and M suffixes work here as well: "1.5K" gives 1500. The int
        /// cast truncates toward zero, so "2.7" gives 2. The default min and max keep the double
        /// inside int range before the cast.
        /// </summary>
        public static bool strToInt(out int val, string str, int defVal = 0, int min = int.MinValue, int max = int.MaxValue)
        {
            double rv;
            bool ret = strToDbl(out rv, str, defVal, min, max);
            val = (int)rv;
            return ret;
        }
        public static int strToInt(string str, int defVal = 0, int min = int.MinValue, int max = int.MaxValue)
        {
            int val;
            strToInt(out val, str, defVal, min, max);
            return val;
        }

        /// <summary>
        /// Besides t, true, f and false in any case, integer text is accepted, so "0" gives false
        /// and "-3" gives true.
        /// </summary>
        public static bool strToBool(out bool val, string str, bool defVal = false)
        {
            val = defVal;
            if (String.IsNullOrEmpty(str)) return false;
            str = str.ToLower().Trim();
            if (str == "t" || str == "true")
            {
                val = true;
                return true;
            }
            if (str == "f" || str == "false")
            {
                val = false;
                return true;
            }

            int val0;
            bool ret = int.TryParse(str, out val0);
            if (!ret)
            {
                // Text that is not t/true/f/false or an integer keeps defVal, as for null or empty
                // input. Any nonzero integer means true.
                return false;
            }
            val = val0 != 0;
            return true;
        }
        public static bool strToBool(string str, bool defVal = false)
        {
            bool val;
            strToBool(out val, str, defVal);
            return val;
        }

        public static class Colors
        {
            public static Color Black { get; set; } = Color.Black;
            public static Color Grey { get; set; } = Color.LightGray;
            public static Color Red { get; set; } = Color.LightCoral;
            public static Color Blue { get; set; } = Color.RoyalBlue;
            public static Color Yellow { get; set; } = Color.Yellow;
            public static Color LightYellow { get; set; } = Color.LightYellow;
            public static Color Green { get; set; } = Color.LimeGreen;
        }

        /// <summary>
        /// An rssi of -60 or more maps to Green, -69 to -61 to Yellow, and -70 or less to Red. When
        /// a control is passed it is painted too. An rssi of 0 on a Label restores that label's
        /// default back colour while still returning Green.
        /// </summary>
        public static Color RSSItoColor(int rssi, Control? cntr = null)
        {
            Color col;
            // The thresholds read the Colors properties at call time, so changing the palette
            // changes later results.
            if (rssi >= -60) col = Util.Colors.Green;
            else if (rssi > -70) col = Util.Colors.Yellow;
            else col = Util.Colors.Red;
            if (cntr != null)
            {
                if (rssi == 0 && cntr is Label)
                    cntr.BackColor = ((Label)cntr).X_getTagLbl().BackColorDef;
                else cntr.BackColor = col;
            }
            return col;
        }

        public static Control FindCntr(Control container, string prefix, string suffix)
        {
            // Returns the first control, by name order, whose name starts with prefix and ends
            // with suffix, or null when none match.
            var cntrls = FindControls(container, prefix, suffix);
            if (cntrls == null)
            {
                MessageBox.Show("FindCntr: no controls found");
                return null;
            }
            return cntrls.FirstOrDefault();
        }

        //search type control for reset default
        public static List<Control> Init_X_Controls(Control container)
        {
            // Gathers controls by name prefix and resets each one. The foreach casts each found
            // control to the type given, so a control whose name has one of these prefixes must be
            // of that type or the cast throws. The returned list holds the groups in the order
            // gathered.
            List<Control> cntrLX = new();
            List<Control> cntrls;
            cntrls = Util.FindControls(container, "cmb");
            cntrLX.AddRange(cntrls);
            foreach (ComboBox cntr in cntrls) cntr.X_Reset();

            cntrls = Util.FindControls(container, "btn");
            cntrLX.AddRange(cntrls);
            foreach (Button cntr in cntrls) cntr.X_Reset();

            cntrls = Util.FindControls(container, "chk");
            cntrLX.AddRange(cntrls);
            foreach (CheckBox cntr in cntrls) cntr.X_Reset();

            cntrls = Util.FindControls(container, "txt");
            cntrLX.AddRange(cntrls);
            foreach (TextBox cntr in cntrls) cntr.X_Reset();

            cntrls = Util.FindControls(container, "btn");
            cntrLX.AddRange(cntrls);
            foreach (Button cntr in cntrls) cntr.X_Reset();

            cntrls = Util.FindControls(container, "lbl");
            cntrLX.AddRange(cntrls);
            foreach (Label cntr in cntrls) cntr.X_Reset();

            return cntrLX;
        }

        /// <summary>
        /// Walks container.Controls, descending only into TabPage, TabControl pages and
        /// TableLayoutPanel, so children of other containers such as panels are not visited. An
        /// empty prefix or suffix matches any name. A caller-supplied list receives the matches,
        /// while nested calls build their own lists and merge them in.
        /// </summary>
        public static List<Control> FindControls(Control container, string preFix = "", string suffix = "", List<Control> controls = null)
        {
            List<Control> myControls = controls ?? new List<Control>();
            foreach (Control c in container.Controls)
            {
                if (c is TabPage)
                {
                    var Ctrls = FindControls((TabPage)c, preFix, suffix);
                    myControls.AddRange(Ctrls);
                }
                if (c is TabControl)
                {
                    foreach (TabPage Page in ((TabControl)c).TabPages)
                    {
                        var Ctrls = FindControls(Page, preFix, suffix);
                        myControls.AddRange(Ctrls);
                    }
                }
                if (c is TableLayoutPanel)
                {
                    var Ctrls = FindControls(c, preFix, suffix);
                    myControls.AddRange(Ctrls);
                }
                if (((preFix == "") || (c.Name.StartsWith(preFix))) &&
                    ((suffix == "") || (c.Name.EndsWith(suffix))))
                {
                    myControls.Add(c);
                }

            }
            // The result is sorted by Name, so callers such as FindCntr get the alphabetically
            // first match.
            myControls.Sort((Control f1, Control f2) => { return f1.Name.CompareTo(f2.Name); });
            return myControls;
        }

        /// <summary>
        /// Maps a control name to (key, base key, channel). For example "txt_K_Gain_2" gives key
        /// "Gain_2", the last '_' becomes '.', giving "Gain.2", and ExtractChannel returns
        /// ("Gain.2", "Gain", 2). "btn_K_Run" gives ("Run", "Run", 0). Names without "_K_", or with
        /// nothing after it, give empty strings and 0.
        /// </summary>
        public static (string, string, int) CntrNameToKey(string name)
        {
            //btn_K_
            //chk_K_
            //cmb_K_
            //lbl_K_
            //txt_K_
            if (string.IsNullOrEmpty(name))
                return (string.Empty, string.Empty, 0);

            if (!name.Contains("_K_"))
                return (string.Empty, string.Empty, 0);

            int idx = name.IndexOf("_K_");
            idx += 3;
            string key = name.Substring(idx);
            if (string.IsNullOrEmpty(key))
                return (string.Empty, string.Empty, 0);
            if (!key.Contains("_"))
                return (key, key, 0);

            int uidx = key.LastIndexOf('_');
            // Only the last underscore is replaced, so "A_B_3" becomes "A_B.3", which splits into
            // base "A_B" and channel 3. A non-digit tail such as "A_B_C" becomes "A_B.C" and keeps
            // channel 0.
            if (uidx >= 0) key = key.Substring(0, uidx) + "." + key.Substring(uidx + 1); 
            ExtractChannel(key, out string baseKey, out int num);
            return (key, baseKey, num);
        }

        /// <summary>
        /// Collects controls whose name contains "_K_" followed by any listed key. Matching is a
        /// substring test, so key "Gain" also picks up "x_K_GainMax". With recursive false only the
        /// direct children of container are checked. A null container gives an empty list.
        /// </summary>
        public static List<Control> FindKeyControls(Control container, string[] keyA, bool recursive = true)
        {
            List<Control> list = new();
            if (container == null)
                return list;

            foreach (Control tp in container.Controls)
            {
                if (tp is TabPage && recursive)
                {
                    var ctrls = FindKeyControls(tp, keyA, true);
                    list.AddRange(ctrls);
                }

                if (tp is TabControl && recursive)
                {
                    foreach (TabPage page in ((TabControl)tp).TabPages)
                    {
                        var ctrls = FindKeyControls(page, keyA, true);
                        list.AddRange(ctrls);
                    }
                }

                if (tp is TableLayoutPanel && recursive)
                {
                    var ctrls = FindKeyControls(tp, keyA, true);
                    list.AddRange(ctrls);
                }

                if (tp.Name.Contains("_K_"))
                {
                    foreach(var key in keyA)
                    {
                        if (tp.Name.Contains("_K_" + key))
                        {
                            list.Add(tp);
                            // The break stops a control that matches several keys from being added
                            // more than once.
                            break;
                        }
                    }
                }
            }

            list.Sort((f1, f2) => f1.Name.CompareTo(f2.Name));
            return list;
        }

        public static void TriggerResizeEvent(Control parent)
        {
            // Each child, at every depth, is resized and restored in turn, and a parent is handled
            // before its children.
            foreach (Control child in parent.Controls)
            {
                // Temporarily change the size to trigger the resize event.
                child.Size = new Size(child.Width + 1, child.Height + 1);
                // Restore the original size.
                child.Size = new Size(child.Width - 1, child.Height - 1);

                // Recursively apply this to nested controls.
                if (child.HasChildren)
                {
                    TriggerResizeEvent(child);
                }
            }
        }

        /// <summary>
        /// Tries font sizes from 4 to 150 and keeps the last one whose measured text fits the
        /// display rectangle minus padding. If even size 4 overflows, the result is 3. If nothing
        /// overflows, it is 150. An empty text argument measures the control's own Text, and empty
        /// Text leaves the font unchanged.
        /// </summary>
        public static void FontAutoSize(Control cntr, string text = "")
        {
            if (text == "") text = cntr.Text;
            if (text.Length == 0) return;
            int Wid = cntr.DisplayRectangle.Width - cntr.Padding.Horizontal;
            int Hgt = cntr.DisplayRectangle.Height - cntr.Padding.Vertical;
            if (cntr is Button)
            {
                // Buttons get only 90% of the area, which leaves a margin around the text.
                Wid = (int)(Wid * 0.9);
                Hgt = (int)(Hgt * 0.9);
            }
            int f;
            for (f = 4; f <= 150; f++)
            {
                // Each trial font is disposed after measuring. Only the font built from f - 1 is
                // assigned to the control.
                using (var font = new Font(cntr.Font.FontFamily, f))
                {
                    var msgSz = TextRenderer.MeasureText(text, font);
                    if (msgSz.Width > Wid || msgSz.Height > Hgt)
                        break;
                }
            }
            cntr.Font = new Font(cntr.Font.FontFamily, f - 1);
        }

        /// <summary>
        /// Formats val so its integer digits, sign slot and decimals fill about strLen characters.
        /// Example: 3.14159 with strLen 6 and signSpace true gives v = 1 + 1 (sign) + 1 (point) =
        /// 3, leaving 3 decimals, so the result is "3.142". The sign slot is only counted; no
        /// leading space is added. strLen 0 falls back to plain ToString.
        /// </summary>
        public static string dblToFixedLen(double val, int strLen, bool signSpace = true, bool overFlowAllow = false)
        {
            int v;
            if (strLen == 0) return val.ToString();

            // v counts integer digits, and values of a million or more all count as 7.
            if (Math.Abs(val) >= 1000000) v = 7;
            else if (Math.Abs(val) >= 100000) v = 6;
            else if (Math.Abs(val) >= 10000) v = 5;
            else if (Math.Abs(val) >= 1000) v = 4;
            else if (Math.Abs(val) >= 100) v = 3;
            else if (Math.Abs(val) >= 10) v = 2;
            else v = 1;
            if (signSpace || val < 0) v += 1;
            // Too wide without overFlowAllow, the result is strLen - 1 nines after a space or '-'.
            // For example 1234567 with strLen 5 gives " 9999".
            if (v > strLen)
            {
                if (overFlowAllow)
                    return ((int)(val)).ToString();
                else
                {
                    string pstr1 = new string('9', strLen - 1);
                    if (val >= 0) return " " + pstr1;
                    else return "-" + pstr1;
                }
            }
            // When digits and sign exactly fill strLen, or leave room only for the point, the
            // value is returned truncated to an integer.
            if (v == strLen)
                return ((int)(val)).ToString();
            v += 1;
            if (v == strLen)
                return ((int)(val)).ToString();
            string str;
            switch (strLen - v)
            {
                case 1: str = val.ToString("F1"); break;
                case 2: str = val.ToString("F2"); break;
                case 3: str = val.ToString("F3"); break;
                case 4: str = val.ToString("F4"); break;
                case 5: str = val.ToString("F5"); break;
                case 6: str = val.ToString("F6"); break;
                case 7: str = val.ToString("F7"); break;
                // More than 7 decimal places of room falls back to general formatting.
                default: str = val.ToString("G"); break;
            }
            return str;

        }

        /// <summary>
        /// end is inclusive, and -1 means the last element, so SubArray(a, 2, 4) returns a[2], a[3]
        /// and a[4]. Bad bounds, including any call on an empty array, show a message and return an
        /// empty array.
        /// </summary>
        public static T[] SubArray<T>(T[] sourceA, int start = 0, int end = -1)
        {
            if (end == -1) end = sourceA.Length - 1;
            if (start < 0 || start > sourceA.Length - 1)
                return EmptyWithMsg<T>("start index out of bounds");
            if (end < 0 || end > sourceA.Length - 1)
                return EmptyWithMsg<T>("end index out of bounds");
            if (start > end)
                return EmptyWithMsg<T>("start > end index");
            return sourceA.Skip(start).Take(end - start + 1).ToArray();
        }

        /// <summary>
        /// Returns the index of the first element equal to tVal. Otherwise, unless rnd is exact, it
        /// returns the index of the nearest candidate, where up keeps only elements at or above
        /// tVal and down only those at or below. Strict &lt; keeps the earlier index on ties. It
        /// returns -1 when nothing qualifies.
        /// </summary>
        public static int ArrayFind(DistUOM tVal, DistUOM[] valA, ROUNDING rnd = ROUNDING.close)
        {
            DistUOM diffMin = new DistUOM(double.MaxValue, E_UOM.mm);
            int idx = -1;
            for (int i = 0; i < valA.Length; i++)
            {
                if (valA[i] == tVal)
                    return i;
                if (rnd == ROUNDING.exact)
                    continue;
                if (rnd == ROUNDING.up && tVal > valA[i])
                    continue;
                if (rnd == ROUNDING.down && tVal < valA[i])
                    continue;
                var diff = tVal - valA[i];
                diff = diff.Abs();
                if (diff < diffMin)
                {
                    diffMin = diff;
                    idx = i;
                }
            }
            if (rnd != ROUNDING.exact)
                return idx;
            return -1;
        }
        /// <summary>
        /// Every calArrayUOM overload works in mI, and this one starts at 0. For example max 30 mI
        /// with count 4 gives 0, 10, 20 and 30.
        /// </summary>
        public static List<DistUOM> calArrayUOM(DistUOM max, int count, bool rndDown = false, bool log = false, bool FirstPtOmit = false)
        {
            return calArrayUOM(E_UOM.mI, 0, max.ToDbl(E_UOM.mI), count, rndDown, log, FirstPtOmit);
        }

        public static List<DistUOM> calArrayUOM(DistUOM min, DistUOM max, int count, bool rndDown = false, bool log = false, bool FirstPtOmit = false)
        {
            return calArrayUOM(E_UOM.mI, min.ToDbl(E_UOM.mI), max.ToDbl(E_UOM.mI), count, rndDown, log, FirstPtOmit);
        }

        public static List<DistUOM> calArrayUOM(DistUOM nearRange, int nearCnt)
        {
            return calArrayUOM(nearRange, nearCnt, new DistUOM(0, E_UOM.mI), 0);
        }
        /// <summary>
        /// Builds near points from 0 to nearRange, then far points from nearRange to farRange. When
        /// near points exist, the first far point is dropped because it would repeat nearRange.
        /// Example: near 10 with 3 points and far 30 with 3 points gives 0, 5, 10, 20, 30.
        /// </summary>
        public static List<DistUOM> calArrayUOM(DistUOM nearRange, int nearCnt, DistUOM farRange, int farCnt)
        {
            // When both segments are requested, far must lie beyond near. Otherwise a message is
            // shown and an empty list is returned.
            if (farCnt > 0 & nearCnt > 0 && nearRange >= farRange)
            {
                MessageBox.Show("check calibration table data");
                return new List<DistUOM>();
            }
            List<DistUOM> listNear = calArrayUOM(new DistUOM(0, E_UOM.mI), nearRange, nearCnt, false, false, false);
            bool FirstPtOmit = (listNear.Count > 0);
            // farCnt 0 gives an empty far list, because calArray returns before it would remove a
            // first point, so the two-argument overload returns only the near points.
            List<DistUOM> listFar = calArrayUOM(nearRange, farRange, farCnt, false, false, FirstPtOmit);
            listNear.AddRange(listFar);
            return listNear;
        }
        public static bool FloatEqual(double a, double b,
                                    double absTolerance = 1e-6f,
                                    double relTolerance = 1e-6f)
        {
            // Handle NaN
            if (double.IsNaN(a) || double.IsNaN(b))
                return false;

            // Handle Infinity
            if (double.IsInfinity(a) || double.IsInfinity(b))
                return a == b;

            double diff = Math.Abs(a - b);

            // Absolute tolerance
            if (diff <= absTolerance)
                return true;

            // Relative tolerance
            double max = Math.Max(Math.Abs(a), Math.Abs(b));
            // Example: 1000 and 1000.0005 differ by 5e-4, which exceeds the absolute tolerance,
            // but is within 1000.0005 × 1e-6 ≈ 1e-3, so they count as equal.
            return diff <= max * relTolerance;
        }
        public static List<DistUOM> calArrayUOM(E_UOM uom, double min, double max, int count, bool rndDown = false, bool log = false, bool FirstPtOmit = false)
        {
            double[] valA = calArray(min, max, count, rndDown, log, FirstPtOmit);
            List<DistUOM> uomL = new(valA.Length);
            for (int i = 0; i < valA.Length; i++)
                uomL.Add(new DistUOM(valA[i], uom));
            return uomL;
        }
        /// <summary>
        /// Returns count points from min to max, spaced evenly on a linear or log10 scale. For
        /// example linear 0 to 10 with count 3 gives 0, 5, 10, and log 1 to 1000 with count 4 gives
        /// 1, 10, 100, 1000. count 0 gives an empty array.
        /// </summary>
        public static double[] calArray(double min, double max, int count, bool rndDown = false, bool log = false, bool FirstPtOmit = false)
        {
            List<double> valA = new();
            if (count == 0) return valA.ToArray();
            if (log)
            {
                // A log scale cannot start at 0, so a zero min becomes 1.
                if (min == 0) min = 1;
                double val1 = Math.Log10(max);
                double val0 = Math.Log10(min);
                double step1 = (val1 - val0) / (count - 1);
                for (int i = 0; i < count; i++)
                {
                    double t = val0 + i * step1;
                    t = Math.Pow(10, t);
                    if (rndDown)
                        t = Math.Floor(t);
                    valA.Add(t);
                }
            }
            else
            {
                double step = (max - min) / (count - 1);
                for (int i = 0; i < count; i++)
                {
                    double t = min + i * step;
                    if (rndDown)
                        t = Math.Floor(t);
                    valA.Add(t);
                }
            }
            // The last point is forced to exactly max, so rndDown flooring or floating-point drift
            // never loses the endpoint.
            valA[valA.Count - 1] = max;
            // Dropping the first point lets arrays be joined end to start without a duplicate, as
            // the near/far calArrayUOM overload does.
            if (FirstPtOmit)
                valA.RemoveAt(0);
            return valA.ToArray();
        }

        /// <summary>
        /// The bounds may be given in either order, and both ends are inclusive.
        /// </summary>
        public static bool InRange<T>(T number, T first, T second)  where T : struct, IComparable<T>
        {
            var lowerBound = first.CompareTo(second) < 0 ? first : second;
            var upperBound = first.CompareTo(second) > 0 ? first : second;
            return number.CompareTo(lowerBound) >= 0 && number.CompareTo(upperBound) <= 0;
        }
        /// <summary>
        /// Returns 1 when s lies in an ascending range s1..s2, -1 when it lies in a descending
        /// range s2..s1, and 0 otherwise. When s1, s2 and s are all equal the result is 1, because
        /// the ascending test runs first.
        /// </summary>
        public static int InRange(double s, double s1, double s2)
        {
            if (s1 <= s && s <= s2) return 1;
            if (s2 <= s && s <= s1) return -1;
            return 0;
        }
        /// <summary>
        /// Example with valA {1, 5, 9} and val 6: close gives 1 (5, off by 1), up gives 2 (the
        /// smallest value at or above 6, which is 9), down gives 1, and exact gives -1. Ties keep
        /// the first index, since the comparison is strict.
        /// </summary>
        public static int SelectClosestIndex(double[] valA, double val, ROUNDING rnd = ROUNDING.close)
        {
            int i;
            int index = -1;
            double diff = double.MaxValue;
            for (i = 0; i < valA.Count(); i++)
            {
                if (rnd == ROUNDING.exact)
                {
                    if (valA[i] == val)
                        return i;
                    continue;
                }
                if (rnd == ROUNDING.close)
                {
                    if (Math.Abs(valA[i] - val) < diff)
                    {
                        index = i;
                        diff = Math.Abs(valA[i] - val);
                    }
                    continue;
                }
                if (rnd == ROUNDING.up)
                {
                    if ((Math.Abs(valA[i] - val) < diff) && (valA[i] >= val))
                    {
                        index = i;
                        diff = Math.Abs(valA[i] - val);
                    }
                    continue;
                }
                if (rnd == ROUNDING.down)
                {
                    if ((Math.Abs(valA[i] - val) < diff) && (valA[i] <= val))
                    {
                        index = i;
                        diff = Math.Abs(valA[i] - val);
                    }
                    continue;
                }
            }
            return index;
        }
        public static void swap<T>(ref T lhs, ref T rhs)
        {
            T temp;
            temp = lhs;
            lhs = rhs;
            rhs = temp;
        }
        /// <summary>
        /// Clamps value to min..max. The max test runs first, so if min exceeds max, a value above
        /// max still returns max.
        /// </summary>
        public static T Coerce<T>(T value, T min, T max) where T : IComparable<T>
        {
            if (value.CompareTo(max) > 0)
                return max;
            if (value.CompareTo(min) < 0)
                return min;
            return value;
        }

        public static bool CompApprox(double v1, double v2, double percent = 1)
        {
            //       percent of v2 is the limit value
            //                  v1 
            //       (v1-v2)( ------- * 100) = (v1-v2) <= percent v2
            //                 v2
            if (v1 == 0 && v2 == 0)
                return true;
            double diff = Math.Abs(v1 - v2);
            // The difference is measured against |v2|, or |v1| when v2 is 0. v1 101 and v2 100
            // give 1%, which passes at the default.
            double Den = Math.Abs(v2);
            if (v2 == 0)
                Den = Math.Abs(v1);
            // Example: v1 101 and v2 100 give 100 × 1 / 100 = 1, which passes at the default
            // percent.
            if (100 * diff / Den <= percent)
                return true;
            return false;
        }
        /// <summary>
        /// Another process can hold the clipboard, which raises ExternalException. This method
        /// retries up to 15 times with 20 ms asynchronous waits and rethrows on the last failure.
        /// The true argument asks for the text to stay on the clipboard after the program exits.
        /// </summary>
        public static async Task<bool> SetClipText(string text)
        {
            for (int i = 0; i < 15; i++)
            {
                try
                {
                    Clipboard.SetDataObject(text, true, 1, 0);
                    return true;
                }
                catch (ExternalException)
                {
                    if (i == 14)
                        throw;
                    await Task.Delay(20);
                }
            }
            return false;
        }
        /// <summary>
        /// The synchronous counterpart blocks the calling thread between tries and rethrows the
        /// last ExternalException. A maxRetries of 0 or less returns an empty string without
        /// reading.
        /// </summary>
        public static string GetClipText(int maxRetries = 15, int delayMs = 100)
        {
            for (int i = 0; i < maxRetries; i++)
            {
                try
                {
                    return Clipboard.GetText();
                }
                catch (ExternalException)
                {
                    if (i == maxRetries - 1)
                        throw;
                    Thread.Sleep(delayMs);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Trims when asked and cuts to maxLen, then keeps only printable ASCII from ' ' to '~'.
        /// The ascii flag stays true only when every remaining character is a space, or there are
        /// none, and in that case the result is empty.
        /// </summary>
        public static string strCln(string str, int maxLen, bool trim = true)
        {
            if (trim) str = str.Trim();
            str = str.Substring(0, Math.Min(maxLen, str.Length));
            StringBuilder sb = new();
            bool ascii = true;
            foreach (char c in str)
            {
                if (c >= ' ' && c <= '~') sb.Append(c);
                if (c != ' ') ascii = false;
            }
            if (ascii) return "";
            return sb.ToString(); 
        }
        /// <summary>
        /// Parses pasted text into a DataTable, one row per line and cells split on tab or space by
        /// default. Adjacent delimiters produce empty cells. Columns are added as wider rows
        /// appear, so "a\tb\n1 2 3" gives 3 columns, and the first row fills only the first two.
        /// </summary>
        public static DataTable StrToDataTable(string StrData, char[] cellDelimiter = null)
        {
            if (cellDelimiter == null) cellDelimiter = new char[] { '\t', ' ' };
            var dataTable = new DataTable();

            // Trimming trailing CR and LF first keeps a final line break from adding an empty row.
            // Trimming '\r' per row handles CRLF text.
            var rows = StrData.TrimEnd('\r', '\n').Split('\n');
            foreach (var row in rows)
            {
                var cells = row.TrimEnd('\r').Split(cellDelimiter);
                while (dataTable.Columns.Count < cells.Count())
                    dataTable.Columns.Add();

                dataTable.Rows.Add(cells);
            }
            return dataTable;
        }

        /// <summary>
        /// Returns a new calibration table with four points in mI and fixed channel, description,
        /// gain, RC gain and slot values, for use as sample data.
        /// </summary>
        public static clsDMS.clsCalTable testCalTable()
        {
            clsDMS.clsCalTable calTable = new clsDMS.clsCalTable();
            calTable.AddPnt(0, E_UOM.mI, .01, 0);
            calTable.AddPnt(10, E_UOM.mI, .1, 1);
            calTable.AddPnt(20, E_UOM.mI, .2, 2);
            calTable.AddPnt(30, E_UOM.mI, .3, 3);
            calTable.Channel = 1;
            calTable.Descr = "test cal10";
            calTable.Gain = 25;
            calTable.RCgain = 16123;
            calTable.Slot = 10;
            return calTable;
        }
        /// <summary>
        /// Reads 4 bytes as a single-precision float, in the machine's byte order, and widens it to
        /// double. Fewer than 4 bytes after startIndex shows a message and returns 0.
        /// </summary>
        public static double binToDbl(byte[] bA, int startIndex = 0)
        {
            if (bA.Length - startIndex < 4)
            {
                MessageBox.Show("binToDbl: byte array length invalid");
                return 0;
            }
            return BitConverter.ToSingle(bA, startIndex);
        }
        /// <summary>
        /// byteLen 2 reads unsigned, giving 0 to 65535, while 4 reads a signed Int32. Any byteLen
        /// other than 1 to 4 returns 0.
        /// </summary>
        public static int binToInt(byte[] bA, int startIndex = 0, int byteLen = 2)
        {
            if (bA.Length - startIndex < byteLen)
            {
                MessageBox.Show("binToInt: byte array length invalid");
                return 0;
            }
            int val = 0;
            if (byteLen == 1) val = bA[startIndex];
            if (byteLen == 2) val = BitConverter.ToUInt16(bA, startIndex);
            // Three bytes are combined little-endian by hand: {0x01, 0x02, 0x03} gives 1 + 2×256 +
            // 3×65536 = 197121.
            if (byteLen == 3) val = bA[startIndex] + (bA[startIndex + 1] << 8) + (bA[startIndex + 2] << 16);
            if (byteLen == 4) val = BitConverter.ToInt32(bA, startIndex);
            return val;
        }

        /// <summary>
        /// Splits on spaces and tabs while keeping quoted text whole, so set "a b" 3 gives "set",
        /// "a b" and "3".
        /// </summary>
        public static List<string> lineSplit(string cmdLine)
        {
            var tkns = new List<string>();
            StringBuilder current = new StringBuilder();
            bool inQuotes = false;

            for (int i = 0; i < cmdLine.Length; i++)
            {
                char diff = cmdLine[i];

                if (diff == '\"')
                {
                    // A closing quote always emits a token, so "" yields an empty token. An
                    // opening quote does not flush, so ab"cd" yields the single token abcd.
                    if (inQuotes)//closed quote
                    {
                        tkns.Add(current.ToString());
                        current.Clear();
                    }
                    inQuotes = !inQuotes;
                    continue;
                }

                if (!inQuotes && (diff == ' ' || diff == '\t'))
                {
                    if (current.Length > 0)
                    {
                        tkns.Add(current.ToString());
                        current.Clear();
                    }
                }
                else
                {
                    current.Append(diff);
                }
            }

            // Text left after an unclosed quote is still emitted as the last token.
            if (current.Length > 0)//remainder
                tkns.Add(current.ToString());

            return tkns;
        }

        /// <summary>
        /// Returns true only for a channel above 0. "X.0" still splits, giving "X" and 0, but
        /// returns false.
        /// </summary>
        public static bool ExtractChannel(string key, out string cleanedKey, out int channel)
        {
            var (cleanedKeyv, channelv) = ExtractChannel(key);
            cleanedKey = cleanedKeyv;
            channel = channelv;
            return channel > 0;
        }
        /// <summary>
        /// Splits a trailing ".digits" channel off a key: "Gain.12" gives ("Gain", 12) and "A.1"
        /// gives ("A", 1). A key shorter than 3 characters, a key without trailing digits, one with
        /// no text before the dot, or one using another separator, such as "Gain5", comes back
        /// unchanged with channel 0.
        /// </summary>
        public static (string cleanedKey, int channel) ExtractChannel(string key)
        {
            if (string.IsNullOrEmpty(key) || key.Length < 3)
                return (key ?? string.Empty, 0);

            int len = key.Length;

            // Last char must be a digit
            if (key[len - 1] < '0' || key[len - 1] > '9')
                return (key, 0);

            // Find digits from the right
            int i = len - 2;
            while (i >= 0 && key[i] >= '0' && key[i] <= '9')
                i--;

            // Must have a key before the separator
            if (i < 1)
                return (key, 0);

            // Next char must be '.'
            if (key[i] != '.')
                return (key, 0);

            // Split key
            string cleanedKey = key.Substring(0, i);
            // A digit run too long for an int makes int.Parse throw OverflowException.
            int channel = int.Parse(key.Substring(i + 1));
            return (cleanedKey, channel);
        }
        /// <summary>
        /// lst alternates key and value. With an odd count the first element is skipped, so pairing
        /// starts at index 1. An exact trimmed key match wins. Otherwise keys with the same base
        /// match when both channels are equal, or when both are 0 or 1, so "Gain" finds "Gain.1"
        /// and "Gain.2" finds "Gain.02". The first matching pair in list order is returned.
        /// </summary>
        public static string keyToValX(string key, List<string> lst, bool msgbox)
        {
            int n = (lst.Count % 2 == 0) ? 0 : 1;
            var (keyRoot, chan) = ExtractChannel(key);
            for (; n + 2 <= lst.Count; n += 2)
            {
                if (lst[n].Trim() == key) return lst[n + 1];
                var (keyRoot0, chan0) = ExtractChannel(lst[n].Trim());
                if (keyRoot == keyRoot0)
                {
                    if (chan <= 1 && chan0 <= 1) return lst[n + 1];
                    if (chan == chan0) return lst[n + 1];
                }
            }
            if (msgbox)
                MessageBox.Show("key not found :keyToValInt:" + key);
            // An empty return cannot be told apart from a key whose stored value is empty, so the
            // typed readers fall back to their defaults in both cases.
            return string.Empty;
        }
        public static string keyToValStr(string key, List<string> lst, bool msgbox = false)
        {
            if (lst == null || lst.Count == 0) return string.Empty;
            string val = keyToValX(key, lst, msgbox);
            if (string.IsNullOrEmpty(val)) return string.Empty;
            return val;
        }
        public static int keyToValInt(string key, List<string> lst, int def = 0, bool msgbox = false)
        {
            if (lst == null || lst.Count == 0) return def;
            string val = keyToValX(key, lst, msgbox);
            if (string.IsNullOrEmpty(val)) return def;
            // Goes through strToInt, so "2K" yields 2000 and "3.9" yields 3. Text that does not
            // parse yields def.
            return strToInt(val, def);
        }
        public static int[] keyToValIntA(string key, List<string> lst, bool msgbox = false)
        {
            if (lst == null || lst.Count == 0) return Array.Empty<int>();
            string val = keyToValX(key, lst, msgbox);
            if (string.IsNullOrEmpty(val)) return Array.Empty<int>();
            // The value is split like a command line and each token is parsed with default 0, so
            // "1 2 x" gives {1, 2, 0}.
            var lstA = lineSplit(val);
            List<int> vals = new List<int>();
            foreach (var v in lstA)
                vals.Add(strToInt(v));
            return vals.ToArray();
        }
        public static double keyToValDbl(string key, List<string> lst, double def = 0, bool msgbox = false)
        {
            if (lst == null || lst.Count == 0) return def;
            string val = keyToValX(key, lst, msgbox);
            if (string.IsNullOrEmpty(val)) return def;
            return strToDbl(val, def);
        }
        public static DistUOM keyToValUOM(string key, List<string> lst, E_UOM uomDef = E_UOM.mI, bool msgbox = false)
        {
            if (lst == null || lst.Count == 0) return new DistUOM(0, uomDef);
            string val = keyToValX(key, lst, msgbox);
            if (string.IsNullOrEmpty(val)) return new DistUOM(0, uomDef);
            return DistUOMstr(val, uomDef);
        }

        /// <summary>
        /// Looks up a public property by exact, case-sensitive name and returns its value. A null
        /// object shows a message and returns null, while a missing property shows a message and
        /// returns an empty string.
        /// </summary>
        public static object? strToProperty(object obj, string name)
        {
            if (obj == null) return ValueWithMsg(null, "strToProperty(" + name + "):object null");
            PropertyInfo? pi = obj.GetType().GetProperty(name);
            if (pi == null)
                return ValueWithMsg("", "strToProperty(" + name + "):property not found");
            return pi.GetValue(obj);
        }
        /// <summary>
        /// Collects the name and value of each public property whose value is not null. The order
        /// follows what reflection returns.
        /// </summary>
        public static (string name, object value)[] allProperties(object obj)
        {
            List<(string name, object value)> vals = new();
            if (obj == null)
            {
                MessageBox.Show("allProperties error:object null");
                return vals.ToArray();
            }
            var props = obj.GetType().GetProperties();
            foreach (var p in props)
            {
                var val = p.GetValue(obj);
                if (val != null) vals.Add((p.Name, val));
            }
            return vals.ToArray();
        }

        /// <summary>
        /// An empty msg suppresses the message box but still returns the empty array.
        /// </summary>
        internal static T[] EmptyWithMsg<T>(string msg)
        {
            if (msg != "") MessageBox.Show(msg);
            return Array.Empty<T>();
        }
        internal static object? ValueWithMsg(object? o, string str = "")
        {
            if (str != null) MessageBox.Show(str);
            return o;
        }


        /// <summary>
        /// Enter in a NumericUpDown or TextBox moves focus to the next tab-stop control in the
        /// parent, wrapping around, and suppressing the key stops it from reaching the control. It
        /// relies on Text_PreviewKeyDown marking Enter as an input key so that KeyDown receives it.
        /// </summary>
        public static void Text_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender == null || e == null) return;
            //SuppressKeyPress  when: true
            //Parent.SelectNextControl(true)
            if (sender is NumericUpDown)
            {
                NumericUpDown num = (NumericUpDown)sender;
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    num.Parent?.SelectNextControl(sender as Control, true, true, true, true);
                }
            }
            if (sender is TextBox)
            {
                TextBox txt = (TextBox)sender;
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    txt.Parent?.SelectNextControl(sender as Control, true, true, true, true);
                }
            }
        }
        /// <summary>
        /// Setting IsInputKey for Enter makes the control raise KeyDown for it, so Text_KeyDown can
        /// handle the key.
        /// </summary>
        public static void Text_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (sender == null || e == null) return;
            if (sender is NumericUpDown)
            {
                if (e.KeyCode == Keys.Enter)
                    e.IsInputKey = true;
            }
            if (sender is TextBox)
            {
                if (e.KeyCode == Keys.Enter)
                    e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Rounding modes for ArrayFind and SelectClosestIndex: exact needs equality, close takes
        /// the nearest, up the nearest at or above, and down the nearest at or below.
        /// </summary>
        public enum ROUNDING { exact, close, up, down };
        public enum E_loopState { off, start, run, stop };

    }
}
