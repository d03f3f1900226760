/*
 * Links a TrackBar and a NumericUpDown both ways. The first X_getTagTrb call copies the box's
 * range and value to the bar, stores the box in the bar's tag and the bar in the box's Tag, and
 * subscribes value and enabled handlers on both. Each handler copies only when the two controls
 * differ, which ends the echo. For example, moving the bar to 7 sets the box to 7, and the box's
 * handler then finds the bar already at 7 and stops.
 */
namespace SelleLin {
#pragma warning disable IDE0130
public static class X_tagTrb {
	public class TagTrb {
		public NumericUpDown? num;
	}
	public static TagTrb X_getTagTrb(this TrackBar c, NumericUpDown? num = null) {
		if(c.Tag != null) { return (TagTrb)c.Tag; } 
		c.Tag = new TagTrb();
		TagTrb tag = (TagTrb)c.Tag;
		// Without a box, the tag stays empty and no handlers are attached. Later calls return this
		// same tag, so the pair cannot be linked afterwards.
		if(num == null) { MessageBox.Show("error: trackbar init without nud control"); return tag; }
		// Casting the decimal limits and value to int drops any fraction.
		c.Minimum = (int)num.Minimum; c.Maximum = (int)num.Maximum; c.Value = (int)num.Value;
		tag.num = num; num.Tag = c;
		c.ValueChanged -= TrbChanged; num.ValueChanged -= NumChanged;
		c.EnabledChanged -= TrbChangedEnabled; num.EnabledChanged -= NumChangedEnabled;
		c.ValueChanged += TrbChanged; num.ValueChanged += NumChanged;
		c.EnabledChanged += TrbChangedEnabled; num.EnabledChanged += NumChangedEnabled;
		return tag;
	}
		static void TrbChanged(object? sender, EventArgs e) {
			if (sender == null) { return; }
			TrackBar c = (TrackBar)sender;
			TagTrb? tag = c.X_getTagTrb();
			if (tag == null) { return; }
			if (tag.num!.Value == c.Value) { return; }
			tag.num.Value = c.Value;
		}
		static void TrbChangedEnabled(object? sender, EventArgs e) {
			if (sender == null) { return; }
			TrackBar c = (TrackBar)sender;
			TagTrb? tag = c.X_getTagTrb();
			if (tag == null) { return; }
			if (tag.num!.Enabled == c.Enabled) { return; }
			tag.num.Enabled = c.Enabled;
		}
		static void NumChanged(object? sender, EventArgs e) {
			if (sender == null) { return; }
			NumericUpDown c = (NumericUpDown)sender;
			// The box's Tag is the only link back to the bar, so it must not be reused for
			// anything else.
			TrackBar? trb = c.Tag as TrackBar;
			if (trb == null) { return; }
			if (trb.Value == c.Value) { return; }
			trb.Value = (int)c.Value;
		}
		static void NumChangedEnabled(object? sender, EventArgs e) {
			if (sender == null) { return; }
			NumericUpDown c = (NumericUpDown)sender;
			TrackBar? trb = c.Tag as TrackBar;
			if (trb == null) { return; }
			if (trb.Enabled == c.Enabled) { return; }
			trb.Enabled = c.Enabled;
		}
    }
}
