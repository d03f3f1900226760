using ComTerminal;
using SelleLin;

namespace Tests;

public class TerminalTests
{
    [Fact]
    public void Start_ListsSerialPortsAndSelects19200()
    {
        using var pty = new Pty(41);
        UI.Run(async () =>
        {
            var frm = new frmTerminal();
            frm.Show();
            var cmbCom = UI.Fld<ComboBox>(frm, "cmbCom");
            var cmbBps = UI.Fld<ComboBox>(frm, "cmbBps");
            Assert.True(await UI.Until(() => cmbCom.Items.Count > 0 && cmbBps.SelectedIndex >= 0), $"{cmbCom.Items.Count} {cmbBps.SelectedIndex} {cmbBps.Items.Count} {string.Join(",", UI.Messages)}");
            Assert.Contains(cmbCom.Items.Cast<clsComConnect>(), c => c.ConnectString == pty.Dev);
            Assert.Equal(0, cmbCom.SelectedIndex);
            Assert.Equal(19200, cmbBps.SelectedItem);
            frm.Close();
        });
    }
}
