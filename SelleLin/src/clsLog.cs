namespace SelleLin;

/// <summary>
/// File dialogs shared by the programs built on SelleLin: open/save a file chosen by the user,
/// filtered by kind.
/// </summary>
public static class clsLog
{
    public enum E_FileFilter { all, hex, text };

    static string FilterString(E_FileFilter filter) => filter switch
    {
        E_FileFilter.hex => "Hex files (*.hex)|*.hex|All files (*.*)|*.*",
        E_FileFilter.text => "Text files (*.txt)|*.txt|All files (*.*)|*.*",
        _ => "All files (*.*)|*.*",
    };

    /// <summary>
    /// Shows an Open file dialog, or a Save file dialog when save is set, and returns the chosen
    /// name in fileName. Returns false on cancel.
    /// </summary>
    public static bool FileDialog(E_FileFilter filter, ref string fileName, bool save, bool overwritePrompt)
    {
        using FileDialog dlg = save ? new SaveFileDialog { OverwritePrompt = overwritePrompt } : new OpenFileDialog();
        dlg.Filter = FilterString(filter);
        dlg.FileName = fileName;
        if (dlg.ShowDialog() != DialogResult.OK)
            return false;
        fileName = dlg.FileName;
        return true;
    }

    /// <summary>
    /// Returns false if the dialog is canceled or the file does not exist; fileText is then "".
    /// </summary>
    public static bool FileDialogRead(E_FileFilter filter, out string fileText, string fileName = "")
    {
        fileText = "";

        if (fileName == "")             //No file specified try open dialog
            if (!FileDialog(filter, ref fileName, false, false))
                return false;

        if (!File.Exists(fileName))
            return false;

        fileText = File.ReadAllText(fileName);
        return true;
    }

    /// <summary>
    /// Asks for a file with a Save dialog and writes the text to it. Returns false on cancel.
    /// </summary>
    public static bool FileDialogWrite(string text)
    {
        string fileName = "";
        if (!FileDialog(E_FileFilter.text, ref fileName, true, true))
            return false;
        File.WriteAllText(fileName, text);
        return true;
    }
}
