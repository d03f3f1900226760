/*
 * Binds a calibration table to a WinForms grid and tracks whether the user has changed it. The
 * constructor and each dispCal call rebuild the grid the same way: set edit rights, hook the
 * change handlers, bind CT's DataTable in the chosen unit and set the number formats. The ComboBox
 * and clsDMS overloads only resolve which table to show, then pass it on to the clsCalTable
 * overload. Any row or key event sets UImodChanged, which callers read to learn of unsaved edits.
 */
using System.Windows.Forms;
using static SelleLin.clsUOM;
using static SelleLin.clsDMS;

namespace SelleLin;

public class clsDataGridView
{
    private DataGridView DGV { get; set; }
    public clsCalTable CT { get; set; }
    public clsDataGridView(DataGridView dgv)
    {
        DGV = dgv;
        CT = new clsCalTable();
        // The default allowEdit is false, so the grid starts read-only until dispCal is called
        // with editing allowed.
        DataGridEdit(DGV);
        DataGridEvents(DGV);
        DGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill; //auto fit
        DGV.DataSource = CT.toDT(E_UOM.mm);
        // "G6" shows at most six significant digits; "N6" always shows six decimals with group
        // separators.
        dgv.Columns["Distance"].DefaultCellStyle.Format = "G6";
        dgv.Columns["Signal"].DefaultCellStyle.Format = "N6";
    }

    //if cmb.selectedIndex < 0, use ch's C.calTable setting
    public clsDataGridView dispCal(ComboBox cmb, clsDMS dms, int ch = 1, bool allowEdit = true)
    {
        // With nothing selected, calSlot 0 makes the next overload read the channel's configured
        // table.
        if (cmb.SelectedIndex < 0)
        { return dispCal(dms, ch, 0, allowEdit); }
        // The configured slot is replaced by the selected item's Slot whenever an item is
        // selected; for example, selecting the table in slot 3 shows slot 3.
        int calSlot = dms.C.getKVI(E_Key.calTable, ch);
        if (cmb.SelectedItem != null)
        { calSlot = ((clsCalTable)cmb.SelectedItem).Slot; }
        return dispCal(dms, ch, calSlot, allowEdit);
    }

    //calSlot = 0, use ch's C.calTable setting
    public clsDataGridView dispCal(clsDMS dms, int ch = 1, int calSlot = 0, bool allowEdit = true)
    {
        if (calSlot == 0)
        { calSlot = dms.C.getKVI(E_Key.calTable, ch); }
        // ch is 1-based: ch 1 reads dCalTablesA[0]. A slot with no stored table shows an empty
        // table instead of failing.
        if (!dms.dCalTablesA[ch - 1].TryGetValue(calSlot, out clsCalTable ct))
        { ct = new clsCalTable(); }
        E_UOM UOM = dms.C.getKVuom(E_Key.uom, E_UOM.mm);
        return dispCal(ct, UOM, allowEdit);
    }
    //display CalTable GridView
    public clsDataGridView dispCal(clsCalTable ct, E_UOM uom, bool allowEdit = true)
    {
        CT = new clsCalTable();
        // A table that fails ValidData(false) is not shown; the grid gets an empty table instead.
        if (ct.ValidData(false))
        { CT = new clsCalTable(ct); }
        DataGridEdit(DGV, allowEdit);
        DataGridEvents(DGV);
        DGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill; //auto fit
        DGV.DataSource = CT.toDT(uom);
        DGV.Columns["Distance"].DefaultCellStyle.Format = "G6";
        DGV.Columns["Signal"].DefaultCellStyle.Format = "N6";
        return (clsDataGridView)DGV.Tag;
    }

    /// <summary>
    /// Set to true by every hooked grid event and by DeleteRow; nothing in this class sets it back
    /// to false.
    /// </summary>
    public bool UImodChanged { get; set; } = false;

    public void DataGridEdit(DataGridView dgv, bool allowEdit = false)
    {
        dgv.CancelEdit();
        dgv.ReadOnly = !allowEdit;
        dgv.AllowUserToAddRows = allowEdit;
        dgv.AllowUserToDeleteRows = allowEdit;
        dgv.RowHeadersVisible = allowEdit;
    }

    public void DeleteRow(DataGridView dgv)
    {
        if (dgv.SelectedCells == null || dgv.SelectedCells.Count == 0) { return; }
        // Only the row of the first selected cell is deleted, even when cells in several rows are
        // selected.
        DataGridViewRow row = dgv.SelectedCells[0].OwningRow;
        // Delete the bound row itself: Mono's Rows.Remove on a bound grid leaves the table as it was.
        ((System.Data.DataRowView)row.DataBoundItem).Row.Delete();
        UImodChanged = true;
    }

    public void DataGridEvents(DataGridView dgv)
    {
        // Each handler is removed before it is added, so repeated calls from the constructor and
        // dispCal leave one subscription per event.
        dgv.UserAddedRow -= dgv_UserChange;
        dgv.UserAddedRow += dgv_UserChange;
        dgv.RowsRemoved -= dgv_UserChange;
        dgv.RowsRemoved += dgv_UserChange;
        dgv.RowValidated -= dgv_UserChange;
        dgv.RowValidated += dgv_UserChange;
        dgv.RowStateChanged -= dgv_UserChange;
        dgv.RowStateChanged += dgv_UserChange;
        dgv.RowsAdded -= dgv_UserChange;
        dgv.RowsAdded += dgv_UserChange;
        dgv.KeyPress -= dgv_UserChange;
        dgv.KeyPress += dgv_UserChange;
        dgv.DataError -= dgvCal_DataError;
        dgv.DataError += dgvCal_DataError;
    }
    public void dgv_UserChange(object? sender, EventArgs e)
    { UImodChanged = true; }

    /// <summary>
    /// Handling DataError keeps the grid from showing its default error dialog; cancelling the edit
    /// brings back the cell's previous value.
    /// </summary>
    public void dgvCal_DataError(object? sender, DataGridViewDataErrorEventArgs e)
    {
        if (sender == null) { return; }
        DataGridView dgvCal = (DataGridView)sender;
        dgvCal.CancelEdit();
    }

}
