/*
 * Tests the Exchange type, which passes objects serialized as JSON through a file, both between
 * two instances in one process and between two processes. The test assembly also acts as the
 * second process. StartOther runs its own exe under mono, and Main then either prints one Read as
 * JSON or writes payloads in an endless loop. Each test uses a fresh file and deletes it in a
 * finally block.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace CPUInfos.Tests
{
    public class ExchangeTests
    {
        /// <summary>
        /// 1 &lt;&lt; 20 is 1,048,576. The oversized payload at 257 is sized from this value, so it
        /// has to match the exchange's capacity.
        /// </summary>
        private const int CAPACITY = 1 << 20;

        /// <summary>
        /// The other process of the cross-process tests: prints what it reads or, given "write",
        /// writes [0] and a thousand 1s in turn until it is killed.
        /// </summary>
        private static void Main(string[] args)
        {
            using (var other = new Exchange("other", args[0]))
            {
                // One argument means read once and print. Any second argument means write forever:
                // i = 0 writes [0], i = 1 writes 1 + 999 = 1000 ones, and the two alternate until
                // the test kills the process.
                if (args.Length == 1)
                    Console.Write(JsonConvert.SerializeObject(other.Read<int[]>()));
                else
                    for (int i = 0; ; i++)
                        other.Write(Enumerable.Repeat(i % 2, 1 + i % 2 * 999).ToArray());
            }
        }

        private static Process StartOther(string arguments)
        {
            // The exe path is quoted so that spaces survive. Output is redirected so the test can
            // read what the child prints, which requires UseShellExecute = false.
            return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPUInfos.Tests.exe") + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
        }

        private static string NewPath()
        {
            // A GUID in "N" form is 32 hex digits, so tests running in parallel never share a
            // file.
            return Path.Combine(Path.GetTempPath(), "exchange-" + Guid.NewGuid().ToString("N") + ".bin");
        }

        [Fact]
        public void WrittenObject_IsReadByAnotherExchange_AndAnotherProcess()
        {
            string path = NewPath();
            try
            {
                using (var writer = new Exchange("writer", path))
                using (var reader = new Exchange("reader", path))
                {
                    writer.Write(new[] { 1, 2 });
                    Assert.Equal(new[] { 1, 2 }, reader.Read<int[]>());
                }
                // This runs after both exchanges are disposed, so the data must still be in the
                // file for the child to read it.
                using (Process other = StartOther("\"" + path + "\""))
                {
                    // Reading to the end before WaitForExit keeps a full output pipe from blocking
                    // the child.
                    Assert.Equal("[1,2]", other.StandardOutput.ReadToEnd());
                    other.WaitForExit();
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ReadWhileAnotherProcessWrites_GetsWholePayloads()
        {
            string path = NewPath();
            using (var reader = new Exchange("reader", path))
            using (Process writer = StartOther("\"" + path + "\" write"))
            {
                try
                {
                    int whole = 0;
                    for (var clock = Stopwatch.StartNew(); clock.ElapsedMilliseconds < 3000;)
                    {
                        // Null means nothing readable yet and is skipped. Every other result must
                        // be a whole [0] or a whole array of 1000 ones, so a read torn between two
                        // writes fails on length or on values.
                        int[] read = reader.Read<int[]>();
                        if (read == null) continue;
                        Assert.Equal(read[0] == 0 ? 1 : 1000, read.Length);
                        Assert.All(read, value => Assert.Equal(read[0], value));
                        whole++;
                    }
                    Assert.NotEqual(0, whole);
                }
                finally
                {
                    // The writer never stops by itself. It must have exited before the file is
                    // deleted.
                    writer.Kill();
                    writer.WaitForExit();
                    File.Delete(path);
                }
            }
        }

        [Fact]
        public void NewFileAtDefaultPath_ReadsDefault()
        {
            string mapName = "exchange-" + Guid.NewGuid().ToString("N");
            try
            {
                // With no path given, the file lives at /dev/shm/<name>.bin, which is why the
                // finally block deletes it there.
                using (var exchange = new Exchange(mapName))
                {
                    // A fresh file reads back as the type's default: null for an array, 0 for an
                    // int.
                    Assert.Null(exchange.Read<int[]>());
                    Assert.Equal(0, exchange.Read<int>());
                }
            }
            finally
            {
                File.Delete(Path.Combine("/dev/shm", mapName + ".bin"));
            }
        }

        [Fact]
        public void TooBigPayload_Throws_AndKeepsPrevious()
        {
            string path = NewPath();
            try
            {
                using (var exchange = new Exchange("big", path))
                {
                    exchange.Write("kept");
                    // The JSON string adds two quotes: CAPACITY - 9 characters are one byte too many.
                    Assert.Throws<ArgumentException>(() => exchange.Write(new string('x', CAPACITY - 9)));
                    // The rejected write must leave the earlier payload readable.
                    Assert.Equal("kept", exchange.Read<string>());
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
