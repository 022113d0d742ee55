/*
 * Holds the result of checking a firmware file name: the device kind, model number and version
 * taken from it, plus the name split at '_'.
 */
using Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// ファームウェアファイル名のチェック結果
    /// </summary>
    public class ResultCheckFirmwareFileName
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="deviceType">機器種別</param>
        /// <param name="modelNo">機種番号</param>
        /// <param name="version">ファイル名から取得したバージョン</param>
        /// <param name="splitFileName">'_' で分割したファイル名</param>
        public ResultCheckFirmwareFileName(eSaDeviceKinds deviceType, int modelNo, string version, string[] splitFileName)
        {
            DeviceType = deviceType;
            ModelNo = modelNo;
            // Version is the only property with a setter, so it can be replaced after
            // construction, while the other three keep their constructor values.
            Version = version;
            // The array reference is stored, not copied, so later changes made by the caller show
            // through SplitFileName.
            SplitFileName = splitFileName;
        }

        /// <summary>機器種別</summary>
        public eSaDeviceKinds DeviceType { get; }

        /// <summary>機種番号</summary>
        public int ModelNo { get; }

        /// <summary>バージョン</summary>
        public string Version { get; set; }

        /// <summary>'_' で分割したファイル名</summary>
        public string[] SplitFileName { get; }
    }
}
