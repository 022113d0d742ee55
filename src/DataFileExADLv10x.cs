/*
 * Reads and checks one fixed 479888-byte binary setup layout by overriding protected methods of
 * DataFileCtrlNuEHL. LoadBinNx first verifies three checksum-protected regions and only then
 * copies fields at fixed byte offsets into a RecProperties, keyed by numeric property IDs with up
 * to three indexes. ValidSetupFileBin and ValidSetupFileBinCsv accept or reject a buffer based on
 * the version word at offset 4 and the buffer length; the CSV path also checks the byte at offset
 * 8. SetupVerBin stamps the version from GetSoftwareVersion at offset 4 and a byte sum of it at
 * offset 6, which LoadBinNx later copies into a property.
 */
using System;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// Ties every size, version and offset to one layout: GetFileSizeNx4 and CheckSizeBinAll both
    /// use 479888, and GetSoftwareVersion and CheckVerBinAll both use 0xf6fd, so changing the
    /// layout means changing each pair together with the offsets in LoadBinNx.
    /// </summary>
    public class DataFileExADLv10x : DataFileCtrlNuEHL
    {
        public DataFileExADLv10x()
        {
            return;
        }

        #region Protected Method

        /// <summary>
        /// Verifies the three checksums, then fills propRec from the buffer. It returns
        /// ERR_FILE_CHANGE from the first failing checksum before any property is set, otherwise
        /// OK_CODE. Every read uses a fixed offset, the highest being the stored ushort at 479884,
        /// so pDat must cover the whole 479888-byte layout. Multi-byte values are read through
        /// ushort and int pointers, so they take the machine's byte order.
        /// </summary>
        protected override unsafe int LoadBinNx(
            void* pDat, int nFileSize, RecProperties propRec)
        {
            string str;
            ushort uwSum, uwFile;
            // pbyDst marks an anchor a few bytes inside the current repeated record, so fields
            // before the anchor are read at negative offsets. pbySrc, pbyDstC and pbMap walk
            // nested entries inside a record, and pbyDstG walks small groups.
            byte* pbyDst, pbySrc, pbyDstC, pbyDstG, pbMap;
            // The first checksum covers bytes 0 through 479839, which includes the header and
            // every table read below; its stored ushort sits right after, at 479840. The 78, 90
            // and 100 passed to the log are the only difference between the three messages, so
            // they show which check failed.
            if ((uwSum = SETUP_SumValue((byte*)pDat, 479840)) != (uwFile = *(ushort*)((byte*)pDat + 479840)))
            {
                AppLog.WriteOld(
                    string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 78, uwSum, uwFile));
                return ERR_FILE_CHANGE;
            }

            // The second region is the 16 bytes 479844 to 479859, with its stored sum at 479860;
            // properties 1057, 1058 and 1054 to 1056 are later read from inside it.
            if ((uwSum = SETUP_SumValue((byte*)pDat + 479844, 16)) != (uwFile = *(ushort*)((byte*)pDat + 479860)))
            {
                AppLog.WriteOld(
                    string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 90, uwSum, uwFile));
                return ERR_FILE_CHANGE;
            }

            // The third region is the 20 bytes 479864 to 479883, with its stored sum at 479884,
            // the last field of the layout; it holds the 9-byte string read at the very end as
            // property 1063.
            if ((uwSum = SETUP_SumValue((byte*)pDat + 479864, 20)) != (uwFile = *(ushort*)((byte*)pDat + 479884)))
            {
                AppLog.WriteOld(
                    string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 100, uwSum, uwFile));
                return ERR_FILE_CHANGE;
            }

            // Header fields start at offset 8, after the version word at 4 and its byte sum at 6.
            // The byte at offset 8 is also the one ValidSetupFileBinCsv requires to equal 0x20.
            propRec.SetValue(477, *((byte*)pDat + 8 + 0));
            propRec.SetValue(478, *((byte*)pDat + 8 + 1));
            propRec.SetValue(479, *((byte*)pDat + 8 + 2));
            propRec.SetValue(480, *((byte*)pDat + 8 + 3));
            // Reads back the word that SetupVerBin writes: the low byte plus the high byte of the
            // version, for example 0xfd + 0xf6 = 499 (0x01F3) for 0xf6fd.
            propRec.SetValue(481, *((ushort*)((byte*)pDat + 6)));
            propRec.SetValue(461, *((byte*)pDat + 8 + 4));
            propRec.SetValue(20, *((byte*)pDat + 8 + 8));
            propRec.SetValue(22, *((byte*)pDat + 8 + 9));
            propRec.SetValue(441, *((byte*)pDat + 8 + 10));
            propRec.SetValue(26, *((byte*)pDat + 8 + 11));
            propRec.SetValue(861, *((byte*)pDat + 8 + 12));
            // These ushorts fill offsets 24 through 71 (8 + 16 to 8 + 62 plus one byte), but the
            // calls follow property-ID order, not offset order, so any change must be matched by
            // offset and not by position in the list.
            propRec.SetValue(862, *((ushort*)((byte*)pDat + 8 + 16)));
            propRec.SetValue(863, *((ushort*)((byte*)pDat + 8 + 24)));
            propRec.SetValue(864, *((ushort*)((byte*)pDat + 8 + 26)));
            propRec.SetValue(865, *((ushort*)((byte*)pDat + 8 + 20)));
            propRec.SetValue(866, *((ushort*)((byte*)pDat + 8 + 22)));
            propRec.SetValue(867, *((ushort*)((byte*)pDat + 8 + 18)));
            propRec.SetValue(868, *((ushort*)((byte*)pDat + 8 + 28)));
            propRec.SetValue(869, *((ushort*)((byte*)pDat + 8 + 36)));
            propRec.SetValue(870, *((ushort*)((byte*)pDat + 8 + 38)));
            propRec.SetValue(871, *((ushort*)((byte*)pDat + 8 + 32)));
            propRec.SetValue(872, *((ushort*)((byte*)pDat + 8 + 34)));
            propRec.SetValue(873, *((ushort*)((byte*)pDat + 8 + 30)));
            propRec.SetValue(874, *((ushort*)((byte*)pDat + 8 + 40)));
            propRec.SetValue(875, *((ushort*)((byte*)pDat + 8 + 42)));
            propRec.SetValue(876, *((ushort*)((byte*)pDat + 8 + 44)));
            propRec.SetValue(877, *((ushort*)((byte*)pDat + 8 + 46)));
            propRec.SetValue(878, *((ushort*)((byte*)pDat + 8 + 48)));
            propRec.SetValue(879, *((ushort*)((byte*)pDat + 8 + 50)));
            propRec.SetValue(880, *((ushort*)((byte*)pDat + 8 + 52)));
            propRec.SetValue(881, *((ushort*)((byte*)pDat + 8 + 54)));
            propRec.SetValue(882, *((ushort*)((byte*)pDat + 8 + 56)));
            propRec.SetValue(883, *((ushort*)((byte*)pDat + 8 + 58)));
            propRec.SetValue(884, *((ushort*)((byte*)pDat + 8 + 60)));
            propRec.SetValue(885, *((ushort*)((byte*)pDat + 8 + 62)));
            // After the ushorts, only bytes 72, 73, 80, 81 and 82 of the header are read.
            propRec.SetValue(24, *((byte*)pDat + 8 + 64));
            propRec.SetValue(25, *((byte*)pDat + 8 + 65));
            propRec.SetValue(462, *((byte*)pDat + 8 + 72));
            propRec.SetValue(482, *((byte*)pDat + 8 + 73));
            propRec.SetValue(463, *((byte*)pDat + 8 + 74));

            // 192 records of 392 bytes start at offset 85. The anchor is one byte into each
            // record, so record c begins at 85 + 392c, for example 477 for c = 1. Later loops
            // anchored at 422 and 457 read more bytes of these same records.
            pbyDst = (byte*)pDat + 86;
            for (int c = 0; c < 192; c++, pbyDst += 392)
            {
                // Reading at anchor − 1 keeps c aligned to whole records. Every anchor-relative
                // offset used here and in the later loops over these records must stay within −1
                // to 390.
                propRec.SetValue(484, c, *(pbyDst - 1));
                propRec.SetValue(485, c, *(pbyDst + 0));
                propRec.SetValue(486, c, *(pbyDst + 1));
                // The width passed to GetStringUtf8 matches the field's slot: 33 bytes from +2
                // ends at +34, so the next byte field is at +35.
                propRec.SetValue(487, c, (str = GetStringUtf8(pbyDst + 2, 33)));
                propRec.SetValue(886, c, *(pbyDst + 35));
                propRec.SetValue(488, c, *((ushort*)(pbyDst + 36)));
                propRec.SetValue(489, c, (str = GetStringUtf8(pbyDst + 38, 256)));
                // A fresh 6-byte array is built for each record from anchor + 294 to + 299, just
                // before the ushort at + 300.
                byte[] abyPattern = new byte[6];
                for (int i = 0; i < abyPattern.GetLength(0); i++)
                {
                    abyPattern[i] = *(pbyDst + 294 + i);
                }
                propRec.SetValue(490, c, abyPattern);
                // After the ushort at + 300 come two 33-byte strings at + 302 and + 338, with a
                // single byte at + 335 between them.
                propRec.SetValue(491, c, *((ushort*)(pbyDst + 300)));
                propRec.SetValue(492, c, (str = GetStringUtf8(pbyDst + 302, 33)));
                propRec.SetValue(1003, c, *(pbyDst + 335));
                propRec.SetValue(493, c, (str = GetStringUtf8(pbyDst + 338, 33)));
            }

            // 128 single bytes at 75348 to 75475 are stored as indexed property 887.
            for (int i = 0; i < 128; i++)
            {
                propRec.SetValue(887, i, *((byte*)pDat + 75348 + i));
            }
            // 128 four-byte entries are anchored at 75477, so entry c starts at 75476 + 4c; only
            // the first two bytes of each entry are read.
            pbyDst = (byte*)pDat + 75477;
            for (int c = 0; c < 128; c++, pbyDst += 4)
            {
                propRec.SetValue(888, c, *(pbyDst - 1));
                propRec.SetValue(889, c, *(pbyDst + 0));
            }
            // Two 52-byte entries each give a byte at anchor − 4 and 24 ushorts from the anchor to
            // + 46, again assigned to IDs out of offset order. Entry c's byte is at 75988 + 52c.
            pbyDst = (byte*)pDat + 75992;
            for (int c = 0; c < 2; c++, pbyDst += 52)
            {
                propRec.SetValue(890, c, *(pbyDst - 4));
                propRec.SetValue(891, c, *((ushort*)(pbyDst + 0)));
                propRec.SetValue(892, c, *((ushort*)(pbyDst + 8)));
                propRec.SetValue(893, c, *((ushort*)(pbyDst + 10)));
                propRec.SetValue(894, c, *((ushort*)(pbyDst + 4)));
                propRec.SetValue(895, c, *((ushort*)(pbyDst + 6)));
                propRec.SetValue(896, c, *((ushort*)(pbyDst + 2)));
                propRec.SetValue(897, c, *((ushort*)(pbyDst + 12)));
                propRec.SetValue(898, c, *((ushort*)(pbyDst + 20)));
                propRec.SetValue(899, c, *((ushort*)(pbyDst + 22)));
                propRec.SetValue(900, c, *((ushort*)(pbyDst + 16)));
                propRec.SetValue(901, c, *((ushort*)(pbyDst + 18)));
                propRec.SetValue(902, c, *((ushort*)(pbyDst + 14)));
                propRec.SetValue(903, c, *((ushort*)(pbyDst + 24)));
                propRec.SetValue(904, c, *((ushort*)(pbyDst + 26)));
                propRec.SetValue(905, c, *((ushort*)(pbyDst + 28)));
                propRec.SetValue(906, c, *((ushort*)(pbyDst + 30)));
                propRec.SetValue(907, c, *((ushort*)(pbyDst + 32)));
                propRec.SetValue(908, c, *((ushort*)(pbyDst + 34)));
                propRec.SetValue(909, c, *((ushort*)(pbyDst + 36)));
                propRec.SetValue(910, c, *((ushort*)(pbyDst + 38)));
                propRec.SetValue(911, c, *((ushort*)(pbyDst + 40)));
                propRec.SetValue(912, c, *((ushort*)(pbyDst + 42)));
                propRec.SetValue(913, c, *((ushort*)(pbyDst + 44)));
                propRec.SetValue(914, c, *((ushort*)(pbyDst + 46)));
            }
            // 128 eight-byte entries start at 76092. Each gives bytes at − 1, 0, + 3 and + 4, plus
            // a ushort stored in bytes + 1 and + 2.
            pbyDst = (byte*)pDat + 76093;
            for (int c = 0; c < 128; c++, pbyDst += 8)
            {
                propRec.SetValue(915, c, *(pbyDst - 1));
                propRec.SetValue(916, c, *(pbyDst + 0));
                propRec.SetValue(917, c, *((ushort*)(pbyDst + 1)));
                propRec.SetValue(918, c, *(pbyDst + 3));
                propRec.SetValue(919, c, *(pbyDst + 4));
            }
            // A single 33-byte string at 77116. The loop after it takes 7 bytes from 77168.
            propRec.SetValue(920, (str = GetStringUtf8((byte*)pDat + 77116, 33)));
            for (int i = 0; i < 7; i++)
            {
                propRec.SetValue(495, i, *((byte*)pDat + 77168 + i));
            }
            // Six 16-byte entries begin at 77176. Each yields nine single bytes at anchor offsets
            // − 1, 0, 1, 2, 3, 7, 8, 11 and 12; the nested loop below reads the same nine-field
            // shape for its sub-entries.
            pbyDst = (byte*)pDat + 77177;
            for (int c = 0; c < 6; c++, pbyDst += 16)
            {
                propRec.SetValue(921, c, *(pbyDst - 1));
                propRec.SetValue(922, c, *(pbyDst + 0));
                propRec.SetValue(496, c, *(pbyDst + 1));
                propRec.SetValue(497, c, *(pbyDst + 2));
                propRec.SetValue(498, c, *(pbyDst + 3));
                propRec.SetValue(499, c, *(pbyDst + 7));
                propRec.SetValue(500, c, *(pbyDst + 8));
                propRec.SetValue(501, c, *(pbyDst + 11));
                propRec.SetValue(502, c, *(pbyDst + 12));
            }
            // 16 groups of 204 bytes, with group ds starting at 77272 + 204·ds. Each group has
            // seven bytes at anchor − 8 to − 2, two bytes at the anchor, then 2 × 6 sixteen-byte
            // sub-entries from anchor + 4; 8 + 4 + 192 fills the 204 bytes.
            pbyDst = (byte*)pDat + 77280;
            for (int ds = 0; ds < 16; ds++, pbyDst += 204)
            {
                for (int j = 0; j < 7; j++)
                {
                    // Indexed by group and then by position 0 to 6. The byte is widened to int
                    // before storing, unlike the other byte fields in this method.
                    propRec.SetValue(503, ds, j, (int)(*(pbyDst - 8 + j)));
                }
                propRec.SetValue(504, ds, *pbyDst);
                propRec.SetValue(505, ds, *(pbyDst + 1));
                // pbyDstC is set once per group and keeps advancing by 16 across both bya passes,
                // so sub-entry (bya, j) lies at anchor + 4 + 16·(6·bya + j); it is not reset
                // between bya values.
                pbyDstC = pbyDst + 5;
                for (int bya = 0; bya < 2; bya++)
                {
                    for (int j = 0; j < 6; j++, pbyDstC += 16)
                    {
                        propRec.SetValue(923, ds, bya, j, *(pbyDstC - 1));
                        propRec.SetValue(924, ds, bya, j, *(pbyDstC + 0));
                        propRec.SetValue(506, ds, bya, j, *(pbyDstC + 1));
                        propRec.SetValue(507, ds, bya, j, *(pbyDstC + 2));
                        propRec.SetValue(508, ds, bya, j, *(pbyDstC + 3));
                        propRec.SetValue(509, ds, bya, j, *(pbyDstC + 7));
                        propRec.SetValue(510, ds, bya, j, *(pbyDstC + 8));
                        propRec.SetValue(511, ds, bya, j, *(pbyDstC + 11));
                        propRec.SetValue(512, ds, bya, j, *(pbyDstC + 12));
                    }
                }
            }
            // These fields start where the last group ends: 77272 + 16·204 = 80536.
            propRec.SetValue(520, *((ushort*)((byte*)pDat + 80536)));
            propRec.SetValue(521, *((byte*)pDat + 80538));
            propRec.SetValue(925, *((byte*)pDat + 80539));
            // 128 twelve-byte entries start at 80540. Each has a ushort at anchor − 2, six bytes,
            // and ushorts at + 6 and + 8. The run ends at 80540 + 1536 = 82076, where the next
            // 128-byte table begins.
            pbyDst = (byte*)pDat + 80542;
            for (int c = 0; c < 128; c++, pbyDst += 12)
            {
                propRec.SetValue(1015, c, *((ushort*)(pbyDst - 2)));

                propRec.SetValue(523, c, *pbyDst);
                propRec.SetValue(524, c, *(pbyDst + 1));
                propRec.SetValue(525, c, *(pbyDst + 2));
                propRec.SetValue(526, c, *(pbyDst + 3));
                propRec.SetValue(527, c, *(pbyDst + 4));
                propRec.SetValue(528, c, *(pbyDst + 5));
                propRec.SetValue(926, c, *((ushort*)(pbyDst + 6)));
                propRec.SetValue(927, c, *((ushort*)(pbyDst + 8)));
            }
            for (int i = 0; i < 128; i++)
            {
                propRec.SetValue(928, i, *((byte*)pDat + 82076 + i));
            }
            propRec.SetValue(529, *((byte*)pDat + 82204));
            propRec.SetValue(530, *((byte*)pDat + 82205));
            propRec.SetValue(531, *((byte*)pDat + 82206));
            propRec.SetValue(532, *((byte*)pDat + 82207));
            propRec.SetValue(533, *((byte*)pDat + 82208));
            propRec.SetValue(929, *((byte*)pDat + 82209));
            // Four bytes at 82212 to 82215. The byte at 82210, just before them, is read later as
            // property 1025.
            for (int i = 0; i < 4; i++)
            {
                propRec.SetValue(930, i, *((byte*)pDat + 82212 + i));
            }
            // These are the header bytes of the first of three blocks with the same shape: two
            // header bytes, then, from four bytes past the header, 128 records of 568 bytes.
            propRec.SetValue(534, *((byte*)pDat + 82216));
            propRec.SetValue(536, *((byte*)pDat + 82217));
            // Record c of this block starts at 82220 + 568c. It holds bytes at anchor − 1 and the
            // anchor, a 49-byte string at anchor + 3 (read later as property 1039), and from
            // anchor + 55 a table of 128 four-byte entries, each a byte, a skipped byte, then a
            // ushort.
            pbyDst = (byte*)pDat + 82221;
            for (int c = 0; c < 128; c++, pbyDst += 568)
            {
                propRec.SetValue(537, c, *(pbyDst - 1));
                propRec.SetValue(538, c, *(pbyDst + 0));
                // pbySrc is reset for every record and anchored at the ushort, so entry bya's byte
                // is at anchor + 55 + 4·bya. The last entry's ushort ends at anchor + 566, the
                // final byte of the 568-byte record.
                pbySrc = pbyDst + 57;
                for (int bya = 0; bya < 128; bya++, pbySrc += 4)
                {
                    propRec.SetValue(539, c, bya, *(pbySrc - 2));
                    propRec.SetValue(540, c, bya, *((ushort*)(pbySrc + 0)));
                }
            }
            // The second block starts where the first one's records end: 82216 + 4 + 128·568 =
            // 154924.
            propRec.SetValue(541, *((byte*)pDat + 154924));
            propRec.SetValue(543, *((byte*)pDat + 154925));
            pbyDst = (byte*)pDat + 154929;
            for (int c = 0; c < 128; c++, pbyDst += 568)
            {
                propRec.SetValue(544, c, *(pbyDst - 1));
                propRec.SetValue(545, c, *(pbyDst + 0));
                pbySrc = pbyDst + 57;
                for (int bya = 0; bya < 128; bya++, pbySrc += 4)
                {
                    propRec.SetValue(546, c, bya, *(pbySrc - 2));
                    propRec.SetValue(547, c, bya, *((ushort*)(pbySrc + 0)));
                }
            }
            // The third block starts at 154924 + 72708 = 227632. Its 49-byte record strings are
            // read later from 227640 as property 1040.
            propRec.SetValue(548, *((byte*)pDat + 227632));
            propRec.SetValue(550, *((byte*)pDat + 227633));
            pbyDst = (byte*)pDat + 227637;
            for (int c = 0; c < 128; c++, pbyDst += 568)
            {
                propRec.SetValue(551, c, *(pbyDst - 1));
                propRec.SetValue(552, c, *(pbyDst + 0));
                pbySrc = pbyDst + 57;
                for (int bya = 0; bya < 128; bya++, pbySrc += 4)
                {
                    propRec.SetValue(553, c, bya, *(pbySrc - 2));
                    propRec.SetValue(554, c, bya, *((ushort*)(pbySrc + 0)));
                }
            }
            // These bytes follow the third block, which ends at 227632 + 72708 = 300340.
            propRec.SetValue(555, *((byte*)pDat + 300340));
            propRec.SetValue(557, *((byte*)pDat + 300341));
            propRec.SetValue(558, *((byte*)pDat + 300342));
            // Four entries anchored at 300345 with a 4-byte stride. Besides bytes at − 1, 0 and +
            // 1, each entry reads the bytes 15 and 16 past its anchor.
            pbyDst = (byte*)pDat + 300345;
            for (int c = 0; c < 4; c++, pbyDst += 4)
            {
                propRec.SetValue(559, c, *(pbyDst - 1));
                propRec.SetValue(560, c, *(pbyDst + 0));
                propRec.SetValue(931, c, *(pbyDst + 1));
                propRec.SetValue(932, c, *(pbyDst + 15));
                propRec.SetValue(933, c, *(pbyDst + 16));
            }
            propRec.SetValue(563, *((byte*)pDat + 300376));
            propRec.SetValue(564, *((byte*)pDat + 300377));
            propRec.SetValue(565, *((ushort*)((byte*)pDat + 300378)));
            // Two 128-byte tables read in one pass with the same index: 300380 to 300507 for 934,
            // and 300508 to 300635 for 935.
            for (int i = 0; i < 128; i++)
            {
                propRec.SetValue(934, i, *((byte*)pDat + 300380 + i));
                propRec.SetValue(935, i, *((byte*)pDat + 300380 + 128 + i));
            }
            propRec.SetValue(936, *((byte*)pDat + 300636));
            propRec.SetValue(937, *((byte*)pDat + 300637));
            propRec.SetValue(938, *((byte*)pDat + 300638));
            propRec.SetValue(939, *((byte*)pDat + 300639));

            // 30 four-byte entries starting at 300656, three bytes each.
            pbyDst = (byte*)pDat + 300657;
            for (int c = 0; c < 30; c++, pbyDst += 4)
            {
                propRec.SetValue(940, c, *(pbyDst - 1));
                propRec.SetValue(941, c, *(pbyDst + 0));
                propRec.SetValue(942, c, *(pbyDst + 1));
            }
            propRec.SetValue(943, *((byte*)pDat + 301812));
            propRec.SetValue(567, *((byte*)pDat + 301813));
            // 128 string slots of 52 bytes start at 301816, each read as 49 bytes. 301816 + 128·52
            // = 308472, where the next single bytes begin.
            pbyDst = (byte*)pDat + 301816;
            for (int c = 0; c < 128; c++, pbyDst += 52)
            {
                propRec.SetValue(568, c, (str = GetStringUtf8(pbyDst + 0, 49)));
            }
            propRec.SetValue(944, *((byte*)pDat + 308472));
            propRec.SetValue(945, *((byte*)pDat + 308473));
            propRec.SetValue(946, *((byte*)pDat + 308474));
            for (int i = 0; i < 128; i++)
            {
                propRec.SetValue(947, i, *((byte*)pDat + 308476 + i));
            }
            propRec.SetValue(948, *((byte*)pDat + 308604));
            propRec.SetValue(949, *((byte*)pDat + 308605));
            propRec.SetValue(950, *((byte*)pDat + 308606));
            propRec.SetValue(951, *((byte*)pDat + 308607));
            for (int i = 0; i < 40; i++)
            {
                propRec.SetValue(952, i, *((byte*)pDat + 308612 + i));
            }
            propRec.SetValue(953, *((byte*)pDat + 308652));
            // A boolean is true only when the byte equals 1; 0 and every other value give false.
            // The same rule holds for every equals-one conversion below, including the 0x01 tests.
            propRec.SetValue(572, (*((byte*)pDat + 308653) == 1) ? true : false);
            propRec.SetValue(569, *((byte*)pDat + 308656));
            propRec.SetValue(571, *((byte*)pDat + 308657));
            propRec.SetValue(954, *((byte*)pDat + 308658));
            for (int i = 0; i < 128; i++)
            {
                propRec.SetValue(573, i, *((byte*)pDat + 308660 + i));
            }
            propRec.SetValue(955, *((byte*)pDat + 308788));
            propRec.SetValue(956, *((byte*)pDat + 308789));
            for (int i = 0; i < 128; i++)
            {
                propRec.SetValue(957, i, *((byte*)pDat + 308792 + i));
            }
            // Eight 52-byte string slots from 308920 end at 309336, where the next bytes are read.
            pbyDst = (byte*)pDat + 308920;
            for (int c = 0; c < 8; c++, pbyDst += 52)
            {
                propRec.SetValue(958, c, (str = GetStringUtf8(pbyDst + 0, 49)));
            }
            propRec.SetValue(959, *((byte*)pDat + 309336));
            propRec.SetValue(960, *((byte*)pDat + 309337));
            propRec.SetValue(961, *((byte*)pDat + 309338));
            propRec.SetValue(588, *((byte*)pDat + 309352));
            propRec.SetValue(589, (*((byte*)pDat + 309353) == 1) ? true : false);
            propRec.SetValue(962, *((byte*)pDat + 309354));
            propRec.SetValue(963, *((byte*)pDat + 309355));
            propRec.SetValue(590, *((ushort*)((byte*)pDat + 309356)));
            propRec.SetValue(591, *((ushort*)((byte*)pDat + 309358)));
            // Three 16-byte entries start at 309364. Each has 4-byte arrays at anchor − 12, − 8
            // and − 4, a boolean at the anchor, and a byte at + 1.
            byte[] abyMgClass = new byte[4], abyCmCod = new byte[4], abyCmType = new byte[4];
            pbyDst = (byte*)pDat + 309376;
            for (int bya = 0; bya < 3; bya++, pbyDst += 16)
            {
                for (int i = 0; i < 4; i++)
                {
                    abyMgClass[i] = *(pbyDst - 12 + i);
                    abyCmCod[i] = *(pbyDst - 8 + i);
                    abyCmType[i] = *(pbyDst - 4 + i);
                }
                propRec.SetValue(592, bya, abyMgClass);
                propRec.SetValue(593, bya, abyCmCod);
                propRec.SetValue(594, bya, abyCmType);
                propRec.SetValue(595, bya, (*(pbyDst + 0) == 1) ? true : false);
                propRec.SetValue(964, bya, *(pbyDst + 1));
            }
            propRec.SetValue(965, *((byte*)pDat + 309412));
            propRec.SetValue(596, (*((byte*)pDat + 309413) == 1) ? true : false);
            propRec.SetValue(597, *((byte*)pDat + 309414));
            // Two adjacent 64-byte tables, 309416 to 309479 and 309480 to 309543, copied in one
            // loop.
            byte[] abyOffset = new byte[64], abyOffsetX = new byte[64];
            for (int i = 0; i < 64; i++)
            {
                abyOffset[i] = *((byte*)pDat + 309480 - 64 + i);
                abyOffsetX[i] = *((byte*)pDat + 309480 + i);
            }
            propRec.SetValue(598, abyOffset);
            propRec.SetValue(599, abyOffsetX);
            propRec.SetValue(600, *((byte*)pDat + 309544));
            // These UTF-8 fields are laid end to end: 309548 + 64 = 309612, + 64 = 309676, + 256 =
            // 309932, where the next byte sits.
            propRec.SetValue(601, (str = GetStringUtf8((byte*)pDat + 309548, 64)));
            propRec.SetValue(602, (str = GetStringUtf8((byte*)pDat + 309612, 64)));
            propRec.SetValue(603, (str = GetStringUtf8((byte*)pDat + 309676, 256)));
            propRec.SetValue(966, *((byte*)pDat + 309932));
            propRec.SetValue(967, (str = GetStringUtf8((byte*)pDat + 309936, 64)));
            propRec.SetValue(968, (str = GetStringUtf8((byte*)pDat + 310000, 64)));
            propRec.SetValue(969, (str = GetStringUtf8((byte*)pDat + 310064, 256)));
            propRec.SetValue(604, *((byte*)pDat + 310320));
            propRec.SetValue(605, (*((byte*)pDat + 310321) == 1) ? true : false);
            propRec.SetValue(606, (*((byte*)pDat + 310322) == 1) ? true : false);
            propRec.SetValue(607, (*((byte*)pDat + 310323) == 1) ? true : false);
            propRec.SetValue(608, *((ushort*)((byte*)pDat + 310328)));
            propRec.SetValue(609, *((byte*)pDat + 310330));
            // Two 512-byte strings at 310336 and 310848. The same pattern repeats at 311368 and
            // 311880, after a ushort and a byte.
            propRec.SetValue(610, (str = GetStringUtf8((byte*)pDat + 310336, 512)));
            propRec.SetValue(611, (str = GetStringUtf8((byte*)pDat + 310848, 512)));
            propRec.SetValue(612, *((ushort*)((byte*)pDat + 311360)));
            propRec.SetValue(613, *((byte*)pDat + 311362));
            propRec.SetValue(614, (str = GetStringUtf8((byte*)pDat + 311368, 512)));
            propRec.SetValue(615, (str = GetStringUtf8((byte*)pDat + 311880, 512)));
            propRec.SetValue(616, *((ushort*)((byte*)pDat + 312392)));
            propRec.SetValue(617, *((byte*)pDat + 312394));
            propRec.SetValue(618, (str = GetStringUtf8((byte*)pDat + 312400, 256)));
            propRec.SetValue(619, *((ushort*)((byte*)pDat + 312656)));
            propRec.SetValue(620, *((byte*)pDat + 312658));
            propRec.SetValue(621, *((byte*)pDat + 312659));
            propRec.SetValue(622, (str = GetStringUtf8((byte*)pDat + 312660, 256)));
            propRec.SetValue(623, (str = GetStringUtf8((byte*)pDat + 312916, 256)));
            // Here the 33-byte strings sit in 36-byte slots: 313172, 313208, 313244.
            propRec.SetValue(624, (str = GetStringUtf8((byte*)pDat + 313172, 33)));
            propRec.SetValue(625, (str = GetStringUtf8((byte*)pDat + 313208, 33)));
            propRec.SetValue(626, (str = GetStringUtf8((byte*)pDat + 313244, 128)));
            // Four 260-byte entries, each a 256-byte string ending at the anchor followed by two
            // bytes. The first string starts at 313628 − 256 = 313372, right after the 128-byte
            // string at 313244.
            pbyDst = (byte*)pDat + 313628;
            for (int c = 0; c < 4; c++, pbyDst += 260)
            {
                propRec.SetValue(627, c, (str = GetStringUtf8(pbyDst - 256, 256)));
                propRec.SetValue(628, c, *(pbyDst + 0));
                propRec.SetValue(629, c, *(pbyDst + 1));
            }
            propRec.SetValue(630, *((ushort*)((byte*)pDat + 314412)));
            propRec.SetValue(631, *((byte*)pDat + 314414));
            pbyDst = (byte*)pDat + 314416;
            // Eight consecutive 256-byte strings, 314416 to 316463.
            for (int c = 0; c < 8; c++, pbyDst += 256)
            {
                propRec.SetValue(632, c, (str = GetStringUtf8(pbyDst + 0, 256)));
            }
            // Byte 319724 comes right after the five 652-byte entries that are read further down;
            // 319725 is read later as property 1060.
            propRec.SetValue(633, (*((byte*)pDat + 319724) == 1) ? true : false);
            propRec.SetValue(634, (str = GetStringUtf8((byte*)pDat + 319728, 256)));
            propRec.SetValue(635, (str = GetStringUtf8((byte*)pDat + 319984, 256)));
            propRec.SetValue(636, (str = GetStringUtf8((byte*)pDat + 320240, 33)));
            propRec.SetValue(637, (str = GetStringUtf8((byte*)pDat + 320276, 256)));
            propRec.SetValue(638, (str = GetStringUtf8((byte*)pDat + 320532, 256)));
            propRec.SetValue(639, (str = GetStringUtf8((byte*)pDat + 320788, 256)));
            // This string starts at 321124, not directly after the string at 320788. The gap
            // 321044 to 321123 holds the bytes and two strings read later as properties 1018 to
            // 1022.
            propRec.SetValue(640, (str = GetStringUtf8((byte*)pDat + 321124, 256)));
            propRec.SetValue(641, (str = GetStringUtf8((byte*)pDat + 321380, 33)));
            propRec.SetValue(642, (str = GetStringUtf8((byte*)pDat + 321416, 33)));
            propRec.SetValue(643, *((byte*)pDat + 321452));
            propRec.SetValue(644, (str = GetStringUtf8((byte*)pDat + 321456, 256)));
            propRec.SetValue(645, *((byte*)pDat + 321712));
            propRec.SetValue(646, *((byte*)pDat + 321716));
            propRec.SetValue(647, *((byte*)pDat + 321717));
            propRec.SetValue(648, *((byte*)pDat + 321720));
            propRec.SetValue(649, *((ushort*)((byte*)pDat + 321722)));
            propRec.SetValue(650, (str = GetStringUtf8((byte*)pDat + 321724, 256)));
            propRec.SetValue(651, (str = GetStringUtf8((byte*)pDat + 321980, 256)));
            propRec.SetValue(970, *((byte*)pDat + 322236));
            // 128 ushorts from 322240 to 322495.
            pbyDst = (byte*)pDat + 322240;
            for (int c = 0; c < 128; c++, pbyDst += 2)
            {
                propRec.SetValue(971, c, *((ushort*)(pbyDst + 0)));
            }
            propRec.SetValue(972, *((byte*)pDat + 322496));
            propRec.SetValue(973, *((ushort*)((byte*)pDat + 322498)));
            // The reads jump from 322498 to 324312. The bytes in between are read further down as
            // properties 1029, 1004 to 1007, 997, 998 to 1000 and 986 to 996.
            propRec.SetValue(652, (*((byte*)pDat + 324312) == 1) ? true : false);
            propRec.SetValue(653, (*((byte*)pDat + 324313) == 1) ? true : false);
            propRec.SetValue(654, *((byte*)pDat + 324314));
            propRec.SetValue(655, (*((byte*)pDat + 324315) == 1) ? true : false);
            propRec.SetValue(656, (*((byte*)pDat + 324316) == 1) ? true : false);
            // pbMap is set once before the outer loop and never reset, so the four groups take
            // consecutive 512-byte slices: group c reads every fourth byte from 324352 + 512c. The
            // walk ends at 326400, where the next string is read.
            pbMap = (byte*)pDat + 324352;
            // Four 8-byte flag groups start at 324320. Bytes − 1 to + 5 become seven booleans; the
            // byte at + 6 is read later as property 1062.
            pbyDstG = (byte*)pDat + 324321;
            for (int c = 0; c < 4; c++, pbyDstG += 8)
            {
                propRec.SetValue(657, c, (*(pbyDstG - 1) == 1) ? true : false);
                propRec.SetValue(658, c, (*(pbyDstG + 0) == 1) ? true : false);
                propRec.SetValue(659, c, (*(pbyDstG + 1) == 1) ? true : false);
                propRec.SetValue(660, c, (*(pbyDstG + 2) == 1) ? true : false);
                propRec.SetValue(661, c, (*(pbyDstG + 3) == 1) ? true : false);
                propRec.SetValue(662, c, (*(pbyDstG + 4) == 1) ? true : false);
                propRec.SetValue(663, c, (*(pbyDstG + 5) == 1) ? true : false);
                for (int db = 0; db < 128; db++, pbMap += 4)
                {
                    propRec.SetValue(664, c, db, *pbMap == 0x01 ? true : false);
                }
            }
            // These properties take an explicit index 0, filling a single slot of an indexed
            // property.
            propRec.SetValue(665, 0, (str = GetStringUtf8((byte*)pDat + 326400, 33)));
            propRec.SetValue(666, 0, (str = GetStringUtf8((byte*)pDat + 326436, 33)));
            propRec.SetValue(667, 0, (*((byte*)pDat + 326472) == 1) ? true : false);
            propRec.SetValue(668, 0, *((byte*)pDat + 326473));
            propRec.SetValue(669, 0, *((byte*)pDat + 326474));
            propRec.SetValue(1010, 0, *((byte*)pDat + 326475));
            // 256 records of 588 bytes, with record c starting at 326988 + 588c: two 33-byte
            // strings at anchor − 36 and the anchor, then four bytes. 326988 + 256·588 = 477516,
            // where property 675 is read. The loop anchored at 327065 reads a flag table from
            // these same records.
            pbyDst = (byte*)pDat + 327024;
            for (int c = 0; c < 256; c++, pbyDst += 588)
            {
                propRec.SetValue(670, c, (str = GetStringUtf8(pbyDst - 36, 33)));
                propRec.SetValue(671, c, (str = GetStringUtf8(pbyDst + 0, 33)));
                propRec.SetValue(672, c, (*(pbyDst + 36) == 1) ? true : false);
                propRec.SetValue(673, c, *(pbyDst + 37));
                propRec.SetValue(674, c, *(pbyDst + 38));
                propRec.SetValue(1008, c, *(pbyDst + 39));
            }
            propRec.SetValue(675, (str = GetStringUtf8((byte*)pDat + 477516, 33)));
            propRec.SetValue(676, (str = GetStringUtf8((byte*)pDat + 477552, 33)));
            // 32 entries of 68 bytes start at 477588, each a 64-byte string ending at the anchor
            // followed by three bytes. They end at 477588 + 2176 = 479764.
            pbyDst = (byte*)pDat + 477652;
            for (int c = 0; c < 32; c++, pbyDst += 68)
            {
                propRec.SetValue(677, c, (str = GetStringUtf8(pbyDst - 64, 64)));
                propRec.SetValue(678, c, (*(pbyDst + 0) == 1) ? true : false);
                propRec.SetValue(679, c, *(pbyDst + 1));
                propRec.SetValue(680, c, *(pbyDst + 2));
            }
            propRec.SetValue(681, *((byte*)pDat + 479764));
            propRec.SetValue(682, *((byte*)pDat + 479765));
            propRec.SetValue(683, *((byte*)pDat + 479766));
            propRec.SetValue(684, *((byte*)pDat + 479767));
            propRec.SetValue(685, *((byte*)pDat + 479768));
            propRec.SetValue(686, (*((byte*)pDat + 479769) == 1) ? true : false);
            propRec.SetValue(687, (*((byte*)pDat + 479770) == 1) ? true : false);
            propRec.SetValue(975, *((byte*)pDat + 479771));
            propRec.SetValue(976, *((byte*)pDat + 479772));
            // Between 479773 and 479791, some bytes are read later: 1028 at 479773, 1052 at
            // 479774, and 1051 at 479776 to 479783.
            propRec.SetValue(688, *((byte*)pDat + 479792));
            propRec.SetValue(689, *((byte*)pDat + 479793));
            propRec.SetValue(690, *((byte*)pDat + 479794));
            propRec.SetValue(691, *((byte*)pDat + 479795));
            propRec.SetValue(692, *((byte*)pDat + 479796));
            propRec.SetValue(693, *((byte*)pDat + 479797));
            propRec.SetValue(694, *((byte*)pDat + 479798));
            propRec.SetValue(695, *((byte*)pDat + 479799));
            // From here on, reads return to earlier offsets, so call order no longer follows the
            // layout. This table covers 301684 to 301811, between the fields at 301672 to 301683
            // and the byte at 301812.
            for (int i = 0; i < 128; i++)
            {
                propRec.SetValue(979, i, *((byte*)pDat + 301684 + i));
            }
            propRec.SetValue(980, *((ushort*)((byte*)pDat + 301672)));
            propRec.SetValue(981, *((ushort*)((byte*)pDat + 301674)));
            // These two fields are four-byte ints read through an int pointer, unlike the byte and
            // ushort fields elsewhere.
            propRec.SetValue(982, *((int*)((byte*)pDat + 301676)));
            propRec.SetValue(983, *((int*)((byte*)pDat + 301680)));
            propRec.SetValue(984, *((byte*)pDat + 308608));
            propRec.SetValue(985, *((byte*)pDat + 309339));
            propRec.SetValue(986, *((byte*)pDat + 323516));
            propRec.SetValue(987, *((byte*)pDat + 323517));
            propRec.SetValue(988, *((byte*)pDat + 323518));
            for (int i = 0; i < 128; i++)
            {
                propRec.SetValue(989, i, *((byte*)pDat + 323520 + i));
            }
            // Two 324-byte entries start at 323648. Each is a byte, a 64-byte array copied into a
            // fresh array, and a 256-byte string (4 + 64 + 256 = 324).
            pbyDst = (byte*)pDat + 323652;
            for (int c = 0; c < 2; c++, pbyDst += 324)
            {
                propRec.SetValue(990, c, *(pbyDst - 4));
                byte[] abyCabratePattern = new byte[64];
                for (int i = 0; i < 64; i++)
                {
                    abyCabratePattern[i] = *(pbyDst + i);
                }
                propRec.SetValue(991, c, abyCabratePattern);
                propRec.SetValue(992, c, (str = GetStringUtf8(pbyDst + 64, 256)));
            }
            // Two 8-byte entries start at 324296, giving bytes at − 1, 0, + 3 and + 4. The second
            // entry's last byte is 324309, just before the flags at 324312.
            pbyDst = (byte*)pDat + 324297;
            for (int c = 0; c < 2; c++, pbyDst += 8)
            {
                propRec.SetValue(993, c, *(pbyDst - 1));
                propRec.SetValue(994, c, *(pbyDst + 0));
                propRec.SetValue(995, c, *(pbyDst + 3));
                propRec.SetValue(996, c, *(pbyDst + 4));
            }
            propRec.SetValue(997, *((byte*)pDat + 322832));
            // Five 136-byte entries start at 322836: a 64-byte table before the anchor, then
            // 33-byte strings at 0 and + 36. 322836 + 5·136 = 323516, where property 986 is read.
            pbyDst = (byte*)pDat + 322900;
            for (int c = 0; c < 5; c++, pbyDst += 136)
            {
                byte[] abyAnnounceTable = new byte[64];
                for (int i = 0; i < 64; i++)
                {
                    abyAnnounceTable[i] = *(pbyDst - 64 + i);
                }
                propRec.SetValue(998, c, abyAnnounceTable);
                propRec.SetValue(999, c, (str = GetStringUtf8(pbyDst + 0, 33)));
                propRec.SetValue(1000, c, (str = GetStringUtf8(pbyDst + 36, 33)));
            }
            propRec.SetValue(1001, *((byte*)pDat + 479800));
            propRec.SetValue(1002, (str = GetStringUtf8((byte*)pDat + 479804, 33)));
            // Twenty 16-byte entries start at 322512, each a byte at anchor − 4 and three 4-byte
            // arrays. 322512 + 320 = 322832, the byte read as property 997.
            pbyDst = (byte*)pDat + 322516;
            for (int c = 0; c < 20; ++c, pbyDst += 16)
            {
                propRec.SetValue(1004, c, *(pbyDst - 4));
                byte[] abyExtClass = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    abyExtClass[i] = *(pbyDst + i);
                }
                propRec.SetValue(1005, c, abyExtClass);
                byte[] abyExtCod = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    abyExtCod[i] = *(pbyDst + 4 + i);
                }
                propRec.SetValue(1006, c, abyExtCod);
                byte[] abyExtType = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    abyExtType[i] = *(pbyDst + 8 + i);
                }
                propRec.SetValue(1007, c, abyExtType);
            }
            // These are the same 256 records as the loop anchored at 327024. Here each record's
            // last 512 bytes, from record offset 76, form 128 two-byte pairs in 4-byte slots. A
            // first byte other than 1 gives 2; a first byte of 1 with a second byte of 1 gives 0;
            // a first byte of 1 with any other second byte gives 1. For example, 01 01 gives 0, 01
            // 00 gives 1, and 00 01 gives 2.
            pbyDst = (byte*)pDat + 327065;
            for (int c = 0; c < 256; c++, pbyDst += 588)
            {
                pbMap = pbyDst;
                for (int db = 0; db < 128; db++, pbMap += 4)
                {
                    if ((*(pbMap - 1)) == 0x01)
                    {
                        if ((*(pbMap + 0)) == 0x01)
                        {
                            propRec.SetValue(0x3f1, c, db, 0x00);
                        }
                        else
                        {
                            propRec.SetValue(0x3f1, c, db, 0x01);
                        }
                    }
                    else
                    {
                        propRec.SetValue(0x3f1, c, db, 0x02);
                    }
                }
            }
            propRec.SetValue(1012, *((byte*)pDat + 300640));
            propRec.SetValue(1013, *((byte*)pDat + 308609));
            propRec.SetValue(1014, *((byte*)pDat + 300343));
            propRec.SetValue(1016, *((byte*)pDat + 77152));
            // Reads the byte at offset 336 of each 392-byte record from the first loop (422 − 86 =
            // 336), between the byte at + 335 and the string at + 338.
            pbyDst = (byte*)pDat + 422;
            for (int c = 0; c < 192; c++, pbyDst += 392)
            {
                propRec.SetValue(1017, c, *(pbyDst + 0));
            }
            propRec.SetValue(1018, *((byte*)pDat + 321044));
            propRec.SetValue(1019, *((byte*)pDat + 321045));
            propRec.SetValue(1020, *((byte*)pDat + 321046));
            propRec.SetValue(1021, (str = GetStringUtf8((byte*)pDat + 321052, 33)));
            propRec.SetValue(1022, (str = GetStringUtf8((byte*)pDat + 321088, 33)));
            // These are again the 392-byte records. Anchor 457 is 86 + 371, so − 34 reads
            // first-loop offset + 337, and 0 reads the byte just after the 33-byte string at +
            // 338.
            pbyDst = (byte*)pDat + 457;
            for (int c = 0; c < 192; c++, pbyDst += 392)
            {
                propRec.SetValue(1023, c, *(pbyDst - 34));
                propRec.SetValue(1024, c, *(pbyDst + 0));
            }
            propRec.SetValue(1025, *((byte*)pDat + 82210));
            pbyDst = (byte*)pDat + 300828;
            // 16 entries of 56 bytes start at 300776, each a 49-byte string at anchor − 52 and a
            // ushort at the anchor. 300776 + 16·56 = 301672.
            for (int c = 0; c < 16; c++, pbyDst += 56)
            {
                propRec.SetValue(1026, c, (str = GetStringUtf8(pbyDst - 52, 49)));
                propRec.SetValue(1027, c, *((ushort*)(pbyDst + 0)));
            }
            propRec.SetValue(1028, *((byte*)pDat + 479773));
            for (int i = 0; i < 8; i++)
            {
                propRec.SetValue(1029, i, *((byte*)pDat + 322504 + i));
            }
            propRec.SetValue(1030, *((byte*)pDat + 320273));
            propRec.SetValue(1031, *((byte*)pDat + 300641));
            propRec.SetValue(1050, *((byte*)pDat + 77153));
            // Reads the 49-byte strings at anchor + 3 of the first 568-byte block, using that
            // block's stride.
            pbyDst = (byte*)pDat + 82224;
            for (int c = 0; c < 128; c++, pbyDst += 568)
            {
                propRec.SetValue(1039, c, (str = GetStringUtf8(pbyDst + 0, 49)));
            }
            pbyDst = (byte*)pDat + 227640;
            for (int c = 0; c < 128; c++, pbyDst += 568)
            {
                propRec.SetValue(1040, c, (str = GetStringUtf8(pbyDst + 0, 49)));
            }
            // Five 652-byte entries start at 316464, right after the eight 256-byte strings. Each
            // has five bytes, a 7-byte gap, then strings of 256, 256, 64 and 64 bytes. 316464 +
            // 5·652 = 319724.
            pbyDst = (byte*)pDat + 316732;
            for (int c = 0; c < 5; c++, pbyDst += 652)
            {
                propRec.SetValue(1041, c, (str = GetStringUtf8(pbyDst - 256, 256)));
                propRec.SetValue(1042, c, (str = GetStringUtf8(pbyDst + 0, 256)));
                propRec.SetValue(1043, c, (str = GetStringUtf8(pbyDst + 256, 64)));
                propRec.SetValue(1044, c, (str = GetStringUtf8(pbyDst + 320, 64)));
                propRec.SetValue(1045, c, *(pbyDst - 268));
                propRec.SetValue(1046, c, *(pbyDst - 267));
                propRec.SetValue(1047, c, *(pbyDst - 266));
                propRec.SetValue(1048, c, *(pbyDst - 265));
                propRec.SetValue(1049, c, *(pbyDst - 264));
            }
            // Eight bytes at 479776 to 479783, indexed by c.
            pbyDst = (byte*)pDat + 479776;
            for (int c = 0; c < 8; c++)
            {
                propRec.SetValue(1051, c, *(pbyDst + c));
            }
            propRec.SetValue(1052, *((byte*)pDat + 479774));
            propRec.SetValue(1053, *((byte*)pDat + 308610));
            propRec.SetValue(1054, *((byte*)pDat + 479852));
            propRec.SetValue(1055, *((byte*)pDat + 479853));
            propRec.SetValue(1056, *((byte*)pDat + 479854));
            // These bytes lie inside the second checksummed region.
            propRec.SetValue(1057, *((byte*)pDat + 479844));
            propRec.SetValue(1058, *((byte*)pDat + 479845));
            propRec.SetValue(1059, *((byte*)pDat + 309360));
            propRec.SetValue(1060, *((byte*)pDat + 319725));
            propRec.SetValue(1061, *((byte*)pDat + 77154));
            // Byte + 6 of each of the four 8-byte groups from the loop anchored at 324321 (324327
            // − 324321 = 6).
            pbyDstG = (byte*)pDat + 324327;
            for (int c = 0; c < 4; c++, pbyDstG += 8)
            {
                propRec.SetValue(1062, c, ((*(pbyDstG + 0) == 0x01) ? true : false));
            }
            // A 9-byte string at the start of the third checksummed region.
            propRec.SetValue(1063, (str = GetStringUtf8((byte*)pDat + 479864, 9)));
            // OK_CODE (3000) is the success code used throughout this class. The validators compare
            // against it too.
            return OK_CODE;
        }

        /// <summary>
        /// Accepts a buffer only if its version word at offset 4 passes CheckVerBin and its length
        /// passes CheckSizeBin. The version is checked first, and the first non-OK code is returned
        /// unchanged; 3718 and 3726 tag the two log lines.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            int nRet;
            if ((nRet = CheckVerBin(*((ushort*)(pFileBuf + 4)))) != OK_CODE)
            {
                AppLog.WriteOld(
                    string.Format("File Version Error!::{0:D} 0x{1:X2}",
                    3718, *((ushort*)(pFileBuf + 4))));
                return nRet;
            }
            if ((nRet = CheckSizeBin(dwFileLen)) != OK_CODE)
            {
                AppLog.WriteOld(string.Concat("Size Error!:",
                    3726.ToString()));
                return nRet;
            }
            return OK_CODE;
        }

        /// <summary>
        /// This is the version of this layout. SetupVerBin writes it, and CheckVerBinAll compares
        /// against the same literal.
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return 0xf6fd;
        }

        /// <summary>
        /// Must equal the literal in CheckSizeBinAll and stay above the highest offset LoadBinNx
        /// reads, the checksum ushort at 479884 to 479885.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 479888;
        }

        /// <summary>
        /// Stamps the version and its byte sum into a buffer. The first checksum spans offsets 0 to
        /// 479839, which include these four bytes, so a stored checksum only matches for LoadBinNx
        /// if it is computed after this stamp.
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            ushort uw;
            *((ushort*)((byte*)pDat + 4)) = (uw = GetSoftwareVersion());
            *((short*)((byte*)pDat + 6)) = (short)(((uw & 0xff) + (uw >> 8)));
            return OK_CODE;
        }

        /// <summary>
        /// Checks the byte at offset 8 first, then applies the exact version and size rules only to
        /// files whose version is not older than this class's.
        /// </summary>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // Offset 8 is the first header byte that LoadBinNx copies, into property 477. Any
            // value other than 0x20 is rejected before the version is looked at.
            if (*(pFileBuf + 8) != 0x20)
            {
                return ERR_MODEL_CHANGE;
            }

            int nRet;
            ushort uwF = *((ushort*)(pFileBuf + 4));
            // Only files at or above this class's version are checked; older ones return OK_CODE
            // without a size check. For example, file version 0xf6fc passes unchecked, 0xf6fd is
            // then checked for a length of 479888, and 0xf6fe fails CheckVerBinAll with 0xbd8.
            if (GetSoftwareVersion() <= uwF)
            {
                if ((nRet = CheckVerBinAll(uwF)) != OK_CODE)
                {
                    AppLog.WriteOld(
                        string.Format(
                            "File Version Error!::{0:D} 0x{1:X2}",
                            3759, *((ushort*)(pFileBuf + 4))));
                    return nRet;
                }
                if ((nRet = CheckSizeBinAll(dwFileLen)) != OK_CODE)
                {
                    AppLog.WriteOld(string.Concat("Size Error!:", 3767.ToString()));
                    return nRet;
                }
            }
            return OK_CODE;
        }

        /// <summary>
        /// Because this method is virtual, a derived class can replace the rule. Here only the
        /// exact version 0xf6fd passes; anything else returns 0xbd8.
        /// </summary>
        protected virtual int CheckVerBinAll(ushort fileVersion)
        {
            int nRet;
            nRet = ((0xf6fd != fileVersion) ? 0xbd8 : OK_CODE);
            return nRet;
        }

        /// <summary>
        /// Exact-size check against the same 479888 that GetFileSizeNx4 returns. Any other length,
        /// shorter or longer, returns 0xbd6.
        /// </summary>
        protected virtual int CheckSizeBinAll(int len)
        {
            int nRet;
            nRet = ((479888 != len) ? 0xbd6 : OK_CODE);
            return nRet;
        }
        #endregion
    }
}
