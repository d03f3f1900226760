/*
 * Stores lengths as a number tagged with one of four units, converts and compares them across
 * units, parses text such as "12.5 mm" into that form, and fills WinForms combo boxes with the
 * unit choices. DistUOM holds the scalar and unit. Its binary operators bring the right operand
 * into the left operand's unit through UOMconvert before acting, while the overloads taking a
 * plain double use the raw scalar. DistUOMstr reads a leading number with invariant culture and
 * hands the rest of the text to UOMstrEnum, which matches suffixes and falls back to a default
 * unit. UOMenumStr supplies the labels used by the ToString family.
 */
using System;
using System.Linq;

namespace SelleLin
{
    public static class clsUOM 
    {

        /// <summary>
        /// Enum.GetValues in cmbLoad lists these members by numeric value, and cmbRead casts the
        /// selected item back to this type.
        /// </summary>
        public enum E_UOM { micron = 0, mm = 1, mI = 2, inch = 3 };

        /// <summary>
        /// This is a mutable struct, so Set and SetUOM change only the variable they are called on
        /// and return a copy of it; calling them on a copy leaves the original unchanged.
        /// </summary>
        public struct DistUOM : IComparable<DistUOM>    // struct for UOM and Dist
        {
            public double Scalar;
            public E_UOM UOM;

            public DistUOM(DistUOM distUOM)
            {
                Scalar = distUOM.Scalar;
                UOM = distUOM.UOM;
            }

            public DistUOM(double dist, E_UOM uom)
            {
                Scalar = dist;
                UOM = uom;
            }

            /// <summary>
            /// The comparison is exact and ignores the unit, and negative zero also counts as zero.
            /// </summary>
            public bool isZero() { return Scalar == 0; }

            public DistUOM Abs()
            {
                // The copy keeps the unit, so only the sign of the scalar changes.
                DistUOM dd = new DistUOM(this);
                dd.Scalar = Math.Abs(dd.Scalar);
                return dd;
            }

            /// <summary>
            /// With no arguments this resets the value to 0 mm.
            /// </summary>
            public DistUOM Set(double scalar = 0, E_UOM uom = E_UOM.mm)
            {
                Scalar = scalar;
                UOM = uom;
                return this;
            }

            public DistUOM Set(DistUOM d)
            {
                Scalar = d.Scalar;
                UOM = d.UOM;
                return this;
            }

            /// <summary>
            /// Converts into the unit that getKVuom returns for E_Key.uom, with mm passed as its
            /// second argument.
            /// </summary>
            public double ToDbl(clsDMS dms) { return UOMconvert(Scalar, UOM, dms.C.getKVuom(E_Key.uom, E_UOM.mm)); }

            public double ToDbl(E_UOM uom) { return UOMconvert(Scalar, UOM, uom); }

            /// <summary>
            /// Writes only the converted number at fixed width len through Util.dblToFixedLen, with
            /// no unit label; ToStrU and ToString(int) add the label.
            /// </summary>
            public string ToStr(E_UOM uom, int len = 8) { return Util.dblToFixedLen(UOMconvert(Scalar, UOM, uom), len, true, false); }

            /// <summary>
            /// Converts in place, so 2 mm followed by SetUOM(micron) becomes 2000 micron.
            /// </summary>
            public DistUOM SetUOM(E_UOM uom)
            {
                Scalar = UOMconvert(Scalar, UOM, uom);
                UOM = uom;
                return this;
            }

            public string ToStrU(int len = 8) { return Util.dblToFixedLen(Scalar, len, true, false) + " " + UOMenumStr(UOM); }

            public override string ToString() { return Scalar.ToString() + " " + UOMenumStr(UOM); }

            /// <summary>
            /// Labels the result with the target unit, so 1 inch shown in mm gives "25.4 mm".
            /// </summary>
            public string ToString(E_UOM uom) { return ToDbl(uom).ToString() + " " + UOMenumStr(uom); }

            public string ToString(int len) { return ToStr(UOM, len) + " " + UOMenumStr(UOM); }

            /// <summary>
            /// Both sides are compared in mm, so sorting works across mixed units: 1 inch (25.4 mm)
            /// sorts after 25000 µm (25 mm).
            /// </summary>
            public int CompareTo(DistUOM other) { return ToDbl(E_UOM.mm).CompareTo(other.ToDbl(E_UOM.mm)); }

            /// <summary>
            /// The result takes d1's unit: 1 mm + 500 µm gives 1.5 mm, while 500 µm + 1 mm gives
            /// 1500 µm.
            /// </summary>
            public static DistUOM operator +(DistUOM d1, DistUOM d2)
            {
                DistUOM distUOM = new DistUOM(d1);
                distUOM.Scalar += UOMconvert(d2.Scalar, d2.UOM, distUOM.UOM);
                return distUOM;
            }

            public static DistUOM operator -(DistUOM d1, DistUOM d2)
            {
                DistUOM distUOM = new DistUOM(d1);
                distUOM.Scalar -= UOMconvert(d2.Scalar, d2.UOM, distUOM.UOM);
                return distUOM;
            }

            /// <summary>
            /// Each comparison converts d2 into d1's unit and then compares the two doubles
            /// directly.
            /// </summary>
            public static bool operator >(DistUOM d1, DistUOM d2) { return d1.Scalar > UOMconvert(d2.Scalar, d2.UOM, d1.UOM); }

            public static bool operator <(DistUOM d1, DistUOM d2) { return d1.Scalar < UOMconvert(d2.Scalar, d2.UOM, d1.UOM); }

            public static bool operator >=(DistUOM d1, DistUOM d2) { return d1.Scalar >= UOMconvert(d2.Scalar, d2.UOM, d1.UOM); }

            public static bool operator <=(DistUOM d1, DistUOM d2) { return d1.Scalar <= UOMconvert(d2.Scalar, d2.UOM, d1.UOM); }

            /// <summary>
            /// Equality is an exact double comparison made after d2 is converted into d1's unit,
            /// with no tolerance.
            /// </summary>
            public static bool operator ==(DistUOM d1, DistUOM d2) { return d1.Scalar == UOMconvert(d2.Scalar, d2.UOM, d1.UOM); }

            public static bool operator !=(DistUOM d1, DistUOM d2) { return d1.Scalar != UOMconvert(d2.Scalar, d2.UOM, d1.UOM); }

            /// <summary>
            /// These overloads ignore the unit, so 2 inch &gt; 1.0 is true whatever unit the 1.0
            /// was meant in; only &gt; and &lt; are defined for doubles.
            /// </summary>
            public static bool operator >(DistUOM d1, double d2) { return d1.Scalar > d2; }

            public static bool operator <(DistUOM d1, double d2) { return d1.Scalar < d2; }

            public static bool operator >(double d1, DistUOM d2) { return d1 > d2.Scalar; }

            public static bool operator <(double d1, DistUOM d2) { return d1 < d2.Scalar; }

            /// <summary>
            /// Scaling keeps the unit of the DistUOM operand.
            /// </summary>
            public static DistUOM operator *(DistUOM d1, double d2) { return new DistUOM(d1.Scalar * d2, d1.UOM); }

            public static DistUOM operator *(double d1, DistUOM d2) { return new DistUOM(d1 * d2.Scalar, d2.UOM); }

            public static DistUOM operator /(DistUOM d1, double d2) { return new DistUOM(d1.Scalar / d2, d1.UOM); }

            /// <summary>
            /// The result carries d2's unit, so 10 / (2 mm) gives 5 mm.
            /// </summary>
            public static DistUOM operator /(double d1, DistUOM d2) { return new DistUOM(d1 / d2.Scalar, d2.UOM); }

            public override readonly bool Equals(object obj)
            {
                // Any object that is not a boxed DistUOM, including null, yields false; otherwise
                // the unit-converting == decides.
                DistUOM? distUOM = obj as DistUOM?;
                if (distUOM == null)
                {
                    return false;
                }
                DistUOM dd = (DistUOM)distUOM;
                return this == dd;
            }

            /// <summary>
            /// The hash is taken from the mm value, the same scale CompareTo uses.
            /// </summary>
            public override int GetHashCode() { return ToDbl(E_UOM.mm).GetHashCode(); }
        }

        /// <summary>
        /// Values below 0.5 mI are raised to that threshold. For example, 0.01 mm is about 0.394
        /// mI, so the result is 0.5 mI in mI, not in the caller's unit.
        /// </summary>
        public static DistUOM MinNoContact(DistUOM dist)
        {
            DistUOM thresh = new DistUOM(0.5, E_UOM.mI);
            return dist < thresh ? thresh : dist;
        }

        /// <summary>
        /// Returns the input unchanged when both units match. Otherwise it applies a fixed factor,
        /// e.g. 3 mm to mI is 3 / 0.0254 ≈ 118.11 and 2 inch to micron is 50800.
        /// </summary>
        public static double UOMconvert(double dist, E_UOM s_uom, E_UOM t_uom)
        {
            if (s_uom == t_uom) { return dist; }

            switch (s_uom)
            {
                case E_UOM.micron:
                    switch (t_uom)
                    {
                        case E_UOM.micron: return dist;
                        case E_UOM.mm: return dist / 1000;
                        case E_UOM.mI: return dist / 25.4;
                        case E_UOM.inch: return dist / 25400;
                    }
                    break;
                case E_UOM.mm:
                    switch (t_uom)
                    {
                        case E_UOM.micron: return dist * 1000;
                        case E_UOM.mm: return dist;
                        case E_UOM.mI: return dist / 0.0254;
                        case E_UOM.inch: return dist / 25.4;
                    }
                    break;
                case E_UOM.mI:
                    switch (t_uom)
                    {
                        case E_UOM.micron: return dist * 25.4;
                        case E_UOM.mm: return dist * 0.0254;
                        case E_UOM.mI: return dist;
                        case E_UOM.inch: return dist / 1000;
                    }
                    break;
                case E_UOM.inch:
                    switch (t_uom)
                    {
                        case E_UOM.micron: return dist * 25400;
                        case E_UOM.mm: return dist * 25.4;
                        case E_UOM.mI: return dist * 1000;
                        case E_UOM.inch: return dist;
                    }
                    break;
            }

            // Reached only for enum values outside the four named members, which convert to 0.
            return 0;
        }   // must have micron, mm, mI, inch combos

        /// <summary>
        /// Blank or null input gives 0 in defUOM. The scan accepts an optional sign, digits, one
        /// dot before any exponent, an exponent after a digit with its own optional sign, and
        /// commas after a digit as thousands separators, and it stops at the first other character.
        /// For example, "1,250.5 um" splits into "1,250.5" and "um", giving 1250.5 micron.
        /// </summary>
        public static DistUOM DistUOMstr(string strUOM, E_UOM defUOM)
        {
            DistUOM nDist = new DistUOM(0, defUOM);
            if (string.IsNullOrWhiteSpace(strUOM)) { return nDist; }

            var chars = strUOM.Trim();

            // 5.8.3.7 New Decimal Parse
            int i = 0;
            bool hasDigit = false;
            bool hasDot = false;
            bool hasExp = false;

            if (i < chars.Length && (chars[i] == '+' || chars[i] == '-')) i++;

            while (i < chars.Length)
            {
                char c = chars[i];

                if (char.IsDigit(c))
                {
                    hasDigit = true;
                    i++;
                    continue;
                }

                if (c == '.' && !hasDot && !hasExp)
                {
                    hasDot = true;
                    i++;
                    continue;
                }

                if ((c == 'e' || c == 'E') && hasDigit && !hasExp)
                {
                    hasExp = true;
                    i++;
                    if (i < chars.Length && (chars[i] == '+' || chars[i] == '-')) i++;
                    continue;
                }

                if ((c == ',') && hasDigit && !hasExp)
                {
                    // 5.8.3.7 Ignore Culture Specific Values
                    i++;
                    continue;
                }
                break;
            }

            // Text with no leading digits, such as "mm" or ".", gives 0 in defUOM.
            if (!hasDigit) { return nDist; }

            var strVal = chars.Substring(0, i).Trim();
            var strUOMval = chars.Substring(i).Trim();

            // The prefix can still fail to parse, for example "5e" with no exponent digits; the
            // scalar is then zeroed and the unit stays defUOM.
            if (!double.TryParse(strVal, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out nDist.Scalar))
            {
                nDist.Scalar = 0; //Reset Scalar
                return nDist;
            }

            // An empty tail such as in "-3e2" returns defUOM without a message, giving -300 in
            // that unit.
            nDist.UOM = UOMstrEnum(strUOMval, defUOM);
            return nDist;
        }

        public static DistUOM DistUOMstrOld(string strUOM, E_UOM defUOM)
        {
            // 5.8.3.0 outdated
            DistUOM nDist = new DistUOM(0, defUOM);

            // Checking if there is an alphabetical character present regardless of case
            System.Text.RegularExpressions.Regex re1 = new System.Text.RegularExpressions.Regex(@"[a-zA-Zµ]");
            // Text with no letter or µ is parsed whole with the current culture.
            if (!re1.IsMatch(strUOM)) { // 5.8.3.1 Only extract when there is a Char present
                double.TryParse(strUOM, out nDist.Scalar);
                return nDist; 
            }

            // 5.8.3.1 Converted to Regex Instead of Split
            System.Text.RegularExpressions.Regex rxs = new System.Text.RegularExpressions.Regex(@"[^a-zA-Zµ]");
            System.Text.RegularExpressions.Regex rxd = new System.Text.RegularExpressions.Regex(@"[^0-9.,]");

            // Letters and µ form the unit text and digits, dots and commas form the number, so a
            // minus sign is dropped: "-2 mm" gives 2 mm.
            string strThsUOM = rxs.Replace(strUOM, "");
            string strThsVal = rxd.Replace(strUOM, "").ToLower();

            nDist.UOM = UOMstrEnum(strThsUOM, defUOM);
            double.TryParse(strThsVal, out nDist.Scalar);

            return nDist;
        }

        /// <summary>
        /// Trim on a null string throws NullReferenceException. Suffix order matters: "minch" and
        /// the milli forms are tested before "inch", and "mi" before "in", so "minch" maps to mI,
        /// "uom: Inch" maps to inch, and "12mm" maps to mm.
        /// </summary>
        public static E_UOM UOMstrEnum(string strUOM, E_UOM defUOM = E_UOM.mm)
        {
            // 5.8.3.1 Merged - Convert Units of Measure from strings to Enums
            // defaults to defUOM if string is empty or does not match known UOM's
            string f = strUOM.Trim().ToLower();
            if (f == "") { return defUOM; }
            
            // 4.11.12 added to change from newUO string formants, stripping off first four characters
            if (f.StartsWith("uom:")) { f = f.Substring(4).Trim(); }

            if (f.EndsWith("mm")) { return E_UOM.mm; }
            if (f.EndsWith("micron")) { return E_UOM.micron; }
            if (f.EndsWith("um")) { return E_UOM.micron; }
            if (f.EndsWith("µm")) { return E_UOM.micron; }
            if (f.EndsWith("μm")) { return E_UOM.micron; }
            if (f.EndsWith("mi")) { return E_UOM.mI; }
            if (f.EndsWith("minch")) { return E_UOM.mI; }
            if (f.EndsWith("milliinch")) { return E_UOM.mI; }
            if (f.EndsWith("milli-inch")) { return E_UOM.mI; }
            if (f.EndsWith("milli inch")) { return E_UOM.mI; }
            if (f.EndsWith("inch")) { return E_UOM.inch; }
            if (f.EndsWith("in")) { return E_UOM.inch; }

            // Any unmatched non-empty text opens a modal message box before returning the default,
            // so this call needs the UI thread.
            System.Windows.Forms.MessageBox.Show("Unrecognized UOM string: " + strUOM + "\nUsing default: " + defUOM.ToString());
            return defUOM;
        }

        /// <summary>
        /// Values outside the four members get an empty label.
        /// </summary>
        public static string UOMenumStr(E_UOM uom)
        {
            switch (uom)
            {
                case E_UOM.micron: return "µm";
                case E_UOM.mm: return "mm";
                case E_UOM.mI: return "mI";
                case E_UOM.inch: return "in";
                default: return "";
            }
        }

        /// <summary>
        /// With no selection the default is returned; the cast expects items loaded by cmbLoad and
        /// throws InvalidCastException for items of any other type.
        /// </summary>
        public static clsUOM.E_UOM cmbRead(System.Windows.Forms.ComboBox cmb, clsUOM.E_UOM def = E_UOM.mm)
        {
            if (cmb.SelectedIndex < 0) { return def; }
            return (E_UOM)(cmb.SelectedItem);
        }

        /// <summary>
        /// DataSource must be set before SelectedItem so the default can be found among the items;
        /// DropDownList blocks typed text, so the selection is always an E_UOM.
        /// </summary>
        public static void cmbLoad(System.Windows.Forms.ComboBox cmb, clsUOM.E_UOM def = E_UOM.mm)
        {
            cmb.DataSource = Enum.GetValues(typeof(E_UOM));
            cmb.SelectedItem = def;
            cmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// Uses the unit-converting &lt;, so the winner keeps its own unit; on a tie d2 is
        /// returned.
        /// </summary>
        public static clsUOM.DistUOM Min(clsUOM.DistUOM d1, clsUOM.DistUOM d2)
        {
            return (d1 < d2 ? d1 : d2);
        }

        /// <summary>
        /// On a tie d2 is returned, as in Min.
        /// </summary>
        public static clsUOM.DistUOM Max(clsUOM.DistUOM d1, clsUOM.DistUOM d2)
        {
            return (d1 > d2 ? d1 : d2);
        }

    }
}
