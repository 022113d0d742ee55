/*
 * Extends the binary setup file checks of DataFileNd4V41x by one accepted version value and one
 * accepted file length. ValidSetupFileBin runs CheckVerBin on the Endian-converted 16-bit value at
 * byte offset 4, then CheckSizeBin on the buffer length, stopping at the first result other than
 * 0xbb8 (3000, success). Through base calls each check falls back to DataFileNd4V41x and from
 * there further up, so values accepted there and above stay accepted.
 */
using System.Runtime.CompilerServices;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// バージョンアップ用データファイルクラス
    /// </summary>
    public class DataFileNd4V43x : DataFileNd4V41x
    {
        /// <summary>
        /// 設定ファイルのチェック（バイナリファイル専用）
        /// </summary>
        /// <param name="pFileBuf">設定ファイルバッファのポインタ</param>
        /// <param name="dwFileLen">設定ファイルのサイズ</param>
        /// <returns>処理結果</returns>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // At least six bytes must be readable here; a failed version check skips the length
            // check.
            int ret = this.CheckVerBin(this.Endian(*((ushort*)(pFileBuf + 4))));
            if (0xbb8 != ret)
            {
                return ret;
            }

            ret = this.CheckSizeBin(dwFileLen);
            return (ret == 0xbb8) ? 0xbb8 : ret;
        }

        /// <summary>
        /// 設定しているバージョン番号が正しいかチェック
        /// </summary>
        /// <param name="fileVersion">ファイルバージョン</param>
        /// <returns>ファイルバージョンが正しければ<br/>
        /// 録画データ転送で許可されたバージョンならの場合は <b>3000</b> 他は <b>3000以外</b>
        /// </returns>
        protected override int CheckVerBin(ushort fileVersion)
        {
            if (0xfff6 == fileVersion)
            {
                return 0xbb8;
            }
            // base reaches DataFileNd4V41x, which tests its own value before asking its base, so
            // every class in the chain is tried; any failure ends as 0xbd0.
            return ((base.CheckVerBin(fileVersion) != 0xbb8) ? 0xbd0 : 0xbb8);
        }

        /// <summary>
        /// 設定しているバージョン設定ファイルのサイズが正しいかどうか
        /// </summary>
        /// <param name="len">ファイルサイズ</param>
        /// <returns>取り込めるサイズならの場合は <b>3000</b> 他は <b>3000以外</b>
        /// </returns>
        protected override int CheckSizeBin(int len)
        {
            if (0x17e34 == len)
            {
                return 0xbb8;
            }
            // The length is not tied to the version, so an accepted length from any class in the
            // chain passes with any accepted version.
            return ((base.CheckSizeBin(len) != 0xbb8) ? 0xbce : 0xbb8);
        }

        /// <summary>
        /// バージョン規格を返す
        /// </summary>
        /// <returns>バージョン規格</returns>
        protected override uint GetSoftwareVersion()
        {
            return 0x33303030;
        }
    }
}
