using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CPUInfos.Tests
{
    public class ExchangeTests
    {
        private const int CAPACITY = 1 << 20;

        /// <summary>The other process of the cross-process test: prints what it reads.</summary>
        private static void Main(string[] args)
        {
            using (var reader = new Exchange("reader", args[0]))
                Console.Write(JsonConvert.SerializeObject(reader.Read<int[]>()));
        }

        private static string NewPath()
        {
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
                var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPUInfos.Tests.exe") + "\" \"" + path + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                };
                using (Process other = Process.Start(start))
                {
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
        public void NewFileAtDefaultPath_ReadsDefault()
        {
            string mapName = "exchange-" + Guid.NewGuid().ToString("N");
            try
            {
                using (var exchange = new Exchange(mapName))
                {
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
