/*
 * Serializes a further block of settings from propRec into the buffer at offsets 103304..133835,
 * after the inherited MakeBinary has run. It also widens the accepted file to version 65531 and
 * length 133836, on top of everything the ancestors accept. The block is a fixed layout of single
 * bytes, ushorts passed through Endian, and repeated fixed-stride records, and it ends in a
 * checksum over the whole block. Every offset assumes pDat holds at least 133836 bytes; nFileSize
 * is only passed on to the base.
 */
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNv25v12x : DataFileNv25v11x
    {
        protected override int MakeBinary(void* pDat, int nFileSize, RecProperties propRec)
        {
            // Stops with the base's code on failure, so nothing below is written into a buffer the
            // earlier layouts rejected.
            var nResult = base.MakeBinary(pDat, nFileSize, propRec);
            if ((int)FileReturn.ResultCode.SetupVerSame != nResult)
            {
                return nResult;
            }

            var val = 0;
            int outVal;
            // Property 766 fills the seven bytes 103304..103310. Each int is narrowed by the sbyte
            // cast to its low 8 bits, so 300 becomes 44 and -1 becomes 0xFF.
            var pTmpCh = ((sbyte*)(pDat)) + 103304;
            do
            {
                propRec.GetValue(766, val, out outVal);
                *(pTmpCh + val) = (sbyte)outVal;
                val += 1;
            } while (7 > val);

            val = 0;
            // Three 12-byte records start at 103312, with pTmpCh pointing one byte in at 103313.
            // Fields land at record offsets 0, 1, 2, 4, 5, 8 and 9, and this method does not write
            // the bytes between them.
            pTmpCh = ((sbyte*)(pDat)) + 103304 + 9;
            do
            {
                propRec.GetValue(767, val, out outVal);
                *(pTmpCh - 1) = (sbyte)outVal;
                propRec.GetValue(768, val, out outVal);
                *(pTmpCh) = (sbyte)outVal;
                propRec.GetValue(769, val, out outVal);
                *(pTmpCh + 1) = (sbyte)outVal;
                propRec.GetValue(770, val, out outVal);
                *(pTmpCh + 3) = (sbyte)outVal;
                propRec.GetValue(771, val, out outVal);
                *(pTmpCh + 4) = (sbyte)outVal;
                propRec.GetValue(772, val, out outVal);
                *(pTmpCh + 7) = (sbyte)outVal;
                propRec.GetValue(773, val, out outVal);
                *(pTmpCh + 8) = (sbyte)outVal;

                val += 1;
                pTmpCh += 12;
            } while (3 > val);

            int bCntj, bCnt;
            sbyte* pTmpItem;
            val = 0;
            // Four 156-byte records, with pTmpCh starting at 103356. Record 0 runs 103348..103503:
            // property 774's seven bytes at 103348..103354, then 775 and 776 at 103356 and 103357.
            pTmpCh = ((sbyte*)(pDat)) + 103304 + 52;
            do
            {
                for (bCntj = 0; bCntj < 7; ++bCntj)
                {
                    propRec.GetValue(774, val, bCntj, out outVal);
                    *(pTmpCh - 8 + bCntj) = (sbyte)outVal;
                }

                propRec.GetValue(775, val, out outVal);
                *(pTmpCh) = (sbyte)outVal;
                propRec.GetValue(776, val, out outVal);
                *(pTmpCh + 1) = (sbyte)outVal;

                for (bCnt = 0; bCnt < 2; ++bCnt)
                {
                    for (bCntj = 0; bCntj < 3; ++bCntj)
                    {
                        // The 72 bytes of one bCnt split into two runs of three 12-byte slots.
                        // Fields 777..783 go in the slot starting at pTmpItem-1, and fields
                        // 784..790 go in the slot 36 bytes later, so no two writes in a record
                        // collide. Example: val 0, bCnt 1, bCntj 2 gives pTmpItem = 103356 + 5 +
                        // 72 + 24 = 103457.
                        pTmpItem = pTmpCh + 5 + bCnt * 72 + bCntj * 12;

                        propRec.GetValue(777, val, bCnt, bCntj, out outVal);
                        *(pTmpItem - 1) = (sbyte)outVal;
                        propRec.GetValue(778, val, bCnt, bCntj, out outVal);
                        *(pTmpItem) = (sbyte)outVal;
                        propRec.GetValue(779, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 1) = (sbyte)outVal;
                        propRec.GetValue(780, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 3) = (sbyte)outVal;
                        propRec.GetValue(781, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 4) = (sbyte)outVal;
                        propRec.GetValue(782, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 7) = (sbyte)outVal;
                        propRec.GetValue(783, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 8) = (sbyte)outVal;
                        propRec.GetValue(784, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 35) = (sbyte)outVal;
                        propRec.GetValue(785, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 36) = (sbyte)outVal;
                        propRec.GetValue(786, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 37) = (sbyte)outVal;
                        propRec.GetValue(787, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 39) = (sbyte)outVal;
                        propRec.GetValue(788, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 40) = (sbyte)outVal;
                        propRec.GetValue(789, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 43) = (sbyte)outVal;
                        propRec.GetValue(790, val, bCnt, bCntj, out outVal);
                        *(pTmpItem + 44) = (sbyte)outVal;
                    }
                }

                val += 1;
                // After the fourth pass pTmpCh would sit at 103980, but the writes that follow use
                // absolute offsets instead.
                pTmpCh += 156;
            } while (4 > val);

            // Property 791 is a ushort at 103972..103973, and 792 follows at 103974; 103975 is not
            // written.
            propRec.GetValue(791, out outVal);
            *(ushort*)((byte*)(pDat) + 103972) = Endian((ushort)outVal);
            propRec.GetValue(792, out outVal);
            *((sbyte*)(pDat) + 103974) = (sbyte)outVal;

            val = 0;
            // 32 eight-byte records start at 103976. Each holds a ushort (793) at record offsets
            // 0..1 followed by six bytes for 794..799, so record 31 ends at 104231, just before
            // the single bytes at 104232.
            pTmpCh = ((sbyte*)(pDat)) + 103978;
            do
            {
                propRec.GetValue(793, val, out outVal);
                *(ushort*)(pTmpCh - 2) = Endian((ushort)outVal);
                propRec.GetValue(794, val, out outVal);
                *(pTmpCh) = (sbyte)outVal;
                propRec.GetValue(795, val, out outVal);
                *(pTmpCh + 1) = (sbyte)outVal;
                propRec.GetValue(796, val, out outVal);
                *(pTmpCh + 2) = (sbyte)outVal;
                propRec.GetValue(797, val, out outVal);
                *(pTmpCh + 3) = (sbyte)outVal;
                propRec.GetValue(798, val, out outVal);
                *(pTmpCh + 4) = (sbyte)outVal;
                propRec.GetValue(799, val, out outVal);
                *(pTmpCh + 5) = (sbyte)outVal;

                val += 1;
                pTmpCh += 8;
            } while (32 > val);

            propRec.GetValue(800, out outVal);
            *((sbyte*)(pDat) + 104232) = (sbyte)outVal;
            propRec.GetValue(801, out outVal);
            *((sbyte*)(pDat) + 104233) = (sbyte)outVal;
            propRec.GetValue(802, out outVal);
            *((sbyte*)(pDat) + 104234) = (sbyte)outVal;
            propRec.GetValue(803, out outVal);
            *((sbyte*)(pDat) + 104235) = (sbyte)outVal;
            propRec.GetValue(804, out outVal);
            *((sbyte*)(pDat) + 104236) = (sbyte)outVal;
            // Properties 805..807 resume at 104240, leaving 104237..104239 untouched by this
            // method.
            propRec.GetValue(805, out outVal);
            *((sbyte*)(pDat) + 104240) = (sbyte)outVal;
            propRec.GetValue(806, out outVal);
            *((sbyte*)(pDat) + 104241) = (sbyte)outVal;
            propRec.GetValue(807, out outVal);
            *((sbyte*)(pDat) + 104242) = (sbyte)outVal;

            val = 0;
            // 32 records of 132 bytes start at 104244. Each holds two bytes (808, 809) at record
            // offsets 0 and 1, then 32 four-byte entries: an 810 byte first and an 811 ushort in
            // the last two bytes. For example, entry 0 uses 104248 and 104250..104251. 32 × 132 =
            // 4224, so the table ends at 108467, just before 812.
            pTmpCh = ((sbyte*)(pDat)) + 104245;
            do
            {
                propRec.GetValue(808, val, out outVal);
                *(pTmpCh - 1) = (sbyte)outVal;
                propRec.GetValue(809, val, out outVal);
                *(pTmpCh) = (sbyte)outVal;
                for (bCntj = 0; bCntj < 32; ++bCntj)
                {
                    pTmpItem = pTmpCh + 5 + bCntj * 4;

                    propRec.GetValue(810, val, bCntj, out outVal);
                    *(pTmpItem - 2) = (sbyte)outVal;
                    propRec.GetValue(811, val, bCntj, out outVal);
                    *(ushort*)(pTmpItem) = Endian((ushort)outVal);
                }

                val += 1;
                pTmpCh += 132;
            } while (32 > val);

            propRec.GetValue(812, out outVal);
            *((sbyte*)(pDat) + 108468) = (sbyte)outVal;
            propRec.GetValue(813, out outVal);
            *((sbyte*)(pDat) + 108469) = (sbyte)outVal;
            propRec.GetValue(814, out outVal);
            *((sbyte*)(pDat) + 108470) = (sbyte)outVal;

            val = 0;
            // Same record shape as the table above: 32 records from 108472, ending at 112695.
            pTmpCh = ((sbyte*)(pDat)) + 108473;
            do
            {
                propRec.GetValue(815, val, out outVal);
                *(pTmpCh - 1) = (sbyte)outVal;
                propRec.GetValue(816, val, out outVal);
                *(pTmpCh) = (sbyte)outVal;
                for (bCntj = 0; bCntj < 32; ++bCntj)
                {
                    pTmpItem = pTmpCh + 5 + bCntj * 4;

                    propRec.GetValue(817, val, bCntj, out outVal);
                    *(pTmpItem - 2) = (sbyte)outVal;
                    propRec.GetValue(818, val, bCntj, out outVal);
                    *(ushort*)(pTmpItem) = Endian((ushort)outVal);
                }

                val += 1;
                pTmpCh += 132;
            } while (32 > val);

            propRec.GetValue(819, out outVal);
            *((sbyte*)(pDat) + 112696) = (sbyte)outVal;
            propRec.GetValue(820, out outVal);
            *((sbyte*)(pDat) + 112697) = (sbyte)outVal;
            propRec.GetValue(821, out outVal);
            *((sbyte*)(pDat) + 112698) = (sbyte)outVal;

            val = 0;
            // Same shape again but with 128 records: 112700 + 128 × 132 = 129596, where property
            // 826 begins.
            pTmpCh = ((sbyte*)(pDat)) + 112701;
            do
            {
                propRec.GetValue(822, val, out outVal);
                *(pTmpCh - 1) = (sbyte)outVal;
                propRec.GetValue(823, val, out outVal);
                *(pTmpCh) = (sbyte)outVal;
                for (bCntj = 0; bCntj < 32; ++bCntj)
                {
                    pTmpItem = pTmpCh + 5 + bCntj * 4;

                    propRec.GetValue(824, val, bCntj, out outVal);
                    *(pTmpItem - 2) = (sbyte)outVal;
                    propRec.GetValue(825, val, bCntj, out outVal);
                    *(ushort*)(pTmpItem) = Endian((ushort)outVal);
                }

                val += 1;
                pTmpCh += 132;
            } while (128 > val);

            propRec.GetValue(826, out outVal);
            *((sbyte*)(pDat) + 129596) = (sbyte)outVal;
            propRec.GetValue(828, out outVal);
            *((sbyte*)(pDat) + 129597) = (sbyte)outVal;
            propRec.GetValue(829, out outVal);
            *((sbyte*)(pDat) + 129598) = (sbyte)outVal;

            val = 0;
            // Last table of this shape: 32 records covering 129600..133823.
            pTmpCh = ((sbyte*)(pDat)) + 129601;
            do
            {
                propRec.GetValue(830, val, out outVal);
                *(pTmpCh - 1) = (sbyte)outVal;
                propRec.GetValue(831, val, out outVal);
                *(pTmpCh) = (sbyte)outVal;
                for (bCntj = 0; bCntj < 32; ++bCntj)
                {
                    pTmpItem = pTmpCh + 5 + bCntj * 4;

                    propRec.GetValue(832, val, bCntj, out outVal);
                    *(pTmpItem - 2) = (sbyte)outVal;
                    propRec.GetValue(833, val, bCntj, out outVal);
                    *(ushort*)(pTmpItem) = Endian((ushort)outVal);
                }

                val += 1;
                pTmpCh += 132;
            } while (32 > val);

            propRec.GetValue(834, out outVal);
            *((sbyte*)(pDat) + 133824) = (sbyte)outVal;
            propRec.GetValue(835, out outVal);
            *((sbyte*)(pDat) + 133825) = (sbyte)outVal;
            // Property 836 is a ushort at 133826..133827, between the byte pairs 834/835 and
            // 837/838.
            propRec.GetValue(836, out outVal);
            *(ushort*)((byte*)(pDat) + 133826) = Endian((ushort)outVal);
            propRec.GetValue(837, out outVal);
            *((sbyte*)(pDat) + 133828) = (sbyte)outVal;
            propRec.GetValue(838, out outVal);
            *((sbyte*)(pDat) + 133829) = (sbyte)outVal;

            // The checksum covers every byte of the block, since 103304 + 30528 = 133832, and is
            // stored right after it at 133832..133833. It must therefore be the last write into
            // the block.
            ushort wSum = SETUP_SumValue((byte*)(pDat) + 103304, 30528);
            *(ushort*)((byte*)(pDat) + 133832) = Endian(wSum);

            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int GetFileSizeNv()
        {
            return 133836;
        }

        protected override int CheckVerBin(ushort fileVersion)
        {
            // Accepts 65531 here, otherwise 65532 or 65533 through the parent chain; any other
            // base result becomes SetupVerDiffer.
            if (65531 != fileVersion)
            {
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckVerBin(fileVersion))
                    return (int)FileReturn.ResultCode.SetupVerDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int CheckSizeBin(int len)
        {
            // Accepts 133836 here, otherwise 103304 or 103268 through the parents.
            if (133836 != len)
            {
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckSizeBin(len))
                    return (int)FileReturn.ResultCode.SetupSizeDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;

        }

        protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // Same two-step check as the parents, but it calls this class's overrides, so every
            // version and every length the chain accepts passes. Version and length are each
            // checked on their own.
            var nVerCheck = CheckVerBin(Endian(*(ushort*)(pFileBuf + 4)));
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 1120,
                                              Endian(*(ushort*)(pFileBuf + 4))));
                return nVerCheck;
            }
            nVerCheck = CheckSizeBin(dwFileLen);
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld("Size Error!:" + 1128);
                return nVerCheck;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override uint GetSoftwareVersion()
        {
            // This is the same number CheckVerBin adds on top of the parents.
            return 65531;
        }
    }
}
