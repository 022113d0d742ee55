/*
 * Adds one byte and two checksums to the inherited layout, growing the file to 133924 bytes and
 * the accepted version to 65529. MakeBinary runs the inherited chain first and writes property 280
 * at 133916. It then sums that 4-byte group, and finally sums the file body, so the body sum sees
 * every earlier write.
 */
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNv25v14x : DataFileNv25v13x
    {
        protected override int MakeBinary(void* pDat, int nFileSize, RecProperties propRec)
        {
            ushort wSum;
            var nResult = base.MakeBinary(pDat, nFileSize, propRec);
            if ((int)FileReturn.ResultCode.SetupVerSame != nResult)
            {
                return nResult;
            }

            int outVal;
            propRec.GetValue(280, out outVal);
            var pTmp = ((sbyte*)(pDat)) + 133916;
            *(pTmp) = (sbyte)outVal;

            // The 4-byte group 133916..133919 is summed and the result stored at 133920..133921.
            // Only the first of those four bytes is written here.
            wSum = SETUP_SumValue(pTmp, 4);
            *(ushort*)(pTmp + 4) = Endian(wSum);

            // GetFileSizeNv() - 12 = 133912, so bytes 0..133911 are summed and the result lands at
            // 133912..133913. The summed range ends before the 280 byte and its own sum.
            wSum = SETUP_SumValue(pDat, (uint)(GetFileSizeNv() - 12));
            *(ushort*)((byte*)pDat + 133912) = Endian(wSum);

            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int GetFileSizeNv()
        {
            return 133924;
        }

        protected override int CheckVerBin(ushort fileVersion)
        {
            // Accepts 65529 first, then 65530..65533 through the parents.
            if (65529 != fileVersion)
            {
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckVerBin(fileVersion))
                    return (int)FileReturn.ResultCode.SetupVerDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int CheckSizeBin(int len)
        {
            if (133924 != len)
            {
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckSizeBin(len))
                    return (int)FileReturn.ResultCode.SetupSizeDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            var nVerCheck = CheckVerBin(Endian(*(ushort*)(pFileBuf + 4)));
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 228,
                                              Endian(*(ushort*)(pFileBuf + 4))));
                return nVerCheck;
            }
            nVerCheck = CheckSizeBin(dwFileLen);
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld("Size Error!:" + 236);
                return nVerCheck;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override uint GetSoftwareVersion()
        {
            return 65529;
        }
    }
}
