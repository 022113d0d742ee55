/*
 * Extends the NV reader chain to accept Ver.130 files alongside Ver.120 and Ver.100, and adds
 * MergeFlags_V13x. In MergeFlags_V13x, bit 0x10 is named SetupRecevent_Old, and SetupVerUpV130Flg
 * 0x40000000 and SetupCheckSumV130 0x80000000 are added. SetupV130ALL 0x51F7FFFC equals
 * SetupV120ALL ORed with SetupVerUpV130Flg and leaves out every checksum bit. Checks try Ver.130
 * first, then DataFileNv2V12x, which tries Ver.120 and then Ver.100. LoadBin and SaveBin report
 * success without file I/O.
 */
using System.Windows.Forms;

using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NV-V013用の読み込みクラス(Ver.130.130)
    /// </summary>
    public class DataFileNv2V13x : DataFileNv2V12x
    {
        #region
        /// <summary>
        /// ファイルデータへの格納位置
        /// </summary>
        public enum MergeFlags_V13x : long
        {
            ///<summary>マージのデータ</summary>
            Dummy = 0x00000000,

            ///<summary>共通部</summary>
            SetupChkFlg = 0x00000001,
            ///<summary>共通部</summary>
            SetupSetupVer = 0x00000002,
            ///<summary>共通部</summary>
            SetupSystem = 0x00000004,
            ///<summary>共通部</summary>
            SetupNwCam = 0x00000008,
            ///<summary>共通部</summary>
            SetupRecevent_Old = 0x00000010,
            ///<summary>共通部</summary>
            SetupDisplay = 0x00000020,

            ///<summary>共通部</summary>
            SetupNwSetupBaseLineSpeed = 0x00000040,
            ///<summary>共通部</summary>
            SetupNwSetupBaseNetCtrl = 0x00000080,
            ///<summary>共通部</summary>
            SetupNwSetupBaseFtpPort = 0x00000100,
            ///<summary>共通部</summary>
            SetupNwSetupBaseHttpPortNum = 0x00000200,
            ///<summary>共通部</summary>
            SetupNwSetupBaseIpv4 = 0x00000400,
            ///<summary>共通部</summary>
            SetupNwSetupBaseIpv6 = 0x00000800,
            ///<summary>共通部（以下でひとつ。ほかはうまくいかなくてやめた）</summary>
            SetupNwSetupBase = 0x00000FC0,

            ///<summary>共通部</summary>
            SetupNwSetupDns = 0x00001000,
            ///<summary>共通部</summary>
            SetupNwSetupMail = 0x00002000,
            ///<summary>共通部</summary>
            SetupNwSetupPanP = 0x00004000,
            ///<summary>共通部</summary>
            SetupNwSetupNtp = 0x00008000,
            ///<summary>共通部</summary>
            SetupNwSetupSnmp = 0x00010000,
            ///<summary>共通部</summary>
            SetupNwSetupFtp = 0x00020000,
            ///<summary>共通部</summary>
            SetupNwSetupProxy = 0x00040000,
            ///<summary>共通部（以下でひとつ。ほかはうまくいかなくてやめた）</summary>
            SetupNwSetup = 0x0007FFC0,

            ///<summary>共通部</summary>
            SetupUserSetup = 0x00100000,
            ///<summary>共通部</summary>
            SetupMaintenance = 0x00200000,
            ///<summary>共通部</summary>
            SetupScheduleRec = 0x00400000,
            ///<summary>共通部</summary>
            SetupCommunicate = 0x00800000,
            ///<summary>共通部</summary>
            SetupEmergencyRec = 0x01000000,

            ///<summary>共通部</summary>
            SetupCheckSum = 0x02000000,
            ///<summary>共通部</summary>
            SetupALL = 0x01F7FFFC,

            ///<summary>共通部</summary>
            SetupVerUpV120Flg = 0x10000000,
            ///<summary>共通部</summary>
            SetupCheckSumV120 = 0x20000000,
            ///<summary>共通部</summary>
            SetupV120ALL = 0x11F7FFFC,

            ///<summary>共通部</summary>
            SetupVerUpV130Flg = 0x40000000,
            ///<summary>共通部</summary>
            SetupCheckSumV130 = 0x80000000,
            ///<summary>共通部</summary>
            SetupV130ALL = 0x51F7FFFC,
        };
        #endregion

        public DataFileNv2V13x()
        {
        }

        #region オーバーライド関数
        /// <summary>
        /// バイナリファイルの読み込み(オーバーライド：dl-100専用)
        /// </summary>
        protected override int LoadBin(string fileName, RecProperties propRec)
        {
            // Returns SUCCESS with no file read; propRec is not touched.
            return SUCCESS;
        }

        /// <summary>
        /// バイナリファイルの保存(オーバーライド：dl-100専用)
        /// </summary>
        protected override int SaveBin(RecProperties PropRec, string strFileName)
        {
            // Returns SUCCESS without creating or writing strFileName.
            return SUCCESS;
        }

        /// <summary>
        /// ファイルサイズ、バージョンフィールド(0x0004)のチェック
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // The version at offset 4 is checked first through this class's CheckVerBin, which
            // walks the whole chain; the length is checked only if the version passed.
            int nRet = CheckVerBin(Endian(*((ushort*)pFileBuf + 2)));
            if (SUCCESS != nRet) return nRet;

            nRet = CheckSizeBin(dwFileLen);
            if (SUCCESS != nRet) return nRet;

            return SUCCESS;
        }
        #endregion

        #region バイナリー処理関連
        /// <summary>
        /// ファイルのバージョンを対象物のVersionで判定してチェック
        /// </summary>
        protected override int CheckVerBin(ushort fileVersion)
        {
            // Trace for a Ver.100 file: it is not SETUP_V13_MENTE_VER, DataFileNv2V12x finds it is
            // not Ver.120 either, and DataFileNv2V10x matches it exactly, so SUCCESS comes back up
            // the chain.
            if (fileVersion != SETUP_V13_MENTE_VER)
            {
                if (SUCCESS != base.CheckVerBin(fileVersion))
                {
                    // Only a version outside all three accepted values reaches here, and it
                    // returns E_SETUP_FILE_OLD.
                    return E_SETUP_FILE_OLD;
                }
            }

            return SUCCESS;
        }
        /// <summary>
        /// ファイルのサイズを対象物のVersionで判定してチェック
        /// </summary>
        protected override int CheckSizeBin(int len)
        {
            // The accepted lengths are SETUP_V13_BIN_SIZE, SETUP_V120_BIN_SIZE and
            // SETUP_V10_BIN_SIZE, tested in that order through the chain.
            if (SETUP_V13_BIN_SIZE != len)
            {
                if (SUCCESS != base.CheckSizeBin(len))
                {
                    // A length matching none of the three gives E_SETUP_FILE_INVALIDLENGTH,
                    // whatever code the base returned.
                    return E_SETUP_FILE_INVALIDLENGTH;
                }
            }

            return SUCCESS;
        }
        #endregion
    }
}
