/*
 * Maps a model name to a device kind and model number by trying recorder names first, then camera
 * name suffixes, then the expansion-device file pattern. It also maps a firmware name back to a
 * recorder model name, spelled as in ModelRecorder.
 */
using System;
using System.Text.RegularExpressions;

using Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// 機器情報（機種名と機種番号の変換）
    /// </summary>
    public static class DeviceInfoBasic
    {
        /// <summary>
        /// 増設デバイスのファイル名（VersionUpFile の Extend チェックと同じ形式）
        /// </summary>
        private static readonly Regex s_ExtendFileName = new Regex("^[mdus][a-zA-Z0-9]+\\.img$", RegexOptions.IgnoreCase);

        /// <summary>
        /// 機種名から機器種別と機種番号を取得する
        /// </summary>
        /// <param name="name">機種名（レコーダー機種名、xxx_MULTI / xxx_PTZ のカメラ名、増設デバイスのファイル名）</param>
        /// <param name="deviceKind">機器種別（eSaDeviceKinds）</param>
        /// <param name="modelNo">機種番号（レコーダーは ModelRecorder の値、その他は 0）</param>
        /// <returns>変換できた：true  できない：false（null、空文字、不明な名前）</returns>
        public static bool ChangeModelNo(string name, ref int deviceKind, ref int modelNo)
        {
            ModelRecorder model;

            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            // Enum.IsDefined with a string matches names exactly and case-sensitively, so HD300
            // gives kind 0 and model 5, while hd300 or the string 5 fall through. INVALID is
            // excluded explicitly.
            if (Enum.IsDefined(typeof(ModelRecorder), name) && Enum.TryParse(name, out model) && (ModelRecorder.INVALID != model))
            {
                deviceKind = (int)eSaDeviceKinds.SADEVICE_RECORDER;
                modelNo = (int)model;
                return true;
            }

            // The suffix test is ordinal and case-sensitive, so CAM_PTZ counts as a camera and
            // cam_ptz does not.
            if (name.EndsWith("_MULTI", StringComparison.Ordinal) || name.EndsWith("_PTZ", StringComparison.Ordinal))
            {
                deviceKind = (int)eSaDeviceKinds.SADEVICE_CAMERA;
                modelNo = 0;
                return true;
            }

            // Case is ignored here, so M12.IMG matches; a name needs m, d, u or s followed by at
            // least one more letter or digit before .img.
            if (s_ExtendFileName.IsMatch(name))
            {
                deviceKind = (int)eSaDeviceKinds.SADEVICE_DV;
                modelNo = 0;
                return true;
            }

            return false;
        }

        /// <summary>
        /// ファームウェア名から機種名を取得する（大文字小文字は区別しない）
        /// </summary>
        /// <param name="firmwareName">ファームウェア名</param>
        /// <returns>機種名、該当なしの場合は空文字</returns>
        public static string GetModelNameByFirmware(string firmwareName)
        {
            foreach (string modelName in Enum.GetNames(typeof(ModelRecorder)))
            {
                // The comparison ignores case, so hd300 returns HD300; a null or unmatched name
                // returns the empty string.
                if ((modelName != ModelRecorder.INVALID.ToString())
                    && (0 == string.Compare(modelName, firmwareName, StringComparison.OrdinalIgnoreCase)))
                {
                    return modelName;
                }
            }
            return string.Empty;
        }
    }
}
