/*
 * Checks that the disk write rate from Info accounts for at least the bytes written and synced
 * between the baseline sample and the next sample.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CPUInfos.Tests
{
    public class InfoTests
    {
        [Fact]
        public void DiskWriteRate_CountsBytesSyncedSinceBaseline()
        {
            // 8 << 20 is 8 MiB, or 8,388,608 bytes.
            const int size = 8 << 20;
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "disk-" + Guid.NewGuid().ToString("N"));
            var info = new Sys.Info();
            // The clock starts before the baseline, so its elapsed time is at least the interval
            // Info measures, and rate × elapsed can only overstate the bytes counted.
            Stopwatch elapsed = Stopwatch.StartNew();
            info.GetDiskPerform();
            try
            {
                using (var stream = new FileStream(file, FileMode.CreateNew))
                {
                    var data = new byte[size];
                    new Random().NextBytes(data);
                    stream.Write(data, 0, size);
                    // Flush(true) forces the data to the disk so it shows in the sectors-written
                    // count.
                    stream.Flush(true);
                }
                double rate = info.GetSysInfo().DiskWriteBytesPerSec;
                Assert.True(rate * elapsed.Elapsed.TotalSeconds >= size, "write rate " + rate + " B/s");
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
