/*
 * Turns a fixed-layout 122900-byte binary setup image into numbered properties on a property
 * record, and supplies the version and size constants for that layout. LoadBinNx first compares a
 * 16-bit sum over the first 122896 bytes with the word stored right after them. Only when they
 * match does it copy bytes, 16-bit words, 32-bit integers, byte arrays and fixed-width UTF-8
 * strings from fixed offsets into propRec, many of them indexed over repeated records. The
 * validation methods check the version word at offset 4, the device byte at offset 8 and the total
 * length. SetupVerBin writes the version word and its byte sum at offsets 4 and 6.
 */
using System;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    /// <summary>
    /// Offsets in this class describe one layout. The literals 63743 and 122900 appear both in the
    /// getters and in the exact-match checks, so a layout change must update all of them together.
    /// </summary>
    public class DataFileEuEHLv10x: DataFileCtrlNuEHL {
        public DataFileEuEHLv10x() {
        }

        /// <summary>
        /// Returns ERR_SUCCESS after filling propRec, or ERR_EXCEPT_CHECKSUM before setting any
        /// property. Every read is at a fixed offset, the highest being 122897 for the stored sum,
        /// so pDat must point at a full image. Later statements go back to gaps inside earlier
        /// regions, so offsets do not rise steadily through the method.
        /// </summary>
        protected override unsafe int LoadBinNx(void *pDat, int nFileSize, Lorvolin.Bus.AdminConsole.AcDocument.RecProperties propRec) {
            int ix, jx, kx;
            string sGetStringUtf8X;
            UInt16 wValue, wFileSum;
            byte *pBuf = (byte *)pDat;
            byte *pDataX, pItemX;
            byte[] btTmpX, btTmpY, btTmpZ;

            // CheckSum
            wValue = SETUP_SumValue(pBuf, 122896u);
            wFileSum = *((UInt16 *)(pBuf+122896));
            if(wValue != wFileSum){
                // The log line carries the fixed tag 76 and both the computed and the stored sum,
                // each as four hex digits.
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 76, wValue, wFileSum));
                return (int)EzException.ERR_EXCEPT_CHECKSUM;
            }

            // Property
            propRec.SetValue(477, (int)*(pBuf+8));
            propRec.SetValue(478, (int)*(pBuf+9));
            propRec.SetValue(479, (int)*(pBuf+10));
            propRec.SetValue(480, (int)*(pBuf+11));
            // Offset 6 holds the byte sum that SetupVerBin writes next to the version word at
            // offset 4. For version 63743 (0xF8FF) it is 0xFF+0xF8 = 503. Single-byte reads such
            // as those around it widen an unsigned byte, so they give 0-255.
            propRec.SetValue(481, (int)*((UInt16 *)(pBuf+6)));
            propRec.SetValue(461, (int)*(pBuf+12));
            propRec.SetValue(20, (int)*(pBuf+16));
            propRec.SetValue(22, (int)*(pBuf+17));
            propRec.SetValue(441, (int)*(pBuf+18));
            propRec.SetValue(26, (int)*(pBuf+19));
            propRec.SetValue(861, (int)*(pBuf+20));
            // Two 12-byte groups at 24 and 36, each holding six words in native byte order. The
            // ids run 862..867, but the word offsets go 0, 8, 10, 4, 6, 2. For kx=1, id 868 comes
            // from 36, id 869 from 44 and id 873 from 38. The whole 20..71 span is repeated per
            // entry by the two 52-byte records further down.
            for(kx=0; kx<2; kx++){
                pDataX = pBuf+24+kx*12;
                propRec.SetValue(862+kx*6, (int)*((UInt16 *)pDataX));
                propRec.SetValue(863+kx*6, (int)*((UInt16 *)(pDataX+8)));
                propRec.SetValue(864+kx*6, (int)*((UInt16 *)(pDataX+10)));
                propRec.SetValue(865+kx*6, (int)*((UInt16 *)(pDataX+4)));
                propRec.SetValue(866+kx*6, (int)*((UInt16 *)(pDataX+6)));
                propRec.SetValue(867+kx*6, (int)*((UInt16 *)(pDataX+2)));
            }
            for(ix=0; ix<12; ix++){
                propRec.SetValue(874+ix, (int)*((UInt16 *)(pBuf+48+ix*2)));
            }
            propRec.SetValue(24, (int)*(pBuf+72));
            propRec.SetValue(25, (int)*(pBuf+73));
            propRec.SetValue(462, (int)*(pBuf+80));
            propRec.SetValue(482, (int)*(pBuf+81));
            propRec.SetValue(463, (int)*(pBuf+82));

            // 192 records of 392 bytes each. pDataX points one byte into a record, so record ix
            // starts at 85+ix*392 (ix=1 starts at 477) and its first field is read at pDataX-1.
            // Strings are fixed-width fields of 33 or 256 bytes passed to GetStringUtf8. Record
            // bytes 337, 338 and 372 are picked up by later loops for ids 1017, 1023 and 1024.
            for(ix=0; ix<192; ix++){
                pDataX = pBuf+86+ix*392;
                propRec.SetValue(484, ix, (int)*(pDataX-1));
                propRec.SetValue(485, ix, (int)*pDataX);
                propRec.SetValue(486, ix, (int)*(pDataX+1));
                sGetStringUtf8X = GetStringUtf8(pDataX+2, 33);
                propRec.SetValue(487, ix, sGetStringUtf8X);
                propRec.SetValue(886, ix, (int)*(pDataX+35));
                propRec.SetValue(488, ix, (int)*((UInt16 *)(pDataX+36)));
                sGetStringUtf8X = GetStringUtf8(pDataX+38, 256);
                propRec.SetValue(489, ix, sGetStringUtf8X);
                // A new 6-byte array is made for each record, so no two records share one array.
                btTmpX = new byte[6];
                for(jx=0; jx<btTmpX.GetLength(0); jx++){
                    btTmpX[jx] = *(pDataX+294+jx);
                }
                propRec.SetValue(490, ix, btTmpX);
                propRec.SetValue(491, ix, (int)*((UInt16 *)(pDataX+300)));
                sGetStringUtf8X = GetStringUtf8(pDataX+302, 33);
                propRec.SetValue(492, ix, sGetStringUtf8X);
                propRec.SetValue(1003, ix, (int)*(pDataX+335));
                sGetStringUtf8X = GetStringUtf8(pDataX+338, 33);
                propRec.SetValue(493, ix, sGetStringUtf8X);
            }

            // Next come 16 single bytes at 75348, then 16 four-byte entries from 75364 with two
            // bytes each. ix=15 reads 75424 and 75425.
            for(ix=0; ix<16; ix++){
                propRec.SetValue(887, ix, (int)*(pBuf+75348+ix));
            }
            for(ix=0; ix<16; ix++){
                pDataX = pBuf+75365+ix*4;
                propRec.SetValue(888, ix, (int)*(pDataX-1));
                propRec.SetValue(889, ix, (int)*pDataX);
            }
            // Two 52-byte entries start at 75428. Each copies the 20..71 header shape: one byte,
            // two six-word groups in the same 0, 8, 10, 4, 6, 2 order, then twelve words at +24.
            // ix=1 starts at 75480, and its twelve words sit at 75508..75530.
            for(ix=0; ix<2; ix++){
                pDataX = pBuf+75432+ix*52;
                propRec.SetValue(890, ix, (int)*(pDataX-4));
                for(kx=0; kx<2; kx++){
                    propRec.SetValue(891+kx*6, ix, (int)*((UInt16 *)(pDataX+kx*12)));
                    propRec.SetValue(892+kx*6, ix, (int)*((UInt16 *)(pDataX+kx*12+8)));
                    propRec.SetValue(893+kx*6, ix, (int)*((UInt16 *)(pDataX+kx*12+10)));
                    propRec.SetValue(894+kx*6, ix, (int)*((UInt16 *)(pDataX+kx*12+4)));
                    propRec.SetValue(895+kx*6, ix, (int)*((UInt16 *)(pDataX+kx*12+6)));
                    propRec.SetValue(896+kx*6, ix, (int)*((UInt16 *)(pDataX+kx*12+2)));
                }
                for(jx=0; jx<12; jx++){
                    propRec.SetValue(903+jx, ix, (int)*((UInt16 *)(pDataX+24+jx*2)));
                }
            }
            // 16 eight-byte entries from 75532, with bytes at entry offsets 0 and 1, a word at
            // 2-3, and bytes at 4 and 5.
            for(ix=0; ix<16; ix++){
                pDataX = pBuf+75533+ix*8;
                propRec.SetValue(915, ix, (int)*(pDataX-1));
                propRec.SetValue(916, ix, (int)*pDataX);
                propRec.SetValue(917, ix, (int)*((UInt16 *)(pDataX+1)));
                propRec.SetValue(918, ix, (int)*(pDataX+3));
                propRec.SetValue(919, ix, (int)*(pDataX+4));
            }
            sGetStringUtf8X = GetStringUtf8(pBuf+75660, 33);
            propRec.SetValue(920, sGetStringUtf8X);
            // Seven bytes at 75712..75718. Bytes 75696 and 75697, between the string above and
            // this array, are read later for ids 1016 and 1050.
            for(ix=0; ix<7; ix++){
                propRec.SetValue(495, ix, (int)*(pBuf+75712+ix));
            }
            // Six 16-byte entries from 75720, with fields at entry offsets 0, 1, 2, 3, 4, 8, 9, 12
            // and 13. The 12 sub-entries of each block below use the same 16-byte shape.
            for(ix=0; ix<6; ix++){
                pDataX = pBuf+75721+ix*16;
                propRec.SetValue(921, ix, (int)*(pDataX-1));
                propRec.SetValue(922, ix, (int)*pDataX);
                propRec.SetValue(496, ix, (int)*(pDataX+1));
                propRec.SetValue(497, ix, (int)*(pDataX+2));
                propRec.SetValue(498, ix, (int)*(pDataX+3));
                propRec.SetValue(499, ix, (int)*(pDataX+7));
                propRec.SetValue(500, ix, (int)*(pDataX+8));
                propRec.SetValue(501, ix, (int)*(pDataX+11));
                propRec.SetValue(502, ix, (int)*(pDataX+12));
            }

            // 時刻修正情報
            for(ix=0; ix<16; ix++){
                // 16 blocks of 204 bytes from 75816. Each holds seven bytes at 0..6 (id 503,
                // indexed by ix and jx), bytes at 8 and 9, then 2x6 sub-entries of 16 bytes from
                // block offset 12. pItemX points one byte into a sub-entry, so for ix=0, jx=1,
                // kx=0 the sub-entry starts at 75824+4+96 = 75924.
                pDataX = pBuf+75824+ix*204;
                for(jx=0; jx<7; jx++){
                    propRec.SetValue(503, ix, jx, (int)*(pDataX-8+jx));
                }
                propRec.SetValue(504, ix, (int)*pDataX);
                propRec.SetValue(505, ix, (int)*(pDataX+1));
                for(jx=0; jx<2; jx++){
                    for(kx=0; kx<6; kx++){
                        pItemX = pDataX+5+(jx*6+kx)*16;
                        propRec.SetValue(923, ix, jx, kx, (int)*(pItemX-1));
                        propRec.SetValue(924, ix, jx, kx, (int)*pItemX);
                        propRec.SetValue(506, ix, jx, kx, (int)*(pItemX+1));
                        propRec.SetValue(507, ix, jx, kx, (int)*(pItemX+2));
                        propRec.SetValue(508, ix, jx, kx, (int)*(pItemX+3));
                        propRec.SetValue(509, ix, jx, kx, (int)*(pItemX+7));
                        propRec.SetValue(510, ix, jx, kx, (int)*(pItemX+8));
                        propRec.SetValue(511, ix, jx, kx, (int)*(pItemX+11));
                        propRec.SetValue(512, ix, jx, kx, (int)*(pItemX+12));
                    }
                }
            }

            propRec.SetValue(520, (int)*((UInt16 *)(pBuf+79080)));
            propRec.SetValue(521, (int)*(pBuf+79082));
            propRec.SetValue(925, (int)*(pBuf+79083));
            // The time blocks end at 75816+16*204 = 79080. After a word and two bytes come 16
            // twelve-byte entries from 79084: a word at 0-1, six bytes at 2..7, and words at 8-9
            // and 10-11.
            for(ix=0; ix<16; ix++){
                pDataX = pBuf+79086+ix*12;
                propRec.SetValue(1015, ix, (int)*((UInt16 *)(pDataX-2)));
                propRec.SetValue(523, ix, (int)*pDataX);
                propRec.SetValue(524, ix, (int)*(pDataX+1));
                propRec.SetValue(525, ix, (int)*(pDataX+2));
                propRec.SetValue(526, ix, (int)*(pDataX+3));
                propRec.SetValue(527, ix, (int)*(pDataX+4));
                propRec.SetValue(528, ix, (int)*(pDataX+5));
                propRec.SetValue(926, ix, (int)*((UInt16 *)(pDataX+6)));
                propRec.SetValue(927, ix, (int)*((UInt16 *)(pDataX+8)));
            }
            for(ix=0; ix<16; ix++){
                propRec.SetValue(928, ix, (int)*(pBuf+79276+ix));
            }
            propRec.SetValue(529, (int)*(pBuf+79292));
            propRec.SetValue(530, (int)*(pBuf+79293));
            propRec.SetValue(531, (int)*(pBuf+79294));
            propRec.SetValue(532, (int)*(pBuf+79295));
            propRec.SetValue(533, (int)*(pBuf+79296));
            propRec.SetValue(929, (int)*(pBuf+79297));
            for(ix=0; ix<4; ix++){
                propRec.SetValue(930, ix, (int)*(pBuf+79300+ix));
            }
            propRec.SetValue(534, (int)*(pBuf+79304));
            propRec.SetValue(536, (int)*(pBuf+79305));
            // Three tables of 120-byte entries share one shape. Two header bytes come first. Each
            // entry has bytes at 0 and 1, then 16 four-byte slots from offset 56, each holding a
            // byte at 56+jx*4 and a word at 58+jx*4. This table has 16 entries from 79308 to
            // 81228. The 49-byte strings at entry offset 4 are read later for its first six
            // entries (id 1039).
            for(ix=0; ix<16; ix++){
                pDataX = pBuf+79309+ix*120;
                propRec.SetValue(537, ix, (int)*(pDataX-1));
                propRec.SetValue(538, ix, (int)*pDataX);
                for(jx=0; jx<16; jx++){
                    pItemX = pDataX+57+jx*4;
                    propRec.SetValue(539, ix, jx, (int)*(pItemX-2));
                    propRec.SetValue(540, ix, jx, (int)*((UInt16 *)pItemX));
                }
            }
            propRec.SetValue(541, (int)*(pBuf+81228));
            propRec.SetValue(543, (int)*(pBuf+81229));
            for(ix=0; ix<16; ix++){
                pDataX = pBuf+81233+ix*120;
                propRec.SetValue(544, ix, (int)*(pDataX-1));
                propRec.SetValue(545, ix, (int)*pDataX);
                for(jx=0; jx<16; jx++){
                    pItemX = pDataX+57+jx*4;
                    propRec.SetValue(546, ix, jx, (int)*(pItemX-2));
                    propRec.SetValue(547, ix, jx, (int)*((UInt16 *)pItemX));
                }
            }
            propRec.SetValue(548, (int)*(pBuf+83152));
            propRec.SetValue(550, (int)*(pBuf+83153));
            // The third table has 128 entries from 83156 and ends at 83156+128*120 = 98516. Their
            // strings at entry offset 4 are read later for id 1040.
            for(ix=0; ix<128; ix++){
                pDataX = pBuf+83157+ix*120;
                propRec.SetValue(551, ix, (int)*(pDataX-1));
                propRec.SetValue(552, ix, (int)*pDataX);
                for(jx=0; jx<16; jx++){
                    pItemX = pDataX+57+jx*4;
                    propRec.SetValue(553, ix, jx, (int)*(pItemX-2));
                    propRec.SetValue(554, ix, jx, (int)*((UInt16 *)pItemX));
                }
            }

            propRec.SetValue(555, (int)*(pBuf+98516));
            propRec.SetValue(557, (int)*(pBuf+98517));
            propRec.SetValue(558, (int)*(pBuf+98518));
            // Four entries at 98520+ix*4 give three bytes each. The bytes at pDataX+15 and +16
            // belong to a second table 16 bytes further on, so ix=0 reads 98536 and 98537, and
            // ix=3 reads 98548 and 98549.
            for(ix=0; ix<4; ix++){
                pDataX = pBuf+98521+ix*4;
                propRec.SetValue(559, ix, (int)*(pDataX-1));
                propRec.SetValue(560, ix, (int)*pDataX);
                propRec.SetValue(931, ix, (int)*(pDataX+1));
                propRec.SetValue(932, ix, (int)*(pDataX+15));
                propRec.SetValue(933, ix, (int)*(pDataX+16));
            }
            propRec.SetValue(563, (int)*(pBuf+98552));
            propRec.SetValue(564, (int)*(pBuf+98553));
            propRec.SetValue(565, (int)*((UInt16 *)(pBuf+98554)));
            for(ix=0; ix<16; ix++){
                propRec.SetValue(934, ix, (int)*(pBuf+98556+ix));
                propRec.SetValue(935, ix, (int)*(pBuf+98572+ix));
            }
            propRec.SetValue(936, (int)*(pBuf+98588));
            propRec.SetValue(937, (int)*(pBuf+98589));
            propRec.SetValue(938, (int)*(pBuf+98590));
            propRec.SetValue(939, (int)*(pBuf+98591));
            // 30 four-byte entries from 98608, ending at 98728, where the 56-byte entries for ids
            // 1026 and 1027 begin.
            for(ix=0; ix<30; ix++){
                pDataX = pBuf+98609+ix*4;
                propRec.SetValue(940, ix, (int)*(pDataX-1));
                propRec.SetValue(941, ix, (int)*pDataX);
                propRec.SetValue(942, ix, (int)*(pDataX+1));
            }
            propRec.SetValue(943, (int)*(pBuf+99652));
            propRec.SetValue(567, (int)*(pBuf+99653));
            // Each slot is 52 bytes wide, but only 49 are passed to GetStringUtf8.
            for(ix=0; ix<16; ix++){
                sGetStringUtf8X = GetStringUtf8(pBuf+99656+ix*52, 49);
                propRec.SetValue(568, ix, sGetStringUtf8X);
            }
            propRec.SetValue(944, (int)*(pBuf+100488));
            propRec.SetValue(945, (int)*(pBuf+100489));
            propRec.SetValue(946, (int)*(pBuf+100490));
            for(ix=0; ix<16; ix++){
                propRec.SetValue(947, ix, (int)*(pBuf+100492+ix));
            }
            propRec.SetValue(948, (int)*(pBuf+100508));
            propRec.SetValue(949, (int)*(pBuf+100509));
            propRec.SetValue(950, (int)*(pBuf+100510));
            propRec.SetValue(951, (int)*(pBuf+100511));
            for(ix=0; ix<40; ix++){
                propRec.SetValue(952, ix, (int)*(pBuf+100516+ix));
            }
            propRec.SetValue(953, (int)*(pBuf+100556));
            // Boolean properties test for exactly 1, so a stored 0, 2 or 255 all give false. Every
            // bool read below uses the same test.
            propRec.SetValue(572, (1 == *(pBuf+100557)));
            propRec.SetValue(569, (int)*(pBuf+100560));
            propRec.SetValue(571, (int)*(pBuf+100561));
            propRec.SetValue(954, (int)*(pBuf+100562));
            for(ix=0; ix<16; ix++){
                propRec.SetValue(573, ix, (int)*(pBuf+100564+ix));
            }
            propRec.SetValue(955, (int)*(pBuf+100580));
            propRec.SetValue(956, (int)*(pBuf+100581));
            for(ix=0; ix<16; ix++){
                propRec.SetValue(957, ix, (int)*(pBuf+100584+ix));
            }
            for(ix=0; ix<8; ix++){
                sGetStringUtf8X = GetStringUtf8(pBuf+100600+ix*52, 49);
                propRec.SetValue(958, ix, sGetStringUtf8X);
            }
            propRec.SetValue(959, (int)*(pBuf+101016));
            propRec.SetValue(960, (int)*(pBuf+101017));
            propRec.SetValue(961, (int)*(pBuf+101018));
            propRec.SetValue(588, (int)*(pBuf+101032));
            propRec.SetValue(589, (1 == *(pBuf+101033)));
            propRec.SetValue(962, (int)*(pBuf+101034));
            propRec.SetValue(963, (int)*(pBuf+101035));
            propRec.SetValue(590, (int)*((UInt16 *)(pBuf+101036)));
            propRec.SetValue(591, (int)*((UInt16 *)(pBuf+101038)));

            // Three 16-byte entries from 101044, each holding three 4-byte arrays at entry offsets
            // 0, 4 and 8, a flag at 12 and a byte at 13.
            btTmpX = new byte[4];
            btTmpY = new byte[4];
            btTmpZ = new byte[4];
            for(ix=0; ix<3; ix++){
                pDataX = pBuf+101056+ix*16;
                for(jx=0; jx<4; jx++){
                    btTmpX[jx] = *(pDataX-12+jx);
                    btTmpY[jx] = *(pDataX-8+jx);
                    btTmpZ[jx] = *(pDataX-4+jx);
                }
                propRec.SetValue(592, ix, btTmpX);
                propRec.SetValue(593, ix, btTmpY);
                propRec.SetValue(594, ix, btTmpZ);
                propRec.SetValue(595, ix, (1 == *pDataX));
                propRec.SetValue(964, ix, (int)*(pDataX+1));
            }
            propRec.SetValue(965, (int)*(pBuf+101092));
            propRec.SetValue(596, (1 == *(pBuf+101093)));
            propRec.SetValue(597, (int)*(pBuf+101094));
            btTmpX = new byte[64];
            btTmpY = new byte[64];
            for(jx=0; jx<64; jx++){
                btTmpX[jx] = *(pBuf+101096+jx);
                btTmpY[jx] = *(pBuf+101160+jx);
            }
            propRec.SetValue(598, btTmpX);
            propRec.SetValue(599, btTmpY);
            propRec.SetValue(600, (int)*(pBuf+101224));
            // Fixed-width strings lie end to end: 64, 64 and 256 bytes from 101228, a byte at
            // 101612, then the same 64/64/256 pattern from 101616 up to 102000.
            sGetStringUtf8X = GetStringUtf8(pBuf+101228, 64);
            propRec.SetValue(601, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+101292, 64);
            propRec.SetValue(602, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+101356, 256);
            propRec.SetValue(603, sGetStringUtf8X);
            propRec.SetValue(966, (int)*(pBuf+101612));
            sGetStringUtf8X = GetStringUtf8(pBuf+101616, 64);
            propRec.SetValue(967, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+101680, 64);
            propRec.SetValue(968, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+101744, 256);
            propRec.SetValue(969, sGetStringUtf8X);
            propRec.SetValue(604, (int)*(pBuf+102000));
            propRec.SetValue(605, (1 == *(pBuf+102001)));
            propRec.SetValue(606, (1 == *(pBuf+102002)));
            propRec.SetValue(607, (1 == *(pBuf+102003)));
            // Three similar groups follow, each a word and a byte and then one or two strings. The
            // first has its word at 102008, its byte at 102010, and 512-byte strings at 102016 and
            // 102528.
            propRec.SetValue(608, (int)*((UInt16 *)(pBuf+102008)));
            propRec.SetValue(609, (int)*(pBuf+102010));
            sGetStringUtf8X = GetStringUtf8(pBuf+102016, 512);
            propRec.SetValue(610, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+102528, 512);
            propRec.SetValue(611, sGetStringUtf8X);
            propRec.SetValue(612, (int)*((UInt16 *)(pBuf+103040)));
            propRec.SetValue(613, (int)*(pBuf+103042));
            sGetStringUtf8X = GetStringUtf8(pBuf+103048, 512);
            propRec.SetValue(614, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+103560, 512);
            propRec.SetValue(615, sGetStringUtf8X);
            propRec.SetValue(616, (int)*((UInt16 *)(pBuf+104072)));
            propRec.SetValue(617, (int)*(pBuf+104074));
            sGetStringUtf8X = GetStringUtf8(pBuf+104080, 256);
            propRec.SetValue(618, sGetStringUtf8X);
            propRec.SetValue(619, (int)*((UInt16 *)(pBuf+104336)));
            propRec.SetValue(620, (int)*(pBuf+104338));
            propRec.SetValue(621, (int)*(pBuf+104339));
            sGetStringUtf8X = GetStringUtf8(pBuf+104340, 256);
            propRec.SetValue(622, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+104596, 256);
            propRec.SetValue(623, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+104852, 33);
            propRec.SetValue(624, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+104888, 33);
            propRec.SetValue(625, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+104924, 128);
            propRec.SetValue(626, sGetStringUtf8X);
            // Four 260-byte entries from 105052, each a 256-byte string and then two bytes. pDataX
            // points past the string, so ix=0 reads the string at 105052 and the bytes at 105308
            // and 105309.
            for(ix=0; ix<4; ix++){
                pDataX = pBuf+105308+ix*260;
                sGetStringUtf8X = GetStringUtf8(pDataX-256, 256);
                propRec.SetValue(627, ix, sGetStringUtf8X);
                propRec.SetValue(628, ix, (int)*pDataX);
                propRec.SetValue(629, ix, (int)*(pDataX+1));
            }
            propRec.SetValue(630, (int)*((UInt16 *)(pBuf+106092)));
            propRec.SetValue(631, (int)*(pBuf+106094));
            // Eight 256-byte strings from 106096 to 108144, followed directly by the five 652-byte
            // entries read later for ids 1041-1049.
            for(ix=0; ix<8; ix++){
                sGetStringUtf8X = GetStringUtf8(pBuf+106096+ix*256, 256);
                propRec.SetValue(632, ix, sGetStringUtf8X);
            }
            propRec.SetValue(633, (1 == *(pBuf+111404)));
            sGetStringUtf8X = GetStringUtf8(pBuf+111408, 256);
            propRec.SetValue(634, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+111664, 256);
            propRec.SetValue(635, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+111920, 33);
            propRec.SetValue(636, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+111956, 256);
            propRec.SetValue(637, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+112212, 256);
            propRec.SetValue(638, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+112468, 256);
            propRec.SetValue(639, sGetStringUtf8X);
            // This string starts at 112804, not at 112724. The gap holds three bytes and two
            // 33-byte strings, which are read later for ids 1018-1022.
            sGetStringUtf8X = GetStringUtf8(pBuf+112804, 256);
            propRec.SetValue(640, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+113060, 33);
            propRec.SetValue(641, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+113096, 33);
            propRec.SetValue(642, sGetStringUtf8X);
            propRec.SetValue(643, (int)*(pBuf+113132));
            sGetStringUtf8X = GetStringUtf8(pBuf+113136, 256);
            propRec.SetValue(644, sGetStringUtf8X);
            propRec.SetValue(645, (int)*(pBuf+113392));
            propRec.SetValue(646, (int)*(pBuf+113396));
            propRec.SetValue(647, (int)*(pBuf+113397));
            propRec.SetValue(648, (int)*(pBuf+113400));
            propRec.SetValue(649, (int)*((UInt16 *)(pBuf+113402)));
            sGetStringUtf8X = GetStringUtf8(pBuf+113404, 256);
            propRec.SetValue(650, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+113660, 256);
            propRec.SetValue(651, sGetStringUtf8X);
            propRec.SetValue(970, (int)*(pBuf+113916));
            for(ix=0; ix<16; ix++){
                propRec.SetValue(971, ix, (int)*((UInt16 *)(pBuf+113920+ix*2)));
            }
            propRec.SetValue(972, (int)*(pBuf+113952));
            propRec.SetValue(973, (int)*((UInt16 *)(pBuf+113954)));
            propRec.SetValue(652, (1 == *(pBuf+115656)));
            propRec.SetValue(653, (1 == *(pBuf+115657)));
            propRec.SetValue(654, (int)*(pBuf+115658));
            propRec.SetValue(655, (1 == *(pBuf+115659)));
            propRec.SetValue(656, (1 == *(pBuf+115660)));
            // Four 8-byte entries from 115664 hold seven flags each. A separate 64-slot table from
            // 115696 has one flag per 4-byte slot: slot (ix, jx) is at 115696+(ix*16+jx)*4, so
            // ix=1, jx=2 reads 115768.
            for(ix=0; ix<4; ix++){
                pDataX = pBuf+115665+ix*8;
                propRec.SetValue(657, ix, (1 == *(pDataX-1)));
                propRec.SetValue(658, ix, (1 == *pDataX));
                propRec.SetValue(659, ix, (1 == *(pDataX+1)));
                propRec.SetValue(660, ix, (1 == *(pDataX+2)));
                propRec.SetValue(661, ix, (1 == *(pDataX+3)));
                propRec.SetValue(662, ix, (1 == *(pDataX+4)));
                propRec.SetValue(663, ix, (1 == *(pDataX+5)));
                for(jx=0; jx<16; jx++){
                    pItemX = pBuf+115696+(ix*16+jx)*4;
                    propRec.SetValue(664, ix, jx, (1 == *pItemX));
                }
            }
            // These single values go to index 0 of indexed properties.
            sGetStringUtf8X = GetStringUtf8(pBuf+115952, 33);
            propRec.SetValue(665, 0, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+115988, 33);
            propRec.SetValue(666, 0, sGetStringUtf8X);
            propRec.SetValue(667, 0, (1 == *(pBuf+116024)));
            propRec.SetValue(668, 0, (int)*(pBuf+116025));
            propRec.SetValue(669, 0, (int)*(pBuf+116026));
            propRec.SetValue(1010, 0, (int)*(pBuf+116027));
            // 32 entries of 140 bytes from 116092. Each has a 33-byte string at 0, another at 36,
            // a flag at 72, bytes at 73..75, and sixteen 2-byte pairs from 76 that are turned into
            // id 1009 further down.
            for(ix=0; ix<32; ix++){
                pDataX = pBuf+116128+ix*140;
                sGetStringUtf8X = GetStringUtf8(pDataX-36, 33);
                propRec.SetValue(670, ix, sGetStringUtf8X);
                sGetStringUtf8X = GetStringUtf8(pDataX, 33);
                propRec.SetValue(671, ix, sGetStringUtf8X);
                propRec.SetValue(672, ix, (1 == *(pDataX+36)));
                propRec.SetValue(673, ix, (int)*(pDataX+37));
                propRec.SetValue(674, ix, (int)*(pDataX+38));
                propRec.SetValue(1008, ix, (int)*(pDataX+39));
            }
            sGetStringUtf8X = GetStringUtf8(pBuf+120572, 33);
            propRec.SetValue(675, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+120608, 33);
            propRec.SetValue(676, sGetStringUtf8X);
            // 32 entries of 68 bytes from 120644, each a 64-byte string, a flag at 64 and bytes at
            // 65 and 66. 32*68 = 2176 brings the next field to 122820.
            for(ix=0; ix<32; ix++){
                pDataX = pBuf+120708+ix*68;
                sGetStringUtf8X = GetStringUtf8(pDataX-64, 64);
                propRec.SetValue(677, ix, sGetStringUtf8X);
                propRec.SetValue(678, ix, (1 == *pDataX));
                propRec.SetValue(679, ix, (int)*(pDataX+1));
                propRec.SetValue(680, ix, (int)*(pDataX+2));
            }
            propRec.SetValue(681, (int)*(pBuf+122820));
            propRec.SetValue(682, (int)*(pBuf+122821));
            propRec.SetValue(683, (int)*(pBuf+122822));
            propRec.SetValue(684, (int)*(pBuf+122823));
            propRec.SetValue(685, (int)*(pBuf+122824));
            propRec.SetValue(686, (1 == *(pBuf+122825)));
            propRec.SetValue(687, (1 == *(pBuf+122826)));
            propRec.SetValue(975, (int)*(pBuf+122827));
            propRec.SetValue(976, (int)*(pBuf+122828));
            for(ix=0; ix<8; ix++){
                propRec.SetValue(688+ix, (int)*(pBuf+122848+ix));
            }
            // From here the reads fill gaps between the regions above. Any new field must avoid
            // the earlier ones; for example, 99624..99651 lies between the id 1026 table ending at
            // 99624 and the bytes at 99652.
            for(ix=0; ix<16; ix++){
                propRec.SetValue(979, ix, (int)*(pBuf+99636+ix));
            }
            propRec.SetValue(980, (int)*((UInt16 *)(pBuf+99624)));
            propRec.SetValue(981, (int)*((UInt16 *)(pBuf+99626)));
            // These two are signed 32-bit integers in native byte order, so a stored 0xFFFFFFFF
            // gives -1, unlike the unsigned byte and word reads.
            propRec.SetValue(982, *((Int32 *)(pBuf+99628)));
            propRec.SetValue(983, *((Int32 *)(pBuf+99632)));
            propRec.SetValue(984, (int)*(pBuf+100512));
            propRec.SetValue(985, (int)*(pBuf+101019));
            propRec.SetValue(986, (int)*(pBuf+114972));
            propRec.SetValue(987, (int)*(pBuf+114973));
            propRec.SetValue(988, (int)*(pBuf+114974));
            for(ix=0; ix<16; ix++){
                propRec.SetValue(989, ix, (int)*(pBuf+114976+ix));
            }
            // Two 324-byte entries from 114992, each a byte, then a 64-byte array at +4 and a
            // 256-byte string at +68.
            for(ix=0; ix<2; ix++){
                pDataX = pBuf+114996+ix*324;
                propRec.SetValue(990, ix, (int)*(pDataX-4));
                btTmpX = new byte[64];
                for(jx=0; jx<64; jx++){
                    btTmpX[jx] = *(pDataX+jx);
                }
                propRec.SetValue(991, ix, btTmpX);
                sGetStringUtf8X = GetStringUtf8(pDataX+64, 256);
                propRec.SetValue(992, ix, sGetStringUtf8X);
            }
            for(ix=0; ix<2; ix++){
                pDataX = pBuf+115641+ix*8;
                propRec.SetValue(993, ix, (int)*(pDataX-1));
                propRec.SetValue(994, ix, (int)*pDataX);
                propRec.SetValue(995, ix, (int)*(pDataX+3));
                propRec.SetValue(996, ix, (int)*(pDataX+4));
            }
            propRec.SetValue(997, (int)*(pBuf+114288));
            // Five 136-byte entries from 114292, each a 64-byte array followed by 33-byte strings
            // at +64 and +100.
            for(ix=0; ix<5; ix++){
                pDataX = pBuf+114356+ix*136;
                btTmpX = new byte[64];
                for(jx=0; jx<64; jx++){
                    btTmpX[jx] = *(pDataX-64+jx);
                }
                propRec.SetValue(998, ix, btTmpX);
                sGetStringUtf8X = GetStringUtf8(pDataX, 33);
                propRec.SetValue(999, ix, sGetStringUtf8X);
                sGetStringUtf8X = GetStringUtf8(pDataX+36, 33);
                propRec.SetValue(1000, ix, sGetStringUtf8X);
            }
            propRec.SetValue(1001, (int)*(pBuf+122856));
            sGetStringUtf8X = GetStringUtf8(pBuf+122860, 33);
            propRec.SetValue(1002, sGetStringUtf8X);
            // Twenty 16-byte entries from 113968, each a byte and then three 4-byte arrays at +4,
            // +8 and +12, stored as ids 1005, 1006 and 1007.
            for(ix=0; ix<20; ix++){
                pDataX = pBuf+113972+ix*16;
                propRec.SetValue(1004, ix, (int)*(pDataX-4));
                for(kx=0; kx<3; kx++){
                    btTmpX = new byte[4];
                    for(jx=0; jx<4; jx++){
                        btTmpX[jx] = *(pDataX+kx*4+jx);
                    }
                    propRec.SetValue(1005+kx, ix, btTmpX);
                }
            }
            // Each pair sits at entry offset 76+jx*4 of the 32 records from 116092. The two bytes
            // fold into one value: both 1 gives 0, first 1 with the second anything else gives 1,
            // and a first byte other than 1 gives 2 whatever the second is. ix=0, jx=0 reads
            // 116168 and 116169.
            for(ix=0; ix<32; ix++){
                for(jx=0; jx<16; jx++){
                    pDataX = pBuf+116169+ix*140+jx*4;
                    if(1 == *(pDataX-1)){
                        if(1 == *pDataX){
                            propRec.SetValue(1009, ix, jx, 0);
                        }else{
                            propRec.SetValue(1009, ix, jx, 1);
                        }
                    }else{
                        propRec.SetValue(1009, ix, jx, 2);
                    }
                }
            }
            propRec.SetValue(1012, (int)*(pBuf+98592));
            propRec.SetValue(1013, (int)*(pBuf+100513));
            propRec.SetValue(1014, (int)*(pBuf+98519));
            propRec.SetValue(1016, (int)*(pBuf+75696));
            // This is record byte 337 of the 192-record table (422-85 for ix=0), just after the
            // byte stored as id 1003.
            for(ix=0; ix<192; ix++){
                propRec.SetValue(1017, ix, (int)*(pBuf+422+ix*392));
            }
            propRec.SetValue(1018, (int)*(pBuf+112724));
            propRec.SetValue(1019, (int)*(pBuf+112725));
            propRec.SetValue(1020, (int)*(pBuf+112726));
            sGetStringUtf8X = GetStringUtf8(pBuf+112732, 33);
            propRec.SetValue(1021, sGetStringUtf8X);
            sGetStringUtf8X = GetStringUtf8(pBuf+112768, 33);
            propRec.SetValue(1022, sGetStringUtf8X);
            // Here pDataX is record start +372, so pDataX-34 is record byte 338. Ids 1023 and 1024
            // come from record bytes 338 and 372.
            for(ix=0; ix<192; ix++){
                pDataX = pBuf+457+ix*392;
                propRec.SetValue(1023, ix, (int)*(pDataX-34));
                propRec.SetValue(1024, ix, (int)*pDataX);
            }
            propRec.SetValue(1025, (int)*(pBuf+79298));
            // Sixteen 56-byte entries from 98728, each a 49-byte string followed by a word at +52.
            for(ix=0; ix<16; ix++){
                pDataX = pBuf+98780+ix*56;
                sGetStringUtf8X = GetStringUtf8(pDataX-52, 49);
                propRec.SetValue(1026, ix, sGetStringUtf8X);
                propRec.SetValue(1027, ix, (int)*((UInt16 *)pDataX));
            }
            propRec.SetValue(1028, (int)*(pBuf+122829));
            for(ix=0; ix<8; ix++){
                propRec.SetValue(1029, ix, (int)*(pBuf+113960+ix));
            }
            propRec.SetValue(1030, (int)*(pBuf+111953));
            propRec.SetValue(1031, (int)*(pBuf+98593));
            propRec.SetValue(1050, (int)*(pBuf+75697));
            // These strings come from entry offset 4 of only the first six of the 16 entries in
            // the 79308 table; ix=5 reads 79912.
            for(ix=0; ix<6; ix++){
                sGetStringUtf8X = GetStringUtf8(pBuf+79312+ix*120, 49);
                propRec.SetValue(1039, ix, sGetStringUtf8X);
            }
            for(ix=0; ix<128; ix++){
                sGetStringUtf8X = GetStringUtf8(pBuf+83160+ix*120, 49);
                propRec.SetValue(1040, ix, sGetStringUtf8X);
            }
            // Five 652-byte entries from 108144. Each has bytes at 0..4, 256-byte strings at 12
            // and 268, and 64-byte strings at 524 and 588. pDataX is entry start +268, which is
            // why the byte reads use negative offsets.
            for(ix=0; ix<5; ix++){
                pDataX = pBuf+108412+ix*652;
                sGetStringUtf8X = GetStringUtf8(pDataX-256, 256);
                propRec.SetValue(1041, ix, sGetStringUtf8X);
                sGetStringUtf8X = GetStringUtf8(pDataX, 256);
                propRec.SetValue(1042, ix, sGetStringUtf8X);
                sGetStringUtf8X = GetStringUtf8(pDataX+256, 64);
                propRec.SetValue(1043, ix, sGetStringUtf8X);
                sGetStringUtf8X = GetStringUtf8(pDataX+320, 64);
                propRec.SetValue(1044, ix, sGetStringUtf8X);
                propRec.SetValue(1045, ix, (int)*(pDataX-268));
                propRec.SetValue(1046, ix, (int)*(pDataX-267));
                propRec.SetValue(1047, ix, (int)*(pDataX-266));
                propRec.SetValue(1048, ix, (int)*(pDataX-265));
                propRec.SetValue(1049, ix, (int)*(pDataX-264));
            }
            for(ix=0; ix<2; ix++){
                propRec.SetValue(1051, ix, (int)*(pBuf+122832+ix));
            }
            propRec.SetValue(1052, (int)*(pBuf+122830));

            return (int)EzException.ERR_SUCCESS;
        }

        /// <summary>
        /// Checks the version word at offset 4 with CheckVerBin first, then the length with
        /// CheckSizeBin. A file with both a wrong version and a wrong size reports only the version
        /// error. Each failure is logged with its own fixed tag, and that check's error code is
        /// returned unchanged.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte *pFileBuf, int dwFileLen)
        {
            int nRet;

            // ファイルバージョンチェック
            nRet = CheckVerBin((*(UInt16*)((UInt64)pFileBuf + 4)));
            if (nRet != (int)EzException.ERR_SUCCESS) {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 3588
                                , (*(UInt16*)((UInt64)pFileBuf + 4)))
                );
                return nRet;	// ERROR
            }
            // ファイルサイズチェック
            nRet = CheckSizeBin(dwFileLen);
            if (nRet != (int)EzException.ERR_SUCCESS) {
                AppLog.WriteOld("Size Error!:" + 3596);
                return nRet;	// ERROR
            }
            return (int)EzException.ERR_SUCCESS;
        }

        /// <summary>
        /// SetupVerBin writes this value, and ValidSetupFileBinCsv uses it as the threshold for the
        /// strict checks. CheckVerBinAll compares against the same literal, so the two must stay
        /// equal.
        /// </summary>
        protected override UInt16 GetSoftwareVersion()
        {
            return (UInt16)63743;
        }

        /// <summary>
        /// The total image length is 122896 summed bytes, plus the 2-byte stored sum, plus two more
        /// bytes. CheckSizeBinAll tests against the same literal.
        /// </summary>
        protected override Int32 GetFileSizeNx4()
        {
            return (122900);
        }

        /// <summary>
        /// Writes the version word at offset 4 and, at offset 6, the sum of its two bytes:
        /// 0xFF+0xF8 = 503 for 63743. The sum is at most 510, so it fits in Int16. LoadBinNx reads
        /// offset 6 back as property 481.
        /// </summary>
        protected override unsafe int SetupVerBin(void *pDat)
        {
            UInt16 wVer;

            // Version
            wVer = GetSoftwareVersion();
            *((UInt16 *)((UInt64)pDat+4)) = wVer;
            // サムリング加算
            *((Int16 *)((UInt64)pDat+6)) = (Int16)( (wVer & 0xFF) + (wVer >> 8) );
	        return (int)EzException.ERR_SUCCESS;
        }

        /// <summary>
        /// Accepts only three device codes in the byte at offset 8; any other code returns
        /// ERR_EXCEPT_VALID_DEV_CODE without checking version or size. For an accepted code, a
        /// version below GetSoftwareVersion skips both checks and succeeds. A version at or above
        /// it must equal 63743 exactly, and the length must then be 122900. For example, 63742
        /// passes with any length, while 63744 fails the version check.
        /// </summary>
        protected override unsafe int ValidSetupFileBinCsv(byte *pFileBuf, int dwFileLen)
        {
			int nRet;
            UInt16 wVer;

			switch(*((byte*)((UInt64)pFileBuf+8))){
			case (byte)SetupDevCode.RR_SOU_I:			// Internal-S占有SW
			case (byte)SetupDevCode.RR_SOU_I_2:			// Internal-S占有SW
			case (byte)SetupDevCode.SH_SOS_I:			// Internal-S監視点テーブル
				// ファイルバージョンチェック
                wVer = (*((UInt16*)((UInt64)pFileBuf + 4)));
                if (GetSoftwareVersion() <= wVer) {
                    nRet = CheckVerBinAll(wVer);
                    if (nRet != (int)EzException.ERR_SUCCESS) {
                        AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 3631
                                        , (*(UInt16*)((UInt64)pFileBuf + 4)))
                        );
                        return nRet;    // ERROR
                    }
                    // ファイルサイズチェック
                    nRet = CheckSizeBinAll(dwFileLen);
                    if (nRet != (int)EzException.ERR_SUCCESS) {
                        AppLog.WriteOld("Size Error!:" + 3639);
                        return nRet;    // ERROR
                    }
                }
                return (int)EzException.ERR_SUCCESS;
            }
            return (int)EzException.ERR_EXCEPT_VALID_DEV_CODE;
        }

        /// <summary>
        /// Exact match only. ValidSetupFileBinCsv calls this only when the file version is at least
        /// 63743, so any newer version ends in ERR_EXCEPT_VALID_BIN_VER2.
        /// </summary>
        protected virtual int CheckVerBinAll(UInt16 fileVersion)
        {
            int nEzValRet;

            if (63743 == fileVersion) {
				nEzValRet = (int)EzException.ERR_SUCCESS;
			}else{
				nEzValRet = (int)EzException.ERR_EXCEPT_VALID_BIN_VER2;
			}
			return nEzValRet;
		}

        /// <summary>
        /// Accepts only the exact length 122900, the same value GetFileSizeNx4 returns. Both must
        /// change together.
        /// </summary>
        protected virtual int CheckSizeBinAll(int len)
        {
            int nEzValRet;

            if (122900 == len) {
				nEzValRet = (int)EzException.ERR_SUCCESS;
			}else{
				nEzValRet = (int)EzException.ERR_EXCEPT_VALID_BIN_SIZE2;
			}
			return nEzValRet;
		}
    }
}
