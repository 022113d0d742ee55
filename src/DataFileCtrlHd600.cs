/*
 * Declares the merge-section flags for this device family and a few defaults that subclasses
 * override. Each MergeFlags member is either one bit or a union of bits, so callers can combine
 * sections with | and test them with &. NdrModelNo and GetSoftwareVersion return 0 until a
 * subclass overrides them. ReverseBits returns the bitwise complement of an int or a uint.
 */
using AdminCnsl01.Com;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// Adds no state of its own. Subclasses inherit the flag set and override the virtual defaults
    /// below.
    /// </summary>
    public class DataFileCtrlHd600 : DataFileCtrl
    {
        // フラグ定義
        public enum MergeFlags : long
        {
            /// <summary>
            /// The enum is backed by long because SetupUserSetup (0x100000000) and every flag after
            /// it sit above bit 31, so they would not fit in an int.
            /// </summary>
            Dummy = 0x00000000,
            // システム
            SetupChkFlg = 0x00000001,
            SetupSetupVer = 0x00000002,
            SetupSystem = 0x00000004,
            SetupSimple = 0x00000008,
            SetupSheduleRec = 0x00000010,

            // イベント
            SetupEventVMDArea = 0x00000020,
            SetupEventVMDExceptArea = 0x00000040,
            /// <summary>
            /// Union of the two VMD area bits, so testing against it matches either one.
            /// </summary>
            SetupEventVMD = SetupEventVMDArea | SetupEventVMDExceptArea,

            SetupEventCommon = 0x00000080,
            SetupEventVideoloss = 0x00000100,
            SetupEventAlarmTrm = 0x00000200,
            SetupEventAlarmSite = 0x00000400,

            SetupEvent = SetupEventVMD | SetupEventCommon | SetupEventVideoloss | SetupEventAlarmTrm | SetupEventAlarmSite,

            // ディスプレイ
            SetupDisplay = 0x00000001000,

            // 送受信設定
            SetupCommunicate = 0x00000002000,
            SetupServer = 0x00000004000,

            // ネットワーク（基本）設定
            SetupNwSetupBaseIPv4 = 0x00000008000,
            SetupNwSetupBaseIPv6 = 0x00000010000,
            SetupNwSetupBaseLineSpeed = 0x00000020000,
            SetupNwSetupBaseFtpPort = 0x00000040000,
            SetupNwSetupBaseHttpPort = 0x00000080000,
            SetupNwSetupBaseDNS = 0x00000100000,
            SetupNwSetupBaseNwLive = 0x00000200000,

            /// <summary>
            /// Covers only IPv4, IPv6, line speed, FTP port and HTTP port. DNS and NwLive are left
            /// out here and are added separately in SetupNwSetup.
            /// </summary>
            SetupNwSetupBase = SetupNwSetupBaseIPv4 | SetupNwSetupBaseIPv6 | SetupNwSetupBaseLineSpeed | SetupNwSetupBaseFtpPort
                | SetupNwSetupBaseHttpPort,

            // ネットワーク（ＤＤＮＳ）設定
            SetupNwSetupDDNS = 0x00001000000,

            // ネットワーク（ＳＮＭＰ）設定
            SetupNwSetupSNMP = 0x00002000000,

            // ネットワーク（AlarmProxy）設定
            SetupNwSetupAlarm = 0x00004000000,

            // ネットワーク簡易設定
            SetupNwSetup = SetupNwSetupBase | SetupNwSetupBaseDNS | SetupNwSetupBaseNwLive | SetupNwSetupDDNS | SetupNwSetupSNMP | SetupNwSetupAlarm,

            // ユーザ設定
            SetupUserSetup = 0x00100000000,

            // メンテナンス
            SetupMaintenance = 0x00200000000,
            SetupCheckSum = 0x00400000000,

            SetupDDNS = 0x00800000000,

            /// <summary>
            /// Holds every single-section bit from SetupSystem through SetupDDNS but not
            /// SetupChkFlg or SetupSetupVer, so a merge with SetupALL leaves those two unselected.
            /// </summary>
            SetupALL = SetupSystem | SetupSimple | SetupSheduleRec |
                    SetupEventVMDArea | SetupEventVMDExceptArea | SetupEventCommon | SetupEventVideoloss |
                    SetupEventAlarmTrm | SetupEventAlarmSite |
                    SetupDisplay | SetupCommunicate | SetupServer |
                    SetupNwSetupBaseIPv4 | SetupNwSetupBaseIPv6 | SetupNwSetupBaseLineSpeed | SetupNwSetupBaseFtpPort |
                    SetupNwSetupBaseHttpPort | SetupNwSetupBaseDNS | SetupNwSetupBaseNwLive |
                    SetupNwSetupDDNS | SetupNwSetupSNMP | SetupNwSetupAlarm |
                    SetupUserSetup | SetupMaintenance | SetupCheckSum |
                    SetupDDNS
        }

        protected virtual int NdrModelNo => 0;

        //---------------------------------------------------------------------
        // コンストラクタ・デストラクタ
        //---------------------------------------------------------------------
        public DataFileCtrlHd600() { }

        //---------------------------------------------------------------------
        // 仮想メソッド
        //---------------------------------------------------------------------
        // HDファイル上のバージョンを返す
        protected virtual uint GetSoftwareVersion() { return 0; }

        // ビット反転
        protected int ReverseBits(int nValue)
        {
            // ~は単項演算子です。
            return ~nValue;
        }

        /// <summary>
        /// Flips every bit rather than reversing their order: 0x0000FFFF becomes 0xFFFF0000, and
        /// the int overload turns 0 into -1.
        /// </summary>
        protected uint ReverseBits(uint dwValue)
        {
            // ~は単項演算子です。
            return ~dwValue;
        }
    }
}
