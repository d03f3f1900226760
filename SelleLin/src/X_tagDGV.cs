/*
 * Creates a clsDataGridView in the grid's Tag on the first call and returns that same object on
 * every later call.
 */
namespace SelleLin {
#pragma warning disable IDE0130
public static class X_tagDGV {
	public static clsDataGridView X_getTagDGV(this DataGridView dgv) {
		if(dgv.Tag != null) { return (clsDataGridView)dgv.Tag; }
		dgv.Tag = new clsDataGridView(dgv);
		return (clsDataGridView)dgv.Tag;
	}
    }
}
