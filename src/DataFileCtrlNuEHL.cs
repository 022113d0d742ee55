/*
 * Abstract base for EHL/ADL setup-file layouts that fixes the load, save and CSV flows and leaves
 * layout details to subclasses. A subclass supplies the version, file size, version stamp and CSV
 * check. It adds its own area to LoadBinNx, SaveBinNx and LoadBinCsvNx by calling base first, so
 * areas are handled from the lowest level up. A file loads only if its version and size both match
 * exactly.
 */
using System;
using System.Collections.Generic;

using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.CommonUtil;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// EHL/ADL 設定ファイルの基底クラス
    /// 読込み：ファイル読込み → ValidSetupFileBin → LoadBinNx
    /// 保存：既存ファイルの内容（無ければ GetFileSizeNx4() バイトの 0）→ SetupVerBin → SaveBinNx → WriteBinary
    /// CSV：ファイル読込み → ValidSetupFileBinCsv → LoadBinCsvNx
    /// </summary>
    public abstract class DataFileCtrlNuEHL : DataFileCtrl
    {
        /// <summary>正常終了</summary>
        protected const int OK_CODE = 3000;
        /// <summary>チェックサムエラー（ファイルが変更されている）</summary>
        protected const int ERR_FILE_CHANGE = 3023;
        /// <summary>機種（機器コード）が違う</summary>
        protected const int ERR_MODEL_CHANGE = 3014;

        #region ファイル処理

        /// <summary>
        /// 設定ファイルを読み込み、検証してから各レイアウトの読込みを行う
        /// </summary>
        protected override unsafe int LoadBin(string fileName, RecProperties propRec)
        {
            byte[] buf;
            int nRet = ReadSetupFile(fileName, out buf);
            // OK_CODE has the same value as SUCCESS, which ReadSetupFile returns, so this
            // comparison depends on the two staying equal.
            if (OK_CODE != nRet)
            {
                return nRet;
            }
            fixed (byte* pBuf = buf)
            {
                nRet = ValidSetupFileBin(pBuf, buf.Length);
                if (OK_CODE != nRet)
                {
                    return nRet;
                }
                // LoadBinNx runs only on a buffer whose version and size already matched, so
                // layouts can read fixed offsets up to GetFileSizeNx4().
                return LoadBinNx(pBuf, buf.Length, propRec);
            }
        }

        /// <summary>
        /// 既存ファイルの内容に Rec の値を書き込んで保存する
        /// 既存ファイルが無い場合は 0 で埋めた GetFileSizeNx4() バイトから作る。
        /// </summary>
        protected override unsafe int SaveBin(RecProperties propRec, string fileName)
        {
            byte[] buf = new byte[0];
            int nRet;
            // An existing file is read without validation, so its bytes become the starting point
            // even if the file has another version.
            if (System.IO.File.Exists(fileName))
            {
                nRet = ReadSetupFile(fileName, out buf);
                if (OK_CODE != nRet)
                {
                    return nRet;
                }
            }
            // Resizing truncates a longer file and zero-pads a shorter one. A 100-byte file with a
            // 4096-byte layout keeps bytes 0 to 99 and gets zeros after them. Areas that SaveBinNx
            // does not write keep these bytes.
            Array.Resize(ref buf, GetFileSizeNx4());
            fixed (byte* pBuf = buf)
            {
                // The version is stamped before SaveBinNx runs. Any failing step returns before
                // WriteBinary, so the file on disk stays unchanged.
                nRet = SetupVerBin(pBuf);
                if (OK_CODE != nRet)
                {
                    return nRet;
                }
                nRet = SaveBinNx(pBuf, buf.Length, propRec);
                if (OK_CODE != nRet)
                {
                    return nRet;
                }
                return WriteBinary(fileName, pBuf, buf.Length);
            }
        }

        /// <summary>
        /// 設定ファイルを読み込み、CSV用の検証をしてから各レイアウトのCSV行を追加する
        /// </summary>
        protected override unsafe int LoadBinCsv(string fileName, ref List<RecStructData> recProp, string model)
        {
            byte[] buf;
            int nRet = ReadSetupFile(fileName, out buf);
            if (OK_CODE != nRet)
            {
                return nRet;
            }
            // A null list is replaced through ref; an existing list keeps its rows, and new rows
            // are appended.
            if (null == recProp)
            {
                recProp = new List<RecStructData>();
            }
            fixed (byte* pBuf = buf)
            {
                // The CSV path uses ValidSetupFileBinCsv instead of ValidSetupFileBin, so version
                // and size are checked here only if the subclass's CSV check does so.
                nRet = ValidSetupFileBinCsv(pBuf, buf.Length);
                if (OK_CODE != nRet)
                {
                    return nRet;
                }
                return LoadBinCsvNx(pBuf, buf.Length, ref recProp, model);
            }
        }

        #endregion

        #region レイアウト（派生クラスで追加する）

        /// <summary>
        /// バイナリ読込み（各レベルは base を呼んでから自分の領域を読む）
        /// </summary>
        protected virtual unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            return OK_CODE;
        }

        /// <summary>
        /// バイナリ書込み（各レベルは base を呼んでから自分の領域を書く）
        /// </summary>
        protected virtual unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            return OK_CODE;
        }

        /// <summary>
        /// バイナリ読込み CSV用（各レベルは base を呼んでから自分の行を追加する）
        /// </summary>
        protected virtual unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            return OK_CODE;
        }

        /// <summary>このレイアウトのファイルバージョン</summary>
        protected abstract ushort GetSoftwareVersion();

        /// <summary>このレイアウトのファイルサイズ</summary>
        protected abstract int GetFileSizeNx4();

        /// <summary>バージョン（オフセット4）とそのバイト和（オフセット6）を書き込む</summary>
        protected abstract unsafe int SetupVerBin(void* pDat);

        /// <summary>CSV出力用の検証（オフセット8の機器コード）</summary>
        protected abstract unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen);

        #endregion

        #region チェック

        /// <summary>
        /// ファイルバージョンチェック：GetSoftwareVersion() と一致すること
        /// </summary>
        protected override int CheckVerBin(ushort fileVersion)
        {
            // Example: a layout reporting 0xF9FB accepts only files whose offset-4 value is
            // 0xF9FB.
            return (GetSoftwareVersion() == fileVersion) ? OK_CODE : (int)EzException.ERR_EXCEPT_VALID_BIN_VER2;
        }

        /// <summary>
        /// ファイルサイズチェック：GetFileSizeNx4() と一致すること
        /// </summary>
        protected override int CheckSizeBin(int len)
        {
            return (GetFileSizeNx4() == len) ? OK_CODE : (int)EzException.ERR_EXCEPT_VALID_BIN_SIZE2;
        }

        /// <summary>
        /// ファイルサイズから版を判定する（判定できない場合 ushort.MaxValue）
        /// </summary>
        protected virtual ushort CheckSizeBinNx4(int len, ref string model)
        {
            // The default recognizes no size, returns ushort.MaxValue and leaves model untouched.
            return ushort.MaxValue;
        }

        /// <summary>
        /// SETUP 用チェックサム
        /// </summary>
        protected virtual unsafe ushort SETUP_SumValue(byte* dataPtr, uint uiDataSize)
        {
            // Virtual so that a layout can substitute its own checksum; the default delegates to
            // DataFile.
            return DataFile.SETUP_SumValue(dataPtr, uiDataSize);
        }

        #endregion
    }
}
