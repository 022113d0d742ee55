/*
 * Abstract base with shared byte helpers. WriteBinary complements every byte in place before the
 * base class writes the buffer. SETUP_SumValue builds a complemented 16-bit end-around-carry sum
 * by adding up SETUP_getCksumBad results over pieces of at most 0x8000 bytes. CheckSizeBin accepts
 * only the length from GetFileSizeNx4.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcFileIO {
    public abstract partial class DataFileNx100 : DataFileCtrlNx {
        protected List<RecStructData> m_fRecPropNx4;

        public DataFileNx100() { }
        /// <summary>
        /// The caller's buffer is changed, not copied, so afterwards it holds the complemented
        /// bytes; for example, 0x00 becomes 0xFF. A bufLen of zero or less skips the loop.
        /// </summary>
        protected unsafe override int WriteBinary(string binFileName, byte* buf, int bufLen) {
            int i = 0;
            if (0 < bufLen) {
                do {
                    *((sbyte*)(buf + i)) = (sbyte)~ *(buf + i);
                    i++;
                }
                while (i < bufLen);
            }
            return base.WriteBinary(binFileName, buf, bufLen);
        }

        protected abstract unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model);
        protected virtual unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec) {
            return DFCRet.OK;
        }

        /// <summary>
        /// Returns the bitwise complement, so 0x0000FFFF gives 0xFFFF0000.
        /// </summary>
        protected int ReverseBits(int nValue) {
            return ~nValue;
        }

        protected uint ReverseBits(uint dwValue) {
            return ~dwValue;
        }
        /// <summary>
        /// Each chunk result is already a complemented 16-bit value; the outer sum folds the
        /// carries and complements again. Example: 0x18000 bytes make three chunks of 0x8000. An
        /// empty range gives 0xFFFF.
        /// </summary>
        protected unsafe virtual ushort SETUP_SumValue(byte* dataPtr, uint uiDataSize) {
            uint sum = 0;
            uint offset = 0;
            if (uiDataSize != 0) {
                do {
                    uint chunk;
                    if (uiDataSize <= 0x8000) {
                        chunk = uiDataSize;
                    }
                    else {
                        chunk = 0x8000;
                    }
                    uint nbytes = chunk;
                    sum = SETUP_getCksumBad((void*)(((int)offset) + dataPtr), nbytes) + sum;
                    uiDataSize -= nbytes;
                    offset = nbytes + offset;
                }
                while (uiDataSize != 0);
            }
            sum = (sum >> 0x10) + (sum & 0xffff);
            return (ushort)~((sum >> 0x10) + sum);
        }

        /// <summary>
        /// Reads 16-bit words in machine byte order into two sums that alternate words. At an odd
        /// start address, the first byte is added shifted left by 8. Example: 7 bytes at an even
        /// address give wordCount 3; the loop adds words 0 and 1, the leftover check adds word 2,
        /// and byte 6 is added unshifted.
        /// </summary>
        protected unsafe ushort SETUP_getCksumBad(void* data, uint nbytes) {
            uint sum = 0;
            uint index;
            byte* ptr = (byte*)data;
            if ((((long)data) & 1) != 0) {
                sum = (uint)(((byte*)data)[0] << 8);
                ptr = ((byte*)data + 1);
                nbytes--;
            }
            uint wordCount;
            uint sumEven = 0;
            uint sumOdd = 0;
            index = 0;
            wordCount = nbytes >> 1;
            if (wordCount >= 2) {
                uint limit = wordCount - 1;
                do {
                    sumEven = *((ushort*)(((int)(index * 2)) + ptr)) + sumEven;
                    sumOdd = *((ushort*)((((int)(index * 2)) + ptr) + 2)) + sumOdd;
                    index += 2;
                }
                while (index < limit);
            }
            if (index < wordCount) {
                sum = *((ushort*)(((int)(index * 2)) + ptr)) + sum;
            }
            sum = (sumOdd + sumEven) + sum;
            if ((nbytes & 1) != 0) {
                sum = (((int)nbytes) + ptr)[-1] + sum;
            }
            sum = (sum >> 0x10) + (sum & 0xffff);
            return (ushort)~((sum >> 0x10) + (sum & 0xffff));
        }

        /// <summary>
        /// Only 107164 matches, giving 0xfcf1 and model NX100. Any other length returns 0xffff and
        /// leaves model unchanged.
        /// </summary>
        protected virtual ushort CheckSizeBinNx4(int len, ref string model) {
            ushort result = 0xffff;
            if (107164 == len) {
                result = 0xfcf1;
                model = "NX100";
            }
            return result;
        }

        protected override int CheckSizeBin(int len) {
            // Only the exact size from GetFileSizeNx4 passes. Unlike the Nv30 classes, no other
            // sizes are accepted.
            return ((this.GetFileSizeNx4() != len) ? DFCRet.ERR_FILE_SIZE : DFCRet.OK);
        }

        protected unsafe abstract int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen);
    }
}
