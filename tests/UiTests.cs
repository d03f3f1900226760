/*
 * Builds controls on a shown form and checks the SelleLin helpers other programs use. clsUIlink
 * binds controls whose names hold _K_ to settings and readings. The X_ extension methods keep
 * per-control state in a tag made on first use. The tests also cover the calibration grid and the
 * custom progress and track bars. Fixtures.Dms supplies device data, and painting is checked on
 * pixels copied from the screen.
 */
using SelleLin;
using static SelleLin.clsDMS;
using static SelleLin.clsUOM;

namespace Tests;

/// <summary>SelleLin's parts for other programs' forms: UI links, grids, tag helpers, custom
/// controls, each on a shown form as a program has them.</summary>
public class UiTests : IDisposable
{
    Form form = null!;

    /// <summary>
    /// The form is shown so that controls get handles and paint. xUnit makes a new instance, and so
    /// a new form, for each test.
    /// </summary>
    public UiTests() => UI.Run(() => { form = new Form { Size = new Size(600, 400) }; form.Show(); });

    public void Dispose()
    {
        UI.Run(() => form.Close());
        UI.TakeMessages();
    }

    /// <summary>
    /// Adds the control to the form unless a parent is given, and returns it so creating and
    /// placing fit in one expression.
    /// </summary>
    T Add<T>(T c, Control? parent = null) where T : Control
    {
        (parent ?? form).Controls.Add(c);
        return c;
    }

    [Fact]
    public void UiLink_InitFillsControls_UpdateShowsReadingsAndBlanksTheRest()
    {
        UI.Run(() =>
        {
            var panel = Add(new Panel { Name = "pnl" });
            var global = Add(new Panel { Name = "glb" });
            var signal = Add(new Label { Name = "lbl_K_signal" }, panel);
            var dist2 = Add(new Label { Name = "lbl_K_distnC_2" }, panel);
            var temp = Add(new Label { Name = "lbl_K_temp" }, panel);
            var bar = Add(new ProgressBarX1 { Name = "prb_K_snr" }, panel);
            var avg = Add(new ComboBox { Name = "cmb_K_avg" }, panel);
            var uom = Add(new ComboBox { Name = "cmb_K_uom" }, panel);
            var cal = Add(new ComboBox { Name = "cmb_K_calTable" }, panel);
            var gain2 = Add(new NumericUpDown { Name = "nud_K_gain_2", Maximum = 12 }, panel);
            var serial = Add(new TextBox { Name = "txt_K_serial" }, panel);
            var fw = Add(new TextBox { Name = "txt_K_fwVer" }, panel);
            var avail = Add(new TextBox { Name = "txt_K_calTableAvail" }, panel);
            var rc = Add(new TextBox { Name = "txt_K_RCflag" }, panel);
            var power = Add(new TextBox { Name = "txt_K_opticPwr", Text = "old" }, panel);
            var setTemp = Add(new NumericUpDown { Name = "nud_K_setTemp" }, panel);
            var hw = Add(new TextBox { Name = "txt_K_HWstr" }, global);
            Add(new Label { Name = "lblPlain" }, panel);

            var dms = Fixtures.Dms();
            dms.C.listToConfig(Util.lineSplit("setTemp 30"));
            var link = new clsUIlink();
            // init links every control whose name holds _K_: the 14 in the panel plus txt_K_HWstr
            // in the global panel make 15. lblPlain is left out.
            Assert.Equal(15, link.init(panel, global, dms));
            // Combos are filled from the configuration and set to its current values. The nud with
            // the _2 suffix takes channel 2's gain, and the global box shows HWstr.
            Assert.Equal(3, avg.Items.Count);
            Assert.Equal(1, ((clsConfigDMS.clsCmbAvg)avg.SelectedItem).avg);
            Assert.Equal(E_UOM.mm, uom.SelectedItem);
            Assert.Equal(3, cal.Items.Count);
            Assert.Equal(1, cal.SelectedIndex);
            Assert.Equal(4, gain2.Value);
            Assert.Equal("1234", serial.Text);
            Assert.Equal("2.1", fw.Text);
            Assert.Equal("1 2", avail.Text);
            Assert.Equal("true", rc.Text);
            Assert.Equal("a b", hw.Text);
            Assert.Equal("old", power.Text);                  // not read: left for updateUI

            // chA[0] feeds controls without a channel suffix, and chA[1] feeds the _2 suffix, so
            // channel numbers in names start at 1.
            var t = new clsT { temp = 21.46 };
            t.chA[0].signal = 0.5;
            t.chA[0].snr = 150;
            t.chA[1].distnC = new DistUOM(7.5, E_UOM.mm);
            dms.Tui = t;
            gain2.Value = 6;
            // updateUI returns 0 here. Signal shows six decimals, and temperature one, so 21.46
            // becomes "21.5".
            Assert.Equal(0, link.updateUI(dms));
            Assert.Equal("0.500000", signal.Text);
            Assert.Equal(new DistUOM(7.5, E_UOM.mm).ToStr(E_UOM.mm, 8), dist2.Text);
            Assert.Equal("21.5", temp.Text);
            Assert.Equal(100, bar.Value);                     // 150 clamped to the bar's range
            Assert.True(signal.Enabled && avg.Enabled && cal.Enabled && uom.Enabled);
            Assert.Equal(6, dms.C.getKVI(E_Key.gain, 2));     // the spinner writes its value
            // opticPwr has no reading, so its box is disabled and its "old" text is emptied.
            Assert.False(power.Enabled);
            Assert.Equal("", power.Text);
            Assert.True(setTemp.Enabled);                     // a writable setting keeps its loaded value
            Assert.Equal(30, setTemp.Value);
            Assert.False(serial.Enabled);                     // read-only settings are blanked too
            Assert.Equal(0, link.updateFontSize(panel));
        });
    }

    [Fact]
    public void DataGrid_ShowsCalTables_EditFlagsAndRowDelete()
    {
        UI.Run(() =>
        {
            var dgv = Add(new DataGridView { Size = new Size(300, 200) });
            // The tag is made on the first call and returned again after that. Making it gives the
            // grid read-only Distance, Signal and SNR columns.
            var g = dgv.X_getTagDGV();
            Assert.Same(g, dgv.X_getTagDGV());
            Assert.True(dgv.ReadOnly);
            Assert.Equal(new[] { "Distance", "Signal", "SNR" }, dgv.Columns.Cast<DataGridViewColumn>().Select(c => c.Name));
            var dms = Fixtures.Dms();
            var cmb = new ComboBox();
            // dispCal returns the tag itself. With no combo selection, it shows the configured
            // slot's three points and makes the grid editable with row deletion.
            Assert.Same(g, g.dispCal(cmb, dms));              // nothing selected: configured slot
            Assert.Equal(3, g.CT.Pnts.Count);
            Assert.Equal(3, dgv.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
            Assert.False(dgv.ReadOnly);
            Assert.True(dgv.AllowUserToDeleteRows);
            // The third point shows as 20.0 in the configured unit, mm.
            Assert.Equal(20.0, dgv.Rows[2].Cells["Distance"].Value);
            dms.CalTablesToComboBox(cmb);
            cmb.SelectedIndex = 0;                            // an empty slot
            // An empty slot clears the points and sets the grid back to read-only.
            g.dispCal(cmb, dms, 1, false);
            Assert.Empty(g.CT.Pnts);
            Assert.True(dgv.ReadOnly);
            var copy = dms.dCalTablesA[0][2];
            copy.Channel = 2;
            // Shown in mI, the 20 mm point becomes 20 / 0.0254, about 787.4016; point 0 stays 0.
            g.dispCal(copy, E_UOM.mI);
            Assert.Equal(2, g.CT.Channel);                    // the grid's copy keeps the channel
            Assert.Equal(20 / 0.0254, (double)dgv.Rows[2].Cells["Distance"].Value, 6);

            g.UImodChanged = false;
            dgv.ClearSelection();
            // With no cell selected, DeleteRow removes nothing and leaves UImodChanged false.
            g.DeleteRow(dgv);
            Assert.False(g.UImodChanged);
            dgv.Rows[1].Cells[0].Selected = true;
            // Deleting through a selected cell removes its row from both the grid and CT.Dt, and
            // sets UImodChanged.
            g.DeleteRow(dgv);
            Assert.True(g.UImodChanged);
            var left = new[] { 0, 20 / 0.0254 };                // the selected point (10 mm) is gone
            Assert.Equal(left, dgv.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => (double)r.Cells["Distance"].Value));
            Assert.Equal(left, g.CT.Dt.Rows.Cast<System.Data.DataRow>().Select(r => (double)r["Distance"]));
            // A table with no points leaves the grid empty.
            g.dispCal(new clsCalTable { Slot = 1, Descr = "two points" }, E_UOM.mm);
            Assert.Empty(g.CT.Pnts);
        });
    }

    [Fact]
    public void ButtonTags_StartCancelCycle_TextPlusAndFlash()
    {
        UI.Run(async () =>
        {
            var btn = Add(new Button { Text = "Scan", BackColor = Color.White });
            // The first X_InProg returns false, marks the button in progress and turns it yellow.
            Assert.False(btn.X_InProg());
            Assert.Equal(Util.Colors.Yellow, btn.BackColor);
            Assert.False(btn.X_Canceled());
            Assert.True(btn.X_InProg());                      // second press: cancel
            // Passing false reports the cancel without clearing it. The plain call then returns
            // true once and clears it.
            Assert.True(btn.X_Canceled(false));
            Assert.True(btn.X_Canceled());
            Assert.False(btn.X_Canceled());
            // X_TextPlus appends to the original text in brackets and replaces the previous
            // addition, so only "(4/10)" remains.
            btn.X_TextPlus("3/10");
            btn.X_TextPlus("4/10");
            Assert.Equal("Scan (4/10)", btn.Text);
            // X_Reset restores the text and colour the button had when its tag was made, and ends
            // the in-progress state.
            btn.X_Reset();
            Assert.Equal("Scan", btn.Text);
            Assert.Equal(Color.White, btn.BackColor);
            Assert.False(btn.X_InProg());

            btn.X_Reset();
            // With Flash set, a click turns the button green and records the click, and about 600
            // ms later the colour is white again. X_Clicked returns the recorded click once, then
            // clears it.
            btn.X_getTagBtn().Flash = true;
            btn.PerformClick();
            Assert.Equal(Util.Colors.Green, btn.BackColor);
            Assert.True(btn.X_Clicked());
            Assert.False(btn.X_Clicked());
            await Task.Delay(600);
            Assert.Equal(Color.White, btn.BackColor);
            btn.X_TextFast("fast");
            Assert.Equal("fast", btn.Text);
            var lbl = Add(new Label());
            // With true, X_TextFastCharging writes the value with a plus sign.
            lbl.X_TextFastCharging(80, true);
            Assert.Equal("+80", lbl.Text);
            Assert.Equal(Util.dblToFixedLen(1.5, 8), 1.5.X_toStr());
        });
    }

    [Fact]
    public void TabTags_HideShowOnlyKeepOrder()
    {
        UI.Run(() =>
        {
            var tc = Add(new TabControl());
            foreach (var n in new[] { "A", "B", "xC" })
                tc.TabPages.Add(new TabPage(n) { Name = "tab" + n });
            string Pages() => string.Join(",", tc.TabPages.Cast<TabPage>().Select(p => p.Text));
            // X_tabStatus hides page B and returns the page's new state, false. Hidden pages are
            // taken out of TabPages.
            Assert.False(tc.X_tabStatus("B", false));
            Assert.Equal("A,xC", Pages());
            Assert.Equal(2, tc.X_findPageIndex("xC"));          // its snapshot index, while B is hidden
            Assert.Equal("xC", tc.SelectedTab.Text);
            // Pages are found by text or by name, so "tabB" brings B back in its old place.
            Assert.True(tc.X_tabStatus("tabB", true));
            Assert.Equal("A,B,xC", Pages());
            // X_tabOnlyEnable takes out every page but xC.
            Assert.True(tc.X_tabOnlyEnable("xC"));
            Assert.Equal("xC", Pages());
            // Without the bool, X_tabStatus only reports.
            Assert.False(tc.X_tabStatus("A"));                  // the only-page choice is kept
            // With "x", X_tabAllEnable shows every page except xC, keeping the order A, B.
            Assert.True(tc.X_tabAllEnable("x"));
            Assert.Equal("A,B", Pages());
            tc.X_tabAllEnable();
            Assert.Equal(1, tc.X_findPageIndex("B"));
            // X_tabSelected matches "b" regardless of case.
            Assert.True(tc.X_tabSelected("b"));
            Assert.False(tc.X_tabSelected("A"));
            var box = new TextBox();
            tc.TabPages[0].Controls.Add(box);
            // X_pageControlsEnable disables the controls on the named page.
            tc.X_pageControlsEnable("A", false);
            Assert.False(box.Enabled);
            // An unknown name gives -1 and a "tab name not found" message.
            Assert.Equal(-1, tc.X_findPageIndex("none"));
            Assert.Equal(new[] { "tab name not found:none" }, UI.TakeMessages());
        });
    }

    [Fact]
    public void CheckAndComboTags()
    {
        UI.Run(() =>
        {
            var chk = Add(new CheckBox { Text = "Run" });
            // X_Reset(true) turns the check box into a toggle button, checked and green.
            chk.X_Reset(true);
            Assert.Equal(Appearance.Button, chk.Appearance);
            Assert.Equal(Util.Colors.Green, chk.BackColor);
            // X_getValChanged returns true once after a change, then false. Passing false reports
            // without clearing.
            Assert.True(chk.X_getValChanged());
            Assert.False(chk.X_getValChanged());
            // TextOff is the text shown while unchecked, with a red background.
            chk.X_getTagChk().TextOff = "Stopped";
            chk.Checked = false;
            Assert.Equal(Util.Colors.Red, chk.BackColor);
            Assert.Equal("Stopped", chk.Text);
            Assert.True(chk.X_getValChanged(false));

            var cmb = Add(new ComboBox { Location = new Point(5, 50) });
            cmb.Items.AddRange(new object[] { "10", "20.5", "x", "40" });
            // The first X_Changed reports true, and later calls report false until the selection
            // changes.
            Assert.True(cmb.X_Changed());
            Assert.False(cmb.X_Changed());
            // X_IntToIndex(40) selects "40" at index 3 and counts as a change. 30 matches no item,
            // so it returns -1. With ROUNDING.down it selects index 1, "20.5", which X_ToDouble
            // then reads.
            Assert.Equal(3, cmb.X_IntToIndex(40));
            Assert.True(cmb.X_Changed());
            Assert.Equal(-1, cmb.X_IntToIndex(30));
            Assert.Equal(1, cmb.X_IntToIndex(30, Util.ROUNDING.down));
            Assert.Equal(20.5, cmb.X_ToDouble());
            // X_ToIntA gives 0 for both "20.5" and "x", and keeps only the whole numbers.
            Assert.Equal(new[] { 10, 0, 0, 40 }, cmb.X_ToIntA());
            // X_setIfFound selects a matching item and returns its index. With no match it returns
            // -1 and keeps the selection, so X_ToInt then reads "x" as 0.
            Assert.Equal(2, cmb.X_setIfFound("x"));
            Assert.Equal(-1, cmb.X_setIfFound("y"));
            Assert.Equal(2, cmb.SelectedIndex);
            Assert.Equal(0, cmb.X_ToInt());
            // Disabling lays a read-only TextBox showing the selected text over the combo on the
            // form. A second call adds no second cover, and enabling removes and disposes it.
            cmb.X_enabled(false);
            var cover = form.Controls.OfType<TextBox>().Single();
            Assert.True(cover.ReadOnly);
            Assert.Equal("x", cover.Text);
            cmb.X_enabled(false);                             // twice: one cover, disposed once enabled
            Assert.Single(form.Controls.OfType<TextBox>());
            cmb.X_enabled(true);
            Assert.Empty(form.Controls.OfType<TextBox>());
            Assert.True(cover.IsDisposed);

            var dms = Fixtures.Dms();
            var avg = new ComboBox();
            // Each X_setCmb call writes the combo's choice into the configuration; the first cal
            // entry maps to slot 1. Empty combos write nothing and return -1 or null, so ccdKVwr
            // holds three writes.
            dms.C.cmbAvgLoad(avg);
            avg.SelectedIndex = 2;
            Assert.Equal(2, avg.X_setCmbAvg(dms.C));
            var cals = new ComboBox();
            dms.CalTablesToComboBox(cals);
            cals.SelectedIndex = 0;
            Assert.Equal(1, cals.X_setCmbCals(dms.C, 1));
            var uom = new ComboBox();
            uom.Items.Add(E_UOM.mI);
            uom.SelectedIndex = 0;
            Assert.Equal(E_UOM.mI, uom.X_setCmbUOM(dms.C));
            Assert.Equal(-1, new ComboBox().X_setCmbAvg(dms.C));
            Assert.Null(new ComboBox().X_setCmbUOM(dms.C));
            Assert.Equal((2, 1, E_UOM.mI), (dms.C.getKVI(E_Key.avg), dms.C.getKVI(E_Key.calTable, 1), dms.C.getKVuom()));
            Assert.Equal(3, dms.C.ccdKVwr.Count);
            var coms = new ComboBox();
            var cc = new clsComConnect { Name = "COM: a" };
            coms.Items.Add(cc);
            // X_comConnectToCmb selects the given entry, and null clears the selection.
            coms.X_comConnectToCmb(cc);
            Assert.Equal(0, coms.SelectedIndex);
            coms.X_comConnectToCmb(null);
            Assert.Equal(-1, coms.SelectedIndex);
        });
    }

    [Fact]
    public void LabelResetButton_ConfirmsWithinTwoSeconds()
    {
        UI.Run(async () =>
        {
            var lbl = Add(new Label { Text = "12.5", BackColor = Color.White });
            // BtnAvail lets a click on the label show a Reset button. The tag is made at this
            // call, so "12.5" and white are what X_Reset later returns to.
            lbl.X_getTagLbl().BtnAvail = true;
            lbl.BackColor = Color.Red;
            lbl.X_Txt("13");
            UI.Call(lbl, "OnClick", EventArgs.Empty);
            var reset = form.Controls.OfType<Button>().Single(b => b.Text == "Reset");
            // Pressing Reset is not reported at once. After 2 s the button is removed and the
            // press is reported once.
            reset.PerformClick();
            Assert.False(lbl.X_getLblBtnClicked());           // confirmed when the 2 s are up
            await Task.Delay(2200);
            Assert.Empty(form.Controls.OfType<Button>());
            Assert.True(lbl.X_getLblBtnClicked());
            Assert.False(lbl.X_getLblBtnClicked());
            lbl.X_Reset();
            Assert.Equal(("12.5", Color.White), (lbl.Text, lbl.BackColor));
        });
    }

    [Fact]
    public void TextProgressTrackTags()
    {
        UI.Run(() =>
        {
            var txt = Add(new TextBox { Text = "abc" });
            // With "abc", X_toInt falls back to 5 and, with the last argument true, writes "5"
            // back. 99 is clamped to the maximum 10 without a message.
            Assert.Equal(5, txt.X_toInt("bad number", 5, 0, 10, true));
            Assert.Equal("5", txt.Text);
            txt.Text = "99";
            Assert.Equal(10, txt.X_toInt("bad number", 5, 0, 10));
            txt.Text = "1.23456";
            // X_toDbl returns the full value but rewrites the text with three decimals.
            Assert.Equal(1.23456, txt.X_toDbl("bad", 0, 0, 5, true));
            Assert.Equal("1.235", txt.Text);
            txt.Text = "2 in";
            // "2 in" parses as 2 inches. "x" gives scalar 0 with an unrecognized-unit message, and
            // an empty box gives the default DistUOM with the caller's message.
            Assert.Equal(new DistUOM(2, E_UOM.inch), txt.X_to_dUOM("bad unit"));
            txt.Text = "x";
            Assert.Equal(0, txt.X_to_dUOM("bad unit").Scalar);
            txt.Text = "";
            Assert.Equal(new DistUOM(), txt.X_to_dUOM("bad unit"));
            Assert.Equal(new[] { "bad number", "Unrecognized UOM string: x\nUsing default: mI", "bad unit" }, UI.TakeMessages());
            // X_setBval stores a flag in the tag, and X_getBval reads it back.
            txt.X_setBval(true);
            Assert.True(txt.X_getBval());
            txt.BackColor = Color.Red;
            // X_Reset restores the back colour captured when the tag was first made.
            txt.X_Reset();
            Assert.NotEqual(Color.Red, txt.BackColor);        // back to the colour at the first tag call

            var prb = Add(new ProgressBar());
            var cap = Add(new Label());
            // The caption shows prefix, value and suffix, and follows X_updateVal.
            prb.X_getTagPrb(cap, "Step ", " %");
            Assert.Equal("Step 0 %", cap.Text);
            prb.X_updateVal(40);
            Assert.Equal("Step 40 %", cap.Text);

            var nud = Add(new NumericUpDown { Minimum = 0, Maximum = 50, Value = 7 });
            var trb = Add(new TrackBar());
            // The track bar takes the nud's range and value. After that, the two stay in step both
            // ways, for Value and for Enabled.
            trb.X_getTagTrb(nud);
            Assert.Equal((0, 50, 7), (trb.Minimum, trb.Maximum, trb.Value));
            trb.Value = 20;
            Assert.Equal(20, nud.Value);
            nud.Value = 33;
            Assert.Equal(33, trb.Value);
            nud.Enabled = false;
            Assert.False(trb.Enabled);
            trb.Enabled = true;
            Assert.True(nud.Enabled);
            // Without a nud, the tag raises an error message.
            new TrackBar().X_getTagTrb();
            Assert.Equal(new[] { "error: trackbar init without nud control" }, UI.TakeMessages());
        });
    }

    [Fact]
    public void UtilHelpers_PeekQueuesAndLookups()
    {
        UI.Run(async () =>
        {
            var ch = System.Threading.Channels.Channel.CreateUnbounded<int>();
            // On an empty channel, X_TryPeek waits up to 50 ms and returns (false, 0). On a filled
            // one it returns the value and leaves it in the channel.
            Assert.Equal((false, 0), await ch.Reader.X_TryPeek(50));
            ch.Writer.TryWrite(4);
            Assert.Equal((true, 4), await ch.Reader.X_TryPeek());
            Assert.Equal(1, ch.Reader.Count);
            var q = new System.Collections.Concurrent.ConcurrentQueue<int>(new[] { 1, 2, 3, 4 });
            // X_Clear(1) leaves only the newest item.
            q.X_Clear(1);
            Assert.Equal(new[] { 4 }, q);
            var lines = System.Threading.Channels.Channel.CreateUnbounded<string>();
            // X_dqTimed returns "" when nothing arrives within 20 ms. X_Clear on a channel empties
            // it and returns true.
            Assert.Equal("", await lines.X_dqTimed(20));
            lines.Writer.TryWrite("a");
            Assert.True(lines.X_Clear());
            Assert.Equal(0, lines.Reader.Count);
            // X_HexToInt maps '7', 'a' and 'F' to 7, 10 and 15, and a non-hex byte such as 'g' to
            // 0.
            Assert.Equal(new[] { 7, 10, 15, 0 }, new byte[] { (byte)'7', (byte)'a', (byte)'F', (byte)'g' }.Select(b => b.X_HexToInt()));
            // "3.7" reads as 3. "x" takes the given default -1 and raises the given message, the
            // only message here.
            Assert.Equal(3, "3.7".X_toInt());
            Assert.Equal(-1, "x".X_toInt("not a number", -1));
            Assert.Equal(2.5, "2.5".X_toDbl());
            Assert.Equal(new[] { "not a number" }, UI.TakeMessages());
            // X_SafeGet returns the fallback on a null list, and X_Index returns the fallback 9
            // for an index past the end.
            Assert.Equal("b", new List<string> { "a", "b" }.X_SafeGet(1));
            Assert.Equal("-", ((List<string>)null!).X_SafeGet(0, "-"));
            Assert.Equal(9, new[] { 1, 2 }.X_Index(5, 9));
            Assert.Equal(2, new List<int> { 1, 2 }.X_Index(1, 9));
            var box = Add(new TextBox());
            Assert.True(box.X_DisplayLoop_toInt(E_Key.avg));
        });
    }

    /// <summary>What the control shows on the screen.</summary>
    static Bitmap Shot(Control c)
    {
        // CopyFromScreen copies what is on the display, so the control must be shown and
        // uncovered. The caller disposes the bitmap.
        var bmp = new Bitmap(c.Width, c.Height);
        using var g = Graphics.FromImage(bmp);
        g.CopyFromScreen(c.PointToScreen(Point.Empty), Point.Empty, bmp.Size);
        return bmp;
    }

    [Fact]
    public void CustomControls_ClampMirrorAndPaint()
    {
        UI.Run(async () =>
        {
            var x1 = Add(new ProgressBarX1());
            // ProgressBarX1 clamps Value to the range 0 to 100.
            x1.Value = 150;
            Assert.Equal(100, x1.Value);
            x1.Value = -5;
            Assert.Equal(0, x1.Value);

            var trk = Add(new TrackBarExtended { Maximum = 20 });
            // Setting Value writes it into the linked Txt box.
            trk.Txt = Add(new TextBox());
            trk.Value = 12;
            Assert.Equal("12", trk.Txt.Text);

            var basic = Add(new BasicProgressBar { Size = new Size(200, 30), Location = new Point(0, 200), Value = 50, ForeColor = Color.Red });
            var x2 = Add(new ProgressBarX2 { Size = new Size(200, 40), Location = new Point(0, 100), Value = 42, ValueTextFormat = "{0} %", ForeColor = Color.Blue, Font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold) });
            basic.Refresh();
            x2.Refresh();
            // The delay gives the refreshed controls time to reach the screen before it is copied.
            await Task.Delay(300);
            Assert.True((bool)UI.Call(basic, "GetStyle", ControlStyles.UserPaint)!);   // Windows paints a ProgressBar through OnPaint only then
            using (var bar = Shot(basic))
            {
                // At Value 50 on a 200-pixel bar, x = 50 lies inside the filled half and x = 150
                // outside it.
                Assert.Equal(Color.Red.ToArgb(), bar.GetPixel(50, 15).ToArgb());
                Assert.NotEqual(Color.Red.ToArgb(), bar.GetPixel(150, 15).ToArgb());
            }
            using var text = Shot(x2);
            // Counts pixels exactly in ForeColor across the shot; more than 20 shows the "42 %"
            // text was drawn in blue.
            int blue = 0;
            for (int i = 0; i < text.Width; i++)
                for (int j = 0; j < text.Height; j++)
                    if (text.GetPixel(i, j).ToArgb() == Color.Blue.ToArgb()) blue++;
            Assert.True(blue > 20, "value text drawn in ForeColor: " + blue);
        });
    }
}
