/*
 * Defines one binary setup-file format on top of DataFileNv300. The file must be exactly 103268
 * bytes long and carry version word 65533 at offset 4, which is also the number GetSoftwareVersion
 * reports. ValidSetupFileBin checks the version before the size, then logs and returns the first
 * failing code.
 */
namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNv25v10x : DataFileNv300
    {
        protected override int GetFileSizeNv()
        {
            return 103268;
        }

        protected override int CheckVerBin(ushort fileVersion)
        {
            return 65533 == fileVersion
                        ? (int)FileReturn.ResultCode.SetupVerSame
                        : (int)FileReturn.ResultCode.SetupVerDiffer;
        }

        protected override int CheckSizeBin(int len)
        {
            return 103268 == len
                        ? (int)FileReturn.ResultCode.SetupVerSame
                        : (int)FileReturn.ResultCode.SetupSizeDiffer;
        }

        protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // The version word sits at byte offset 4 and goes through Endian before the compare. A
            // mismatch returns here, so the size is never checked.
            var nVerCheck = CheckVerBin(Endian(*(ushort*)(pFileBuf + 4)));
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 248,
                                              Endian(*(ushort*)(pFileBuf + 4))));
                return nVerCheck;
            }

            nVerCheck = CheckSizeBin(dwFileLen);
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld("Size Error!:" + 256);
                return nVerCheck;
            }

            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override uint GetSoftwareVersion()
        {
            return 65533;
        }
    }
}
