using Microsoft.VisualBasic.Devices;
using System;
using System.Diagnostics;
using System.IO;

namespace Sys
{
    /// <summary>
    /// Samples the CPU, memory and disk figures of this machine, on Windows and under Mono.
    /// </summary>
    public class Info
    {
        /// <summary>One snapshot of the machine.</summary>
        public class SysInfo
        {
            /// <summary>Total CPU usage over all cores, in percent.</summary>
            public float CpuUsage { get; set; }
            public ulong TotalPhysicalMemory { get; set; }
            public ulong AvailablePhysicalMemory { get; set; }
            /// <summary>Bytes per second over the physical disks, since the previous sample.</summary>
            public double DiskReadBytesPerSec { get; set; }
            public double DiskWriteBytesPerSec { get; set; }
        }

        private const int SECTOR_SIZE = 512;   // /proc/diskstats counts 512-byte sectors

        private readonly PerformanceCounter _cpu = new PerformanceCounter("Processor", "% Processor Time", "_Total");
        private readonly ComputerInfo _memory = new ComputerInfo();
        private readonly PerformanceCounter _diskRead;
        private readonly PerformanceCounter _diskWrite;
        private readonly Stopwatch _sinceDiskSample = new Stopwatch();
        private long _bytesRead;
        private long _bytesWritten;

        public Info()
        {
            _cpu.NextValue();   // the first value is always 0
            // Mono has no "PhysicalDisk" category; elsewhere the disks are read from /proc/diskstats.
            if (IsWindows())
            {
                _diskRead = new PerformanceCounter("PhysicalDisk", "Disk Read Bytes/sec", "_Total");
                _diskWrite = new PerformanceCounter("PhysicalDisk", "Disk Write Bytes/sec", "_Total");
            }
        }

        /// <summary>
        /// Disk read and write rates in bytes per second since the previous call. The first call
        /// only sets the baseline and gives 0.
        /// </summary>
        public (double Read, double Write) GetDiskPerform()
        {
            if (IsWindows())
                return (_diskRead.NextValue(), _diskWrite.NextValue());

            long read = 0, written = 0;
            foreach (string line in File.ReadAllLines("/proc/diskstats"))
            {
                string[] field = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Only whole physical disks have a device under /sys/block; partitions, loop and
                // mapped devices are left out, so no traffic is counted twice.
                if (field.Length > 9 && Directory.Exists("/sys/block/" + field[2] + "/device"))
                {
                    read += long.Parse(field[5]) * SECTOR_SIZE;
                    written += long.Parse(field[9]) * SECTOR_SIZE;
                }
            }
            double seconds = _sinceDiskSample.Elapsed.TotalSeconds;
            bool baseline = !_sinceDiskSample.IsRunning;
            var rates = baseline ? (0, 0) : ((read - _bytesRead) / seconds, (written - _bytesWritten) / seconds);
            _bytesRead = read;
            _bytesWritten = written;
            _sinceDiskSample.Restart();
            return rates;
        }

        public SysInfo GetSysInfo()
        {
            var disk = GetDiskPerform();
            return new SysInfo
            {
                CpuUsage = _cpu.NextValue(),
                TotalPhysicalMemory = _memory.TotalPhysicalMemory,
                AvailablePhysicalMemory = _memory.AvailablePhysicalMemory,
                DiskReadBytesPerSec = disk.Read,
                DiskWriteBytesPerSec = disk.Write
            };
        }

        private static bool IsWindows()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }
    }
}
