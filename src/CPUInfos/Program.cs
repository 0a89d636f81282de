/*
 * Initializes a CPUID SDK instance from the application's base directory and, only if that
 * succeeds, starts a worker thread that repeatedly gathers system information, refreshes the SDK
 * and writes the information as indented JSON to a fixed file in the temp folder. Startup
 * exceptions are shown as JSON in an error dialog, while loop exceptions go to the console and the
 * loop carries on.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace CPUInfos
{
    public static class Program
    {
        private static volatile Boolean _shouldStop = false;
        private static String dllPath = AppDomain.CurrentDomain.BaseDirectory + "\\";
        public static CPUIDSDK pSDK;

        [STAThread]
        private static void Main()
        {
            int nDllVersion = 0;
            int nHandleError = 0;
            int nErrorExtCode = 0;
            uint initFlags = 0x7FFFFFFF;
            // A new thread is a foreground thread by default, so the process keeps running after
            // Main returns.
            var worker = new Thread(ThreadLoop);

            try
            {
                pSDK = new CPUIDSDK();
                pSDK.CreateInstance();
                // If Init returns false, the worker never starts and Main returns without
                // reporting the error codes.
                if (pSDK.Init(dllPath, "cpuidsdk.dll", initFlags, ref nHandleError, ref nErrorExtCode))
                {
                    pSDK.GetDllVersion(ref nDllVersion);
                    worker.Start();
                }

            }
            catch (Exception ex)
            {
                String jsonSerException = JsonConvert.SerializeObject(ex, Formatting.Indented);
                MessageBox.Show(jsonSerException, "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static void ThreadLoop()
        {
            Sys.Info SysInfoMachine = new Sys.Info();
            SysInfoMachine.GetDiskPerform();//need call once before usage
            while (!_shouldStop)
            {
                try
                {
                    Sys.Info.SysInfo sysInfo = SysInfoMachine.GetSysInfo();
                    pSDK.RefreshInformation();
                    String jsonSer = JsonConvert.SerializeObject(sysInfo, Formatting.Indented);
                    String jsonSerFile = Path.GetTempPath() + "HT_TXJ_MONITOR_SysInfo.json";
                    // Each pass overwrites the whole file with the latest snapshot.
                    File.WriteAllText(jsonSerFile, jsonSer);
                    // The pause sits inside the try, so after an exception the loop retries at
                    // once without waiting.
                    Thread.Sleep(500);
                }
                catch (NullReferenceException nullEx)
                {
                    Console.WriteLine("NullReferenceException: " + nullEx.Message);
                }
                catch (IOException ioEx)
                {
                    Console.WriteLine("IOException: " + ioEx.Message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception: " + ex.Message);
                }
            }
        }
    }
}
