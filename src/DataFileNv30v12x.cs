/*
 * Extends the v11x binary writer with a further block of fields, and accepts one more file version
 * and one more file size. MakeBinary first lets the base class fill the buffer. Only when that
 * call returns 0xbb8 does it copy propRec values into fixed offsets from 103300 to 133825 and then
 * store a checksum of that range at 133828. CheckSizeBin and CheckVerBin each accept their own
 * value or fall back to the base check. ValidSetupFileBin runs the version check before the size
 * check, so every size and version the base accepts still passes.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    public class DataFileNv30v12x : DataFileNv30v11x {
        public DataFileNv30v12x() { }
        /// <summary>
        /// Writes reach offset 133829, so pDat must hold at least 133830 bytes; GetFileSizeNv
        /// reports 133832. nFileSize is only handed to the base. Each single-byte field keeps the
        /// low 8 bits of its property value, so 300 is stored as 44. Each two-byte field keeps the
        /// low 16 bits and goes through Endian.
        /// </summary>
        protected unsafe override int MakeBinary(void* pDat, int nFileSize, RecProperties propRec) {
            int value = 0;
            int i;
            int j;
            int k;
            byte* table;
            byte* row;
            int result = base.MakeBinary(pDat, nFileSize, propRec);
            // Any base result other than 0xbb8 is returned unchanged, and none of the fields below
            // are written.
            if (0xbb8 != result) {
                return result;
            }
            i = 0;
            // Seven bytes from 103300 to 103306, one per index of property 0x2fe.
            do {
                propRec.GetValue(0x2fe, i, ref value);
                ((sbyte*)pDat)[103300 + i] = (sbyte)value;
                i++;
            }
            while (i < 7);
            i = 0;
            // Three 12-byte records start at 103308. entry points one byte in, so offsets -1, 0,
            // 1, 3, 4, 7 and 8 are record bytes 0, 1, 2, 4, 5, 8 and 9. Bytes 3, 6, 7, 10 and 11
            // are not written here, and the records end at 103344.
            byte* entry = ((byte*)pDat) + 103309;
            do {
                propRec.GetValue(0x2ff, i, ref value);
                ((sbyte*)entry)[-1] = (sbyte)value;
                propRec.GetValue(0x300, i, ref value);
                ((sbyte*)entry)[0] = (sbyte)value;
                propRec.GetValue(0x301, i, ref value);
                ((sbyte*)entry)[1] = (sbyte)value;
                propRec.GetValue(770, i, ref value);
                ((sbyte*)entry)[3] = (sbyte)value;
                propRec.GetValue(0x303, i, ref value);
                ((sbyte*)entry)[4] = (sbyte)value;
                propRec.GetValue(0x304, i, ref value);
                ((sbyte*)entry)[7] = (sbyte)value;
                propRec.GetValue(0x305, i, ref value);
                ((sbyte*)entry)[8] = (sbyte)value;
                i++;
                entry += 12;
            }
            while (i < 3);
            i = 0;
            // Four 156-byte blocks run from 103344 to 103968, and block points 8 bytes into each
            // one. Each block holds 7 flag bytes at its start, two single bytes at +8 and +9, and
            // two 72-byte groups at +12 and +84.
            byte* block = ((byte*)pDat) + 103352;
            do {
                j = 0;
                byte* flags = block - 8;
                do {
                    propRec.GetValue(0x306, i, j, ref value);
                    ((sbyte*)flags)[0] = (sbyte)value;
                    j++;
                    flags++;
                }
                while (j < 7);
                propRec.GetValue(0x307, i, ref value);
                ((sbyte*)block)[0] = (sbyte)value;
                propRec.GetValue(0x308, i, ref value);
                ((sbyte*)block)[1] = (sbyte)value;
                j = 0;
                byte* group = block + 5;
                do {
                    k = 0;
                    // Each group holds three items 12 bytes apart. Every item writes seven bytes
                    // near its start and seven more from 36 bytes in, so the second set lands in
                    // the group's second 36 bytes. Example: block 0, group 0, k=2 has its base at
                    // 103356 + 24 = 103380 and its last write at 103380 + 45 = 103425, inside the
                    // group's end at 103428.
                    byte* item = group;
                    do {
                        propRec.GetValue(0x309, i, j, k, ref value);
                        ((sbyte*)item)[-1] = (sbyte)value;
                        propRec.GetValue(0x30a, i, j, k, ref value);
                        ((sbyte*)item)[0] = (sbyte)value;
                        propRec.GetValue(0x30b, i, j, k, ref value);
                        ((sbyte*)item)[1] = (sbyte)value;
                        propRec.GetValue(780, i, j, k, ref value);
                        ((sbyte*)item)[3] = (sbyte)value;
                        propRec.GetValue(0x30d, i, j, k, ref value);
                        ((sbyte*)item)[4] = (sbyte)value;
                        propRec.GetValue(0x30e, i, j, k, ref value);
                        ((sbyte*)item)[7] = (sbyte)value;
                        propRec.GetValue(0x30f, i, j, k, ref value);
                        ((sbyte*)item)[8] = (sbyte)value;
                        propRec.GetValue(0x310, i, j, k, ref value);
                        ((sbyte*)item)[0x23] = (sbyte)value;
                        propRec.GetValue(0x311, i, j, k, ref value);
                        ((sbyte*)item)[0x24] = (sbyte)value;
                        propRec.GetValue(0x312, i, j, k, ref value);
                        ((sbyte*)item)[0x25] = (sbyte)value;
                        propRec.GetValue(0x313, i, j, k, ref value);
                        ((sbyte*)item)[0x27] = (sbyte)value;
                        propRec.GetValue(0x314, i, j, k, ref value);
                        ((sbyte*)item)[40] = (sbyte)value;
                        propRec.GetValue(0x315, i, j, k, ref value);
                        ((sbyte*)item)[0x2b] = (sbyte)value;
                        propRec.GetValue(790, i, j, k, ref value);
                        ((sbyte*)item)[0x2c] = (sbyte)value;
                        k++;
                        item += 12;
                    }
                    while (k < 3);
                    j++;
                    group += 0x48;
                }
                while (j < 2);
                i++;
                block += 0x9c;
            }
            while (i < 4);
            // 103968 takes a two-byte value and 103970 a byte.
            propRec.GetValue(0x317, ref value);
            *((ushort*)(((byte*)pDat) + 103968)) = Endian((ushort)value);
            propRec.GetValue(0x318, ref value);
            ((sbyte*)pDat)[103970] = (sbyte)value;
            i = 0;
            // 32 eight-byte slots run from 103972 to 104228. Each slot has a two-byte field at
            // slot-2 and six single bytes from slot+0 to slot+5.
            byte* slot = ((byte*)pDat) + 103974;
            do {
                propRec.GetValue(0x319, i, ref value);
                *((ushort*)(slot - 2)) = Endian((ushort)value);
                propRec.GetValue(0x31a, i, ref value);
                ((sbyte*)slot)[0] = (sbyte)value;
                propRec.GetValue(0x31b, i, ref value);
                ((sbyte*)slot)[1] = (sbyte)value;
                propRec.GetValue(0x31c, i, ref value);
                ((sbyte*)slot)[2] = (sbyte)value;
                propRec.GetValue(0x31d, i, ref value);
                ((sbyte*)slot)[3] = (sbyte)value;
                propRec.GetValue(0x31e, i, ref value);
                ((sbyte*)slot)[4] = (sbyte)value;
                propRec.GetValue(0x31f, i, ref value);
                ((sbyte*)slot)[5] = (sbyte)value;
                i++;
                slot += 8;
            }
            while (i < 0x20);
            // Single bytes go at 104228 to 104232 and at 104236 to 104238; the bytes in between
            // are not written here.
            propRec.GetValue(800, ref value);
            ((sbyte*)pDat)[104228] = (sbyte)value;
            propRec.GetValue(0x321, ref value);
            ((sbyte*)pDat)[104229] = (sbyte)value;
            propRec.GetValue(0x322, ref value);
            ((sbyte*)pDat)[104230] = (sbyte)value;
            propRec.GetValue(0x323, ref value);
            ((sbyte*)pDat)[104231] = (sbyte)value;
            propRec.GetValue(0x324, ref value);
            ((sbyte*)pDat)[104232] = (sbyte)value;
            propRec.GetValue(0x325, ref value);
            ((sbyte*)pDat)[104236] = (sbyte)value;
            propRec.GetValue(0x326, ref value);
            ((sbyte*)pDat)[104237] = (sbyte)value;
            propRec.GetValue(0x327, ref value);
            ((sbyte*)pDat)[104238] = (sbyte)value;
            i = 0;
            // 32 tables of 132 bytes start at 104240. Bytes +0 and +1 come from 0x328 and 0x329,
            // then 32 four-byte rows run from +4, each with a byte at its start and a two-byte
            // value at +2. For j=0, row points at table base + 6. The tables end at 104240 + 32 ×
            // 132 = 108464, where the next single bytes start.
            table = ((byte*)pDat) + 104241;
            do {
                propRec.GetValue(0x328, i, ref value);
                ((sbyte*)table)[-1] = (sbyte)value;
                propRec.GetValue(0x329, i, ref value);
                ((sbyte*)table)[0] = (sbyte)value;
                j = 0;
                row = table + 5;
                do {
                    propRec.GetValue(0x32a, i, j, ref value);
                    ((sbyte*)row)[-2] = (sbyte)value;
                    propRec.GetValue(0x32b, i, j, ref value);
                    *((ushort*)row) = Endian((ushort)value);
                    j++;
                    row += 4;
                }
                while (j < 0x20);
                i++;
                table += 0x84;
            }
            while (i < 0x20);
            propRec.GetValue(0x32c, ref value);
            ((sbyte*)pDat)[108464] = (sbyte)value;
            propRec.GetValue(0x32d, ref value);
            ((sbyte*)pDat)[108465] = (sbyte)value;
            propRec.GetValue(0x32e, ref value);
            ((sbyte*)pDat)[108466] = (sbyte)value;
            i = 0;
            // Same table layout from 108468, with 32 tables ending at 112692.
            table = ((byte*)pDat) + 108469;
            do {
                propRec.GetValue(0x32f, i, ref value);
                ((sbyte*)table)[-1] = (sbyte)value;
                propRec.GetValue(0x330, i, ref value);
                ((sbyte*)table)[0] = (sbyte)value;
                j = 0;
                row = table + 5;
                do {
                    propRec.GetValue(0x331, i, j, ref value);
                    ((sbyte*)row)[-2] = (sbyte)value;
                    propRec.GetValue(0x332, i, j, ref value);
                    *((ushort*)row) = Endian((ushort)value);
                    j++;
                    row += 4;
                }
                while (j < 0x20);
                i++;
                table += 0x84;
            }
            while (i < 0x20);
            propRec.GetValue(0x333, ref value);
            ((sbyte*)pDat)[112692] = (sbyte)value;
            propRec.GetValue(820, ref value);
            ((sbyte*)pDat)[112693] = (sbyte)value;
            propRec.GetValue(0x335, ref value);
            ((sbyte*)pDat)[112694] = (sbyte)value;
            i = 0;
            // Same table layout from 112696, but with 128 tables, ending at 112696 + 128 × 132 =
            // 129592.
            table = ((byte*)pDat) + 112697;
            do {
                propRec.GetValue(0x336, i, ref value);
                ((sbyte*)table)[-1] = (sbyte)value;
                propRec.GetValue(0x337, i, ref value);
                ((sbyte*)table)[0] = (sbyte)value;
                j = 0;
                row = table + 5;
                do {
                    propRec.GetValue(0x338, i, j, ref value);
                    ((sbyte*)row)[-2] = (sbyte)value;
                    propRec.GetValue(0x339, i, j, ref value);
                    *((ushort*)row) = Endian((ushort)value);
                    j++;
                    row += 4;
                }
                while (j < 0x20);
                i++;
                table += 0x84;
            }
            while (i < 0x80);
            propRec.GetValue(0x33a, ref value);
            ((sbyte*)pDat)[129592] = (sbyte)value;
            propRec.GetValue(0x33c, ref value);
            ((sbyte*)pDat)[129593] = (sbyte)value;
            propRec.GetValue(0x33d, ref value);
            ((sbyte*)pDat)[129594] = (sbyte)value;
            i = 0;
            // Same table layout again, with 32 tables from 129596 to 133820.
            table = ((byte*)pDat) + 129597;
            do {
                propRec.GetValue(0x33e, i, ref value);
                ((sbyte*)table)[-1] = (sbyte)value;
                propRec.GetValue(0x33f, i, ref value);
                ((sbyte*)table)[0] = (sbyte)value;
                j = 0;
                row = table + 5;
                do {
                    propRec.GetValue(0x340, i, j, ref value);
                    ((sbyte*)row)[-2] = (sbyte)value;
                    propRec.GetValue(0x341, i, j, ref value);
                    *((ushort*)row) = Endian((ushort)value);
                    j++;
                    row += 4;
                }
                while (j < 0x20);
                i++;
                table += 0x84;
            }
            while (i < 0x20);
            // The last fields run from 133820 to 133825, with a two-byte value at 133822.
            propRec.GetValue(0x342, ref value);
            ((sbyte*)pDat)[133820] = (sbyte)value;
            propRec.GetValue(0x343, ref value);
            ((sbyte*)pDat)[133821] = (sbyte)value;
            propRec.GetValue(0x344, ref value);
            *((ushort*)(((byte*)pDat) + 133822)) = Endian((ushort)value);
            propRec.GetValue(0x345, ref value);
            ((sbyte*)pDat)[133824] = (sbyte)value;
            propRec.GetValue(0x346, ref value);
            ((sbyte*)pDat)[133825] = (sbyte)value;
            // The checksum covers 30528 bytes, from 103300 through 133827: every field written
            // above and nothing before 103300. It is stored at 133828 and 133829, outside the
            // summed range.
            ushort checksum = SETUP_SumValue((void*)(((byte*)pDat) + 103300), 30528u);
            *((ushort*)(((byte*)pDat) + 133828)) = Endian(checksum);
            return 0xbb8;
        }
        protected override int GetFileSizeNv() {
            return 133832;
        }
        /// <summary>
        /// Returns 0xbb8 for 133832 or any length the base chain accepts, and 0xbce otherwise, so
        /// sizes of earlier layouts still pass.
        /// </summary>
        protected override int CheckSizeBin(int len) {
            return (((133832 == len) || (0xbb8 == base.CheckSizeBin(len))) ? 0xbb8 : 0xbce);
        }
        /// <summary>
        /// Accepts 0xfffc, the value GetSoftwareVersion reports, or any version the base accepts;
        /// anything else gives 0xbd0.
        /// </summary>
        protected override int CheckVerBin(ushort fileVersion) {
            return (((0xfffc == fileVersion) || (0xbb8 == base.CheckVerBin(fileVersion))) ? 0xbb8 : 0xbd0);
        }
        protected unsafe override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen) {
            // The version is the two-byte value at file offset 4, passed through Endian, so
            // pFileBuf must hold at least 6 bytes. Each failure is logged with a fixed number, and
            // that check's own code is returned.
            int result = CheckVerBin(Endian(*((ushort*)(pFileBuf + 4))));
            if (0xbb8 != result) {
                AppLog.WriteOld(string.Format(null, "File Version Error!::{0:D} 0x{1:X2}", 0x46b, Endian(*((ushort*)(pFileBuf + 4)))));
                return result;
            }
            result = CheckSizeBin(dwFileLen);
            if (0xbb8 != result) {
                AppLog.WriteOld("Size Error!:" + 0x473);
                return result;
            }
            return 0xbb8;
        }
        protected override uint GetSoftwareVersion() {
            return 0xfffc;
        }
    }
}
