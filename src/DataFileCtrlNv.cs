/*
 * Declares what an NV setup-file reader adds to DataFileCtrl. A derived class must supply
 * MakeBinary, which copies raw binary data into a RecProperties record, and GetFileSizeNv, which
 * gives the expected binary file size.
 */
using System.Management;
using System.Data.Odbc;
using System.Windows.Forms;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Microsoft.Win32;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    ///  設定ファイル入出力クラスの定義
    /// </summary>
    public abstract class DataFileCtrlNv : DataFileCtrl
    {
        public DataFileCtrlNv()
        {
        }

        #region バイナリデータ⇒Recordプロパティ

        /// <summary>
        /// バイナリデータをRecordプロパティにコピー
        /// </summary>
        protected abstract unsafe int MakeBinary(void* pDat, int nFileSize, RecProperties propRec);

        #endregion

        #region バイナリー処理関連

        /// <summary>
        /// binファイルサイズ
        /// </summary>
        protected abstract int GetFileSizeNv();

        #endregion

    }
}
