/*
 * Supplies shared helpers for the NV setup-file readers built on DataFileCtrl. SETUP_SumValue
 * splits a byte range into chunks of at most 32768 bytes, runs SETUP_getCksumBad on each, then
 * folds and complements the total into one 16-bit checksum; both steps add 16-bit words with
 * end-around carry. CheckSizeBinNv2 maps a file length to a version code. MergeFlags holds bit
 * masks whose group members are ORs of single bits: SetupNwSetupBase 0xFC0 joins the six bits 0x40
 * to 0x800, and SetupALL 0x01F7FFFC spans SetupSystem to SetupEmergencyRec but leaves out
 * SetupChkFlg, SetupSetupVer and SetupCheckSum.
 */
using System.Collections.Generic;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    ///   設定ファイル入出力クラスの定義(for NV　200)
    /// </summary>
    public class DataFileNv200 : DataFileCtrl
    {
        #region
        /// <summary>
        /// ファイルデータへの格納位置
        /// </summary>
        public enum MergeFlags : long
        {
            ///<summary>マージのデータ</summary>
            Dummy                       = 0x00000000,

            ///<summary>共通部</summary>
            SetupChkFlg                 = 0x00000001,
            ///<summary>共通部</summary>
            SetupSetupVer               = 0x00000002,
            ///<summary>共通部</summary>
            SetupSystem                 = 0x00000004,
            ///<summary>共通部</summary>
            SetupNwCam                  = 0x00000008,
            ///<summary>共通部</summary>
            SetupRecevent               = 0x00000010,
            ///<summary>共通部</summary>
            SetupDisplay                = 0x00000020,

            ///<summary>共通部</summary>
            SetupNwSetupBaseLineSpeed   = 0x00000040,
            ///<summary>共通部</summary>
            SetupNwSetupBaseNetCtrl     = 0x00000080,
            ///<summary>共通部</summary>
            SetupNwSetupBaseFtpPort     = 0x00000100,
            ///<summary>共通部</summary>
            SetupNwSetupBaseHttpPortNum = 0x00000200,
            ///<summary>共通部</summary>
            SetupNwSetupBaseIpv4        = 0x00000400,
            ///<summary>共通部</summary>
            SetupNwSetupBaseIpv6        = 0x00000800,
            ///<summary>共通部（以下でひとつ。ほかはうまくいかなくてやめた）</summary>
            SetupNwSetupBase            = 0x00000FC0,

            ///<summary>共通部</summary>
            SetupNwSetupDns             = 0x00001000,
            ///<summary>共通部</summary>
            SetupNwSetupMail            = 0x00002000,
            ///<summary>共通部</summary>
            SetupNwSetupPanP            = 0x00004000,
            ///<summary>共通部</summary>
            SetupNwSetupNtp             = 0x00008000,
            ///<summary>共通部</summary>
            SetupNwSetupSnmp            = 0x00010000,
            ///<summary>共通部</summary>
            SetupNwSetupFtp             = 0x00020000,
            ///<summary>共通部</summary>
            SetupNwSetupProxy           = 0x00040000,
            ///<summary>共通部（以下でひとつ。ほかはうまくいかなくてやめた）</summary>
            SetupNwSetup                = 0x0007FFC0,

            ///<summary>共通部</summary>
            SetupUserSetup              = 0x00100000,
            ///<summary>共通部</summary>
            SetupMaintenance            = 0x00200000,
            ///<summary>共通部</summary>
            SetupScheduleRec            = 0x00400000,
            ///<summary>共通部</summary>
            SetupCommunicate            = 0x00800000,
            ///<summary>共通部</summary>
            SetupEmergencyRec           = 0x01000000,

            ///<summary>共通部</summary>
            SetupCheckSum               = 0x02000000,
            ///<summary>共通部</summary>
            SetupALL                    = 0x01F7FFFC,
        };
        #endregion

        /// <summary>
        /// The constructor does not assign this field, so it stays null until a subclass or caller
        /// sets it.
        /// </summary>
        protected RecPropertiesNv2V21x  m_sPropRec;                                     //設定値アイテムの管理クラス

        /// <summary>
        /// This list starts null, so code that adds rows must create it first.
        /// </summary>
        protected List<RecStructData>   m_fRecPropNv2 = null;                           // Ch列を含まないCSVレコード格納リスト

        public DataFileNv200()
        {
        }

        //
        // ビット反転処理
        //
        protected int ReverseBits(int nValue)
        {
            // Returns the bitwise complement: every bit flips and bit order is unchanged, so
            // 0x0000000F becomes 0xFFFFFFF0, and as an int 15 becomes -16.
            return ~nValue;
        }
        protected uint ReverseBits(uint dwValue)
        {
            // This is the unsigned form of the same complement; 0 becomes 0xFFFFFFFF.
            return ~dwValue;
        }

        /// <summary>InternalVer.の差分</summary>
        protected virtual uint GetSoftwareVersion()
        {
            // The base returns 0; subclasses override it to report their own value.
            return 0;
        }

        /// <summary>
        /// SBC SETUP 用チェックサム関数(差分)
        /// </summary>
        protected virtual unsafe ushort SETUP_SumValue(byte* dataPtr, uint uiDataSize)
        {
            uint offset = 0;

            unsafe
            {
                uint xsums = 0;

                // A zero size skips the loop and leaves xsums at 0, so the result is ~0 truncated
                // to 0xFFFF.
                if (uiDataSize != 0)
                {
                    do
                    {
                        uint chunkSize;
                        // Chunks are capped at 32768 bytes, which is at most 16384 words of at
                        // most 0xFFFF each, or about 1.07 billion in total, so the 32-bit sums
                        // inside SETUP_getCksumBad stay below overflow.
                        if (uiDataSize > 32768U)
                        {
                            chunkSize = 32768U;
                        }
                        else
                        {
                            chunkSize = uiDataSize;
                        }

                        // Each chunk's already complemented 16-bit result is added to the running
                        // total, and offset advances by the chunk length; for example, 40000 bytes
                        // gives chunks of 32768 and 7232.
                        xsums = (uint)SETUP_getCksumBad(dataPtr + offset, chunkSize) + xsums;
                        uiDataSize -= chunkSize;
                        offset = chunkSize + offset;
                    }
                    while (uiDataSize != 0);
                }

                // Carries above bit 15 are folded back in, and the second fold in the return
                // absorbs any carry from this addition. For example, chunk results 0xFFFF and
                // 0x0002 give 0x10001, which folds to 0x0002 and returns 0xFFFD.
                xsums = ((xsums >> 16) + (xsums & 0xFFFF));

                return (ushort)(~((xsums >> 16) + xsums));
            }
        }

        /// <summary>
        /// SBC SETUP 用チェックサム関数("SETUP_SumValue"からのみしか呼ばれない)
        /// </summary>
        protected unsafe ushort SETUP_getCksumBad(void* data, uint nbytes)
        {
            uint sum = 0;
            uint evenSum = 0;
            uint oddSum = 0;
            uint idx = 0;

            byte* wordPtr = (byte*)data;
            // When data starts at an odd address, the first byte is taken alone and shifted into
            // the high half of sum, and the rest is processed from the next, even address.
            if (((int)(data) & 1) != 0)
            {
                sum = (uint)(*(byte*)(data)) << 8;
                wordPtr++;
                nbytes--;
            }

            // words counts the whole 16-bit words left; a trailing odd byte is handled after the
            // loop.
            uint words = nbytes >> 1;

            if (words >= 2)
            {
                // Each pass adds two words into separate even and odd totals, and the loop stops
                // once idx reaches words - 1. With words = 5 it adds words 0 to 3 in two passes
                // and leaves word 4 for the check below; with words = 4 it adds all four.
                uint loopLimit = words - 1;

                do
                {
                    evenSum = (*(ushort*)(wordPtr + idx * 2) + evenSum);
                    oddSum = (*(ushort*)(wordPtr + idx * 2 + 2) + oddSum);
                    idx = (idx + 2);
                }
                while (idx < loopLimit);
            }

            // This picks up the single word left over when words is odd, or the only word when
            // words is 1.
            if (idx < (words))
            {
                sum = *(ushort*)(wordPtr + idx * 2) + sum;
            }

            sum = oddSum + evenSum + sum;

            // A trailing odd byte is added as it is, in the low half of the sum.
            if ((nbytes & 1) != 0)
            {
                sum = *(nbytes + wordPtr - 1) + sum;
            }

            // Two folds are needed because the first can itself carry: 0x1FFFF folds to 0x10000,
            // and the second fold gives 0x0001.
            sum = ((sum >> 16) + (sum & 0xFFFF));
            sum = (((sum >> 16) + (sum & 0xFFFF)));

            // The result is returned complemented, so an empty aligned region gives 0xFFFF.
            return (ushort)(~sum);
        }

        /// <summary>
        /// setupファイルのサイズ正当性チェック
        /// </summary>
        protected uint CheckSizeBinNv2(int len)
        {
            uint nRet;

            // Lengths are tested in order and the first match decides the result; any length not
            // listed returns 65535.
            if( 59820 == len ) nRet = 65530;
            else if( 35168 == len ) nRet = 65531;
            else if( SETUP_V13_BIN_SIZE == len ) nRet = SETUP_V13_MENTE_VER;
            else if( SETUP_V120_BIN_SIZE == len ) nRet = SETUP_V120_MENTE_VER;
            else if( SETUP_V10_BIN_SIZE == len ) nRet = SETUP_V10_MENTE_VER;
            else nRet = 65535;

            return nRet;
        }
        #region アクセサ関数
        #endregion

        #region オーバーライド関数

        #endregion
    }
}
