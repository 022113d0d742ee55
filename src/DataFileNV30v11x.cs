/*
 * Extends the NV30 format with trailing bytes at 103256..103299. It accepts its own version 65533
 * and length 103300 as well as the parent's 65534 and 103256. MakeBinary lets the parent run
 * first, then copies the new bytes from the buffer into propRec as properties 762 to 765.
 */
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNv30v11x : DataFileNv30v10x
    {
        protected override int MakeBinary(void* pDat, int nFileSize, RecProperties propRec)
        {
            var nResult = base.MakeBinary(pDat, nFileSize, propRec);
            if ((int)FileReturn.ResultCode.SetupVerSame != nResult)
            {
                return nResult;
            }

            // Reads single bytes at 103256 and 103257; 103258 and 103259 are not read.
            propRec.SetValue(762, *((byte*)pDat + 103256));
            propRec.SetValue(763, *((byte*)pDat + 103257));

            var val = 0;
            var pTmpCh = (byte*)(pDat) + 103260;
            do
            {
                // Only 1 maps to true; any other byte value, such as 2, gives false for that index
                // of 764.
                bool bOutVal = (1 == *(pTmpCh + val));
                propRec.SetValue(764, val, bOutVal);

                val += 1;
            } while (4 > val);

            val = 0;
            // 32 bytes from 103264 to 103295, right after the four flag bytes at 103260..103263
            // that the loop above already read.
            pTmpCh = ((byte*)(pDat)) + 103256 + 8;
            do
            {
                propRec.SetValue((ushort)765, val, (int)*(pTmpCh + val));

                val += 1;
            } while (32 > val);

            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int GetFileSizeNv()
        {
            return 103300;
        }

        protected override int CheckSizeBin(int len)
        {
            // Length falls back to the parent's exact 103256 check, so files of both formats pass
            // and anything else gets SetupSizeDiffer.
            if (103300 != len)
            {
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckSizeBin(len))
                    return (int)FileReturn.ResultCode.SetupSizeDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int CheckVerBin(ushort fileVersion)
        {
            // Versions 65533 and 65534 both pass; other values become SetupVerDiffer.
            if (65533 != fileVersion)
            {
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckVerBin(fileVersion))
                    return (int)FileReturn.ResultCode.SetupVerDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // Calls the overrides above, so this method accepts files of either NV30 format.
            var nVerCheck = CheckVerBin(Endian(*(ushort*)(pFileBuf + 4)));
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 286,
                                              Endian(*(ushort*)(pFileBuf + 4))));
                return nVerCheck;
            }

            nVerCheck = CheckSizeBin(dwFileLen);
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld("Size Error!:" + 294);
                return nVerCheck;
            }

            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override uint GetSoftwareVersion()
        {
            // This is the number CheckVerBin accepts first; DataFileNv25v10x also reports 65533.
            return 65533;
        }
    }
}
