/*
 * Extension methods that give TabControl, Button, CheckBox and ComboBox extra behaviour by keeping
 * a small state object in each control's Tag. Each control's first call to its X_getTag* method
 * creates that object, records defaults such as the original text, colour or tab pages, and hooks
 * the event handlers that update it. For tabs, pages are hidden and shown by rebuilding TabPages
 * from the first snapshot. Buttons, check boxes and combo boxes carry flags such as clicked,
 * cancelled or changed, which the event handlers set and callers read and clear. The Tag of a
 * control used here must hold nothing else, because it is cast straight to the state type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;

namespace SelleLin;

public static class X_tagTab
{
    //used to RESET control back to original UI
    public class TagTab
    {
        /// <summary>
        /// TabA and TabEnableA are parallel arrays in the original page order, so one index
        /// addresses the same page in both.
        /// </summary>
        public TabPage[] TabA { get; set; } = [];
        public bool[] TabEnableA { get; set; } = [];
    }
    private static TagTab X_getTagTab(this TabControl tc)
    {
        if (tc.Tag != null)
        {
            return (TagTab)tc.Tag;
        }
        // The snapshot holds only the pages present at the first call. That call must therefore
        // happen while every page is still shown, or hidden pages can never be brought back.
        tc.Tag = new TagTab();
        TagTab d = (TagTab)tc.Tag;
        d.TabA = new TabPage[tc.TabCount];
        d.TabEnableA = new bool[tc.TabCount];
        for (int i = 0; i < tc.TabCount; i++)
        {
            d.TabA[i] = tc.TabPages[i];
            d.TabEnableA[i] = true;
        }
        return d;
    }
    public static int X_findPageIndex(this TabControl tc, string tabName, bool chgTabs = true)
    {
        TagTab tag = X_getTagTab(tc);
        int i = 0;
        for (; i < tag.TabA.Count(); i++)
        {
            // Matching is exact and case-sensitive on Name or Text, and the first match in
            // snapshot order wins.
            if (tag.TabA[i].Name == tabName || tag.TabA[i].Text == tabName)
            {
                break;
            }
        }
        if (i == tag.TabA.Count())
        {
            MessageBox.Show("tab name not found:" + tabName);
            return -1;
        }
        if (chgTabs)
        {
            // i indexes the snapshot, which differs from the visible pages once some are hidden.
            tc.SelectedTab = tag.TabA[i];
        }
        return i;
    }
    public static bool X_tabSelected(this TabControl tc, string tabName)
    {
        // Called only so that the snapshot exists before any page is hidden; the comparison itself
        // uses the visible pages.
        TagTab tag = X_getTagTab(tc);
        int i = tc.SelectedIndex;
        if (i < 0)
        { return false; }
        // Unlike X_findPageIndex, this check ignores case.
        if (tc.TabPages[i].Text.ToLower() == tabName.ToLower())
        {
            return true;
        }
        if (tc.TabPages[i].Name.ToLower() == tabName.ToLower())
        {
            return true;
        }
        return false;
    }
    public static void X_pageControlsEnable(this TabControl tc, string tabName, bool enable)
    {
        int i = 0;
        // Searches only the visible pages, so a hidden page gives the not-found message.
        for (; i < tc.TabCount; i++)
        {
            if (tc.TabPages[i].Name == tabName || tc.TabPages[i].Text == tabName)
            {
                break;
            }
        }
        if (i == tc.TabCount)
        {
            MessageBox.Show("tab name not found:" + tabName);
            return;
        }
        // Only the page's direct child controls are switched; their own children follow through
        // normal WinForms Enabled inheritance.
        foreach (var item in tc.TabPages[i].Controls)
        {
            ((Control)item).Enabled = enable;
        }
    }
    public static bool X_tabStatus(this TabControl tc, string tabName, bool? enable = null)
    {
        TagTab tag = X_getTagTab(tc);
        int T = X_findPageIndex(tc, tabName);
        if (T < 0) { return false; }
        // With enable null the flags are left alone, so the call only rebuilds the pages and
        // reports the tab's state.
        if (enable.HasValue) { tag.TabEnableA[T] = enable.Value; }
        tc.TabPages.Clear();
        // Clearing and re-adding from the snapshot restores the original order. For example, with
        // pages A, B and C, disabling B shows A and C, and enabling B again gives A, B, C rather
        // than A, C, B.
        for (int i = 0; i < tag.TabA.Count(); i++)
        {
            if (tag.TabEnableA[i])
            {
                tc.TabPages.Add(tag.TabA[i]);
            }
        }
        return tag.TabEnableA[T];
    }
    public static bool X_tabOnlyEnable(this TabControl tc, string tabName)
    {
        TagTab tag = X_getTagTab(tc);
        int T = X_findPageIndex(tc, tabName);
        if (T < 0) { return false; }
        tc.TabPages.Clear();
        for (int i = 0; i < tag.TabA.Count(); i++)
        {
            // The other pages are flagged disabled, not just removed, so a later X_tabStatus call
            // keeps them hidden until X_tabAllEnable is called.
            tag.TabEnableA[i] = (i == T);
            if (i == T)
            {
                tc.TabPages.Add(tag.TabA[i]);
            }
        }
        return tag.TabEnableA[T];
    }
    public static bool X_tabAllEnable(this TabControl tc, string disablePrefix = "")
    {
        TagTab tag = X_getTagTab(tc);
        tc.TabPages.Clear();
        for (int i = 0; i < tag.TabA.Count(); i++)
        {
            tag.TabEnableA[i] = true;
            // An empty prefix shows every page. Otherwise a page is hidden when either its Name or
            // its Text starts with the prefix.
            if (disablePrefix != "")
            {
                if (tag.TabA[i].Name.StartsWith(disablePrefix))
                { tag.TabEnableA[i] = false; }
                if (tag.TabA[i].Text.StartsWith(disablePrefix))
                { tag.TabEnableA[i] = false; }
            }
            if (tag.TabEnableA[i])
            { tc.TabPages.Add(tag.TabA[i]); }
        }
        return true;
    }
}

public static class X_tagBtn
{
    public class TagBtn
    {
        /// <summary>
        /// TextDef and BackColorDef are captured at first use and are what X_Reset and X_TextPlus
        /// fall back to.
        /// </summary>
        public string TextDef { get; set; } = "";
        public Color BackColorDef { get; set; } = Color.Empty;
        public bool Clicked { get; set; } = false;
        public bool ClickBorder { get; set; } = false;
        public bool InProg { get; set; } = false;
        public bool Cancel { get; set; } = false;
        public bool Flash { get; set; } = false;
    }
    public static TagBtn X_getTagBtn(this Button b)
    {
        if (b.Tag != null)
        {
            return (TagBtn)b.Tag;
        }
        b.Tag = new TagBtn();
        TagBtn btn = (TagBtn)b.Tag;
        btn.TextDef = b.Text;
        btn.BackColorDef = b.BackColor;
        btn.Clicked = false;
        // The black two-pixel border only appears while FlatStyle is Flat, which happens on click
        // or cancel when ClickBorder is set; Standard style hides it again.
        b.FlatAppearance.BorderSize = 2;
        b.FlatAppearance.BorderColor = Color.Black;
        b.FlatStyle = FlatStyle.Standard;
        b.Click -= btn_Click;
        b.Click += btn_Click;
        return btn;
    }
    public static bool X_InProg(this Button b)
    {
        TagBtn tag = X_getTagBtn(b);
        // The first call marks the work as started and returns false. A second call while it is
        // still running requests cancellation and returns true. The running work is expected to
        // poll X_Canceled, and X_Reset ends the cycle.
        if (tag.InProg)
        {
            if (tag.ClickBorder)
            {
                b.FlatStyle = FlatStyle.Flat;
            }
            tag.Cancel = true;
            b.BackColor = Util.Colors.Yellow;
            return true;
        }
        tag.InProg = true;
        b.BackColor = Util.Colors.Yellow;
        return false;
    }
    public static void X_BackColor(this Button b, Color backColor)
    {
        X_getTagBtn(b);
        b.BackColor = backColor;
    }
    public static void X_Reset(this Button b)
    {
        TagBtn tag = X_getTagBtn(b);
        b.Text = tag.TextDef;
        b.BackColor = tag.BackColorDef;
        b.FlatStyle = FlatStyle.Standard;
        tag.Clicked = false;
        tag.Cancel = false;
        tag.InProg = false;
    }
    public static void X_TextPlus(this Button b, string text)
    {
        TagBtn tag = X_getTagBtn(b);
        // The suffix is added to the default text, not to the current text, so repeated calls
        // replace it rather than stack: text "Run" with "3" gives "Run (3)".
        b.Text = tag.TextDef + " (" + text + ")";
    }
    public static bool X_Canceled(this Button b, bool reset = true)
    {
        TagBtn tag = X_getTagBtn(b);
        // Reads the flag and, by default, clears it in the same call, so each cancellation is
        // reported once.
        bool a = tag.Cancel;
        if (reset)
        {
            tag.Cancel = false;
            b.FlatStyle = FlatStyle.Standard;
        }
        return a;
    }
    public static bool X_Clicked(this Button b, bool clickReset = true)
    {
        TagBtn tag = X_getTagBtn(b);
        bool a = tag.Clicked;
        if (clickReset)
        {
            tag.Clicked = false;
            b.FlatStyle = FlatStyle.Standard;
        }
        return a;
    }
    /// <summary>
    /// async void lets the half-second green flash run without blocking the click. The colour
    /// captured before the delay is restored afterwards.
    /// </summary>
    private static async void btn_Click(object? sender, EventArgs e)
    {
        if (sender == null) { return; }
        Button b = (Button)sender;
        TagBtn tag = X_getTagBtn(b);
        if (tag.ClickBorder)
        {
            b.FlatStyle = FlatStyle.Flat;
        }
        // Set on every click. It stays set until X_Clicked or X_Reset clears it.
        tag.Clicked = true;
        // A click during a running flash leaves it alone, so its green is not saved as the colour.
        if (tag.Flash && b.BackColor != Util.Colors.Green)
        {
            Color bC = b.BackColor;
            b.BackColor = Util.Colors.Green;
            await Task.Delay(500);
            b.BackColor = bC;
        }
    }
    /// <summary>
    /// On the UI thread it skips the set when the text is unchanged. From another thread it waits
    /// on the UI thread through Invoke.
    /// </summary>
    public static void X_TextFast(this Control ctrl, string text)
    {
        if (!ctrl.InvokeRequired && ctrl.Text == text) { return; }
        if (ctrl.InvokeRequired)
        {
            ctrl.Invoke(() =>
            {
                ctrl.Text = text;
            });
        }
        else
        {
            ctrl.Text = text;
        }
    }
    public static void X_TextFastCharging(this Control ctrl, int batChg, bool charging)
    {
        string S = "";
        if (charging) { S = "+"; }
        S += batChg.ToString();
        // As in X_TextFast, the unchanged-text check is only made on the UI thread. For example,
        // 80 while charging shows "+80", and 80 otherwise shows "80".
        if (!ctrl.InvokeRequired && ctrl.Text == S) { return; }
        if (ctrl.InvokeRequired)
        {
            ctrl.Invoke(() =>
            {
                ctrl.Text = S;
            });
        }
        else
        {
            ctrl.Text = S;
        }
    }
    public static string X_toStr(this double d, int len = 8)
    {
        return Util.dblToFixedLen(d, len);
    }
}
public static class X_tagChk
{
    public class TagChk
    {
        public string TextOff { get; set; } = "";
        public Color ColorOff { get; set; } = Color.Empty;
        public string TextOn { get; set; } = "";
        public Color ColorOn { get; set; } = Color.Empty;
        /// <summary>
        /// Starts true, so the first X_getValChanged reports a change even before the user touches
        /// the box.
        /// </summary>
        public bool ValChanged { get; set; } = true;
    }
    public static void X_Reset(this CheckBox c, bool? chked = null)
    {
        c.Appearance = Appearance.Button;
        c.TextAlign = ContentAlignment.MiddleCenter;
        X_getTagChk(c);
        if (chked != null) { c.Checked = (bool)chked; }
        // Called directly because assigning the same Checked value raises no CheckedChanged event,
        // and the colours and text must still be applied now.
        chk_Click(c, EventArgs.Empty);
    }
    public static TagChk X_getTagChk(this CheckBox c)
    {
        if (c.Tag != null)
        {
            return (TagChk)c.Tag;
        }
        c.Tag = new TagChk();
        TagChk chk = (TagChk)c.Tag;
        // On and off start with the same text and with red and green colours; callers change these
        // through the returned TagChk.
        chk.TextOff = c.Text;
        chk.TextOn = c.Text;
        chk.ColorOff = Util.Colors.Red;
        chk.ColorOn = Util.Colors.Green;
        c.CheckedChanged -= chk_Click;
        c.CheckedChanged += chk_Click;
        return chk;
    }
    public static bool X_getValChanged(this CheckBox c, bool clear = true)
    {
        TagChk t = X_getTagChk(c);
        // Poll-and-clear: with clear left true, each change is reported to one caller once.
        if (!t.ValChanged) { return false; }
        if (clear) { t.ValChanged = false; }
        return true;
    }
    private static void chk_Click(object? sender, EventArgs e)
    {
        if (sender == null) { return; }
        CheckBox chk = (CheckBox)sender;
        TagChk t = X_getTagChk(chk);
        if (chk.Checked)
        {
            chk.BackColor = t.ColorOn;
            chk.Text = t.TextOn;
        }
        else
        {
            chk.BackColor = t.ColorOff;
            chk.Text = t.TextOff;
        }
        t.ValChanged = true;
    }
}
public static class X_tagCmb
{
    public class TagCmb
    {
        public string TextDef { get; set; } = "";
        public Color BackColorDef { get; set; } = Color.Empty;
        /// <summary>
        /// The starting TextBox is never placed on a form; X_enabled(false) replaces it with the
        /// real cover.
        /// </summary>
        public TextBox TxtCover { get; set; } = new TextBox();
        /// <summary>
        /// Starts true, so the first X_Changed reports a change.
        /// </summary>
        public bool Changed { get; set; } = true;
    }
    public static TagCmb X_getTagCmb(this ComboBox c)
    {
        if (c.Tag != null)
        {
            return (TagCmb)c.Tag;
        }
        c.Tag = new TagCmb();
        TagCmb cmb = (TagCmb)c.Tag;
        cmb.TextDef = c.Text;
        cmb.BackColorDef = c.BackColor;
        c.Click -= cmb_Click;
        c.Click += cmb_Click;
        c.SelectedIndexChanged -= cmb_Change;
        c.SelectedIndexChanged += cmb_Change;
        return cmb;
    }
    public static void X_Reset(this ComboBox c)
    {
        TagCmb cmb = X_getTagCmb(c);
        c.Text = cmb.TextDef;
        c.BackColor = cmb.BackColorDef;
        X_enabled(c, true);
    }
    public static void X_enabled(this ComboBox c, bool enabled)
    {
        TagCmb cmb = X_getTagCmb(c);
        if (enabled == false)
        {
            // A second disable replaces the cover; disposing takes the old one off the form.
            cmb.TxtCover.Dispose();
            // The combo box itself stays enabled. A read-only TextBox of the same size, position,
            // text and colour is laid over it on the same parent, and its drop-down is closed.
            cmb.TxtCover = new TextBox
            {
                Multiline = true,
                Size = new Size(c.Width, c.Height),
                Location = new Point(c.Location.X, c.Location.Y),
                Text = c.Text,
                ReadOnly = true,
                BackColor = c.BackColor,
                BorderStyle = BorderStyle.FixedSingle
            };
            c.Parent?.Controls.Add(cmb.TxtCover);
            cmb.TxtCover.BringToFront();
            c.DroppedDown = false;
        }
        else
        {
            // Re-enabling removes and disposes the cover; enabling a box that was never disabled
            // only disposes the unused initial TextBox.
            c.Parent?.Controls.Remove(cmb.TxtCover);
            cmb.TxtCover.Dispose();
        }
    }
    private static void cmb_Click(object? sender, EventArgs e)
    {
        if (sender == null) { return; }
        ComboBox cmb = (ComboBox)sender;
        // Any click opens the list, not only a click on the arrow.
        cmb.DroppedDown = true;
    }
    private static void cmb_Change(object? sender, EventArgs e)
    {
        if (sender == null) { return; }
        ComboBox cmb = (ComboBox)sender;
        TagCmb tag = X_getTagCmb(cmb);
        tag.Changed = true;
    }
    public static bool X_Changed(this ComboBox cmb, bool reset = true)
    {
        TagCmb tag = X_getTagCmb(cmb);
        // While the list is open no change is reported and the flag is kept, so a selection made
        // inside the open list is reported once it closes.
        bool changed = tag.Changed && !cmb.DroppedDown;
        if (changed & reset) { tag.Changed = false; }
        return changed;
    }
    public static bool X_Ready(this ComboBox cmb)
    {
        if (cmb == null || cmb.DroppedDown ||
          cmb.SelectedIndex < 0 || cmb.SelectedItem == null)
        {
            return false;
        }
        return true;
    }
    public static int X_getCmbAvg(this ComboBox cmb)
    {
        if (!X_Ready(cmb)) { return -1; }
        // The selected item must be a clsCmbAvg; -1 means nothing usable is selected.
        return ((clsConfigDMS.clsCmbAvg)cmb.SelectedItem).avg;
    }
    public static int X_setCmbAvg(this ComboBox cmb, clsConfigDMS C)
    {
        int i = X_getCmbAvg(cmb);
        if (i < 0) { return -1; }
        // The config is written only for a valid selection; otherwise it is left unchanged and -1
        // is returned.
        C.setKV(E_Key.avg, new U_kVal(i));
        return i;
    }
    //return -1 if invalid
    //return 0 is "use chA.C.calTable"
    public static int X_getCmbCals(this ComboBox cmb)
    {
        if (!X_Ready(cmb)) { return -1; }
        clsDMS.clsCalTable? ct = (clsDMS.clsCalTable?)cmb.SelectedItem;
        if (ct == null) { return -1; }
        return ct.Slot;
    }
    public static int X_setCmbCals(this ComboBox cmb, clsConfigDMS C, int ch)
    {
        int i = X_getCmbCals(cmb);
        // Slot 0, meaning the channel's own setting, is not written, just as an invalid selection
        // is not; both return -1.
        if (i < 1) { return -1; }
        C.setKV(E_Key.calTable, new U_kVal(i), ch);
        return i;
    }
    public static clsUOM.E_UOM? X_getCmbUOM(this ComboBox cmb)
    {
        if (!X_Ready(cmb)) { return null; }
        // The items are expected to be E_UOM values; null means nothing usable is selected.
        return (clsUOM.E_UOM?)cmb.SelectedItem;
    }
    public static clsUOM.E_UOM? X_setCmbUOM(this ComboBox cmb, clsConfigDMS C)
    {
        clsUOM.E_UOM? valNull = X_getCmbUOM(cmb);
        if (valNull == null) { return null; }
        clsUOM.E_UOM val = (clsUOM.E_UOM)valNull;
        C.setKV(E_Key.uom, new U_kVal(val));
        return val;
    }
    public static int X_setIfFound(this ComboBox cmb, string str)
    {
        // Without an exact match the current selection is kept and -1 is returned.
        int i = cmb.FindStringExact(str);
        if (i >= 0) { cmb.SelectedIndex = i; }
        return i;
    }
    public static double[] X_ToDblA(this ComboBox? cmb)
    {
        double[] dA = new double[cmb.Items.Count];
        for (int i = 0; i < cmb?.Items.Count; i++)
        {
            // Parsing uses the current culture. Items that do not parse become NaN, so the array
            // stays the same length as Items: "0.5" and "abc" give [0.5, NaN].
            if (double.TryParse(cmb?.Items[i]?.ToString(), out double val))
            {
                dA[i] = val;
            }
            else
            {
                dA[i] = double.NaN;
            }
        }
        return dA;
    }
    //can set SelectedIndex but always returns -1 if no match
    public static int X_DblToIndex(this ComboBox cmb, double val, Util.ROUNDING rnd = Util.ROUNDING.exact)
    {
        if (cmb.Items.Count == 0) { return -1; }
        // The array is built in item order, so the index it yields lines up with Items. An empty
        // list returns -1 and leaves the selection untouched.
        cmb.SelectedIndex = Util.SelectClosestIndex(X_ToDblA(cmb), val, rnd);
        return cmb.SelectedIndex;
    }
    public static double X_ToDouble(this ComboBox cmb)
    {
        if (cmb.SelectedIndex < 0) { return double.NaN; }
        if (!double.TryParse(cmb.SelectedItem?.ToString(), out double val))
        {
            val = double.NaN;
        }
        return val;
    }
    public static int[] X_ToIntA(this ComboBox? cmb)
    {
        int[] iA = new int[cmb.Items.Count];
        for (int i = 0; i < cmb?.Items.Count; i++)
        {
            if (int.TryParse(cmb?.Items[i]?.ToString(), out int val))
            {
                iA[i] = val;
            }
            else
            {
                // Unparsable items become 0, which keeps the array aligned with Items.
                iA[i] = 0;
            }
        }
        return iA;
    }
    //can set SelectedIndex but always returns -1 if no match
    public static int X_IntToIndex(this ComboBox cmb, int val, Util.ROUNDING rnd = Util.ROUNDING.exact)
    {
        if (cmb.Items.Count == 0) { return -1; }
        // Int values are compared through the same double array as X_DblToIndex.
        cmb.SelectedIndex = Util.SelectClosestIndex(X_ToDblA(cmb), val, rnd);
        return cmb.SelectedIndex;
    }
    public static int X_ToInt(this ComboBox cmb)
    {
        // Returns 0 both for no selection and for text that is not an integer, so those cases
        // can't be told apart from an item reading "0".
        if (cmb.SelectedIndex < 0) { return 0; }
        if (!int.TryParse(cmb.SelectedItem?.ToString(), out int val))
        {
            val = 0;
        }
        return val;
    }
    public static void X_comConnectToCmb(this ComboBox cmb, clsComConnect? cc)
    {
        if (cc == null)
        {
            // A null connection clears the selection.
            cmb.SelectedIndex = -1;
            return;
        }
        // FindStringExact gives -1 when no item's text equals cc.ToString(), so an unknown
        // connection also clears the selection.
        cmb.SelectedIndex = cmb.FindStringExact(cc.ToString());
    }
}
