/*
 * Test scaffolding: a base class gives each xUnit test instance its own uniquely named temp folder
 * and deletes it after the test, and helper methods read a value from a RecProperties, failing the
 * test when it is not stored.
 */
using System;
using System.IO;

using Lorvolin.Bus.AdminConsole.AcDocument;
using Xunit;

namespace AcFileIO.Tests
{
    /// <summary>Gives each test its own temporary folder, deleted afterwards.</summary>
    public abstract class TempDirTest : IDisposable
    {
        /// <summary>
        /// The Guid makes the folder name unique, so tests running at the same time never share a
        /// folder.
        /// </summary>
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

    /// <summary>Reads a value that must be stored in a RecProperties.</summary>
    internal static class Stored
    {
        public static int Int(RecProperties rec, int id, int i = -1, int j = -1)
        {
            int value = -1;
            // The overload depends on which indexes are given: a negative i reads the plain value,
            // otherwise a negative j reads the one-index form, and both set reads the two-index
            // form.
            Assert.True((i < 0) ? rec.GetValue(id, ref value) : (j < 0) ? rec.GetValue(id, i, ref value) : rec.GetValue(id, i, j, ref value));
            return value;
        }

        public static string Str(RecProperties rec, int id, int i = -1)
        {
            string value = null;
            Assert.True((i < 0) ? rec.GetValue(id, ref value) : rec.GetValue(id, i, ref value));
            return value;
        }
    }
}
