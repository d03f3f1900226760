/*
 * Keeps per-label state in Label.Tag and adds a timed Reset button. The first X_getTagLbl call
 * records the label's text and back colour as defaults and hooks the click handler. Clicking a
 * label whose BtnAvail is set shows the button for two seconds. A click on the button in that
 * window sets BtnClicked, which X_getLblBtnClicked reads and by default clears.
 */
namespace SelleLin {
#pragma warning disable IDE0130
public static class X_tagLbl {
	public class TagLbl {
		public string TextDef { get; set; } = "";
		public Color BackColorDef { get; set; } = Color.Empty;
		public bool bVal { get; set; }
		public bool BtnAvail { get; set; }
		public bool BtnClicked { get; set; }
	}
	/// <summary>
	/// The await hands control back to the message loop for two seconds, so the button can be
	/// clicked in the meantime. In a TableLayoutPanel the label is hidden and the button takes its
	/// cell; elsewhere the button sits on top of the label.
	/// </summary>
	static async void lbl_Click(object? sender, EventArgs e) {
		if(sender == null) { return; }
		Label c = (Label)sender;
		TagLbl tag = c.X_getTagLbl();
		if(tag.BtnAvail == false) { return; }
		Button btn = new Button();
		btn.Text = "Reset"; btn.Size = c.Size; Util.FontAutoSize(btn, ""); btn.Location = c.Location;
		btn.Visible = true;
		if(c.Parent is TableLayoutPanel tbl) {
			int r = tbl.GetRow(c); int cl = tbl.GetColumn(c);
			c.Hide();
			tbl.Controls.Add(btn, cl, r);
		} else { btn.Parent = c.Parent; }
		btn.BringToFront();
		tag.BtnClicked = false;
		btn.Click += lblBtn_Click;
		await Task.Delay(2000);
		if(btn.X_getTagBtn().Clicked) { c.X_getTagLbl().BtnClicked = true; }
		btn.Dispose();
		c.Show();
	}
	static void lblBtn_Click(object? sender, EventArgs e) {
		if (sender == null) { return; }
		Button btn = (Button)sender;
		btn.X_getTagBtn().Clicked = true;
		btn.BackColor = Util.Colors.Green;
	}
	public static X_tagLbl.TagLbl X_Reset(this Label c) {
		TagLbl t = c.X_getTagLbl();
		c.BackColor = t.BackColorDef;
		c.Text = t.TextDef;
		return t;
	}
	public static void X_Txt(this Label c, string str) {
		if(str == c.Text) { return; }
		c.Text = str;
	}
	public static bool X_getLblBtnClicked(this Label c, bool reset=true) {
		TagLbl tag = c.X_getTagLbl();
		bool rval = tag.BtnClicked;
		if(reset) { tag.BtnClicked = false; }
		return rval;
	}
	/// <summary>
	/// Defaults and the click hook are set only here, so call this before changing the label or
	/// expecting clicks. The -= before += keeps a single subscription.
	/// </summary>
	public static TagLbl X_getTagLbl(this Label c) {
		if(c.Tag != null) { return (TagLbl)c.Tag; } 
		c.Tag = new TagLbl();
		TagLbl tag = (TagLbl)c.Tag;
		tag.TextDef = c.Text;
		tag.BackColorDef = c.BackColor;
		tag.bVal = false;
		c.Click -= lbl_Click; c.Click += lbl_Click;
		return tag;
	}
    }
}
