namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 設定ファイル処理の結果コード
    /// </summary>
    public enum EzException
    {
        /// <summary>正常終了</summary>
        ERR_SUCCESS = 3000,
        /// <summary>機器コードが違う</summary>
        ERR_EXCEPT_VALID_DEV_CODE = 3014,
        /// <summary>ファイルサイズが違う</summary>
        ERR_EXCEPT_VALID_BIN_SIZE2 = 3022,
        /// <summary>チェックサムが違う</summary>
        ERR_EXCEPT_CHECKSUM = 3023,
        /// <summary>ファイルバージョンが違う</summary>
        ERR_EXCEPT_VALID_BIN_VER2 = 3024,
    }

    /// <summary>
    /// 設定ファイル入出力の結果コード
    /// </summary>
    public static class DFCRet
    {
        /// <summary>正常終了</summary>
        public const int OK = 3000;
        /// <summary>CSVの種別（機器コード）が違う</summary>
        public const int ERR_CSV_TYPE = 3014;
        /// <summary>ファイルサイズが違う</summary>
        public const int ERR_FILE_SIZE = 3022;
        /// <summary>ファイルが読めない、または内容が壊れている</summary>
        public const int ERR_CANT_READ_FILE = 3023;
        /// <summary>このクラスでは扱えない</summary>
        public const int ERR_UNKNOWN = 3099;
    }

    /// <summary>
    /// EU 設定ファイルの機器コード（オフセット8）
    /// </summary>
    public enum SetupDevCode : byte
    {
        /// <summary>Internal-S占有SW</summary>
        RR_SOU_I = 26,
        /// <summary>Internal-S占有SW</summary>
        RR_SOU_I_2 = 27,
        /// <summary>Internal-S監視点テーブル</summary>
        SH_SOS_I = 28,
    }
}
