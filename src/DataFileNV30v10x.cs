/*
 * First format of the NV30 chain: exactly 103256 bytes and version 65534, with no fallback to
 * DataFileNv300's checks. DataFileNv30v11x widens acceptance by deferring to these checks.
 * MakeBinary adds nothing to the layout; it passes on a failing base result and otherwise returns
 * SetupVerSame.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNv30v10x : DataFileNv300
    {
        protected override int MakeBinary(void* pDat, int nFileSize, RecProperties propRec)
        {
            var nResult = base.MakeBinary(pDat, nFileSize, propRec);
            if ((int)FileReturn.ResultCode.SetupVerSame != nResult)
            {
                return nResult;
            }

            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int GetFileSizeNv()
        {
            return 103256;
        }

        protected override int CheckSizeBin(int len)
        {
            // Only the exact length passes; a 103300-byte file from the next format gets
            // SetupSizeDiffer here.
            return (103256 == len) ? (int)FileReturn.ResultCode.SetupVerSame
                : (int)FileReturn.ResultCode.SetupSizeDiffer;
        }

        protected override int CheckVerBin(ushort fileVersion)
        {
            return (65534 == fileVersion) ? (int)FileReturn.ResultCode.SetupVerSame
                : (int)FileReturn.ResultCode.SetupVerDiffer;
        }

        protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // The version word at offset 4 is read twice, once to check and once for the log line.
            // A version failure returns before the size is looked at.
            var nVerCheck = CheckVerBin(Endian(*(ushort*)(pFileBuf + 4)));
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 176,
                                              Endian(*(ushort*)(pFileBuf + 4))));
                return nVerCheck;
            }

            nVerCheck = CheckSizeBin(dwFileLen);
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld("Size Error!:" + 184);
                return nVerCheck;
            }

            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override uint GetSoftwareVersion()
        {
            return 65534;
        }
    }
}
