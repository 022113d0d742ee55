/*
 * Accepts one more format on top of DataFileNv2V13x: version 65531 or length 35168, each check
 * falling back to the parent's when its own value doesn't match. ValidSetupFileBin tests version
 * before size and logs nothing. MergeFlags_V15x names bit flags for setup sections and their
 * combined masks.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNv2V15x : DataFileNv2V13x
    {
        protected override int LoadBin(string fileName, RecProperties propRec)
        {
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int SaveBin(RecProperties PropRec, string strFileName)
        {
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // A version failure returns at once, so it is the code reported even when the length
            // is also wrong.
            var nVersionCheck = CheckVerBin(Endian(*(ushort*)(pFileBuf + 4)));
            if (nVersionCheck != (int)FileReturn.ResultCode.SetupVerSame)
            {
                return nVersionCheck;
            }

            var nLenCheck = CheckSizeBin(dwFileLen);
            if ((int)FileReturn.ResultCode.SetupVerSame == nLenCheck)
                return (int)FileReturn.ResultCode.SetupVerSame;

            return nLenCheck;
        }

        protected override int CheckVerBin(ushort fileVersion)
        {
            if (65531 != fileVersion)
            {
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckVerBin(fileVersion))
                    return (int)FileReturn.ResultCode.SetupVerDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        protected override int CheckSizeBin(int len)
        {
            if (35168 != len)
            {
                if ((int)FileReturn.ResultCode.SetupVerSame != base.CheckSizeBin(len))
                    return (int)FileReturn.ResultCode.SetupSizeDiffer;
            }
            return (int)FileReturn.ResultCode.SetupVerSame;
        }

        /// <summary>
        /// The enum is backed by long because SetupVerUpV150Flg (2^32) and SetupCheckSumV150 (2^33)
        /// don't fit in 32 bits.
        /// </summary>
        public enum MergeFlags_V15x : long
        {
            Dummy = 0L,
            SetupChkFlg = 1L,
            SetupSetupVer = 2L,
            SetupSystem = 4L,
            SetupNwCam = 8L,
            SetupRecevent_Old = 16L,
            SetupDisplay = 32L,
            SetupNwSetupBaseLineSpeed = 64L,
            SetupNwSetupBaseNetCtrl = 128L,
            SetupNwSetupBaseFtpPort = 256L,
            SetupNwSetupBaseHttpPortNum = 512L,
            SetupNwSetupBaseIpv4 = 1024L,
            SetupNwSetupBaseIpv6 = 2048L,
            /// <summary>
            /// 4032 is 64 + 128 + 256 + 512 + 1024 + 2048, the six SetupNwSetupBase flags above.
            /// </summary>
            SetupNwSetupBase = 4032L,
            SetupNwSetupDns = 4096L,
            SetupNwSetupMail = 8192L,
            SetupNwSetupPanP = 16384L,
            SetupNwSetupNtp = 32768L,
            SetupNwSetupSnmp = 65536L,
            SetupNwSetupFtp = 131072L,
            SetupNwSetupProxy = 262144L,
            /// <summary>
            /// 524224 covers every bit from 64 through 262144, that is, SetupNwSetupBase plus the
            /// Dns to Proxy flags.
            /// </summary>
            SetupNwSetup = 524224L,
            SetupUserSetup = 1048576L,
            SetupMaintenance = 2097152L,
            SetupScheduleRec = 4194304L,
            SetupCommunicate = 8388608L,
            SetupEmergencyRec = 16777216L,
            SetupCheckSum = 33554432L,
            /// <summary>
            /// 33030140 is SetupSystem, SetupNwCam, SetupRecevent_Old, SetupDisplay, SetupNwSetup,
            /// and SetupUserSetup through SetupEmergencyRec. It leaves out SetupChkFlg,
            /// SetupSetupVer, SetupCheckSum and bit 524288, which no member names.
            /// </summary>
            SetupALL = 33030140L,
            SetupVerUpV120Flg = 268435456L,
            SetupCheckSumV120 = 536870912L,
            /// <summary>
            /// Each version's ALL value adds only that version's VerUp flag to the previous set:
            /// 301465596 = 33030140 + 268435456, and likewise for V130 and V150. None of them
            /// includes a CheckSum flag.
            /// </summary>
            SetupV120ALL = 301465596L,
            SetupVerUpV130Flg = 1073741824L,
            SetupCheckSumV130 = 2147483648L,
            SetupV130ALL = 1375207420L,
            SetupVerUpV150Flg = 4294967296L,
            SetupCheckSumV150 = 8589934592L,
            SetupV150ALL = 5670174716L,
        }
    }
}
