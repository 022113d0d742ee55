/*
 * Base for setup-file readers and writers. The public methods forward to protected virtuals that a
 * subclass overrides for its file layout, and the defaults reject everything with ERR_UNKNOWN or
 * the version and size exception codes. Validation reads the whole file into memory, pins it, and
 * passes a pointer to ValidSetupFileBin. The remaining members are shared helpers for whole-file
 * reads and writes, fixed-length UTF-8 fields and byte swapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// 設定ファイル入出力の基底クラス
    /// 公開メソッド（検証・読込・保存・CSV出力）から各設定ファイルクラスの仮想メソッドを呼び出す。
    /// </summary>
    public class DataFileCtrl : FileCtrl
    {
        #region 定数

        /// <summary>正常終了</summary>
        public const int SUCCESS = 3000;
        /// <summary>設定ファイルの種別（機器コード）が違う</summary>
        public const int E_SETUP_FILE_TYPE = 3014;
        /// <summary>設定ファイルの値（チェックサム）が違う</summary>
        public const int E_SETUP_FILE_VALUE = 3023;
        /// <summary>NU V15x 設定ファイルのバージョン（NU V13x 0xF9FD、V14x 0xF9FC に続く）</summary>
        public const ushort SETUP_V15_MENTE_VER = 0xF9FB;

        #endregion

        #region 公開メソッド

        /// <summary>
        /// 設定ファイルがこのクラスで扱えるか検証する
        /// </summary>
        /// <param name="fileName">設定ファイル</param>
        /// <returns>正常時：3000　異常時：エラーコード</returns>
        public unsafe int ValidSetupFile(string fileName)
        {
            byte[] buf;
            // A failed read returns ReadSetupFile's code before the buffer, which is then null, is
            // pinned.
            int nRet = ReadSetupFile(fileName, out buf);
            if (SUCCESS != nRet)
            {
                return nRet;
            }
            // fixed pins buf so that the pointer stays valid while ValidSetupFileBin runs.
            fixed (byte* pBuf = buf)
            {
                return ValidSetupFileBin(pBuf, buf.Length);
            }
        }

        /// <summary>
        /// 設定ファイルを読み込む
        /// </summary>
        /// <param name="fileName">設定ファイル</param>
        /// <param name="propRec">読み込んだ値を格納するRec</param>
        /// <returns>正常時：3000　異常時：エラーコード</returns>
        public int LoadSetupFile(string fileName, RecProperties propRec)
        {
            return LoadBin(fileName, propRec);
        }

        /// <summary>
        /// 設定ファイルに保存する
        /// </summary>
        /// <param name="propRec">保存する値のRec</param>
        /// <param name="fileName">設定ファイル</param>
        /// <returns>正常時：3000　異常時：エラーコード</returns>
        public int SaveSetupFile(RecProperties propRec, string fileName)
        {
            return SaveBin(propRec, fileName);
        }

        /// <summary>
        /// 設定ファイルのCSV出力用の行を取得する
        /// </summary>
        /// <param name="fileName">設定ファイル</param>
        /// <param name="recProp">CSVの行（追加される）</param>
        /// <param name="model">機種名（"EU301"、"NU101" など）</param>
        /// <returns>正常時：3000　異常時：エラーコード</returns>
        public int LoadSetupFileCsv(string fileName, ref List<RecStructData> recProp, string model)
        {
            // The list is passed by ref so that an override can replace a null list with a new
            // one, as DataFileCtrlNuEHL does.
            return LoadBinCsv(fileName, ref recProp, model);
        }

        #endregion

        #region 仮想メソッド

        /// <summary>
        /// バイナリ読込み
        /// </summary>
        protected virtual int LoadBin(string fileName, RecProperties propRec)
        {
            return DFCRet.ERR_UNKNOWN;
        }

        /// <summary>
        /// バイナリ書込み
        /// </summary>
        protected virtual int SaveBin(RecProperties propRec, string fileName)
        {
            return DFCRet.ERR_UNKNOWN;
        }

        /// <summary>
        /// バイナリ読込み（CSV出力用）
        /// </summary>
        protected virtual int LoadBinCsv(string fileName, ref List<RecStructData> recProp, string model)
        {
            return DFCRet.ERR_UNKNOWN;
        }

        /// <summary>
        /// 設定ファイルの検証：オフセット4のバージョン、次にファイルサイズ
        /// </summary>
        protected virtual unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // The version is the 16-bit value at offset 4, read in native byte order. A version
            // mismatch returns before the size is checked.
            int nRet = CheckVerBin(*((ushort*)(pFileBuf + 4)));
            if (SUCCESS != nRet)
            {
                return nRet;
            }
            return CheckSizeBin(dwFileLen);
        }

        /// <summary>
        /// ファイルバージョンチェック（基底クラスはどのバージョンも扱わない）
        /// </summary>
        protected virtual int CheckVerBin(ushort fileVersion)
        {
            // A plain DataFileCtrl therefore fails validation for every file; subclasses override
            // both this check and the size check.
            return (int)EzException.ERR_EXCEPT_VALID_BIN_VER2;
        }

        /// <summary>
        /// ファイルサイズチェック（基底クラスはどのサイズも扱わない）
        /// </summary>
        protected virtual int CheckSizeBin(int len)
        {
            return (int)EzException.ERR_EXCEPT_VALID_BIN_SIZE2;
        }

        /// <summary>
        /// バッファをそのままファイルに書き込む
        /// </summary>
        protected virtual unsafe int WriteBinary(string fileName, byte* pBuf, int nSize)
        {
            // The data behind the pointer is copied into a managed array because
            // File.WriteAllBytes needs one. The file is created or overwritten as a whole.
            byte[] buf = new byte[nSize];
            System.Runtime.InteropServices.Marshal.Copy((IntPtr)pBuf, buf, 0, nSize);
            try
            {
                File.WriteAllBytes(fileName, buf);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Only IO and access errors are logged and turned into ERR_UNKNOWN; other
                // exceptions reach the caller.
                AppLog.WriteOld("Write Error!:" + ex.Message);
                return DFCRet.ERR_UNKNOWN;
            }
            return SUCCESS;
        }

        #endregion

        #region ユーティリティ

        /// <summary>
        /// 設定ファイルを読み込む（読めない場合 DFCRet.ERR_CANT_READ_FILE）
        /// </summary>
        protected int ReadSetupFile(string fileName, out byte[] buf)
        {
            buf = null;
            try
            {
                // A null path raises ArgumentNullException, which is an ArgumentException, so it
                // also yields ERR_CANT_READ_FILE with buf left null.
                buf = File.ReadAllBytes(fileName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                AppLog.WriteOld("Read Error!:" + ex.Message);
                return DFCRet.ERR_CANT_READ_FILE;
            }
            return SUCCESS;
        }

        /// <summary>
        /// 固定長領域のUTF-8文字列を取得する（最初の 0 まで、最大 maxBytes バイト）
        /// </summary>
        protected unsafe string GetStringUtf8(byte* pStr, int maxBytes)
        {
            int len = 0;
            // Scanning stops at the first zero byte or at maxBytes. For example, abc, a zero byte,
            // then xyz with maxBytes 8 gives abc, and abcd with maxBytes 4 gives abcd without any
            // terminator.
            while ((len < maxBytes) && (0 != pStr[len]))
            {
                len++;
            }
            return new string((sbyte*)pStr, 0, len, Encoding.UTF8);
        }

        /// <summary>
        /// UInt16 の上位と下位のバイトを入れ替える
        /// </summary>
        protected ushort Endian(ushort wValue)
        {
            // The cast cuts the int result back to 16 bits: 0x1234 becomes 0x123412 before the
            // cast and 0x3412 after.
            return (ushort)((wValue << 8) | (wValue >> 8));
        }

        #endregion
    }
}
