namespace ComTerminal
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var frm = new frmTerminal();
            // Mono lays the 46-px buttons out 20 px high and draws no caption under 22 px: grow them there.
            if (Type.GetType("Mono.Runtime") != null)
                frm.Scale(new SizeF(1f, 1.1f));
            Application.Run(frm);
        }
    }
}
