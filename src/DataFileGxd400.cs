/*
 * Declares a setup-file handler with a merge-flag set and base methods that return failure codes
 * or zero, plus a subclass that checks one file layout and computes a 16-bit checksum. The
 * subclass accepts a buffer only when the word at bytes 6-7 matches and the length is exactly
 * 113512. SETUP_SumValue splits the data into slices of at most 32768 bytes and adds up each
 * slice's complemented word sum from SETUP_getCksumBad. It then folds the carries and complements
 * the total.
 */
using AdminCnsl01.Com;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// Without an override, IsValidSetupFile returns a code built from 3006 and 3001 for any
    /// fileName, LoadBin and SaveBin return ERR_UNKNOWN, and SETUP_SumValue returns 0.
    /// </summary>
    public class DataFileGxd400 : DataFileCtrl
    {
        public DataFileGxd400() { }

        public virtual int IsValidSetupFile(string fileName)
        {
            return MakeDllRetCode(3006, 3001);    //SIDが正しくない
        }

        protected virtual int LoadBin(string fileName, SADeviceProperty deviceProperty)
        {
            return DFCRet.ERR_UNKNOWN;
        }

        protected virtual int SaveBin(SADeviceProperty deviceProperty, string strFileName)
        {
            return (DFCRet.ERR_UNKNOWN);
        }

        // ユーティリティ
        unsafe protected virtual ushort SETUP_SumValue(byte* dataPtr, uint uiDataSize) => 0;

        /// <summary>
        /// SetupSystemDisp is another name for SetupSystemDateNowTimeOther; every other section
        /// has a bit of its own.
        /// </summary>
        public enum MergeFlags : long
        {
            Dummy = 0x00000000,
            // システム
            SetupSystemDateNowTime = 0x00000001,
            SetupSystemDateNowTimeOther = 0x00000002,
            SetupSystemDate = MergeFlags.SetupSystemDateNowTime | MergeFlags.SetupSystemDateNowTimeOther,

            SetupSystemDisp = SetupSystemDateNowTimeOther,
            SetupSystemLang = 0x00000004,

            /// <summary>
            /// Equals SetupSystemDate | SetupSystemLang, because SetupSystemDisp brings no new bit.
            /// </summary>
            SetupSystem = SetupSystemDate | SetupSystemDisp | SetupSystemLang,

            // ディスプレイ
            SetupDisplay = 0x00000100,

            // カメラ設定
            SetupCamera = 0x00000000000000000000000000001000,

            // ネットワーク設定
            SetupNetworkBaseIPv6 = 0x00000000000000000000000000010000,
            SetupNetworkBaseIPv4 = 0x00000000000000000000000000020000,
            SetupNetworkBaseCommon = 0x00000000000000000000000000040000,
            SetupNetworkBaseTransport = 0x00000000000000000000000000080000,
            SetupNetworkBase = MergeFlags.SetupNetworkBaseIPv6 | MergeFlags.SetupNetworkBaseIPv4
                | MergeFlags.SetupNetworkBaseCommon | MergeFlags.SetupNetworkBaseTransport,

            SetupNetworkDDNS = 0x00000000000000000000000000100000,
            SetupNetworkSNMP = 0x00000000000000000000000000200000,
            SetupNetworkPROXY = 0x00000000000000000000000000400000,
            SetupNetworkNTP = 0x00000000000000000000000000800000,

            SetupNetwork = MergeFlags.SetupNetworkBase | MergeFlags.SetupNetworkDDNS
                | MergeFlags.SetupNetworkSNMP | MergeFlags.SetupNetworkPROXY | MergeFlags.SetupNetworkNTP,

            // ユーザ設定
            SetupUserSetup = 0x00000000000000000000000001000000,

            // シーケンス
            SetupSequence = 0x00000000000000000000000004000000,

            // スケジュール設定
            SetupSchedule = 0x00000000000000000000000008000000,

            // アラーム設定
            SetupAlarm = 0x00000000000000000000000020000000,

            // 障害物検知設定(デフォルト値)
            SetupObstacle = 0x00000000000000000000000040000000,

            /// <summary>
            /// Includes every section bit, and all of them fit in the low 31 bits even though the
            /// enum is backed by long.
            /// </summary>
            SetupALL = SetupSystem | SetupDisplay | SetupCamera | SetupNetwork | SetupUserSetup | SetupSequence | SetupSchedule | SetupAlarm | SetupObstacle
        }
    }

    /// <summary>
    /// SaveBin here returns OK without writing anything.
    /// </summary>
    public class DataFileGxd400V10x : DataFileGxd400
    {
        // コンストラクタ・デストラクタ
        public DataFileGxd400V10x() { }

        // メソッド
        protected override int SaveBin(SADeviceProperty deviceProperty, string strFileName)
        {
            // ※未対応(機能対象外のため)
            return (DFCRet.OK);
        }

        /// <summary>
        /// A mismatched word returns 3024 before the length is looked at, and a length other than
        /// 113512 also gives 3024.
        /// </summary>
        unsafe protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // HD差分：モデルNOをビット反転して16桁まで延長したもの
            if (*((ushort*)pFileBuf + 3) != Endian((ushort)0x01FC)) return 3024;

            int dwRet;

            if (113512 == dwFileLen)
            {
                dwRet = DFCRet.OK;
            }
            else
            {
                dwRet = 3024;
            }

            return (dwRet);
        }

        /// <summary>
        /// Only a length of 4 passes. ValidSetupFileBin in this class tests against 113512 directly
        /// instead.
        /// </summary>
        protected override int CheckSizeBin(int len)
        {
            int dwRet;

            if (4 == len)  // u32
            {
                dwRet = DFCRet.OK;
            }
            else
            {
                dwRet = DFCRet.ERR_FILE_SIZE;
            }

            return (dwRet);
        }

        // ユーティリティ テスト済みのHD版から丸コピー
        unsafe protected override ushort SETUP_SumValue(byte* dataPtr, uint uiDataSize)
        {
            // Null data gives 0xFFFF. Zero size also gives 0xFFFF, because the loop is skipped and
            // the fold complements 0.
            uint uiCkSum;
            uint uiOffset = 0;
            uint uiSliceSize;

            uiCkSum = 0;

            if (null == dataPtr)
            {
                return ((ushort)0xFFFF);
            }

            if (0 != uiDataSize)
            {
                do
                {
                    // size setting
                    if (uiDataSize <= 32768u)
                    {
                        uiSliceSize = uiDataSize;
                    }
                    else
                    {
                        // Capping slices at 32768 bytes limits each of SETUP_getCksumBad's two
                        // accumulators to 8192 words of at most 0xFFFF, which stays below 2^32. A
                        // 479840-byte input becomes 14 full slices plus 21088 bytes.
                        uiSliceSize = 32768u;
                    }

                    // calculate check sum
                    uiCkSum = SETUP_getCksumBad((dataPtr + uiOffset), uiSliceSize) + uiCkSum;
                    uiDataSize -= uiSliceSize;
                    uiOffset += uiSliceSize;
                } while (0 != uiDataSize);
            }

            // return check sum
            uiCkSum = (uiCkSum >> 16) + (uiCkSum & 0xFFFF);
            // Both folds add the carry back into the low 16 bits. For example, 0x2FFFF gives 0x2 +
            // 0xFFFF = 0x10001, then 0x1 + 0x10001 = 0x10002, whose complement cast to ushort is
            // 0xFFFD.
            return (ushort)(~((uiCkSum >> 16) + uiCkSum));
        }

        /// <summary>
        /// Adds the data as native-order 16-bit words in two alternating accumulators, adds any
        /// leftover word and trailing byte, then folds and complements the result.
        /// </summary>
        unsafe private ushort SETUP_getCksumBad(byte* data, uint nbytes)
        {
            uint sum = 0;
            uint wordIndex;

            byte* buf = data;
            // From an odd address the first byte is counted as a high byte, and the rest is read
            // from the next, even address.
            if (((int)data & 1) != 0)
            {
                sum = (uint)(*data) << 8;
                buf = data + 1;
                nbytes--;
            }

            uint nwords;
            uint evenWordSum = 0;  // 32bit / 2byte
            uint oddWordSum = 0;  // 32bit / 2byte
            wordIndex = 0;
            nwords = nbytes >> 1;

            //Calculate the two word sums
            if (nwords >= 2)
            {
                // With nwords = 5, loopLimit is 4: the pairs at indexes 0-1 and 2-3 are added and
                // the loop stops at 4. The check after the loop then adds word 4 alone.
                uint loopLimit = nwords - 1;
                do
                {
                    evenWordSum += *(ushort*)(buf + (wordIndex * 2));
                    oddWordSum += *(ushort*)((buf + (wordIndex * 2)) + 2);
                    wordIndex = wordIndex + 2;
                } while (wordIndex < loopLimit);
            }

            //Add the word left over
            if (wordIndex < nwords)
            {
                sum += *(ushort*)(buf + (wordIndex * 2));
            }

            sum = oddWordSum + evenWordSum + sum;

            // A trailing odd byte is added as a low byte.
            if ((nbytes & 1) != 0)
            {
                sum = *(buf + (nbytes - 1)) + sum;
            }

            sum = (sum >> 16) + (sum & 0xFFFF);

            // The second fold absorbs any carry the first one produced before the complement is
            // taken.
            return (ushort)(~((sum >> 16) + (sum & 0xFFFF)));
        }

    }
}
