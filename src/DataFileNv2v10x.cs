/*
 * Accepts only the Ver.100 NV setup binary. The version field at offset 4, passed through Endian,
 * must equal SETUP_V10_MENTE_VER, and the length must equal SETUP_V10_BIN_SIZE. LoadBin and
 * SaveBin are overridden to return SUCCESS without reading or writing anything. Its CheckVerBin
 * and CheckSizeBin are the end of the chain that DataFileNv2V12x and DataFileNv2V13x fall back to.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NV-V010用の読み込みクラス(Ver.100)
    /// </summary>
    public class DataFileNv2V10x : DataFileNv200
    {
        public DataFileNv2V10x()
        {
        }

        #region オーバーライド関数
        /// <summary>
        /// バイナリファイルの読み込み(オーバーライド：dl-100専用)
        /// </summary>
        protected override int LoadBin(string fileName, RecProperties propRec)
        {
            // Returns SUCCESS without opening fileName or changing propRec.
            return SUCCESS;
        }

        /// <summary>
        /// バイナリファイルの保存(オーバーライド：dl-100専用)
        /// </summary>
        protected override int SaveBin(RecProperties PropRec, string strFileName)
        {
            return SUCCESS;
        }

        /// <summary>
        /// ファイルサイズ、バージョンフィールド(0x0004)のチェック
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // A ushort pointer plus 2 is byte offset 4. The version is checked before the length,
            // and the first error code is returned.
            int nRet = CheckVerBin(Endian(*((ushort*)pFileBuf + 2)));
            if (SUCCESS != nRet) return nRet;

            nRet = CheckSizeBin(dwFileLen);
            if (SUCCESS != nRet) return nRet;

            return SUCCESS;
        }
        #endregion

        #region バイナリー処理関連

        /// <summary>
        /// ファイルのバージョンを対象物のVersionで判定してチェック
        /// </summary>
        protected override int CheckVerBin(ushort fileVersion)
        {
            int nRet;
            if (fileVersion != SETUP_V10_MENTE_VER)
            {
                nRet = E_SETUP_FILE_OLD;
            }
            else
            {
                nRet = SUCCESS; ;
            }

            return nRet;
        }
        /// <summary>
        /// ファイルのサイズを対象物のVersionで判定してチェック
        /// </summary>
        protected override int CheckSizeBin(int len)
        {
            int nRet;
            if (SETUP_V10_BIN_SIZE == len)
            {
                nRet = SUCCESS;
            }
            else
            {
                nRet = E_SETUP_FILE_INVALIDLENGTH;
            }
            return nRet;
        }        
        #endregion
    }
}
