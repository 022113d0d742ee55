namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NX ADL 設定ファイル処理の結果コード
    /// </summary>
    public static class ResultCode
    {
        /// <summary>正常終了</summary>
        public const int C3000_NON = 3000;
        /// <summary>設定ファイルの種別（機器コード）が違う</summary>
        public const int C3014_SETTYPE = 3014;
        /// <summary>チェックサムが違う</summary>
        public const int C3023_CHECK = 3023;
    }
}
