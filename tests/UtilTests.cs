/*
 * Exercises the text parsers, unit conversions, calibration tables, control searches and timer
 * flags, asserting exact results for sample inputs and edge cases. Most facts run their body
 * through UI.Run and then drain UI.TakeMessages, so every warning a helper reports is checked for
 * its exact text. Dispose drains the message list again so that a warning one fact leaves behind
 * cannot break another fact's empty-message checks.
 */
using System.Data;
using SelleLin;
using static SelleLin.clsUOM;

namespace Tests;

/// <summary>Util, clsUOM, CalRange and clsUI_timers: the parsers and tables the jobs rest on.</summary>
public class UtilTests : IDisposable
{
    public void Dispose() => UI.TakeMessages();

    [Fact]
    public void TextToNumbersBoolsAndUnits()
    {
        UI.Run(() =>
        {
            // Suffixes scale the number, so 2.5k gives 2500, and surrounding spaces are ignored
            // before 3M gives 3e6.
            Assert.Equal(2500, Util.strToDbl("2.5k"));
            Assert.Equal(3e6, Util.strToDbl(" 3M "));
            // With bounds 0 and 10, the input 50 comes back as 10.
            Assert.Equal(10, Util.strToDbl("50", 0, 0, 10));
            // The out overload reports failure for a bare suffix or for blank text, and leaves the
            // default 7 in d, as the next assertion checks.
            Assert.False(Util.strToDbl(out double d, "K", 7));
            Assert.False(Util.strToDbl(out d, "   ", 7));
            Assert.Equal(7, d);
            // Integers go through the same suffix rules, so 1.5K gives 1500, and a fraction is
            // dropped, so 2.7 gives 2 and not 3; unparsable text returns the given default, -4.
            Assert.Equal(1500, Util.strToInt("1.5K"));
            Assert.Equal(2, Util.strToInt("2.7"));
            Assert.Equal(-4, Util.strToInt("x", -4));
            // Booleans accept T, false and any nonzero number such as 2; empty text falls back to
            // the default true.
            Assert.True(Util.strToBool("T"));
            Assert.False(Util.strToBool("false", true));
            Assert.True(Util.strToBool("2"));
            Assert.False(Util.strToBool(out bool b, "maybe", true));
            Assert.True(b);                                   // not a boolean: the default stays
            Assert.True(Util.strToBool("", true));
            // A number followed by a unit name gives that unit; a unit with no number fails but
            // still sets the UOM to inch.
            Assert.True(Util.strToUOM(out var u, "12.5 mm", E_UOM.mI));
            Assert.Equal(new DistUOM(12.5, E_UOM.mm), u);
            Assert.False(Util.strToUOM(out u, "in", E_UOM.mm));
            Assert.Equal(E_UOM.inch, u.UOM);

            // DistUOMstr drops thousands commas, accepts exponent notation, uses the given unit
            // when none is written, and returns zero in that unit for text that is not a number.
            Assert.Equal(new DistUOM(1234.5, E_UOM.inch), DistUOMstr("1,234.5 in", E_UOM.mm));
            Assert.Equal(new DistUOM(1000, E_UOM.micron), DistUOMstr("1e3 um", E_UOM.mm));
            Assert.Equal(new DistUOM(-2, E_UOM.mI), DistUOMstr("-2", E_UOM.mI));
            Assert.Equal(new DistUOM(0, E_UOM.mm), DistUOMstr("abc", E_UOM.mm));
            // Unit names match regardless of case and under several spellings, and text with a
            // leading label such as "uom: in" still resolves.
            Assert.Equal(new[] { E_UOM.mm, E_UOM.micron, E_UOM.micron, E_UOM.mI, E_UOM.mI, E_UOM.inch, E_UOM.inch },
                new[] { "MM", "micron", "µm", "mI", "milli-inch", "inch", "uom: in" }.Select(s => UOMstrEnum(s)).ToArray());
            // Empty text returns the supplied default without reporting anything.
            Assert.Equal(E_UOM.mI, UOMstrEnum("", E_UOM.mI));
            Assert.Empty(UI.TakeMessages());
            // An unknown name falls back to mm and reports exactly one message, which starts with
            // the unrecognized text.
            Assert.Equal(E_UOM.mm, UOMstrEnum("furlong"));
            Assert.StartsWith("Unrecognized UOM string: furlong", UI.TakeMessages().Single());
            // Every enum value must survive a round trip: the name UOMenumStr writes has to parse
            // back to the same value.
            foreach (E_UOM x in Enum.GetValues(typeof(E_UOM)))
                Assert.Equal(x, UOMstrEnum(UOMenumStr(x)));
        });
    }

    [Fact]
    public void LineSplitAndKeyLookupsWithChannels()
    {
        UI.Run(() =>
        {
            // Quoted fields keep their inner spaces, an empty pair of quotes gives an empty field,
            // and a run of two spaces adds no empty token.
            Assert.Equal(new[] { "set", "a b", "", "c" }, Util.lineSplit("set \"a b\" \"\"  c"));
            // An unterminated quote runs to the end of the line.
            Assert.Equal(new[] { "x", "open end" }, Util.lineSplit("x \"open end"));
            // After the command word, the list alternates keys and values, and the lookups below
            // search it by key name.
            var l = Util.lineSplit("getConfig gain 3 gain.2 4 avg 1.5K list \"1 x 3\" d \"2 in\"");
            // A key with no channel stands for channel 1, so gain and gain.1 both give 3, while
            // the missing gain.3 returns the supplied -1.
            Assert.Equal(3, Util.keyToValInt("gain", l));
            Assert.Equal(3, Util.keyToValInt("gain.1", l));
            Assert.Equal(4, Util.keyToValInt("gain.2", l));
            Assert.Equal(-1, Util.keyToValInt("gain.3", l, -1));
            // Values go through the number parsers, so 1.5K gives 1500, and the unparsable middle
            // item of "1 x 3" becomes 0.
            Assert.Equal(1500, Util.keyToValDbl("avg", l));
            Assert.Equal(new[] { 1, 0, 3 }, Util.keyToValIntA("list", l));
            // A quoted number and unit are parsed together as one distance.
            Assert.Equal(new DistUOM(2, E_UOM.inch), Util.keyToValUOM("d", l));
            // A missing key or an empty list gives an empty or zero result without a message.
            Assert.Equal("", Util.keyToValStr("none", l));
            Assert.Equal(0, Util.keyToValInt("gain", new List<string>()));
            Assert.Empty(UI.TakeMessages());
            // With the third argument true, a missing key is reported, and the message carries
            // keyToValInt and the key.
            Util.keyToValX("none", l, true);
            Assert.Equal(new[] { "key not found :keyToValInt:none" }, UI.TakeMessages());
            // A numeric suffix after the last dot becomes the channel; a non-numeric or empty
            // suffix leaves the whole name with channel 0.
            Assert.Equal(("Gain", 12), Util.ExtractChannel("Gain.12"));
            Assert.Equal(("a.b", 0), Util.ExtractChannel("a.b"));
            Assert.Equal(("G.", 0), Util.ExtractChannel("G."));
        });
    }

    [Fact]
    public void CalArraysClosestIndexAndFixedLength()
    {
        UI.Run(() =>
        {
            // Points are spread evenly from start to end inclusive, so 0 to 10 over 5 points steps
            // by 2.5; the fourth argument drops fractions, giving 2 and 7.
            Assert.Equal(new[] { 0, 2.5, 5, 7.5, 10 }, Util.calArray(0, 10, 5));
            Assert.Equal(new[] { 0.0, 2, 5, 7, 10 }, Util.calArray(0, 10, 5, true));
            // The fifth argument makes the spacing logarithmic, with the zero start becoming 1, so
            // 4 points up to 1000 multiply by 10 each step; rounding hides floating error.
            Assert.Equal(new[] { 1.0, 10, 100, 1000 }, Util.calArray(0, 1000, 4, false, true).Select(x => Math.Round(x, 9)));
            // The sixth argument leaves out the starting point, giving count-1 values, and a count
            // of 0 then gives an empty array.
            Assert.Equal(new[] { 2.5, 5, 7.5, 10 }, Util.calArray(0, 10, 5, false, false, true));
            Assert.Empty(Util.calArray(0, 10, 0, false, false, true));
            // A near series from 0 to 10 in 3 points is joined to a far series from 10 to 40 in 4
            // points, with the shared point 10 kept once: 0, 5, 10, 20, 30, 40.
            var nearFar = Util.calArrayUOM(new DistUOM(10, E_UOM.mI), 3, new DistUOM(40, E_UOM.mI), 4);
            Assert.Equal(new[] { 0.0, 5, 10, 20, 30, 40 }, nearFar.Select(x => x.ToDbl(E_UOM.mI)));
            // A near distance beyond the far one gives no points and a single message.
            Assert.Empty(Util.calArrayUOM(new DistUOM(50, E_UOM.mI), 3, new DistUOM(40, E_UOM.mI), 4));
            Assert.Equal(new[] { "check calibration table data" }, UI.TakeMessages());
            // With only a near distance, 2 points give 0 and 1.
            Assert.Equal(new[] { 0.0, 1 }, Util.calArrayUOM(new DistUOM(1, E_UOM.mI), 2).Select(x => x.Scalar));

            double[] v = { 1, 3, 3.5, 9 };
            // For target 3.2 in {1, 3, 3.5, 9}, close picks index 1 (3), up picks index 2 (3.5),
            // down picks index 1, and exact finds nothing and gives -1.
            Assert.Equal(new[] { 1, 2, 1, -1 }, new[] { Util.ROUNDING.close, Util.ROUNDING.up, Util.ROUNDING.down, Util.ROUNDING.exact }.Select(r => Util.SelectClosestIndex(v, 3.2, r)));
            // Rounding up past the last element also gives -1.
            Assert.Equal(-1, Util.SelectClosestIndex(v, 10, Util.ROUNDING.up));
            var dv = v.Select(x => new DistUOM(x, E_UOM.mm)).ToArray();
            // 3200 micron is 3.2 mm, so ArrayFind across units returns the same indexes as the
            // plain double search.
            var t = new DistUOM(3200, E_UOM.micron);
            Assert.Equal(new[] { 1, 2, 1, -1 }, new[] { Util.ROUNDING.close, Util.ROUNDING.up, Util.ROUNDING.down, Util.ROUNDING.exact }.Select(r => Util.ArrayFind(t, dv, r)));
            Assert.Equal(2, Util.ArrayFind(new DistUOM(3.5, E_UOM.mm), dv, Util.ROUNDING.exact));

            // Values too wide for the field saturate: 12345 in 4 characters becomes " 999", or
            // "-999" for a negative; with both flags true the full 12345 is returned.
            Assert.Equal(" 999", Util.dblToFixedLen(12345, 4));
            Assert.Equal("-999", Util.dblToFixedLen(-12345, 4));
            Assert.Equal("12345", Util.dblToFixedLen(12345, 4, true, true));
            // Width 7 leaves room for four decimals of 1.23456, while 12.3 in width 4 gives only
            // "12".
            Assert.Equal(1.2346.ToString("F4"), Util.dblToFixedLen(1.23456, 7));
            Assert.Equal("12", Util.dblToFixedLen(12.3, 4));
            // SubArray takes count items from the start index; a start past the end gives an empty
            // array and one message.
            Assert.Equal(new[] { 2, 3 }, Util.SubArray(new[] { 1, 2, 3, 4 }, 1, 2));
            Assert.Empty(Util.SubArray(new[] { 1 }, 2));
            Assert.Equal(new[] { "start index out of bounds" }, UI.TakeMessages());
        });
    }

    [Fact]
    public void BinaryTableAndComparisonHelpers()
    {
        UI.Run(() =>
        {
            // Bytes are read little-endian: two by default give 0x0201, three give 197121 (1 +
            // 2*256 + 3*65536), and four match BitConverter.ToInt32.
            byte[] b = { 1, 2, 3, 0xff };
            Assert.Equal(1, Util.binToInt(b, 0, 1));
            Assert.Equal(0x0201, Util.binToInt(b));
            Assert.Equal(197121, Util.binToInt(b, 0, 3));
            Assert.Equal(BitConverter.ToInt32(b, 0), Util.binToInt(b, 0, 4));
            // Two bytes from index 3 would run past the end, so the result is 0 with a length
            // message; binToDbl likewise needs a full four-byte float.
            Assert.Equal(0, Util.binToInt(b, 3, 2));
            Assert.Equal(2.5, Util.binToDbl(BitConverter.GetBytes(2.5f)));
            Assert.Equal(0, Util.binToDbl(b, 1));
            Assert.Equal(new[] { "binToInt: byte array length invalid", "binToDbl: byte array length invalid" }, UI.TakeMessages());

            // Lines split on \n or \r\n and cells on a space or a tab; the double space in "1  2"
            // makes an empty middle cell in row 1.
            DataTable dt = Util.StrToDataTable("a b\tc\n1  2\r\n");
            Assert.Equal(3, dt.Columns.Count);
            Assert.Equal(new object[] { "1", "", "2" }, dt.Rows[1].ItemArray);

            Assert.False(Util.CompApprox(2, 1, 60));              // 100% of v2
            // 101 against 100 passes with the default tolerance.
            Assert.True(Util.CompApprox(101, 100));
            Assert.True(Util.CompApprox(0.5, 0, 100));            // v2 0: against |v1|
            // FloatEqual compares relative to magnitude, so values 500 apart near 1e9 count as
            // equal, and NaN never equals itself.
            Assert.True(Util.FloatEqual(1e9, 1e9 + 500));
            Assert.False(Util.FloatEqual(double.NaN, double.NaN));
            Assert.Equal(-1, Util.InRange(2.0, 3.0, 1.0));
            Assert.True(Util.InRange<double>(2.0, 3.0, 1.0));
            // Coerce clamps 9 into 0..5.
            Assert.Equal(5, Util.Coerce(9, 0, 5));

            // An unknown property name gives empty text and one message; a known one returns its
            // value as a string.
            Assert.Equal("", Util.strToProperty(new Button(), "NoSuch"));
            Assert.Equal(new[] { "strToProperty(NoSuch):property not found" }, UI.TakeMessages());
            Assert.Equal("hi", Util.strToProperty(new Button { Text = "hi" }, "Text"));
            // allProperties yields name and value pairs, so the Name that was set appears with its
            // value.
            Assert.Contains(Util.allProperties(new clsComConnect { Name = "n" }), p => p.name == "Name" && (string)p.value == "n");
            // RSSI bands: -60 is green, -69 is still yellow and -70 is already red.
            Assert.Equal(Util.Colors.Green, Util.RSSItoColor(-60));
            Assert.Equal(Util.Colors.Yellow, Util.RSSItoColor(-69));
            Assert.Equal(Util.Colors.Red, Util.RSSItoColor(-70));
            Assert.Equal("ab", Util.strCln(" a\u0001b ", 10));
            Assert.Equal("", Util.strCln("   ", 10));
        });
    }

    [Fact]
    public void ControlSearchAndNameToKey()
    {
        UI.Run(() =>
        {
            // The tab page and layout panel nest controls, so the searches must reach into
            // containers to find them.
            var form = new Form();
            var tabs = new TabControl();
            var page = new TabPage { Name = "tabA" };
            tabs.TabPages.Add(page);
            var grid = new TableLayoutPanel { Name = "tbl" };
            page.Controls.Add(grid);
            grid.Controls.Add(new Label { Name = "lbl_K_signal_2" });
            page.Controls.Add(new TextBox { Name = "txt_K_gain" });
            form.Controls.Add(tabs);
            form.Controls.Add(new TextBox { Name = "txtB" });
            form.Controls.Add(new TextBox { Name = "txtA" });
            form.Controls.Add(new Label { Name = "lbl_K_gainMax" });
            // Matching is by name prefix at any depth, and the result is not in the order of
            // adding: txtB went in before txtA.
            Assert.Equal(new[] { "txt_K_gain", "txtA", "txtB" }, Util.FindControls(form, "txt").Select(c => c.Name));
            // The prefix and suffix are joined into one name; when nothing matches, the result is
            // null.
            Assert.Equal("txtA", Util.FindCntr(form, "txt", "A").Name);
            Assert.Null(Util.FindCntr(form, "none", ""));
            // Controls match when the text after _K_ starts with one of the keys, so gainMax
            // counts for gain; with false, only lbl_K_gainMax, which sits directly on the form, is
            // returned.
            Assert.Equal(new[] { "lbl_K_gainMax", "lbl_K_signal_2", "txt_K_gain" }, Util.FindKeyControls(form, new[] { "gain", "signal" }).Select(c => c.Name));
            Assert.Equal(new[] { "lbl_K_gainMax" }, Util.FindKeyControls(form, new[] { "gain" }, false).Select(c => c.Name));
            // The text after _K_ has its underscores turned into dots, and a trailing number is
            // split off as the channel, so signal_2 gives signal.2, base signal and channel 2; a
            // name without _K_ gives empty strings.
            Assert.Equal(("signal.2", "signal", 2), Util.CntrNameToKey("lbl_K_signal_2"));
            Assert.Equal(("gain", "gain", 0), Util.CntrNameToKey("txt_K_gain"));
            Assert.Equal(("Rc.Gain", "Rc.Gain", 0), Util.CntrNameToKey("txt_K_Rc_Gain"));
            Assert.Equal(("", "", 0), Util.CntrNameToKey("txtPlain"));
            form.Dispose();
        });
    }

    [Fact]
    public void UnitConversionsAndDistanceOperators()
    {
        // The asserts chain one ratio: 1 inch is 25.4 mm, 25400 micron and, from the assert two
        // lines down, 1000 mI, so 2 mm is 2 / 25.4 * 1000 = 78.74015748 mI.
        Assert.Equal(78.74015748, UOMconvert(2, E_UOM.mm, E_UOM.mI), 6);
        Assert.Equal(25400, UOMconvert(1, E_UOM.inch, E_UOM.micron), 6);
        Assert.Equal(0.001, UOMconvert(1, E_UOM.mI, E_UOM.inch), 9);
        Assert.Equal(1, UOMconvert(1000, E_UOM.micron, E_UOM.mm), 9);
        var a = new DistUOM(1, E_UOM.inch);
        var b = new DistUOM(25.4, E_UOM.mm);
        // Equality and ordering convert units before comparing, so 1 inch equals 25.4 mm;
        // arithmetic keeps the left operand's unit, so a + b is 2 inch and b - a is in mm.
        Assert.True(a == b);
        Assert.Equal(new DistUOM(2, E_UOM.inch), a + b);
        Assert.Equal(E_UOM.mm, (b - a).UOM);
        Assert.True(new DistUOM(1, E_UOM.mm) < a);
        Assert.True(a >= b && a <= b);
        Assert.Equal(new DistUOM(3, E_UOM.inch), a * 3);
        Assert.Equal(new DistUOM(0.5, E_UOM.mm), new DistUOM(1, E_UOM.mm) / 2);
        Assert.Equal(-1, new DistUOM(1, E_UOM.mm).CompareTo(new DistUOM(1, E_UOM.mI).SetUOM(E_UOM.inch) * 1000));
        // MinNoContact raises a tiny distance such as 1 micron to 0.5 mI and leaves 1 mm
        // unchanged.
        Assert.Equal(new DistUOM(0.5, E_UOM.mI), MinNoContact(new DistUOM(1, E_UOM.micron)));
        Assert.Equal(new DistUOM(1, E_UOM.mm), MinNoContact(new DistUOM(1, E_UOM.mm)));
        // Min and Max return one of their arguments, with its own unit.
        Assert.Equal(b, Min(a, b));
        Assert.Equal(E_UOM.inch, Max(a, new DistUOM(1, E_UOM.mm)).UOM);
        // ToString prints the scalar and the unit name; the overload with a number passes it on to
        // ToStr.
        Assert.Equal("2 mm", new DistUOM(2, E_UOM.mm).ToString());
        Assert.Equal(new DistUOM(2, E_UOM.mm).ToStr(E_UOM.mm, 8) + " mm", new DistUOM(2, E_UOM.mm).ToString(8));
    }

    [Fact]
    public void UomCombo_CalRangeModels_AndTicks()
    {
        UI.Run(async () =>
        {
            var form = new Form();
            var cmb = new ComboBox();
            form.Controls.Add(cmb);
            form.Show();
            // cmbLoad fills the combo and selects the given unit; reading an empty combo returns
            // the supplied default.
            cmbLoad(cmb, E_UOM.mI);
            Assert.Equal(E_UOM.mI, clsUOM.cmbRead(cmb));
            Assert.Equal(E_UOM.inch, clsUOM.cmbRead(new ComboBox(), E_UOM.inch));
            // All models in ModelA are listed and RC19 is preselected.
            CalRange.cmbLoad(cmb = new ComboBox());
            Assert.Equal("RC19", cmb.SelectedItem.ToString());
            Assert.Equal(CalRange.ModelA.Length, cmb.Items.Count);
            Assert.Equal(new DistUOM(1000, E_UOM.mI), CalRange.getCalTblDist("RC225"));
            Assert.Equal(new DistUOM(30, E_UOM.mI), CalRange.getCalTblDist("RC19"));
            // Model names are case-sensitive, so rc19 gives a zero distance.
            Assert.Equal(0, CalRange.getCalTblDist("rc19").Scalar);
            var rc19 = CalRange.getCalTbl("RC19");
            // The RC19 table runs from 0 to 30 mI in 61 points, a step of 0.5.
            Assert.Equal(61, rc19.Length);
            Assert.Equal(0.5, rc19[1].Scalar, 9);
            // D6 holds 51 near points ending at 10 plus 39 far points reaching 40, unlike
            // calArrayUOM, which keeps the shared point once.
            var d6 = CalRange.getCalTbl("D6");
            Assert.Equal(51 + 39, d6.Length);
            Assert.Equal(10, d6[50].Scalar);
            Assert.Equal(40, d6.Last().Scalar);
            Assert.Equal(10, d6[51].Scalar, 9);                   // the far series starts again at near
            Assert.Empty(CalRange.getCalTbl("none"));
            form.Close();

            // Both flags start false; after about 200 ms the 5 Hz flag is set, reading it clears
            // it, and the 1 Hz flag is still false.
            var ticks = new clsUI_timers();
            Assert.False(ticks.get5Hz());
            Assert.False(ticks.get1Hz());
            await Task.Delay(220);
            Assert.True(ticks.get5Hz());
            Assert.False(ticks.get5Hz());
            Assert.False(ticks.get1Hz());
        });
    }
}
