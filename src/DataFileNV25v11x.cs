/*
 * Adds a format that accepts the previous format's files as well as its own: version 65532 or
 * 65533, and length 103304 or 103268. Each check falls back to the base class when its own value
 * doesn't match. MakeBinary runs the base first, then copies the trailing bytes of the buffer into
 * propRec.
 */
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNv25v11x : DataFileNv25v10x
    {
        protected override int MakeBinary(void* pDat, int nFileSize, RecProperties propRec)
        {
            // The base result comes first; any code other than SetupVerSame is passed back before
            // this method reads a single extra byte.
            var nResult = base.MakeBinary(pDat, nFileSize, propRec);
            if ((int)FileReturn.ResultCode.SetupVerSame != nResult)
            {
                return nResult;
            }

            propRec.SetValue(762, *((byte*)pDat + 103256));
            propRec.SetValue(763, *((byte*)pDat + 103257));

            var val = 0;
            var pTmpCh = (byte*)(pDat) + 103260;
            do
            {
                // Only a byte equal to 1 counts as true, so 2 or 255 give false for that index of
                // property 764.
                bool bOutVal = (1 == *(pTmpCh + val));
                propRec.SetValue(764, val, bOutVal);

                val += 1;
            } while (4 > val);

            val = 0;
            // Reads the 32 bytes 103268..103299 as ints into property 765; bytes 103264..103267,
            // between the flags and this run, are not read here.
            pTmpCh = ((byte*)pDat) + 103268;
            do
            {
                propRec.SetValue((ushort)765, val, (int)*(pTmpCh + val));

                val += 1;
            } while (32 > val);

            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int GetFileSizeNv()
        {
            return 103304;
        }

        protected override int CheckVerBin(ushort fileVersion)
        {
            // A version other than 65532 is tried against the base's 65533, and any base result
            // other than SetupVerSame becomes SetupVerDiffer.
            if (65532 != fileVersion)
            {
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckVerBin(fileVersion))
                    return (int)FileReturn.ResultCode.SetupVerDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int CheckSizeBin(int len)
        {
            if (103304 != len)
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
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 246,
                                              Endian(*(ushort*)(pFileBuf + 4))));
                return nVerCheck;
            }
            nVerCheck = CheckSizeBin(dwFileLen);
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld("Size Error!:" + 254);
                return nVerCheck;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override uint GetSoftwareVersion()
        {
            return 65532;
        }
    }
}
