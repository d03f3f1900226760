using SelleLin;

// Opens a DMS sensor on the serial port named on the command line, runs its SyncLoop and prints a
// few readings (signal and calibrated distance in the sensor's configured unit), then closes.
class Program
{
    static async Task<int> Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "/dev/ttyUSB9";
        var dms = new clsDMS(new clsComConnect { Name = "COM: " + port, ConnectString = port, BPS = 115200 });
        WindowsFormsSynchronizationContext.AutoInstall = false;   // no message loop here: awaits resume on the pool
        var state = new Button { Text = "DMS" };   // SyncLoop shows its progress in a button's text
        Task<int> loop = dms.SyncLoop(state);
        if (!await dms.WaitForRunState(10000))
        {
            Console.WriteLine("no sensor on " + port + ", code " + await loop);
            return 1;
        }
        var uom = dms.C.getKVuom();
        Console.WriteLine($"sensor {dms.C.getKVI(E_Key.serial)}, distances in {clsUOM.UOMenumStr(uom)}");
        for (int i = 0; i < 5; i++)
        {
            clsDMS.clsT t = await dms.NewTargetReady(1);
            Console.WriteLine($"signal {t.chA[0].signal:F4}  distance {t.chA[0].distnC.ToDbl(uom):F3}");
        }
        dms.runState = clsDMS.E_runState.off;
        Console.WriteLine("closed, code " + await loop);
        return 0;
    }
}
