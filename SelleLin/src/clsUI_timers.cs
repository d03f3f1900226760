/*
 * Gives polling-based ticks at about 5 Hz and 1 Hz: the constructor starts two stopwatches, and
 * each get method returns true once its interval has passed and restarts its stopwatch.
 */
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Windows.Forms;

namespace SelleLin
{
    public class clsUI_timers
    {
        public Stopwatch sw5Hz = new Stopwatch();
        public Stopwatch sw1Hz = new Stopwatch();


        public bool FiveHz;
        public bool OneHz;

        public clsUI_timers() //constructor,
        {
            if (!sw5Hz.IsRunning) sw5Hz.Start();
            FiveHz = true;
            if (!sw1Hz.IsRunning) sw1Hz.Start();
            OneHz = true;

        }

        public bool get5Hz()
        {
            // The test is strictly greater than, so a poll at exactly 200 ms still returns false.
            if (sw5Hz.ElapsedMilliseconds > 200)
            {
                sw5Hz.Restart();
                return true;
            }
            return false;
        }

        public bool get1Hz()
        {
            // Ticks can only come as often as the caller polls.
            if (sw1Hz.ElapsedMilliseconds > 1000)
            {
                sw1Hz.Restart();
                return true;
            }
            return false;
        }



    }//end of class
}
