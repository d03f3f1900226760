// --- STAND-ALONE UPDATER CLASS NEEDED BY LOCAL PRE-EXISTING FW ---
using System;
using System.IO.Ports;
using System.Threading.Tasks;
using System.IO;
using System.Windows.Forms;

namespace SelleLin
{
    /// <summary>
    /// Sends a raw firmware file to an ESP32 over a SerialPort it opens itself. It sends "update",
    /// waits for the device's start text, then streams the file in chunks.
    /// </summary>
    public class Esp32SerialPortUpdater
    {
        private const string MAGIC_KEY = "FLASHUPDATE";
        private const string READY_SIGNAL = "Magic key received."; //expect this back
        private const int CHUNK_SIZE = 1024; //bytes per fw chunk
        private const int BAUD_RATE = 115200;

        /// <summary>
        /// Returns true once every byte is written; a missing file, no ready text or any exception
        /// shows a message and returns false. The using block disposes the port on every return
        /// path.
        /// </summary>
        public async Task<bool> UpdateFirmware(string comPort, string firmwarePath, IProgress<int> progress = null, int readyTimeout = 5000)
        {
            if (!File.Exists(firmwarePath))
            {
                MessageBox.Show("Firmware file not found.");
                return false;
            }

            try
            {
                using (SerialPort serial = new SerialPort(comPort, BAUD_RATE))
                {
                    serial.ReadTimeout = readyTimeout;
                    serial.WriteTimeout = 2000;
                    serial.Open();

                    // Dropping input already buffered keeps old device output from being taken for
                    // the ready text.
                    serial.DiscardInBuffer();

                    // Send "update" to ESP32
                    serial.Write("update\n");

                    // Wait for "Starting firmware update..." ready signal
                    if (!await WaitForReady(serial, readyTimeout))
                    {
                        MessageBox.Show("ESP32 did not respond with ready signal.");
                        return false;
                    }

                    // Delay a bit to allow ESP32 to move into OTA mode
                   await Task.Delay(100);

                    byte[] firmware = File.ReadAllBytes(firmwarePath);
                    int totalSize = firmware.Length;
                    int offset = 0;

                    while (offset < totalSize)
                    {
                        // The final chunk is the remainder: a 2500-byte file goes out as 1024,
                        // 1024 and 452 bytes.
                        int chunkLen = Math.Min(CHUNK_SIZE, totalSize - offset);
                        serial.Write(firmware, offset, chunkLen);
                        offset += chunkLen;
                        // Progress is an integer percent of bytes written: for 2500 bytes it
                        // reports 40, 81 and 100.
                        progress?.Report((offset * 100) / totalSize);
                        await Task.Delay(10); // Give ESP32 time to write
                    }

                    MessageBox.Show("Firmware update complete.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Firmware update failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds everything received so far to one string every 50 ms, so a ready text split across
        /// reads still matches, and gives up at the wall-clock deadline.
        /// </summary>
        private async Task<bool> WaitForReady(SerialPort serial, int timeoutMs)
        {
            DateTime timeout = DateTime.Now.AddMilliseconds(timeoutMs);
            string received = "";

            while (DateTime.Now < timeout)
            {
                try
                {
                    received += serial.ReadExisting();
                    if (received.Contains("Starting firmware update..." ))
                        return true;
                }
                catch (TimeoutException)
                {
                    await Task.Delay(100);
                }
                await Task.Delay(50);
            }
            return false;
        }
    }


    //after the update "update" command sent, then send fw filename then chunks (using open com). 
    public class Esp32SerialUpdater_v1
    {
        private const string MAGIC_KEY = "FLASHUPDATE";
        private const int CHUNK_SIZE = 1024; // Bytes per chunk
        private const int BAUD_RATE = 115200;

        /// <summary>
        /// Same chunked transfer over a clsCom opened at 115200 baud. Finish closes the port on
        /// every exit, and the TextBox gets one "Update:N" percent line per chunk.
        /// </summary>
        public async Task<bool> UpdateFirmware(clsComConnect comCon, string firmwarePath, TextBox txt)
        {
            clsCom Com = new clsCom(comCon);

            async Task<bool> Finish(string msg = "", bool rtn = false)
            {
                if (msg != "") MessageBox.Show(msg);
                await Com.Close();
                return rtn;
            }

            if (!File.Exists(firmwarePath))
            { return await Finish("Firmware file not found", false); }

            if (!await Com.Open( BAUD_RATE)) return await Finish("com open failed", false);

            try
            {
                // The key is written once here, then SendExpect sends it again and waits up to 5 s
                // for "Start Firmware Update".
                Com.Write(MAGIC_KEY);
                txt.Text = "key sent key\r\n";
                await Task.Delay(10); //give it a slight delay
                if ((await Com.SendExpect(MAGIC_KEY, "Start Firmware Update", 5000)).ok == false)
                { return await Finish("Magic key not read", false); }

                // Waits 500 ms after the device's reply before sending the first chunk.
                await Task.Delay(500); //give it a delay before starting!!

                byte[] firmware = File.ReadAllBytes(firmwarePath);
                int totalSize = firmware.Length;
                int offset = 0;

                while (offset < firmware.Length)
                {
                    int chunk = Math.Min(CHUNK_SIZE, totalSize - offset);

                    // Chunks are 1024 bytes except the remainder, with a 10 ms pause after each.
                    Com.WriteBA(firmware, offset, chunk);

                    offset += chunk;
                    txt.AppendText($"Update:{offset * 100 / firmware.Length}" + "\r\n");
                    await Task.Delay(10); //give a slight delay
                }


                return await Finish("", true);
            }
            catch (Exception ex)
            { return await Finish("update failed:" + ex.ToString(), false); }
        }

    }
}
