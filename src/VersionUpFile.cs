/*
 * Reads version information from firmware update archives and parses versions out of update file
 * names. GetVersion decompresses the archive named at construction the first time it is needed,
 * reads a version text file chosen by file type and model, and hands the text to the SplitVersion
 * helpers, which turn it into major and minor strings or integers. The CheckValidFormat methods
 * never open the file: they parse only the name held in m_versionUpFileName and return the model,
 * device kind and version they find in a ResultCheckFirmwareFileName. CanVersionUpExtendUnit reads
 * a system archive's version the same way and compares it with a minimum set for each model
 * family. Most methods return codes built by MakeDllRetCode, with (3000, 3000) meaning success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;


namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// バージョンアップファイル制御クラス
    /// </summary>
    public class VersionUpFile : FileCtrl , IDisposable
    {
        #region ////////// 宣言 //////////

        /// <summary>
        /// Minimum system version, in "major.minor" text, that ND300 and ND100 recorders need
        /// before an extension unit may be updated; SplitVersion reads it as major 4, minor 50.
        /// </summary>
        static private string ND300SystemVersionCanVersionUpExtendUnit = "4.50";
        /// <summary>
        /// Minimum for the HD300 family, which CanVersionUpExtendUnit also applies to HD400 and
        /// HD450; it parses to major 3, minor 35.
        /// </summary>
        static private string HD300SystemVersionCanVersionUpExtendUnit = "3.35";

        /// <summary>
        /// バージョンアップファイル形式列挙
        /// </summary>
        public enum VersionUpFileType
        {
            /// <summary>
            /// システム
            /// </summary>
            System = 0,
            /// <summary>
            /// OS
            /// </summary>
            OS,
            /// <summary>
            /// 増設デバイス
            /// </summary>
            Extend,

            /// <summary>
            /// MAX
            /// </summary>
            Max
        }


        /// <summary>
        /// Path of the update file; the CheckValidFormat methods parse only its file name part,
        /// while GetVersion decompresses the file itself.
        /// </summary>
        private string m_versionUpFileName;
        /// <summary>
        /// Decompressed archive, created by the first GetVersion call and reused by later calls on
        /// the same instance, so the archive is expanded once. It is set back to null when
        /// decompression fails, so the next call tries again.
        /// </summary>
        private GZipFileControl m_gzipFileCtrl;

        #endregion

        #region ////////// 初期化 //////////

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="versionUpFileName">バージョンアップファイル名</param>
        public VersionUpFile(string versionUpFileName)
        {
            m_versionUpFileName = versionUpFileName;
            m_gzipFileCtrl = null;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VersionUpFile()
        {
            // With an empty name, only the helpers that take their input as arguments, such as
            // SplitVersion and RemoveCharExceptForNumeric, have anything to work on.
            m_versionUpFileName = string.Empty;
            m_gzipFileCtrl = null;
        }

        #endregion

        #region ////////// 公開メソッド //////////

        /// <summary>
        /// 数値以外の文字列削除
        /// </summary>
        /// <param name="strText">削除対象文字列</param>
        /// <returns>数値 以外の文字列を除去した文字列</returns>
        public static String RemoveCharExceptForNumeric(String strText)
        {
            // Keeps only chars for which char.IsDigit is true, in their original order, so "v1.2a"
            // becomes "12". Null or empty input gives an empty string, never null, so callers can
            // test Length without a null check.
            int i, nLen;
            StringBuilder sb = new StringBuilder();

            if (false == String.IsNullOrEmpty(strText))
            {
                nLen = strText.Length;
                for (i = 0; i < nLen; i++)
                {
                    if (char.IsDigit(strText[i]))
                    {
                        sb.Append(strText[i]);
                    }
                }
                return sb.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// バージョンアップファイルのバージョンを取得する処理
        /// </summary>
        /// <param name="verUpFileType">バージョンアップファイルの種類</param>
        /// <param name="modelNo">機種</param>
        /// <param name="fileVersion">バージョンアップファイルのバージョン</param>
        /// <returns>エラーコード</returns>
        public virtual int GetVersion(VersionUpFileType verUpFileType, ModelRecorder modelNo, ref string fileVersion)
        {
            // Decompresses the archive if needed, lists the version text files that fit the file
            // type and model, and takes the version from the first one that can be read.
            // fileVersion is written only on success. A readable file with no line break throws
            // AdminConsoleException with detail 3030 instead of returning a code; when no path
            // applies or none can be read, detail 3029 is returned.
            int dllRetCode, length;
            List<string> verTxtPaths;
            byte[] buf = null;
            string fileInText;
            string fwver = null;
            bool isSuccessed;

            // gzipファイルの展開
            if (null == m_gzipFileCtrl)
            {
                m_gzipFileCtrl = new GZipFileControl();
                dllRetCode = m_gzipFileCtrl.Decompress(m_versionUpFileName);
                if (false == FileCtrl.IsSuccess(dllRetCode))
                {
                    m_gzipFileCtrl = null;
                    return dllRetCode;
                }
            }

            // バージョン取得対象のファイルパス
            verTxtPaths = new List<string>();

            fwver = string.Empty;

            // For System files only the models named below get a path; any other model, like every
            // model for Extend files, leaves the list empty and ends in detail 3029.
            if (VersionUpFileType.System == verUpFileType)
            {
                // HD400 is neither ND300 nor ND100 and is not in the HD list here, so it adds
                // nothing in this block and gets both paths below, ND300 first.
                if ((ModelRecorder.ND300 != modelNo) && (ModelRecorder.ND100 != modelNo))
                {
                    if ((ModelRecorder.HD300 == modelNo) || (ModelRecorder.HD350 == modelNo)
                     || (ModelRecorder.HD250 == modelNo) || (ModelRecorder.HD310 == modelNo) || (ModelRecorder.HD200 == modelNo))
                    {
                        verTxtPaths.Add("system/hd300ver.txt");
                    }
                }
                else
                {
                    verTxtPaths.Add("user/ND300/system/nd300ver.txt");
                }

                // HD400ではND300用とHD300用のファイルをチェック
                if (ModelRecorder.HD400 == modelNo)
                {
                    verTxtPaths.Add("user/ND300/system/nd300ver.txt");
                    verTxtPaths.Add("system/hd300ver.txt");
                }
                // ND200はND200用のファイルをチェック
                else if (ModelRecorder.ND200 == modelNo)
                {
                    verTxtPaths.Add("user/ND200/system/nd200ver.txt");
                }
            }
            else if (VersionUpFileType.OS == verUpFileType)
            {
                // OS archives are read through qnxver.txt, and only for HD400 and the HD300
                // family.
                if ((ModelRecorder.HD400 == modelNo) || (ModelRecorder.HD300 == modelNo) || (ModelRecorder.HD350 == modelNo)
                    || (ModelRecorder.HD250 == modelNo) || (ModelRecorder.HD310 == modelNo) || (ModelRecorder.HD200 == modelNo))
                {
                    verTxtPaths.Add("qnxver.txt");
                }
            }

            buf = null;
            // Paths are tried in list order and the first readable one decides the result; a path
            // that cannot be read is skipped and its error code is dropped.
            foreach (string verTxtPath in verTxtPaths)
            {
                dllRetCode = m_gzipFileCtrl.GetFile(verTxtPath, ref buf);
                isSuccessed = FileCtrl.IsSuccess(dllRetCode);
                if (true == isSuccessed)
                {
                    // The bytes are decoded as UTF-8; everything before the first CR, or before
                    // the first LF when there is no CR, is discarded and the rest is taken as the
                    // version.
                    fileInText = System.Text.Encoding.UTF8.GetString(buf);
                    length = fileInText.IndexOf('\r');

                    // 改行以降をバージョンとする
                    if (0 > length)
                    {
                        // 改行が \n のみの場合も考慮する
                        length = fileInText.IndexOf('\n');
                        if (0 > length)
                        {
                            Debug.Assert(false, "バージョンアップファイルにハードウェアバージョンが記述されていない");
                            throw new AdminConsoleException(MakeDllRetCode(3001, 3030));
                        }
                    }
                    // Substring keeps the break itself, and the Replace calls then strip spaces,
                    // CR and LF, so any later lines are joined onto the version. Example:
                    // "abc\r\nv3.35\r\n" becomes "\r\nv3.35\r\n" and then "v3.35". If nothing
                    // follows the break, the call succeeds with an empty version.
                    fileInText = fileInText.Substring(length);
                    fileVersion = fileInText;

                    fwver = fileInText.Replace(" ", "");
                    fileVersion = fwver;

                    fwver = fwver.Replace("\r", "");
                    fileVersion = fwver;

                    fwver = fwver.Replace("\n", "");
                    fileVersion = fwver;

                    // v文字があれば削除する
                    if (0 == fwver.IndexOf("v", StringComparison.CurrentCultureIgnoreCase))
                    {
                        int i;
                        length = fileVersion.Length;
                        for (i = 1; i < length; i++)
                        {
                            if (false != char.IsDigit(fileVersion[i]))
                            {
                                break;
                            }
                        }

                        if (i < length)
                        {
                            fileVersion = fileVersion.Substring(i);
                        }
                    }

                    return MakeDllRetCode(3000, 3000);
                }
            }
            return MakeDllRetCode(3001, 3029);
        }

        /// <summary>
        /// バージョンアップファイルのバージョンを取得する処理
        /// </summary>
        /// <param name="verUpFileType">バージョンアップファイルの種類</param>
        /// <param name="modelNo">機種</param>
        /// <param name="major">バージョンアップファイルのメジャーバージョン</param>
        /// <param name="minor">バージョンアップファイルのマイナーバージョン</param>
        /// <returns>エラーコード</returns>
        public virtual int GetVersion(VersionUpFileType verUpFileType, ModelRecorder modelNo, ref string major, ref string minor)
        {
            // Reads the version text through the single-string overload and splits it with
            // SplitVersion, so "3.35" gives "3" and "35", and "3.5" gives "3" and "50". On failure
            // major and minor keep the values the caller passed in, and an exception from the
            // inner call passes through.
            int dllRetCode;
            string strVer = null;
            strVer = string.Empty;

            // バージョンを取得
            dllRetCode = GetVersion(verUpFileType, modelNo, ref strVer);

            if (FileCtrl.IsSuccess(dllRetCode))
            {
                // バージョンを分割
                SplitVersion(strVer, ref major, ref minor);
                return MakeDllRetCode(3000, 3000);
            }
            // バージョン取得失敗の場合は、戻り値をそのまま返して終わり
            return dllRetCode;
        }

        /// <summary>
        /// バージョンアップファイルのバージョンを取得する処理
        /// </summary>
        /// <param name="verUpFileType">バージョンアップファイルの種類</param>
        /// <param name="modelNo">機種</param>
        /// <param name="major">バージョンアップファイルのメジャーバージョン</param>
        /// <param name="minor">バージョンアップファイルのマイナーバージョン</param>
        /// <returns>エラーコード</returns>
        public virtual int GetVersion(VersionUpFileType verUpFileType, ModelRecorder modelNo, ref int major, ref int minor)
        {
            // Builds on the string overload, so "3.5" arrives as minor "50" and gives 3 and 50.
            // major and minor are written only on success.
            int dllRetCode;
            int length;
            string strMajor = null;
            string strMinor = null;

            strMinor = null;
            strMajor = string.Empty;
            strMinor = string.Empty;

            // バージョンを取得
            dllRetCode = GetVersion(verUpFileType, modelNo, ref strMajor, ref strMinor);

            if (IsSuccess(dllRetCode))
            {
                // 安全対策として、マイナー部の2文字目が数値以外の場合、
                // 強制的に9を代入する（EX:"1.a"=> "1.9"）
                length = strMinor.Length;
                if (2 <= length && !char.IsDigit(strMinor[1]))
                {
                    strMinor = strMinor[0] + "9";
                }

                // メジャー部を数値化
                major = Convert.ToInt32(RemoveCharExceptForNumeric(strMajor));
                // マイナー部を数値化
                minor = Convert.ToInt32(RemoveCharExceptForNumeric(strMinor));

                return MakeDllRetCode(3000, 3000);
            }

            return dllRetCode;
        }

        /// <summary>
        /// バージョンアップファイルのフォーマットが正しいかチェック
        /// </summary>
        /// <param name="type">種類</param>
        /// <param name="result">ファイル名から取得したバージョンを保持する型</param>
        /// <returns>実行結果</returns>
        public virtual int CheckValidFormatVersionUpFile(VersionUpFileType type, ref ResultCheckFirmwareFileName result)
        {
            // Chooses the name parser by file type; Max or any undefined value returns (3004,
            // 3002) and leaves result unchanged. No branch opens the file.
            switch (type)
            {
                case VersionUpFileType.System:
                    return CheckValidFormatVersionUpFileSystem(ref result);
                case VersionUpFileType.OS:
                    return CheckValidFormatVersionUpFileForOS(ref result);
                case VersionUpFileType.Extend:
                    return CheckValidFormatVersionUpFileForExtend(ref result);
                default:
                    return MakeDllRetCode(3004, 3002);
            }
        }

        /// <summary>
        /// バージョンアップファイルのフォーマットが正しいかチェック(フォルダ)
        /// </summary>
        /// <param name="result">ファイル名から取得したバージョンを保持する型</param>
        /// <returns>実行結果</returns>
        public virtual int CheckValidFormatVersionUpFolder(ref ResultCheckFirmwareFileName result)
        {
            // Folder names are split on '_' and the version is taken from the second part up to
            // any '('; with no '_' the version is empty but the call still succeeds.
            string firmwareFileName = Path.GetFileName(m_versionUpFileName); // E-F500_v1.00(2011-09-14).img
            string[] splitString = firmwareFileName.Split('_');
            if (1 > splitString.Length)
            {
                return MakeDllRetCode(3004, 3013);
            }

            string splitVersion = string.Empty;
            if (1 < splitString.Length)
            {
                splitVersion = splitString[1];                      // v1.00(2011-09-14)
                splitVersion = splitVersion.Split('(')[0];          // v1.00
            }

            if (false == string.IsNullOrEmpty(splitVersion))
            {
                bool isFound = false;
                int length = splitVersion.Length;
                // From the first digit on, the first character becomes the major number and the
                // remaining digits, cut to two, the minor: "v1.00" gives "1.00". If fewer than
                // three characters remain from the first digit, as with "v1", the version is
                // empty.
                for (int i = 0; i < length; i++)
                {
                    if (char.IsDigit(splitVersion[i]))
                    {
                        splitVersion = splitVersion.Substring(i);

                        if (3 <= splitVersion.Length)
                        {
                            int splitVersionNum = 0;
                            string splitMajorText = splitVersion.Substring(0, 1);
                            if (true == char.IsDigit(splitMajorText[0]))
                            {
                                splitVersionNum = Convert.ToInt32(splitMajorText);
                            }
                            string splitMinorText = splitVersion.Substring(1);
                            splitMinorText = RemoveCharExceptForNumeric(splitMinorText);
                            if (2 < splitMinorText.Length)
                                splitMinorText = splitMinorText.Substring(0, 2);
                            // The s specifier has no effect on a string argument, so the minor
                            // digits are inserted as they are.
                            splitVersion = string.Format("{0:d}.{1:s}", splitVersionNum, splitMinorText);
                            splitVersion = splitVersion.Replace("..", ".");
                            isFound = true;
                        }
                        break;  // Verの配置場所は固定なので、見つかったらループから抜ける
                    }
                }
                if (false == isFound)
                {
                    splitVersion = string.Empty;
                }
            }

            // A folder file name has no known device kind, so the kind is invalid and the model
            // number is -1.
            result = new ResultCheckFirmwareFileName(eSaDeviceKinds.SADEVICE_INVALID, -1, splitVersion, splitString);

            return MakeDllRetCode(3000, 3000);
        }

        /// <summary>
        /// バージョンアップファイルのフォーマットが正しいかチェック(フォルダ)
        /// </summary>
        /// <param name="result">ファイル名から取得したバージョンを保持する型</param>
        /// <returns>実行結果</returns>
        public virtual int CheckValidFormatVersionUpFolder_Multi(ref ResultCheckFirmwareFileName result)
        {
            // The name is made upper case first, so every letter test below and the returned parts
            // are upper case. At least three characters are needed, which also makes indexes 1 and
            // 2 safe to read in the V branch.
            string firmwareFileName = Path.GetFileName(m_versionUpFileName);
            firmwareFileName = firmwareFileName.ToUpper();
            if (3 > firmwareFileName.Length)
            {
                return MakeDllRetCode(3004, 3013);
            }

            int majorNumber = 0;
            char separator = '\0';
            string version = null;
            string minorVersion = null;
            string[] versionParts = null;


            // バージョンで始まっているパターン VER0P0
            if ('V' == firmwareFileName[0])
            {
                if ('E' == firmwareFileName[1])
                {
                    if ('R' == firmwareFileName[2])
                    {
                        version = firmwareFileName.Substring(3, firmwareFileName.Length - 3);
                    }
                    else
                    {
                        return MakeDllRetCode(3004, 3013);
                    }
                }
                else
                {
                    version = firmwareFileName.Substring(1, firmwareFileName.Length - 1);
                }
            }
            else
            {
                //バージョンを検索
                var versionIndex = firmwareFileName.IndexOf("_V");
                if (versionIndex == (-1))
                {
                    return MakeDllRetCode(3004, 3013);
                }
                else
                {
                    version = firmwareFileName.Substring(versionIndex + 2, firmwareFileName.Length - (versionIndex + 2));
                }
            }

            if ((0 < version.Length))
            {
                int len = version.Length;
                // The first character outside '0' to '9' becomes the separator: "1P0" splits at
                // 'P' into "1" and "0", and "1.00.IMG" splits at '.' into "1", "00" and "IMG", of
                // which only the first two are used. An all-digit version keeps the separator
                // '\0', gives one part and returns 3013, as does an empty version.
                for (int i = 0; i < len; i++)
                {
                    // 最初に現れた数字以外の文字を区切り文字とする
                    if (version[i] < '0' || version[i] > '9')
                    {
                        separator = version[i];
                        break;  //for文から抜けます
                    }
                }
                versionParts = version.Split(separator);
                if (versionParts.Length < 2)
                {
                    return MakeDllRetCode(3004, 3013);
                }
            }
            else
            {
                return MakeDllRetCode(3004, 3013);
            }

            // メジャー部を数値化
            var major = versionParts[0];
            // versionParts[0] holds only the digits before the separator, so it is either empty,
            // leaving majorNumber at 0 as in "A1", or converted as a whole.
            if (false == string.IsNullOrEmpty(major))
            {
                var len = major.Length;
                for (int i = 0; i < len; i++)
                {
                    if (char.IsDigit(major[i]))
                    {
                        major = major.Substring(i);
                        if (1 <= major.Length)
                        {
                            majorNumber = Convert.ToInt32(RemoveCharExceptForNumeric(major));
                            break;
                        }
                    }
                }
            }

            // The minor keeps at most its first two digits; an empty minor, as in "1..2", leaves
            // minorVersion null and the version ends in a bare dot, "1.".
            var minor = versionParts[1];
            if (false == string.IsNullOrEmpty(minor))
            {
                minorVersion = RemoveCharExceptForNumeric(minor);
                if (minorVersion.Length > 2)
                {
                    minorVersion = minorVersion.Substring(0, 2);
                }
            }
            version = string.Format("{0:d}.{1:s}", majorNumber, minorVersion);
            version = version.Replace("..", ".");

            // Unlike the plain folder check, the parts stored here are the version pieces, not the
            // name split on '_'.
            result = new ResultCheckFirmwareFileName(eSaDeviceKinds.SADEVICE_INVALID, -1, version, versionParts);

            return MakeDllRetCode(3000, 3000);
        }

        /// <summary>
        /// バージョンアップ可能な増設デバイスかどうか
        /// </summary>
        /// <param name="deviceType">デバイスの種類</param>
        /// <param name="modelNo">機種</param>
        /// <param name="versionSystem">システムのバージョン</param>
        /// <returns>エラーコード</returns>
        public virtual int CanVersionUpExtendUnit(eSaDeviceKinds deviceType, int modelNo, string versionSystem)
        {
            // 機種がHD400またはHD450の場合はHD300扱い
            if (((int)ModelRecorder.HD450 == modelNo) || ((int)ModelRecorder.HD400 == modelNo))
            {
                modelNo = (int)ModelRecorder.HD300;
            }

            // Only recorder devices are judged; any other kind, or a recorder model outside the
            // ND300 and HD300 families after the mapping above, returns detail 3031.
            if (eSaDeviceKinds.SADEVICE_RECORDER == deviceType)
            {
                int versionLimit_Major = 0;
                int versionLimit_Minor = 0;

                // システムバージョンの基準値
                if (((int)ModelRecorder.ND300 == modelNo) || ((int)ModelRecorder.ND100 == modelNo))
                {
                    SplitVersion(ND300SystemVersionCanVersionUpExtendUnit, ref versionLimit_Major, ref versionLimit_Minor);
                }
                else if (((int)ModelRecorder.HD300 == modelNo) || ((int)ModelRecorder.HD350 == modelNo)
                    || ((int)ModelRecorder.HD250 == modelNo) || ((int)ModelRecorder.HD310 == modelNo)
                    || ((int)ModelRecorder.HD200 == modelNo))
                {
                    SplitVersion(HD300SystemVersionCanVersionUpExtendUnit, ref versionLimit_Major, ref versionLimit_Minor);
                }
                else
                {
                    return MakeDllRetCode(3006, 3031);
                }

                int major = 0;
                int minor = 0;
                // Both versions go through SplitVersion, so the minors are compared as two digits:
                // against the HD300 minimum of 3.35, "3.30" fails with 3032, while "3.4" reads as
                // minor 40 and passes.
                SplitVersion(versionSystem, ref major, ref minor);

                // 基準値より古ければERROR
                if ((versionLimit_Major > major) || ((versionLimit_Major == major) && (versionLimit_Minor > minor)))
                {
                    return MakeDllRetCode(3006, 3032);
                }

                return MakeDllRetCode(3000, 3000);
            }

            return MakeDllRetCode(3006, 3031);
        }

        /// <summary>
        /// バージョンアップ可能な増設デバイスかどうか
        /// </summary>
        /// <param name="systemVersionUpFileName">システムのバージョンアップファイル名</param>
        /// <returns>エラーコード</returns>
        public virtual int CanVersionUpExtendUnit(string systemVersionUpFileName)
        {
            // Checks the path, confirms the archive opens, then reads its system version through
            // one VersionUpFile for each listed model in turn, so that instance expands the
            // archive once and reuses it.
            int i = 0;
            int dllRetCode;
            string versionSystem = null;

            if (true == string.IsNullOrEmpty(systemVersionUpFileName))
            {
                return MakeDllRetCode(3006, 3002);
            }

            if (false == File.Exists(systemVersionUpFileName))
            {
                return MakeDllRetCode(3006, 3019);
            }

            // This decompression only tests whether the archive opens; the instance it creates is
            // thrown away, and GetVersion below reads systemVersionUpFileName through its own
            // VersionUpFile.
            dllRetCode = new GZipFileControl().Decompress(systemVersionUpFileName);
            if (false == FileCtrl.IsSuccess(dllRetCode))
            {
                return MakeDllRetCode(3006, FileCtrl.GetDllErrDetail(dllRetCode));
            }

            versionSystem = string.Empty;
            VersionUpFile systemFile = new VersionUpFile(systemVersionUpFileName);

            ModelRecorder[] srcModels = new ModelRecorder[]
            {
                ModelRecorder.ND300, ModelRecorder.ND100,
                ModelRecorder.HD300, ModelRecorder.HD350,
                ModelRecorder.HD250, ModelRecorder.HD310,
                ModelRecorder.HD200
            };
            ModelRecorder searchModel = ModelRecorder.INVALID;
            // Every model is tried and each success overwrites both versionSystem and searchModel,
            // so the last readable entry decides: an archive with hd300ver.txt ends on HD200, one
            // with only nd300ver.txt ends on ND100. A version file without a line break throws
            // from GetVersion and is not caught here.
            for (i = 0; i < srcModels.Length; i++)
            {
                dllRetCode = systemFile.GetVersion(VersionUpFileType.System, srcModels[i], ref versionSystem);
                if (true == IsSuccess(dllRetCode))
                {
                    searchModel = srcModels[i];
                }
            }

            if (ModelRecorder.INVALID != searchModel)
            {
                // Any refusal from the model check, including the 3032 result for an old version,
                // is reported as 3031.
                dllRetCode = CanVersionUpExtendUnit(eSaDeviceKinds.SADEVICE_RECORDER, (int)searchModel, versionSystem);
                if (false == IsSuccess(dllRetCode))
                {
                    return MakeDllRetCode(3006, 3031);
                }
                return MakeDllRetCode(3000, 3000);
            }

            return MakeDllRetCode(3006, 3031);
        }


        /// <summary>
        /// 成功か
        /// </summary>
        /// <param name="ret">関数の戻り値</param>
        /// <returns>成功：true  失敗：false</returns>
        public virtual bool IsSuccess(int ret)
        {
            // GetVersion(int) and the per-model checks in CanVersionUpExtendUnit(string) call this
            // virtual method, while the other GetVersion overloads call FileCtrl.IsSuccess
            // directly.
            return FileCtrl.IsSuccess(ret);
        }

        /// <summary>
        /// 下位アプリケーションから戻された戻りコードよりクラス部を取り出す。
        /// </summary>
        /// <param name="nRetCode">戻りコード</param>
        /// <returns>クラス部。</returns>
        public virtual int GetDllErrClass(int nRetCode)
        {
            return FileCtrl.GetDllErrClass(nRetCode);
        }

        /// <summary>
        /// 下位アプリケーションから戻された戻りコードより詳細部を取り出す。
        /// </summary>
        /// <param name="nRetCode">戻りコード</param>
        /// <returns>詳細部。</returns>
        public virtual int GetDllErrDetail(int nRetCode)
        {
            return FileCtrl.GetDllErrDetail(nRetCode);
        }


        /// <summary>
        /// バージョン文字列をメジャー部とマイナー部に分割
        /// ※ファイル名から取得した物のみ利用すること
        /// </summary>
        /// <param name="strVer">変換対象バージョン</param>
        /// <param name="strMajor">メジャー部</param>
        /// <param name="strMinor">マイナー部</param>
        public void SplitVersion(String strVer, ref String strMajor, ref String strMinor)
        {
            // Null or empty input leaves both outputs as they were passed in.
            if (false == String.IsNullOrEmpty(strVer))
            {
                string[] arrSplitVer;
                String minor;
                char[] delimiterChars = { '.' };   // 区切り文字を.と定義

                arrSplitVer = strVer.Split(delimiterChars);   // 分割
                // With no dot, the first character is the major and the rest the minor, so "335"
                // gives "3" and "35"; a single character gets the minor "00".
                if ((1 == arrSplitVer.Length))
                {
                    // メジャー部とマイナー部を同時に取得
                    if (1 < (arrSplitVer[0].Length))
                    {
                        strMajor = arrSplitVer[0].Substring(0, 1);
                        strMinor = arrSplitVer[0].Substring(1);
                    }
                    else
                    {
                        // メジャー部を数値化
                        strMajor = RemoveCharExceptForNumeric(arrSplitVer[0]);
                        // マイナー部は無いので"0"を設定
                        strMinor = "00";
                    }
                }
                else
                {
                    // With a dot, the major text is kept as it is, letters included, and parts
                    // after the second are ignored. The minor is brought to two characters: "5"
                    // becomes "50" and "350" becomes "35", while "*" and an empty minor stay
                    // unchanged. Example: "3.5.1" gives "3" and "50".
                    strMajor = arrSplitVer[0];
                    // マイナー部の切り捨ての制御
                    minor = arrSplitVer[1];
                    strMinor = minor;
                    if (null == minor)
                    {	// マイナー部が無ければ"0"を設定
                        strMinor = "0";
                    }
                    else if (1 == strMinor.Length)
                    {
                        if ('*' != strMinor[0])
                        {
                            strMinor = strMinor.Substring(0, 1) + "0";
                        }
                    }
                    else if (2 <= strMinor.Length)
                    {
                        strMinor = strMinor.Substring(0, 2);
                    }
                }
            }
        }

        /// <summary>
        /// バージョン文字列を数値化したメジャー部とマイナー部に分割
        /// ※ファイル名から取得した物のみ利用すること
        /// </summary>
        /// <param name="strVer">変換対象バージョン</param>
        /// <param name="nMajor">メジャー部</param>
        /// <param name="nMinor">マイナー部</param>
        public void SplitVersion(String strVer, ref int nMajor, ref int nMinor)
        {
            // Splits with the string overload, then converts the digits of each part; a part with
            // no digits stays 0, and empty input gives 0 and 0. Example: "4.50" gives 4 and 50.
            String strMajor;
            String strMinor;
            String numMajor;
            String numMinor;

            strMajor = null;
            strMajor = string.Empty;
            strMinor = string.Empty;

            // バージョンを分割
            SplitVersion(strVer, ref strMajor, ref strMinor);

            // 初期化
            nMinor = 0;
            nMajor = 0;

            // メジャー部を数値化
            numMajor = RemoveCharExceptForNumeric(strMajor);
            if (0 < numMajor.Length)
            {
                nMajor = Convert.ToInt32(numMajor);
            }

            // マイナー部を数値化
            numMinor = RemoveCharExceptForNumeric(strMinor);
            if (0 < numMinor.Length)
            {
                int min = Convert.ToInt32(numMinor);
                nMinor = min;

                // 安全対策として、マイナーバージョンの2文字目の文字が数値以外の場合、
                // 強制的に9を代入する（EX:"1.a"=> "1.9"）
                if ((min < 10) && (2 <= strMinor.Length))
                {
                    // 0: ~ 9: までが有効範囲なのでそれ以下は補正対象
                    if (true == char.IsDigit(strMinor[0]) && !char.IsDigit(strMinor[1]))
                    {
                        nMinor = Convert.ToInt32(strMinor[0] + "9");
                    }
                }
            }
        }

        /// <summary>
        /// バージョンアップファイル名からバージョン文字列をメジャー部とマイナー部に分割
        /// ※増設デバイスのファイルのみ利用すること
        /// </summary>
        /// <param name="strVer">変換対象バージョン</param>
        /// <param name="strMajor">メジャー部</param>
        /// <param name="strMinor">マイナー部</param>
        public void SplitVersionMno(String strVer, ref String strMajor, ref String strMinor)
        {
            string[] arrSplitVer;
            string arrSplitVer1;
            string arrSplitVer2;
            string arrSplitVer3;
            char[] delimiterChars = { '.' };   // 区切り文字を.と定義

            if (false == String.IsNullOrEmpty(strVer))
            {
                arrSplitVer = strVer.Split(delimiterChars);   // 分割
                if ((1 == arrSplitVer.Length))
                {
                    // メジャー部とマイナー部を同時に取得
                    if (1 < (arrSplitVer[0].Length))
                    {
                        strMajor = arrSplitVer[0].Substring(0, 1);
                        strMinor = arrSplitVer[0].Substring(1);
                    }
                    else
                    {
                        // メジャー部を数値化
                        strMajor = RemoveCharExceptForNumeric(arrSplitVer[0]);
                        // マイナー部は無いので"0"を設定
                        strMinor = "00";
                    }
                }
                else
                {
                    // ワイルドカード対応
                    arrSplitVer[0] = arrSplitVer[0].Replace('*', '9');
                    // メジャー部を数値化
                    strMajor = RemoveCharExceptForNumeric(arrSplitVer[0]);
                    arrSplitVer1 = arrSplitVer[1];
                    strMinor = arrSplitVer1;
                    arrSplitVer2 = arrSplitVer1 + ((2 < arrSplitVer.Length) ? arrSplitVer[2] : null);
                    strMinor = arrSplitVer2;
                    arrSplitVer3 = arrSplitVer2 + ((3 < arrSplitVer.Length) ? arrSplitVer[3] : null);
                    strMinor = arrSplitVer3;
                    if (null == arrSplitVer3)
                    {	// マイナー部が無ければ"0"を設定
                        strMinor = "0";
                    }

                }
            }
        }

        /// <summary>
        /// バージョンアップファイル名からバージョン文字列を数値化したメジャー部とマイナー部に分割
        /// </summary>
        /// <param name="strVer">変換対象バージョン</param>
        /// <param name="nMajor">メジャー部</param>
        /// <param name="nMinor">マイナー部</param>
        public void SplitVersionMno(String strVer, ref int nMajor, ref int nMinor)
        {
            // Same conversion as SplitVersion(string, ref int, ref int) but over SplitVersionMno's
            // output, so "1.5" gives minor 5 here rather than 50, and "1.02.3" gives 1 and 23.
            String strMajor;
            String strMinor;
            String numMajor;
            String numMinor;

            strMajor = null;
            strMajor = string.Empty;
            strMinor = string.Empty;

            // バージョンを分割
            SplitVersionMno(strVer, ref strMajor, ref strMinor);

            // 初期化
            nMinor = 0;
            nMajor = 0;

            // メジャー部を数値化
            numMajor = RemoveCharExceptForNumeric(strMajor);
            if (0 < numMajor.Length)
            {
                nMajor = Convert.ToInt32(numMajor);
            }

            // マイナー部を数値化
            numMinor = RemoveCharExceptForNumeric(strMinor);
            if (0 < numMinor.Length)
            {
                int min = Convert.ToInt32(numMinor);
                nMinor = min;

                // 安全対策として、マイナーバージョンの2文字目の文字が数値以外の場合、
                // 強制的に9を代入する（EX:"1.a"=> "1.9"）
                if ((min < 10) && (2 <= strMinor.Length))
                {
                    // 0: ~ 9: までが有効範囲なのでそれ以下は補正対象
                    if (true == char.IsDigit(strMinor[0]) && !char.IsDigit(strMinor[1]))
                    {
                        nMinor = Convert.ToInt32(strMinor[0] + "9");
                    }
                }
            }
        }


        #endregion

        #region ////////// 保護メソッド //////////

        /// <summary>
        /// バージョンアップファイルのフォーマットが正しいかチェック
        /// </summary>
        /// <param name="result">ファイル名から取得したバージョンを保持する型</param>
        /// <returns>実行結果</returns>
        protected virtual int CheckValidFormatVersionUpFileSystem(ref ResultCheckFirmwareFileName result)
        {
            String[] arrSplitFilename = null;
            String splitVersion;
            int length;
            int versionIndex;
            int deviceKind = (-1);
            int modelNo = (-1);

            // 拡張子チェック
            string extends = Path.GetExtension(m_versionUpFileName);
            // Only .img, .tgz and .bin are accepted, compared without regard to case; anything
            // else returns 3012 before the name is parsed.
            if (0 != string.Compare(extends, ".img", true, System.Globalization.CultureInfo.CurrentCulture)
                && 0 != string.Compare(extends, ".tgz", true, System.Globalization.CultureInfo.CurrentCulture)
                && 0 != string.Compare(extends, ".bin", true, System.Globalization.CultureInfo.CurrentCulture))
            {
                return MakeDllRetCode(3004, 3012);
            }

            string firmwareFileName = Path.GetFileName(m_versionUpFileName);    // E-F500_v1.00(2011-09-14).img
            char[] splitChars = { '_' };
            arrSplitFilename = firmwareFileName.Split(splitChars);
            if (1 > arrSplitFilename.Length)
            {
                return MakeDllRetCode(3004, 3013);
            }

            deviceKind = (int)eSaDeviceKinds.SADEVICE_INVALID;
            modelNo = (-1);

            // マルチモデル用ファイル名（MULTI/PTZを含む）の場合は、機種名部分を結合する
            if (3 == arrSplitFilename.Length)
            {
                if((true == Regex.IsMatch(arrSplitFilename[1], "MULTI")) 
                   || (true == Regex.IsMatch(arrSplitFilename[1], "PTZ")))
                {
                    // ファイル名の2つめを結合してシフトする
                    arrSplitFilename[0] += "_" + arrSplitFilename[1];
                    arrSplitFilename[1] = arrSplitFilename[2];
                    Array.Resize<string>(ref arrSplitFilename, 2);
                }
            }

            string model = arrSplitFilename[0];
            // The first part is tried as a model name, then converted with
            // DeviceInfoBasic.GetModelNameByFirmware and tried again; if both fail, the result is
            // 3015.
            if (false == DeviceInfoBasic.ChangeModelNo(model, ref deviceKind, ref modelNo))
            {
                string modelFromFirmware = DeviceInfoBasic.GetModelNameByFirmware(model);
                if (false == DeviceInfoBasic.ChangeModelNo(modelFromFirmware, ref deviceKind, ref modelNo))
                {
                    return MakeDllRetCode(3004, 3015);
                }
            }

            splitVersion = string.Empty;

            // Recorder and camera names carry the version in the second part, cut at '(' once the
            // extension is removed; with only one part the version stays empty and the call still
            // succeeds.
            if (((int)eSaDeviceKinds.SADEVICE_RECORDER == deviceKind) || ((int)eSaDeviceKinds.SADEVICE_CAMERA == deviceKind))
            {
                // 拡張子を除いたVerの部分を抜き出す
                if (1 < arrSplitFilename.Length)
                {
                    splitVersion = Path.GetFileNameWithoutExtension(arrSplitFilename[1]);    // v1.00(2011-09-14)
                    splitVersion = splitVersion.Split('(')[0];          // v1.00
                }
            }
            else if ((int)eSaDeviceKinds.SADEVICE_DV == deviceKind)
            {
                // 増設デバイスのファイル判定
                if (0 < arrSplitFilename.Length)
                {
                    // マルチモデル用ファイル名は末尾の"M"以降を除外する
                    string fileName = Path.GetFileName(m_versionUpFileName);
                    // Extension unit names are read from the whole name instead: the extension is
                    // removed, everything from the last M or m is cut off, and the version starts
                    // at the last N or n. Example: "xyzN150M1" becomes "xyzN150" and then "N150".
                    // Without an N the version stays empty.
                    fileName = fileName.Replace(Path.GetExtension(fileName), "");
                    int matchIndex;
                    matchIndex = fileName.LastIndexOf("M", StringComparison.CurrentCultureIgnoreCase);
                    if (0 <= matchIndex)
                    {
                        fileName = fileName.Substring(0, matchIndex);
                    }
                    versionIndex = fileName.LastIndexOf("N", StringComparison.CurrentCultureIgnoreCase);
                    // Index値0も許可
                    if (0 <= versionIndex)
                    {
                        splitVersion = fileName.Substring(versionIndex);
                    }
                }
            }
            else
            {
                return MakeDllRetCode(3004, 3015);
            }

            if (false == string.IsNullOrEmpty(splitVersion))
            {
                bool isFound = false;
                length = splitVersion.Length;
                // From the first digit, the first character becomes the major and the rest is kept
                // as it is after an inserted dot; Replace folds the double dot this makes when the
                // rest already starts with one. "1.00" gives "1..00" and then "1.00", and "150"
                // gives "1.50". If fewer than three characters remain, the version is empty.
                for (int i = 0; i < length; i++)
                {
                    if (char.IsDigit(splitVersion[i]))
                    {
                        splitVersion = splitVersion.Substring(i);
                        if (3 <= splitVersion.Length)
                        {
                            int splitVersionNum = 0;
                            string splitMajorText = splitVersion.Substring(0, 1);
                            if (true == char.IsDigit(splitMajorText[0]))
                            {
                                splitVersionNum = Convert.ToInt32(splitMajorText);
                            }
                            string splitMinorText = splitVersion.Substring(1);
                            splitVersion = string.Format("{0:d}.{1:s}", splitVersionNum, splitMinorText);
                            splitVersion = splitVersion.Replace("..", ".");
                            isFound = true;
                        }
                        break;  // Verの配置場所は固定なので、見つかったらループから抜ける
                    }
                }
                if (false == isFound)
                {
                    splitVersion = string.Empty;
                }
            }

            result = new ResultCheckFirmwareFileName((eSaDeviceKinds)deviceKind, modelNo, splitVersion, arrSplitFilename);

            return MakeDllRetCode(3000, 3000);
        }

        /// <summary>
        /// OSのバージョンアップファイルのフォーマットが正しいかチェック
        /// </summary>
        /// <param name="result">ファイル名から取得したバージョンを保持する型</param>
        /// <returns>実行結果</returns>
        protected virtual int CheckValidFormatVersionUpFileForOS(ref ResultCheckFirmwareFileName result)
        {
            String[] arrSplitFilename = null;

            // 拡張子チェック
            string extends = Path.GetExtension(m_versionUpFileName);
            // OS files must end in .tgz; the name is only split on '_', and the result carries an
            // empty version.
            if (0 != string.Compare(extends, ".tgz", true, System.Globalization.CultureInfo.CurrentCulture))
            {
                return MakeDllRetCode(3004, 3012);
            }

            string firmwareFileName = Path.GetFileName(m_versionUpFileName);    // qnx_2012-01-23_(filesystem.tgz)
            char[] splitChars = { '_' };
            arrSplitFilename = firmwareFileName.Split(splitChars);
            if (1 > arrSplitFilename.Length)
            {
                return MakeDllRetCode(3004, 3013);
            }

            result = new ResultCheckFirmwareFileName(eSaDeviceKinds.SADEVICE_INVALID, -1, string.Empty, arrSplitFilename);

            return MakeDllRetCode(3000, 3000);
        }

        /// <summary>
        /// 増設デバイスのバージョンアップファイルのフォーマットが正しいかチェック
        /// </summary>
        /// <param name="result">ファイル名から取得したバージョンを保持する型</param>
        /// <returns>実行結果</returns>
        protected virtual int CheckValidFormatVersionUpFileForExtend(ref ResultCheckFirmwareFileName result)
        {
            int pos, len;
            string targetValue;
            String[] arrSplitFilename = null;

            // ファイル名チェック
            Regex r = new Regex("^[mdus][a-zA-Z0-9]+\\.img$", RegexOptions.IgnoreCase);
            if (false == r.IsMatch(Path.GetFileName(m_versionUpFileName)))
            {
                return MakeDllRetCode(3004, 3013);
            }

            string firmwareFileName = Path.GetFileName(m_versionUpFileName);    // E-F500_v1.00(2011-09-14).img
            char[] splitChars = { '_' };
            arrSplitFilename = firmwareFileName.Split(splitChars);
            if (1 > arrSplitFilename.Length)
            {
                return MakeDllRetCode(3004, 3013);
            }

            // The text "mdus" must also appear, and the version is what lies between it and the
            // next dot. Example: "mdus150.img" gives "150", which SplitVersion turns into "1" and
            // "50", stored as "1.50". An empty middle, as in "mdus.img", leaves both parts empty
            // and the version ".".
            targetValue = "mdus";
            pos = firmwareFileName.IndexOf(targetValue, StringComparison.CurrentCultureIgnoreCase);
            if (0 > pos)
            {
                return MakeDllRetCode(3004, 3013);
            }
            pos = targetValue.Length + pos;
            len = firmwareFileName.IndexOf(".", pos, StringComparison.CurrentCultureIgnoreCase);
            if (0 > len)
            {
                return MakeDllRetCode(3004, 3013);
            }
            targetValue = firmwareFileName.Substring(pos, len - pos);

            {
                string strMajor = string.Empty;
                string strMinor = string.Empty;
                SplitVersion(targetValue, ref strMajor, ref strMinor);
                targetValue = string.Format("{0}.{1}", strMajor, strMinor);
            }

            result = new ResultCheckFirmwareFileName(eSaDeviceKinds.SADEVICE_INVALID, -1, targetValue, arrSplitFilename);

            return MakeDllRetCode(3000, 3000);
        }

        /// <summary>
        /// リソースの解放
        /// </summary>
        /// <param name="disposing">
        /// trueの場合はマネージリソースとアンマネージリソースを解放<br/>
        /// falseの場合はアンマネージリソースのみ解放
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
        }

		#endregion

		#region ////////// IDisposable メンバ //////////

        /// <summary>
		/// リソースを解放する
		/// </summary>
		public void Dispose()
		{
			// Dispose(bool) releases nothing in this class, so here the call's only effect is
			// suppressing finalization; a subclass override of Dispose(bool) receives it with
			// true.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}


}
