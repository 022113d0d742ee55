/*
 * Adds one more accepted layout on top of v12x: file size 133912 and version 0xfffb. Both checks
 * still fall back to the base, so every v12x size and version passes. MakeBinary is inherited
 * unchanged, and its writes stop at 133829. ValidSetupFileBin checks the version and then the
 * size, logging its own numbers on failure.
 */
using System;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    public class DataFileNv30v13x : DataFileNv30v12x {
        public DataFileNv30v13x() { }
        protected override int GetFileSizeNv() {
            return 133912;
        }
        protected override int CheckSizeBin(int len) {
            // Example: 133832 fails the 133912 comparison here but passes in v12x, so the result
            // is 0xbb8.
            return (((133912 == len) || (0xbb8 == base.CheckSizeBin(len))) ? 0xbb8 : 0xbce);
        }
        protected override int CheckVerBin(ushort fileVersion) {
            return (((0xfffb == fileVersion) || (0xbb8 == base.CheckVerBin(fileVersion))) ? 0xbb8 : 0xbd0);
        }
        protected unsafe override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen) {
            int result = CheckVerBin(Endian(*((ushort*)(pFileBuf + 4))));
            if (0xbb8 != result) {
                AppLog.WriteOld(string.Format(null, "File Version Error!::{0:D} 0x{1:X2}", 0x18c, Endian(*((ushort*)(pFileBuf + 4)))));
                return result;
            }
            result = CheckSizeBin(dwFileLen);
            if (0xbb8 != result) {
                AppLog.WriteOld("Size Error!:" + 0x194);
                return result;
            }
            return 0xbb8;
        }
        protected override uint GetSoftwareVersion() {
            return 0xfffb;
        }
    }
}
