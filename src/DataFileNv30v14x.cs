/*
 * Adds one byte field after the v13x data. MakeBinary runs the inherited writer, and only if that
 * returns 0xbb8 does it store the low 8 bits of property 280 at 133912 and a checksum at 133916.
 * Size 133920 and version 0xfffa are accepted along with whatever the base chain accepts.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    public class DataFileNv30v14x : DataFileNv30v13x {
        public DataFileNv30v14x() { }
        protected unsafe override int MakeBinary(void* pDat, int nFileSize, RecProperties propRec) {
            ushort checksum;
            int value = 0;
            byte* ptr;
            int result = base.MakeBinary(pDat, nFileSize, propRec);
            if (0xbb8 != result) {
                return result;
            }
            propRec.GetValue(280, ref value);
            ptr = ((byte*)pDat) + 133912;
            *((sbyte*)ptr) = (sbyte)value;
            // Sums four bytes, 133912 to 133915: the byte just written and the three after it,
            // which this method does not set.
            checksum = SETUP_SumValue((void*)ptr, 4u);
            *((ushort*)(((byte*)pDat) + 133916)) = Endian(checksum);
            return 0xbb8;
        }
        protected override int GetFileSizeNv() {
            return 133920;
        }
        protected override int CheckVerBin(ushort fileVersion) {
            return (((0xfffa == fileVersion) || (0xbb8 == base.CheckVerBin(fileVersion))) ? 0xbb8 : 0xbd0);
        }
        protected override int CheckSizeBin(int len) {
            // Example: 133832 fails 133920 here and 133912 in v13x, then passes in v12x, so the
            // result is 0xbb8.
            return (((133920 == len) || (0xbb8 == base.CheckSizeBin(len))) ? 0xbb8 : 0xbce);
        }
        protected unsafe override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen) {
            int result = CheckVerBin(Endian(*((ushort*)(pFileBuf + 4))));
            if (0xbb8 != result) {
                AppLog.WriteOld(string.Format(null, "File Version Error!::{0:D} 0x{1:X2}", 0xea, Endian(*((ushort*)(pFileBuf + 4)))));
                return result;
            }
            result = CheckSizeBin(dwFileLen);
            if (0xbb8 != result) {
                AppLog.WriteOld("Size Error!:" + 0xf2);
                return result;
            }
            return 0xbb8;
        }
        protected override uint GetSoftwareVersion() {
            return 0xfffa;
        }
    }
}
