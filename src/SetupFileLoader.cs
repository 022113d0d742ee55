namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU EHL V10x ファイルクラス
    /// レイアウト・サイズ・チェックサムは EU EHL V10x と同じ。バージョン（0xF9FF）と機器コード（0x16～0x19）が違う。
    /// </summary>
    public class SetupFileLoader : DataFileEuEHLv10x
    {
        /// <summary>NU V10x のバージョン（EU V10x 0xF8FF に対する NU の 0xF9xx 系、V13x 0xF9FD の前）</summary>
        private const ushort SETUP_V10_NU_VER = 0xF9FF;

        /// <summary>
        /// ソフトウェアバージョン取得
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return SETUP_V10_NU_VER;
        }

        /// <summary>
        /// CSVファイルバージョン確認：オフセット8の機器コードが 0x16～0x19 であること
        /// このバージョン以前（値が以上）のファイルはバージョンとサイズも確認する。
        /// </summary>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            if ((pFileBuf[8] < 0x16) || (0x19 < pFileBuf[8]))
            {
                return E_SETUP_FILE_TYPE;
            }
            ushort wVer = *((ushort*)(pFileBuf + 4));
            if (GetSoftwareVersion() > wVer)
            {
                return SUCCESS;
            }
            int nRet = CheckVerBinAll(wVer);
            return (SUCCESS != nRet) ? nRet : CheckSizeBinAll(dwFileLen);
        }

        /// <summary>
        /// Setupデータバージョン内容の比較：NU V10x のバージョンのみ（サイズは EU V10x と同じ 122900）
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            return (SETUP_V10_NU_VER == fileVersion) ? SUCCESS : (int)EzException.ERR_EXCEPT_VALID_BIN_VER2;
        }
    }
}
