/*
 * Tests the EU setup-file classes, whose names carry the levels v10x to v15x, against byte images
 * built with SetupFileMaker and saved under the temporary folder m_dir. EuFile builds a sealed
 * file for one level with a few known bytes. The tests then change bytes after sealing to draw the
 * version, size and sum codes, or read the loaded RecProperties back by item id and index. The
 * save test depends on the class sealing the sums again and on keeping the bytes that no level
 * writes.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Xunit;

namespace AcFileIO.Tests
{
    public class EuEhlTests : TempDirTest
    {
        /// <summary>An EU file of the given level (10, 13, 14, 15) with every block sum right.</summary>
        private static SetupFileMaker EuFile(int level, byte device = 26)
        {
            // sizes and versions pair by index with the level list below, so level 13 gives 122944
            // bytes stamped 63741.
            int[] sizes = { 122900, 122944, 123032, 123064 };
            ushort[] versions = { 63743, 63741, 63740, 63739 };
            // Any level outside 10, 13, 14 and 15 makes IndexOf return -1, and the array reads
            // below then throw IndexOutOfRangeException.
            int ix = Array.IndexOf(new[] { 10, 13, 14, 15 }, level);
            // The offset 85 + 392 = 477 is record 1 of a table that starts at 85 with 392-byte
            // records. Its byte 7 comes back as item 484 index 1. Offset 75698 holds a value that
            // only levels v13x and later read.
            SetupFileMaker file = new SetupFileMaker(sizes[ix], versions[ix], device)
                .Byte(85 + 392, 7)              // 484[1]
                .Text(88, "cam-one")            // 487[0]
                .Text(380, "\x01\x02\x03\x04\x05\x06")   // 490[0]
                .Byte(75698, 2);                // 1061 (v13x)
            // Sealing comes last so the sums cover the bytes set above. Any Byte or Word call
            // after this breaks a sum unless SealEhl runs again, as the v15 case in the load test
            // does.
            return file.SealEhl();
        }

        [Fact]
        public void ValidSetupFile_AcceptsOnlyTheClassVersionAndSize()
        {
            Assert.Equal(3000, new DataFileEu101v10x().ValidSetupFile(EuFile(10).Save(Path.Combine(m_dir, "v10.dat"))));
            // The version word at offset 4 is rewritten after sealing, so the sums no longer
            // match. The class still answers with the version code 3024, not the sum code 3023.
            Assert.Equal(3024, new DataFileEu101v10x().ValidSetupFile(EuFile(10).Word(4, 63742).Save(Path.Combine(m_dir, "ver.dat"))));
            // The file has the v10 stamp but is one byte longer than 122900 and is never sealed.
            // The expected answer is the size code 3022.
            Assert.Equal(3022, new DataFileEu101v10x().ValidSetupFile(new SetupFileMaker(122901, 63743, 26).Save(Path.Combine(m_dir, "size.dat"))));
            // A v15 file has both the wrong size and the wrong version for this class, and the
            // expected answer is the version code.
            Assert.Equal(3024, new DataFileEu101v10x().ValidSetupFile(EuFile(15).Save(Path.Combine(m_dir, "v15.dat"))));
            // A path with no file gives ERR_CANT_READ_FILE, which is the same number, 3023, as a
            // sum failure.
            Assert.Equal(DFCRet.ERR_CANT_READ_FILE, new DataFileEu101v10x().ValidSetupFile(Path.Combine(m_dir, "none.dat")));
        }

        [Fact]
        public void LoadSetupFile_ReadsEveryLevel()
        {
            RecProperties rec = new RecProperties();
            Assert.Equal(3000, new DataFileEu301v10x().LoadSetupFile(EuFile(10).Save(Path.Combine(m_dir, "v10.dat")), rec));
            int value = 0;
            string text = null;
            byte[] bytes = null;
            // GetValue returns true when the item was stored. Item 477 holds the device byte, 26
            // here.
            Assert.True(rec.GetValue(477, ref value));
            Assert.Equal(26, value);
            rec.GetValue(481, ref value);
            // Item 481 is the low byte plus the high byte of the version word. For 63743 = 0xF8FF
            // that is 255 + 248 = 503.
            Assert.Equal((63743 & 0xFF) + (63743 >> 8), value);
            rec.GetValue(484, 1, ref value);
            Assert.Equal(7, value);
            rec.GetValue(487, 0, ref text);
            Assert.Equal("cam-one", text);
            rec.GetValue(490, 0, ref bytes);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, bytes);

            rec = new RecProperties();
            // These bytes are set after EuFile has sealed, so the SealEhl call on the next line is
            // needed to make the sums right again. Offset 123044 + 15 is the byte for camera index
            // 15.
            SetupFileMaker v15 = EuFile(15).Byte(123032, 4).Byte(123044 + 15, 9).Text(122948, "user");
            Assert.Equal(3000, new DataFileEu101v15x().LoadSetupFile(v15.SealEhl().Save(Path.Combine(m_dir, "v15.dat")), rec));
            rec.GetValue((int)StIdNm.ID_MBE_N13_B33, ref value);
            Assert.Equal(2, value);
            rec.GetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B0_BYTE, ref value);
            Assert.Equal(4, value);
            rec.GetValue((int)StIdNm.ID_MLT_AI_CAM_BASE, 15, ref value);
            Assert.Equal(9, value);
            rec.GetValue((int)StIdNm.ID_MBE_N33_PORTUSERNAME, ref text);
            Assert.Equal("user", text);
        }

        [Fact]
        public void LoadSetupFile_StopsAtABrokenBlockSum()
        {
            RecProperties rec = new RecProperties();
            // Offset 123033 lies inside the v15x block, which was sealed before this write, so
            // only that block's sum fails.
            SetupFileMaker file = EuFile(15).Byte(123033, 5);   // after the v15x sum was made
            Assert.Equal(3023, new DataFileEu201v15x().LoadSetupFile(file.Save(Path.Combine(m_dir, "bad15.dat")), rec));
            int value = -1;
            // The load stops at the first bad block but keeps what it already stored: an item from
            // an earlier level is present, and a v15x item is not.
            Assert.True(rec.GetValue((int)StIdNm.ID_MBE_N33_LANBYTE, ref value));
            Assert.False(rec.GetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B1_BYTE, ref value));

            rec = new RecProperties();
            // Offset 100 lies in the first range that has a sum, so the load fails before anything
            // is stored, not even the device item 477.
            Assert.Equal(3023, new DataFileEu201v10x().LoadSetupFile(EuFile(10).Byte(100, 1).Save(Path.Combine(m_dir, "bad10.dat")), rec));
            Assert.False(rec.GetValue(477, ref value));
        }

        [Fact]
        public void SaveSetupFile_WritesWhatLoadsBack()
        {
            // Saving over an existing v15 file keeps the bytes that the levels do not write, such
            // as 484[1] = 7.
            string path = EuFile(15).Save(Path.Combine(m_dir, "save.dat"));
            RecProperties rec = new RecProperties();
            rec.SetValue((int)StIdNm.ID_MBE_N24_COMMONDISP_BYTE, 1);
            rec.SetValue((int)StIdNm.ID_MBE_N33_LANBYTE, 2);
            rec.SetValue((int)StIdNm.ID_MBE_N33_PORTUSERNAME, "operator");
            rec.SetValue((int)StIdNm.ID_MBE_N33_PORTPASSWORD, "secret");
            rec.SetValue((int)StIdNm.ID_MBE_N29_LOGBYTE, 3);
            rec.SetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B3_BYTE, 4);
            rec.SetValue((int)StIdNm.ID_MLT_AI_CAM_BASE, 5, 6);

            DataFileEu301v15x file = new DataFileEu301v15x();
            // ValidSetupFile accepts the file after the save, so the save must have sealed every
            // block sum again.
            Assert.Equal(3000, file.SaveSetupFile(rec, path));
            Assert.Equal(3000, file.ValidSetupFile(path));

            RecProperties back = new RecProperties();
            Assert.Equal(3000, file.LoadSetupFile(path, back));
            foreach (StIdNm id in new[] { StIdNm.ID_MBE_N24_COMMONDISP_BYTE, StIdNm.ID_MBE_N33_LANBYTE, StIdNm.ID_MBE_N29_LOGBYTE, StIdNm.ID_MBE_N34_MLT_AI_B3_BYTE })
            {
                int expected = 0, actual = -1;
                rec.GetValue((int)id, ref expected);
                back.GetValue((int)id, ref actual);
                Assert.Equal(expected, actual);
            }
            string text = null;
            back.GetValue((int)StIdNm.ID_MBE_N33_PORTPASSWORD, ref text);
            Assert.Equal("secret", text);
            int cam = 0;
            back.GetValue((int)StIdNm.ID_MLT_AI_CAM_BASE, 5, ref cam);
            Assert.Equal(6, cam);
            // a value the levels do not write keeps the file's byte
            back.GetValue(484, 1, ref cam);
            Assert.Equal(7, cam);

            // a longer name is cut at its 33-byte field, and an empty password clears the old one
            rec.SetValue((int)StIdNm.ID_MBE_N33_PORTUSERNAME, new string('u', 40));
            rec.SetValue((int)StIdNm.ID_MBE_N33_PORTPASSWORD, string.Empty);
            // The second save writes over the same file, which lets the test check that the cut
            // name and the cleared password replace the old values.
            Assert.Equal(3000, file.SaveSetupFile(rec, path));
            back = new RecProperties();
            Assert.Equal(3000, file.LoadSetupFile(path, back));
            back.GetValue((int)StIdNm.ID_MBE_N33_PORTUSERNAME, ref text);
            Assert.Equal(new string('u', 33), text);
            back.GetValue((int)StIdNm.ID_MBE_N33_PORTPASSWORD, ref text);
            Assert.Equal(string.Empty, text);

            // a new file starts zeroed at the class size
            string fresh = Path.Combine(m_dir, "fresh.dat");
            Assert.Equal(3000, file.SaveSetupFile(rec, fresh));
            // 123064 is the v15 entry in EuFile's size table, so a save to a path with no file
            // creates the full v15x image.
            Assert.Equal(123064, new FileInfo(fresh).Length);
            Assert.Equal(3000, file.LoadSetupFile(fresh, new RecProperties()));
        }

        [Fact]
        public void LoadSetupFileCsv_ReturnsTheLevelRows()
        {
            SetupFileMaker v14 = EuFile(14).Byte(122944, 3).Text(122948, "user");
            string path = v14.SealEhl().Save(Path.Combine(m_dir, "csv.dat"));
            List<RecStructData> rows = new List<RecStructData>();
            // EuFile set 1061 to 2, shown in the ONVIF row. Offsets 122944 and 122948 feed the
            // port-auth mode and user name rows.
            Assert.Equal(3000, new DataFileEu201v14x().LoadSetupFileCsv(path, ref rows, "EU201"));
            // 20 is the number of rows this class lists for these levels.
            Assert.Equal(20, rows.Count);
            Assert.Equal("2", rows.Find(r => r.ItemName == "sNW_Cam.sNwCamComExt.bOnvifH264VideoStrm").Value);
            Assert.Equal("3", rows.Find(r => r.ItemName == "sPortAuth.bMode").Value);
            Assert.Equal("user", rows.Find(r => r.ItemName == "sPortAuth.bUserName").Value);

            rows.Clear();
            // Device byte 30 is not an EU code this class takes, so it returns 3014 and adds no
            // rows.
            Assert.Equal(3014, new DataFileEu201v14x().LoadSetupFileCsv(EuFile(14, 30).Save(Path.Combine(m_dir, "type.dat")), ref rows, "EU201"));
            Assert.Empty(rows);
        }
    }
}
