/*
 * Runs the built CPUInfos.exe under mono as a separate process, each run in its own folder that
 * also serves as its temp folder. With the library present, the program must keep rewriting a JSON
 * snapshot there with plausible machine figures. Without the library, it must stay at an error
 * dialog and write no snapshot. WaitForSnapshot polls the file and tolerates catching it in the
 * middle of a rewrite.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace CPUInfos.Tests
{
    public class MonitorTests
    {
        /// <summary>
        /// Starts a copy of the built program in a fresh folder, which is also its temp folder.
        /// </summary>
        private static Process Start(string folder, bool withLibrary)
        {
            // cpuidsdk.dll is copied only when asked for. Leaving it out drives the error path
            // tested at 381.
            string[] files = withLibrary
                ? new[] { "CPUInfos.exe", "Newtonsoft.Json.dll", "cpuidsdk.dll" }
                : new[] { "CPUInfos.exe", "Newtonsoft.Json.dll" };
            foreach (string file in files)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            var start = new ProcessStartInfo("mono", "CPUInfos.exe") { WorkingDirectory = folder, UseShellExecute = false };
            // MONO_IOMAP=all lets Mono resolve Windows-style paths, with backslashes and any
            // letter case, inside this folder.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // TMPDIR points the program's temp folder here, so the snapshot lands where the test
            // looks for it.
            start.EnvironmentVariables["TMPDIR"] = folder;
            return Process.Start(start);
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "CPUInfosTest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void Start_RewritesSnapshotWithMachineFigures()
        {
            string folder = NewFolder();
            string snapshot = Path.Combine(folder, "HT_TXJ_MONITOR_SysInfo.json");
            using (Process monitor = Start(folder, withLibrary: true))
            {
                try
                {
                    // DateTime.MinValue accepts the first snapshot, whenever it was written.
                    Sys.Info.SysInfo first = WaitForSnapshot(snapshot, DateTime.MinValue);
                    Assert.InRange(first.CpuUsage, 0f, 100f);
                    Assert.InRange(first.AvailablePhysicalMemory, 1UL, first.TotalPhysicalMemory);
                    Assert.True(first.DiskReadBytesPerSec >= 0 && first.DiskWriteBytesPerSec >= 0);
                    // This waits for a write strictly later than the first one, which shows the
                    // program rewrites the snapshot again and again.
                    WaitForSnapshot(snapshot, File.GetLastWriteTimeUtc(snapshot));
                }
                finally
                {
                    // The monitor runs until it is killed. The recursive delete removes the copied
                    // files and the snapshot.
                    monitor.Kill();
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>Waits for a whole snapshot written after the given time.</summary>
        private static Sys.Info.SysInfo WaitForSnapshot(string snapshot, DateTime after)
        {
            // Up to 100 tries, sleeping 100 ms after each failed one, gives roughly 10 seconds
            // before the timeout.
            for (int tries = 0; tries < 100; tries++, Thread.Sleep(100))
            {
                try
                {
                    // An empty file deserializes to null, so ?? throws an IOException, which sends
                    // it down the same retry path as a partial write.
                    if (File.Exists(snapshot) && File.GetLastWriteTimeUtc(snapshot) > after)
                        return JsonConvert.DeserializeObject<Sys.Info.SysInfo>(File.ReadAllText(snapshot)) ?? throw new IOException();
                }
                catch (Exception e) when (e is IOException || e is JsonException)
                {
                    // caught in the middle of a rewrite
                }
            }
            throw new TimeoutException("no snapshot written after " + after.ToString("o"));
        }

        [Fact]
        public void StartWithoutLibrary_StaysAtErrorDialog_WritesNoSnapshot()
        {
            string folder = NewFolder();
            using (Process monitor = Start(folder, withLibrary: false))
            {
                try
                {
                    // Without a display the dialog can't show and the process ends at once.
                    Assert.False(monitor.WaitForExit(3000), "the error dialog did not stay open");
                    // While the dialog is open, no snapshot may have been written.
                    Assert.False(File.Exists(Path.Combine(folder, "HT_TXJ_MONITOR_SysInfo.json")));
                }
                finally
                {
                    monitor.Kill();
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
