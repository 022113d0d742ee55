/*
 * Tests the NX ADL setup-file classes by revision. Revisions Rev10 to Rev13 are fixed file sizes
 * with stamps that fall by one for each revision, from 0xF7FE down to 63483. Make seals every
 * block sum up to the revision, after an optional fill step has set its fields. The tests check
 * validation, item reads from record tables, a save and reload, the CSV rows, and the codes for a
 * wrong version, a broken sum and a wrong device.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Xunit;
using static Lorvolin.Bus.AdminConsole.AcDocument.Def.SetupTypeNuEHLDef;

namespace AcFileIO.Tests
{
    public class NxAdlTests : TempDirTest
    {
        /// <summary>
        /// Each revision adds bytes at the end: Rev11 adds 24 and Rev12 another 88.
        /// </summary>
        private const int REV10_SIZE = 479864, REV11_SIZE = 479888, REV12_SIZE = 479976, REV13_SIZE = 480120;

        /// <summary>Makes a file of one revision: fill sets its fields, then every block sum up to that revision is stored.</summary>
        private string Make(string name, int size, ushort version, byte device, Func<SetupFileMaker, SetupFileMaker> fill = null)
        {
            // Device bytes 29 to 31 are used across these tests, and 0x20 is the one given to draw
            // 3014.
            SetupFileMaker maker = new SetupFileMaker(size, version, device);
            (fill ?? (m => m))(maker).SealAdl();
            // The maker's sealed buffer is written to m_dir and the full path is returned.
            return maker.Save(Path.Combine(m_dir, name));
        }

        [Fact]
        public void ValidSetupFile_Rev12FilePassesNx410Rev12()
        {
            // 63484 is the Rev12 stamp, one below Rev11's 63485.
            Assert.Equal(3000, new DataFileNx410Rev12().ValidSetupFile(Make("r12.dat", REV12_SIZE, 63484, 29)));
        }

        [Fact]
        public void LoadSetupFile_Nx310v10xReadsRev10Items()
        {
            // Each offset is a table base plus record times record size plus entry times entry
            // size. For example 82278 + 3 × 568 + 5 × 4 is record 3, entry 5.
            string path = Make("r10.dat", REV10_SIZE, 0xF7FE, 29, m => m
                .Word(24, 0x1234)                                   // DEBUG_PORD1_C01
                .Text(88 + 2 * 392, "Metal")                        // USER_METAL_TEXT[2]
                .Word(82278 + 3 * 568 + 5 * 4, 48879)               // VOICE_SYNTHESIS_USER_DEFRE[3,5]
                .Byte(327064 + 588 + 2 * 4, 1).Byte(327065 + 588 + 2 * 4, 1)  // INTEGRAL_TABLE_ENABLE[1,2]
                .Text(477552, "Group2")                             // INTEGRAL_CALI_GROUP2_NAME
                .Byte(479852, 7));                                  // SC_COD_MODE3 (second block)
            RecProperties rec = new RecProperties();

            Assert.Equal(3000, new DataFileNx310v10x().LoadSetupFile(path, rec));
            Assert.Equal(0x1234, Stored.Int(rec, (int)SetupDataNos.DATA_NO_DEBUG_PORD1_C01));
            Assert.Equal("Metal", Stored.Str(rec, (int)SetupDataNos.DATA_NO_USER_METAL_TEXT, 2));
            // Slot 3 was never written, so its zero bytes load as an empty string.
            Assert.Equal(string.Empty, Stored.Str(rec, (int)SetupDataNos.DATA_NO_USER_METAL_TEXT, 3));
            Assert.Equal(48879, Stored.Int(rec, (int)SetupDataNos.DATA_NO_VOICE_SYNTHESIS_USER_DEFRE, 3, 5));
            // The checks for indexes 2 and 3 of record 1 pin how the two bytes set above are read.
            Assert.Equal(0, Stored.Int(rec, (int)SetupDataNos.DATA_NO_INTEGRAL_TABLE_ENABLE, 1, 2));
            Assert.Equal(2, Stored.Int(rec, (int)SetupDataNos.DATA_NO_INTEGRAL_TABLE_ENABLE, 1, 3));
            Assert.Equal("Group2", Stored.Str(rec, (int)SetupDataNos.DATA_NO_INTEGRAL_CALI_GROUP2_NAME));
            // 479852 lies in the second sum block, after the first range, and is still read.
            Assert.Equal(7, Stored.Int(rec, (int)SetupDataNos.DATA_NO_SC_COD_MODE3));
        }

        [Fact]
        public void SaveSetupFile_Nx510Rev13WritesWhatLoadsBack()
        {
            // The metal text at 88 is outside what the Rev13 save writes, and it must still be
            // there after the save.
            string path = Make("r13.dat", REV13_SIZE, 63483, 31, m => m.Text(88, "Kept"));
            RecProperties saved = new RecProperties();
            for (int id = 1064; id <= 1074; id++)
            {
                saved.SetValue(id, id - 1060);
            }
            saved.SetValue(1068, "user");
            saved.SetValue(1069, "pass");
            for (int i = 0; i < 128; i++)
            {
                saved.SetValue(1075, i, 255 - i);
            }
            RecProperties loaded = new RecProperties();

            // The save reads the existing file, writes the Rev11 to Rev13 items, and seals again,
            // since the load that follows checks the sums.
            Assert.Equal(3000, new DataFileNx510Rev13().SaveSetupFile(saved, path));
            Assert.Equal(3000, new DataFileNx510Rev13().LoadSetupFile(path, loaded));
            foreach (int id in new[] { 1064, 1065, 1066, 1067, 1070, 1071, 1072, 1073, 1074 })
            {
                Assert.Equal(id - 1060, Stored.Int(loaded, id));
            }
            Assert.Equal("user", Stored.Str(loaded, 1068));
            Assert.Equal("pass", Stored.Str(loaded, 1069));
            for (int i = 0; i < 128; i++)
            {
                Assert.Equal(255 - i, Stored.Int(loaded, 1075, i));
            }
            Assert.Equal("Kept", Stored.Str(loaded, (int)SetupDataNos.DATA_NO_USER_METAL_TEXT, 0));

            // a longer ID is cut at its 33-byte field, and an empty password clears the old one
            saved.SetValue(1068, new string('u', 40));
            saved.SetValue(1069, string.Empty);
            Assert.Equal(3000, new DataFileNx510Rev13().SaveSetupFile(saved, path));
            Assert.Equal(3000, new DataFileNx510Rev13().LoadSetupFile(path, loaded));
            // The cut to 33 characters and the cleared password match what the EU and EX saves do.
            Assert.Equal(new string('u', 33), Stored.Str(loaded, 1068));
            Assert.Equal(string.Empty, Stored.Str(loaded, 1069));
        }

        [Fact]
        public void LoadSetupFileCsv_NxAdlRev11ListsNx510Rows()
        {
            // Offset 324327 + 8 sets the snapshot for level 1, so rows[1] reads "1" and rows[0]
            // stays "0". The password starts at 479864, the Rev10 size.
            string path = Make("r11.dat", REV11_SIZE, 63485, 30, m => m.Byte(324327 + 8, 1).Text(479864, "ABC"));
            List<RecStructData> rows = new List<RecStructData>();

            Assert.Equal(3000, new DataFileNxAdlRev11().LoadSetupFileCsv(path, ref rows, "NX510"));
            // Four per-level snapshot rows plus the copy-user password make 5 rows.
            Assert.Equal(5, rows.Count);
            Assert.Equal("sUserSetup.sLevel[0].bSnapShot", rows[0].ItemName);
            Assert.Equal("0", rows[0].Value);
            Assert.Equal("1", rows[1].Value);
            Assert.Equal("sCopyUsr.bPassword", rows[4].ItemName);
            Assert.Equal("ABC", rows[4].Value);
        }

        [Fact]
        public void ErrorPaths_ReturnVersionSumAndTypeCodes()
        {
            // 版違い：Rev13 のファイルは Rev12 のクラスで 3024
            Assert.Equal(3024, new DataFileNx410Rev12().ValidSetupFile(Make("r13.dat", REV13_SIZE, 63483, 29)));

            // サム違い：サムを取った後に 1 バイト変えると 3023、Rec には何も入らない
            string broken = Make("r10.dat", REV10_SIZE, 0xF7FE, 29);
            byte[] data = File.ReadAllBytes(broken);
            // Byte 1000 is changed after sealing, so the first sum range no longer matches.
            data[1000] ^= 1;
            File.WriteAllBytes(broken, data);
            RecProperties rec = new RecProperties();
            int value = 0;
            Assert.Equal(3023, new DataFileNx310v10x().LoadSetupFile(broken, rec));
            // A failed sum stores nothing, so even the early item DEBUG_PORD1_C01 is absent.
            Assert.False(rec.GetValue((int)SetupDataNos.DATA_NO_DEBUG_PORD1_C01, ref value));

            // 機器コード違い：29～31 以外は CSV で 3014
            List<RecStructData> rows = new List<RecStructData>();
            // Device 0x20 lies outside 29 to 31, so the CSV read gives 3014 and leaves rows empty.
            Assert.Equal(3014, new DataFileNxAdlRev11().LoadSetupFileCsv(Make("r11.dat", REV11_SIZE, 63485, 0x20), ref rows, "NX510"));
            Assert.Empty(rows);
        }
    }
}
