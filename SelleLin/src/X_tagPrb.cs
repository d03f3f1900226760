/*
 * Binds a progress bar to a label that shows Pre + value + Suf, e.g. "42%" with suffix "%".
 */
namespace SelleLin {
#pragma warning disable IDE0130
public static class X_tagPrb {
	public class TagPrb {
		public Label lbl = null!; public string Pre = "", Suf = "";
	}
	public static void X_updateVal(this ProgressBar c, int val) {
		TagPrb tag = c.X_getTagPrb();
		c.Value = val;
		tag.lbl.Text = tag.Pre + c.Value.ToString() + tag.Suf;
	}
	/// <summary>
	/// The first call must pass a label, because it is dereferenced here; later calls ignore all
	/// arguments.
	/// </summary>
	public static TagPrb X_getTagPrb(this ProgressBar c, Label? lbl = null, string pre = "", string suf = "") {
		if(c.Tag != null) { return (TagPrb)c.Tag; }
		c.Tag = new TagPrb();
		TagPrb tag = (TagPrb)c.Tag;
		tag.lbl = lbl!; tag.Pre = pre; tag.Suf = suf;
		lbl!.Text = pre + c.Value.ToString() + suf;
		return tag;
	}
    }
}
