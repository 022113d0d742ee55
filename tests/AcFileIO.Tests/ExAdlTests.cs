/*
 * Tests the EX ADL setup-file classes (EX310 Rev10 to Rev13 and ExAdlRev13) on sealed byte images
 * made with SetupFileMaker. The tests check version and size validation, item loading from fixed
 * offsets and record tables, save and reload, CSV rows, and which sum ranges give 3023. Each
 * revision is a fixed file size with its own version stamp, and device byte 0x20 marks this
 * family.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Xunit;

namespace AcFileIO.Tests
{
    public class ExAdlTests : TempDirTest
    {
        /// <summary>
        /// Each revision makes the file longer: Rev11 adds 88 bytes to V10 and Rev13 adds another
        /// 144.
        /// </summary>
        private const int V10Size = 479888, Rev11Size = 479976, Rev13Size = 480120;
        /// <summary>
        /// The stamps fall by one for each revision: 0xF6FD, then 0xF6FC, then 0xF6FB.
        /// </summary>
        private const ushort V10Ver = 0xF6FD, Rev11Ver = 0xF6FC, Rev13Ver = 0xF6FB;

        private string Save(SetupFileMaker file, string name = "setup.dat")
        {
            return file.Save(Path.Combine(m_dir, name));
        }

        [Fact]
        public void ValidSetupFile_AcceptsRev11File()
        {
            Assert.Equal(3000, new DataFileEx310Rev11().ValidSetupFile(Save(new SetupFileMaker(Rev11Size, Rev11Ver, 0x20))));
        }

        [Fact]
        public void LoadSetupFile_Rev10ReadsV10xFile()
        {
            // record 1 of the 392-byte table starts at 477; block 1 of the 204-byte table starts at 77476
            string path = Save(new SetupFileMaker(V10Size, V10Ver, 0x20)
                .Byte(16, 7).Word(24, 0x1234).Word(28, 0x0102)
                .Text(480, "CAM-2").Word(514, 0x0BB8).Byte(77479, 9)
                .Text(77116, "EX-ADL").Byte(308653, 1)
                .Byte(479844, 5).Text(479864, "pw123456").SealAdl());
            RecProperties rec = new RecProperties();

            // The Rev10 class reads a file stamped V10x, and only the items set above are checked.
            Assert.Equal(3000, new DataFileEx310Rev10().LoadSetupFile(path, rec));

            Assert.Equal(0x20, Stored.Int(rec, 477));
            // Item 481 is the sum of the two version bytes: 0xF6 + 0xFD = 246 + 253 = 499.
            Assert.Equal(0xF6 + 0xFD, Stored.Int(rec, 481));
            Assert.Equal(7, Stored.Int(rec, 20));
            Assert.Equal(0x1234, Stored.Int(rec, 862));
            Assert.Equal(0x0102, Stored.Int(rec, 865));
            Assert.Equal("CAM-2", Stored.Str(rec, 487, 1));
            // The word 0x0BB8 written at 514, inside record 1, loads as 3000 for item 488 index 1.
            Assert.Equal(3000, Stored.Int(rec, 488, 1));
            // Offset 77479 is 77476 + 3, so the byte lands at index 3 of block 1 for item 503.
            Assert.Equal(9, Stored.Int(rec, 503, 1, 3));
            Assert.Equal("EX-ADL", Stored.Str(rec, 920));
            Assert.Equal(1, Stored.Int(rec, 572));
            Assert.Equal(5, Stored.Int(rec, 1057));
            Assert.Equal("pw123456", Stored.Str(rec, 1063));
        }

        [Fact]
        public void SaveSetupFile_Rev13WritesItemsThatLoadBack()
        {
            // Only offset 77116 is set in the starting file. It is later read back as item 920 to
            // show that the save keeps bytes it does not own.
            string path = Save(new SetupFileMaker(Rev13Size, Rev13Ver, 0x20).Text(77116, "kept").SealAdl());
            RecProperties rec = new RecProperties();
            int[] ids = { 1064, 1065, 1066, 1067, 1070, 1071, 1072, 1073, 1074 };
            foreach (int id in ids)
            {
                // Each item gets its own small value, id minus 1060, so that a value landing in
                // the wrong slot shows up.
                rec.SetValue(id, id - 1060);
            }
            rec.SetValue(1068, "user");
            // A non-ASCII password checks that the text goes through the encoding and back without
            // loss.
            rec.SetValue(1069, "パス");
            for (int i = 0; i < 128; i++)
            {
                // Item 1075 has 128 indexed entries. Values 255 down to 128 fill every entry and
                // still fit in a byte.
                rec.SetValue(1075, i, 255 - i);
            }

            Assert.Equal(3000, new DataFileEx310Rev13().SaveSetupFile(rec, path));

            RecProperties loaded = new RecProperties();
            Assert.Equal(3000, new DataFileEx310Rev13().LoadSetupFile(path, loaded));
            // The ids 1068 and 1069 are left out because they hold text, not numbers.
            Assert.Equal(ids.Select(id => id - 1060), ids.Select(id => Stored.Int(loaded, id)));
            Assert.Equal("user", Stored.Str(loaded, 1068));
            Assert.Equal("パス", Stored.Str(loaded, 1069));
            Assert.Equal(Enumerable.Range(0, 128).Select(i => 255 - i), Enumerable.Range(0, 128).Select(i => Stored.Int(loaded, 1075, i)));
            Assert.Equal("kept", Stored.Str(loaded, 920));

            // a longer ID is cut at its 33-byte field, and an empty password clears the old one
            rec.SetValue(1068, new string('u', 40));
            // An empty password has to overwrite the stored one, not leave the earlier "パス" in
            // place.
            rec.SetValue(1069, string.Empty);
            Assert.Equal(3000, new DataFileEx310Rev13().SaveSetupFile(rec, path));
            Assert.Equal(3000, new DataFileEx310Rev13().LoadSetupFile(path, loaded));
            // Forty characters go in and thirty-three come back, which is the field width.
            Assert.Equal(new string('u', 33), Stored.Str(loaded, 1068));
            Assert.Equal(string.Empty, Stored.Str(loaded, 1069));
        }

        [Fact]
        public void LoadSetupFileCsv_Rev13GivesRev11AndRev13Rows()
        {
            // Offset 479888 gives the auth mode, 479892 the user name and 479784 the
            // setup-error-detect row. Offset 479988 + 5 gives camera index 5.
            string path = Save(new SetupFileMaker(Rev13Size, Rev13Ver, 0x20)
                .Byte(479888, 1).Text(479892, "user").Byte(479784, 2).Byte(479988 + 5, 7).SealAdl());
            List<RecStructData> rows = new List<RecStructData>();

            // The last argument is the model text that is passed along with the rows.
            Assert.Equal(3000, new DataFileExAdlRev13().LoadSetupFileCsv(path, ref rows, "EX310"));

            // 6 rows from the Rev11 block, 5 + 128 from the Rev13 block
            Assert.Equal(139, rows.Count);
            // Single fails if a row appears twice, so these checks also prove that each name is
            // unique.
            Assert.Equal("1", rows.Single(r => r.ItemName == "sPortAuth.bMode").Value);
            Assert.Equal("user", rows.Single(r => r.ItemName == "sPortAuth.bUserName").Value);
            Assert.Equal("2", rows.Single(r => r.ItemName == "sMaintenance.bSetupErrDetect").Value);
            Assert.Equal("7", rows.Single(r => r.ItemName == "sMltAi.bCam[5]").Value);
        }

        [Fact]
        public void ValidSetupFile_RejectsWrongVersionAndSize()
        {
            DataFileEx310Rev11 rev11 = new DataFileEx310Rev11();
            // A V10 file given to the Rev11 class gives the version code.
            Assert.Equal(3024, rev11.ValidSetupFile(Save(new SetupFileMaker(V10Size, V10Ver, 0x20), "v10.dat")));
            // The right stamp with a file one byte short gives the size code.
            Assert.Equal(3022, rev11.ValidSetupFile(Save(new SetupFileMaker(Rev11Size - 1, Rev11Ver, 0x20), "short.dat")));
        }

        [Theory]
        [InlineData(479840)] // whole file
        [InlineData(479860)] // 479844..479859
        [InlineData(479884)] // 479864..479883
        [InlineData(479972)] // Rev11 block
        [InlineData(480116)] // Rev13 block
        public void LoadSetupFile_BrokenSumGivesChecksumCode(int sumOffset)
        {
            // Every sum is stored first, and then one sum byte is changed, so exactly one range
            // fails.
            SetupFileMaker file = new SetupFileMaker(Rev13Size, Rev13Ver, 0x20).SealAdl();
            // XOR with 1 flips only the low bit, so the byte always differs from the sum that was
            // stored.
            file.Buf[sumOffset] ^= 0x01;

            // Each of the five sum ranges is checked on load, and any one that fails gives 3023.
            Assert.Equal(3023, new DataFileEx310Rev13().LoadSetupFile(Save(file), new RecProperties()));
        }

        [Fact]
        public void LoadSetupFileCsv_RejectsOtherDeviceAndBrokenBlockSum()
        {
            List<RecStructData> rows = new List<RecStructData>();
            DataFileExAdlRev13 rev13 = new DataFileExAdlRev13();
            // Device byte 0x21 is not this family's 0x20, so the CSV read returns 3014.
            Assert.Equal(3014, rev13.LoadSetupFileCsv(Save(new SetupFileMaker(Rev13Size, Rev13Ver, 0x21).SealAdl(), "dev.dat"), ref rows, "EX310"));

            SetupFileMaker file = new SetupFileMaker(Rev13Size, Rev13Ver, 0x20).SealAdl();
            // 479972 is the Rev11 block sum, so only that block fails.
            file.Buf[479972] ^= 0x01;
            Assert.Equal(3023, rev13.LoadSetupFileCsv(Save(file, "sum.dat"), ref rows, "EX310"));
            // The rows list is still empty after both failures, so a failed read adds nothing to
            // it.
            Assert.Empty(rows);
        }
    }
}
