/*
 * Tests the NU setup-file classes, whose names carry the levels v10x to v15x, on sealed files
 * built with SetupFileMaker. NU stamps are 0xF9FF, 0xF9FD and 0xF9FB at the same sizes as EU
 * files. Its device bytes are 0x16 to 0x19, so an EU stamp or device gives 3024 or 3014. The tests
 * cover loading each level's items, a save and reload, the CSV rows, and a block sum broken after
 * sealing.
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
    public class NuEhlTests : TempDirTest
    {
        /// <summary>Offsets of the one-byte items NuEHLv13x/14x (1053-1067) and v15x (1070-1074) read.</summary>
        private static readonly Dictionary<int, int> s_byteItems = new Dictionary<int, int>
        {
            { 1053, 100514 }, { 1054, 122908 }, { 1055, 122909 }, { 1056, 122910 }, { 1057, 122900 }, { 1058, 122901 },
            { 1059, 101040 }, { 1060, 111405 }, { 1061, 75698 }, { 1064, 101020 }, { 1065, 122831 }, { 1066, 122944 },
            { 1067, 122945 }, { 1070, 122840 }, { 1071, 123032 }, { 1072, 123033 }, { 1073, 123034 }, { 1074, 123035 },
        };

        /// <summary>
        /// Seals the block sums just before saving, so any bytes set before this call are covered.
        /// </summary>
        private string Seal(SetupFileMaker file, string name)
        {
            return file.SealEhl().Save(Path.Combine(m_dir, name));
        }

        [Fact]
        public void ValidSetupFile_TakesTheNuStampOfTheLevel()
        {
            // The v13x stamp 0xF9FD at 122944 bytes matches the v13x EU size with the high byte
            // 0xF9 instead of 0xF8.
            Assert.Equal(3000, new DataFileNu301v13x().ValidSetupFile(Seal(new SetupFileMaker(122944, 0xF9FD, 0x16), "nu13.dat")));
            Assert.Equal(3000, new DataFileNu301v10x().ValidSetupFile(Seal(new SetupFileMaker(122900, 0xF9FF, 0x16), "nu10.dat")));
        }

        [Fact]
        public void LoadSetupFile_Nu201v15xReadsTheV13ToV15Items()
        {
            // The v15x size with stamp 0xF9FB, and device 0x17, which lies inside the NU range.
            SetupFileMaker file = new SetupFileMaker(123064, 0xF9FB, 0x17);
            foreach (KeyValuePair<int, int> item in s_byteItems)
            {
                // Each item stores its id minus 1000, so 1053 stores 53 up to 1074 storing 74.
                // Every value fits in a byte and no two are the same.
                file.Byte(item.Value, (byte)(item.Key - 1000));
            }
            for (int ix = 0; ix < 16; ix++)
            {
                // The 16 camera bytes hold 1 to 16, so a shifted index shows up.
                file.Byte(123044 + ix, (byte)(ix + 1));
            }
            // Item 1062 has four entries 8 bytes apart from 115671. Only index 2 is set to 1, and
            // the loop below expects 0 at the other three.
            file.Byte(115671 + 8 * 2, 1).Text(122920, "pass1234").Text(122948, "user").Text(122984, "secret");
            RecProperties rec = new RecProperties();

            // The Nu201v15x class reads the items of v13x, v14x and v15x from one file.
            Assert.Equal(3000, new DataFileNu201v15x().LoadSetupFile(Seal(file, "nu15.dat"), rec));

            int value = -1;
            foreach (int id in s_byteItems.Keys)
            {
                Assert.True(rec.GetValue(id, ref value));
                Assert.Equal(id - 1000, value);
            }
            for (int ix = 0; ix < 4; ix++)
            {
                Assert.True(rec.GetValue(1062, ix, ref value));
                Assert.Equal((2 == ix) ? 1 : 0, value);
            }
            for (int ix = 0; ix < 16; ix++)
            {
                Assert.True(rec.GetValue(RecPropList.sMltAi_bCam, ix, ref value));
                Assert.Equal(ix + 1, value);
            }
            string text = null;
            Assert.True(rec.GetValue(1063, ref text));
            Assert.Equal("pass1234", text);
            rec.GetValue(1068, ref text);
            Assert.Equal("user", text);
            rec.GetValue(1069, ref text);
            Assert.Equal("secret", text);
        }

        [Fact]
        public void SaveSetupFile_Nu101v14xWritesItemsThatLoadBack()
        {
            RecProperties rec = new RecProperties();
            for (int id = 1064; id <= 1067; id++)
            {
                rec.SetValue(id, id - 1060);
            }
            rec.SetValue(1068, "portユーザ");
            rec.SetValue(1069, "p@ss-word");
            string path = Path.Combine(m_dir, "save14.dat");
            DataFileNu101v14x dfc = new DataFileNu101v14x();
            RecProperties back = new RecProperties();

            // The save has no existing file to start from, so it must create the full v14x image
            // for the load that follows to succeed.
            Assert.Equal(3000, dfc.SaveSetupFile(rec, path));
            Assert.Equal(3000, dfc.LoadSetupFile(path, back));

            int value = -1;
            for (int id = 1064; id <= 1067; id++)
            {
                back.GetValue(id, ref value);
                Assert.Equal(id - 1060, value);
            }
            string text = null;
            back.GetValue(1068, ref text);
            Assert.Equal("portユーザ", text);
            back.GetValue(1069, ref text);
            Assert.Equal("p@ss-word", text);

            // a shorter password leaves nothing of the longer one it replaces
            rec.SetValue(1069, "pw");
            // Saving "pw" over "p@ss-word" must clear the field's remaining bytes. Otherwise the
            // load would return "pw" followed by the rest of the old password.
            Assert.Equal(3000, dfc.SaveSetupFile(rec, path));
            Assert.Equal(3000, dfc.LoadSetupFile(path, back));
            back.GetValue(1069, ref text);
            Assert.Equal("pw", text);
        }

        [Fact]
        public void LoadSetupFileCsv_Nu300v13xReturnsTheV13Rows()
        {
            // Offset 122900 is read as the HDMI row and 122920 as the copy-user password.
            SetupFileMaker file = new SetupFileMaker(122944, 0xF9FD, 0x19).Byte(122900, 7).Text(122920, "pw");
            List<RecStructData> rows = null;
            List<RecStructData> rows10 = null;

            Assert.Equal(3000, new DataFileNu300v13x().LoadSetupFileCsv(Seal(file, "csv13.dat"), ref rows, "NU300"));
            // A v10x file has no items at the v13 level, so the v10x class returns 3000 with an
            // empty list.
            Assert.Equal(3000, new DataFileNu300v10x().LoadSetupFileCsv(Seal(new SetupFileMaker(122900, 0xF9FF, 0x16), "csv10.dat"), ref rows10, "NU300"));

            Assert.Empty(rows10);
            // The 14 rows include the four per-level snapshot rows counted below.
            Assert.Equal(14, rows.Count);
            Assert.Equal("7", rows.Single(r => "sLiveMoniExt.bHdmiFixed" == r.ItemName).Value);
            Assert.Equal(4, rows.Count(r => r.ItemName.EndsWith(".bSnapShot")));
            Assert.Equal("pw", rows.Single(r => "sCopyUsr.bPassword" == r.ItemName).Value);
        }

        [Fact]
        public void ValidSetupFile_EuStampGivesTheVersionCode()
        {
            // The EU v13 stamp 63741 = 0xF8FD, with EU device 26, is rejected by the NU class with
            // the version code.
            Assert.Equal(3024, new DataFileNu301v13x().ValidSetupFile(Seal(new SetupFileMaker(122944, 63741, 26), "eu13.dat")));
            // 0xF8FF is the EU v10 stamp, and it too gives the version code.
            Assert.Equal(3024, new DataFileNu301v10x().ValidSetupFile(Seal(new SetupFileMaker(122900, 0xF8FF, 26), "eu10.dat")));
        }

        [Fact]
        public void LoadSetupFile_BrokenV14BlockSumGives3023()
        {
            SetupFileMaker file = new SetupFileMaker(123064, 0xF9FB, 0x16);
            string path = Seal(file, "bad14.dat");
            // The file is saved sealed and then written again after a byte inside the v14 block is
            // changed, so only that block's sum is wrong.
            file.Byte(122950, 1).Save(path);

            Assert.Equal(3023, new DataFileNu201v15x().LoadSetupFile(path, new RecProperties()));
        }

        [Fact]
        public void LoadSetupFileCsv_DeviceByteOutside16To19Gives3014()
        {
            List<RecStructData> rows = null;

            // 0x1A and 0x15 sit just outside 0x16 to 0x19, and the EU code 26 is outside the range
            // too. All three give 3014.
            Assert.Equal(3014, new DataFileNu300v13x().LoadSetupFileCsv(Seal(new SetupFileMaker(122944, 0xF9FD, 0x1A), "dev1a.dat"), ref rows, "NU300"));
            Assert.Equal(3014, new DataFileNu300v13x().LoadSetupFileCsv(Seal(new SetupFileMaker(122944, 0xF9FD, 0x15), "dev15.dat"), ref rows, "NU300"));
            Assert.Equal(3014, new DataFileNu300v10x().LoadSetupFileCsv(Seal(new SetupFileMaker(122900, 0xF9FF, 26), "dev26.dat"), ref rows, "NU300"));
        }
    }
}
