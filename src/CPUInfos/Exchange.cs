using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace CPUInfos
{
    /// <summary>Windows/Linux 通过共享内存交换 JSON 的轻量级通道 v2026-03-25</summary>
    public sealed class Exchange : IDisposable
    {
        /// <summary>固定 1 MiB 缓冲，足够大型 JSON；可自行调大</summary>
        private const int CAPACITY = 1 << 20;          // 1,048,576

        /// <summary>
        /// Resolved once in the constructor; every process that passes the same mapName, or the
        /// same explicit path, maps this same file.
        /// </summary>
        private readonly string _shmPath;              // 最终使用的文件路径
        private MemoryMappedFile _mmf;                 // RAII 句柄
        private MemoryMappedViewAccessor _acc;
        /// <summary>
        /// The sequence counter sits in the last 4 bytes; payloads are capped at CAPACITY - 8 so
        /// the JSON starting at offset 4 never reaches it.
        /// </summary>
        private const int SEQ_OFFSET = CAPACITY - 4;   // 1,048,572

        /// <summary>使用指定 mapName (shm_ShotTable / shm_res) 初始化共享内存</summary>
        public Exchange(string mapName, string shmPath = null)
        {
            // 1) 计算文件位置
            if (!string.IsNullOrWhiteSpace(shmPath))
            {
                // Trimmed and made absolute, so relative paths from different working directories
                // still resolve to one fixed file.
                _shmPath = Path.GetFullPath(shmPath.Trim());
            }
            else
            {
                string file = mapName + ".bin";
                _shmPath = IsWindows()
                    ? Path.Combine(Path.GetTempPath(), file)   // %TEMP%
                    : Path.Combine("/dev/shm", file);          // /dev/shm
            }
            string dir = Path.GetDirectoryName(_shmPath);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            // 2) 打开或创建共享内存文件
            if (!TryCreateMMF())
            {
                // 万一文件损坏，先删掉再试一次
                try { File.Delete(_shmPath); } catch { }
                if (!TryCreateMMF())
                    throw new IOException("[SystemInfos] 无法创建共享内存文件: " + _shmPath);
            }
        }

        /// <summary>
        /// Returns false instead of throwing, so the constructor can delete the file and retry
        /// once.
        /// </summary>
        private bool TryCreateMMF()
        {
            // 共享模式 = 读写 + 双方共享
            FileStream fs = null;
            try
            {
                fs = new FileStream(_shmPath, FileMode.OpenOrCreate,
                                    FileAccess.ReadWrite, FileShare.ReadWrite);
                // A new or short file is first grown to exactly 1 MiB, since Mono does not map
                // past a file's end. leaveOpen is true, so the stream is disposed here in finally
                // and the mapping keeps the file open.
                if (fs.Length < CAPACITY) fs.SetLength(CAPACITY);
                _mmf = MemoryMappedFile.CreateFromFile(
                        fs, null, CAPACITY,
                        MemoryMappedFileAccess.ReadWrite,
                        HandleInheritability.None, true);
                _acc = _mmf.CreateViewAccessor(0, CAPACITY);
                return true;
            }
            catch
            {
                fs?.Dispose();
                _mmf?.Dispose();
                _acc?.Dispose();
                return false;
            }
            finally
            {
                fs?.Dispose();          // 只给操作系统留引用，C# 句柄用完即释
            }
        }

        // ---------------- 写 ----------------
        public void Write<T>(T obj)
        {
            // Serialized before taking the lock so JSON work never blocks readers. Size is checked
            // in UTF-8 bytes, not characters.
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
            if (data.Length > CAPACITY - 8) throw new ArgumentException("too big");

            // 只有单写者进程/线程才安全，因此用 Exclusive 锁
            _lockwrite.EnterWriteLock();
            try
            {
                // 1. 读旧序号（第 1048572 偏移，占 4 字节）
                if (_seq < 0)
                    _seq = _acc.ReadInt32(SEQ_OFFSET) & 0x7FFF_FFFE; // 最前置为偶数
                // Masking to 31 bits keeps the counter non-negative. At 0x7FFFFFFF the next step
                // wraps to 0, so odd and even still alternate.
                _seq = (_seq + 1) & 0x7FFF_FFFF;             // 奇数 → 正在写入
                _acc.Write(SEQ_OFFSET, _seq);
                Thread.MemoryBarrier();                     // 写屏障

                // 2. 写 JSON
                _acc.WriteArray(4, data, 0, data.Length);
                // The length prefix is written after the payload, between the odd and even counter
                // stores.
                _acc.Write(0, data.Length);                 // 长度

                // 3. 刷序号 → 变偶
                Thread.MemoryBarrier();
                // With an even value the write is complete. A reader that sees the same even value
                // before and after a copy knows the copy is whole.
                _seq = (_seq + 1) & 0x7FFF_FFFF;             // 偶数 → 写入完成
                _acc.Write(SEQ_OFFSET, _seq);
            }
            finally
            {
                _lockwrite.ExitWriteLock();
            }
        }

        // ---------------- 读 ----------------
        public T Read<T>()
        {
            // The lock is static, so it orders threads in this process only. Against a writer in
            // another process, the copy is taken again until the counter is the same even value
            // before and after it.
            _lockwrite.EnterReadLock();
            try
            {
                int seq, len;
                byte[] buf;
                do
                {
                    seq = _acc.ReadInt32(SEQ_OFFSET);
                    Thread.MemoryBarrier();
                    len = _acc.ReadInt32(0);
                    buf = len <= 0 || len > SEQ_OFFSET ? null : new byte[len];
                    if (buf != null) _acc.ReadArray(4, buf, 0, len);
                    Thread.MemoryBarrier();
                } while ((seq & 1) != 0 || seq != _acc.ReadInt32(SEQ_OFFSET));
                // A zero, negative or oversized prefix, as in a new all-zero file, gives
                // default(T) instead of an exception.
                if (buf == null) return default(T);
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(buf));
            }
            finally
            {
                _lockwrite.ExitReadLock();
            }
        }

        /// <summary>
        /// Later Read or Write calls still use the disposed accessor.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                _acc?.Dispose();
                _mmf?.Dispose();
            }
        }
        private static bool IsWindows()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }
        private readonly object _lock = new object();
        private int _seq = -1;
        private static readonly ReaderWriterLockSlim _lockwrite = new ReaderWriterLockSlim();
    }
}
