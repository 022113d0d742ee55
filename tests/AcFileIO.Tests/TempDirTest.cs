using System;
using System.IO;

namespace AcFileIO.Tests
{
    /// <summary>Gives each test its own temporary folder, deleted afterwards.</summary>
    public abstract class TempDirTest : IDisposable
    {
        protected readonly string m_dir = Path.Combine(Path.GetTempPath(), "acfileio-" + Guid.NewGuid().ToString("N"));

        protected TempDirTest()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }
    }
}
