/*
 * Checks that the GXD400 v10x class accepts only a file with the right size and with the model
 * word 0x01FC stored big-endian at offset 6.
 */
using System;
using System.IO;

using Lorvolin.Bus.AdminConsole.AcFileIO;
using Xunit;

namespace AcFileIO.Tests
{
    public class Gxd400Tests : TempDirTest
    {
        /// <summary>Model word 0x01FC stored big-endian at offset 6.</summary>
        private string MakeFile(string name, int size, byte hi, byte lo)
        {
            // The version and device are 0, so only the size and the bytes at 6 and 7 matter to
            // these tests.
            return new SetupFileMaker(size, 0, 0).Byte(6, hi).Byte(7, lo).Save(Path.Combine(m_dir, name));
        }

        [Fact]
        public void ValidSetupFile_AcceptsGxd400File()
        {
            Assert.Equal(3000, new DataFileGxd400V10x().ValidSetupFile(MakeFile("ok.dat", 113512, 0x01, 0xFC)));
        }

        [Theory]
        [InlineData(113512, 0xFC, 0x01)]
        [InlineData(113511, 0x01, 0xFC)]
        public void ValidSetupFile_RejectsWrongModelOrSize(int size, byte hi, byte lo)
        {
            // Swapped model bytes and a file one byte short both give 3024, the version code, not
            // the size code.
            Assert.Equal(3024, new DataFileGxd400V10x().ValidSetupFile(MakeFile("bad.dat", size, hi, lo)));
        }
    }
}
