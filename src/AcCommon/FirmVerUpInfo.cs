using System;

namespace Lorvolin.Bus.AdminConsole.AcCommon
{
    /// <summary>
    /// バージョンアップファイル情報
    /// </summary>
    public class FirmVerUpInfo
    {
        /// <summary>バージョン（数値）</summary>
        public double m_dVersion;

        /// <summary>更新日時（ファイルの最終書き込み日時）</summary>
        public DateTime m_update;

        /// <summary>ファイルのフルパス</summary>
        public string m_strFilePath;

        /// <summary>ファームウェア名</summary>
        public string m_strFirmwareName;
    }
}
