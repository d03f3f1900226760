/*
 * Adds validated parsing helpers to TextBox and a private tag that records the box's initial text
 * and back colour. Parsing goes through Util.strToDbl, Util.strToInt or Util.strToUOM, each with a
 * default and a range. The warning is shown in a message box when the helper returns false. The
 * double and int versions can also write the parsed number back into the box.
 */
namespace SelleLin {
#pragma warning disable IDE0130
public static class X_tagTxt {
	public class TagTxt {
		public string TextDef { get; set; } = "";
		public Color BackColorDef { get; set; } = Color.Empty;
		public int iVal { get; set; } = int.MinValue;
		public bool bVal { get; set; }
		public bool iConvert { get; set; }
	}
	/// <summary>
	/// Restores only the back colour captured when the tag was first created, not the text.
	/// </summary>
	public static void X_Reset(this TextBox c) {
		TagTxt t = c.X_getTagTxt();
		c.BackColor = t.BackColorDef;
	}
	public static void X_setBval(this TextBox c, bool b) { c.X_getTagTxt().bVal = b; }
	public static bool X_getBval(this TextBox c) => c.X_getTagTxt().bVal;
	static TagTxt X_getTagTxt(this TextBox c) {
		if(c.Tag != null) { return (TagTxt)c.Tag; }
		c.Tag = new TagTxt();
		TagTxt tag = (TagTxt)c.Tag;
		tag.TextDef = c.Text;
		tag.BackColorDef = c.BackColor;
		tag.bVal = false;
		return tag;
	}
	public static double X_toDbl(this TextBox c, string warning="", double def = double.NaN, double min = double.MinValue, double max = double.MaxValue, bool reflect = false) {
		bool err = Util.strToDbl(out double val, c.Text, def, min, max);
		if(!err  &&  warning != "") { MessageBox.Show(warning); }
		// The format keeps one to three decimals, e.g. 3.14159 becomes "3.142" and 2 becomes
		// "2.0".
		if(reflect) { c.Text = val.ToString("0.0##"); }
		return val;
	}
	public static clsUOM.DistUOM X_to_dUOM(this TextBox c, string warning, ComboBox cmb) {
		// The unit comes from the combo box, falling back to mm.
		clsUOM.E_UOM eUOM = clsUOM.cmbRead(cmb, clsUOM.E_UOM.mm);
		return c.X_to_dUOM(warning, eUOM);
	}
	public static clsUOM.DistUOM X_to_dUOM(this TextBox c, string warning="", clsUOM.E_UOM uomDef = clsUOM.E_UOM.mI) {
		// Blank or whitespace text returns a default DistUOM without any warning.
		if(c.Text.Trim() == "") { return new clsUOM.DistUOM(); }
		if(!Util.strToUOM(out clsUOM.DistUOM val, c.Text, uomDef)) {
			if(warning != "") { MessageBox.Show(warning); }
			// On a parse failure, the value strToUOM produced is returned with its scalar set to
			// 0.
			val.Scalar = 0;
		}
		return val;
	}
	public static int X_toInt(this TextBox c, string warning="", int def = 0, int min = int.MinValue, int max = int.MaxValue, bool reflect = false) {
		bool err = Util.strToInt(out int val, c.Text, def, min, max);
		if(!err && warning != "") { MessageBox.Show(warning); }
		if(reflect) { c.Text = val.ToString(); }
		return val;
	}
	/// <summary>
	/// Returns strToInt's result rather than the number, which goes out through val.
	/// </summary>
	public static bool X_toInt(this TextBox c, out int val, string warning="", int def = 0, int min = int.MinValue, int max = int.MaxValue) {
		bool err = Util.strToInt(out val, c.Text, def, min, max);
		if(!err && warning != "") { MessageBox.Show(warning); }
		return err;
	}
    }
}
