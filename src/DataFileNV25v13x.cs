/*
 * Raises the accepted version to 65530 and the accepted length to 133916, with MakeBinary
 * inherited unchanged. CheckVerBin and CheckSizeBin first try their own value and then defer to
 * DataFileNv25v12x, so versions 65531..65533 and lengths 133836, 103304 and 103268 still pass.
 * ValidSetupFileBin logs and returns the first failing code, checking version before size.
 */
namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNv25v13x : DataFileNv25v12x
    {
        protected override int GetFileSizeNv()
        {
            return 133916;
        }

        protected override int CheckVerBin(ushort fileVersion)
        {
            if (65530 != fileVersion)
            {
                // A version other than 65530 gets the parents' verdict, folded to SetupVerDiffer
                // when it isn't SetupVerSame.
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckVerBin(fileVersion))
                    return (int)FileReturn.ResultCode.SetupVerDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int CheckSizeBin(int len)
        {
            if (133916 != len)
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
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 387,
                                              Endian(*(ushort*)(pFileBuf + 4))));
                return nVerCheck;
            }
            nVerCheck = CheckSizeBin(dwFileLen);
            if ((int)FileReturn.ResultCode.SetupVerSame != nVerCheck)
            {
                AppLog.WriteOld("Size Error!:" + 395);
                return nVerCheck;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override uint GetSoftwareVersion()
        {
            // This is the same number CheckVerBin adds.
            return 65530;
        }
    }
}
