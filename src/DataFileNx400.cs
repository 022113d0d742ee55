/*
 * Supplies the low-level routines shared by the setup binary readers and writers. WriteBinary
 * complements every byte of the buffer in place and then hands it to the inherited writer.
 * SETUP_SumValue builds a 16-bit checksum by feeding blocks of at most 32768 bytes to
 * SETUP_getCksumBad, then folds the carries and complements the result. CheckSizeBin accepts a
 * length only when it equals the GetFileSizeNx4 value of the concrete class. LoadBinNx here
 * reports success without reading anything, and the CSV loader and CSV validator are left to
 * subclasses.
 */
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// クライアントソフト NX 400（V1.7.0、V1.8.0、V1.9.0、V1.10.0）ファイル処理クラスベース
    /// </summary>
    public abstract partial class DataFileNx400 : DataFileCtrlNx
    {
        #region Protected メンバ変数

        /// <summary>
        /// Propertyデータ格納領域
        /// </summary>
        protected List<RecStructData> m_fRecPropNx4;

        #endregion

        #region Protected メソッド

        /// <summary>
        /// binファイルに書き込みを行う
        /// </summary>
        /// <param name="binFileName">書込むbinファイルのフルパスを設定</param>
        /// <param name="buf">データのポインタを設定</param>
        /// <param name="bufLen">データの長さを設定</param>
        /// <returns>（リザルトコード）</returns>
        protected override unsafe int WriteBinary(string binFileName, byte* buf, int bufLen)
        {
            // The caller's buffer is changed in place, so after this returns it holds complemented
            // bytes (0x3C becomes 0xC3). When bufLen is zero or negative, nothing is inverted but
            // the base writer is still called.
            int i = 0;

            if (0 < bufLen)
            {
                do
                {
                    *(buf + i) = (byte)~(*(buf + i)); //反転
                    ++i;
                } while (i < bufLen);
            }

            // The base writer receives the inverted bytes from the same buffer, and nothing here
            // restores the original values.
            return base.WriteBinary(binFileName, buf, bufLen);
        }

        /// <summary>
        /// binファイル内のデータを物理メモリに読み込んで、PropertyにSetする
        /// </summary>
        /// <param name="pDat">データのポインタを設定</param>
        /// <param name="nFileSize">データの長さを設定</param>
        /// <param name="propRec">SETUP_PARAM_NXデータの格納先</param>
        /// <returns>（リザルトコード）</returns>
        protected virtual unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // Returns success without touching pDat or propRec, so an override that calls base
            // first starts from a no-op.
            return ResultCode.C3000_NON;
        }

        /// <summary>
        /// binファイル内のデータを物理メモリに読み込んで、BashPropertyにSetする
        /// </summary>
        /// <param name="pDat">データのポインタを設定</param>
        /// <param name="nFileSize">データの長さを設定</param>
        /// <param name="recProp">BaseＰropertyデータの格納先</param>
        /// <param name="model">ファイルのデータから取った機種情報が格納される</param>
        /// <returns>（リザルトコード）</returns>
        protected abstract unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model);

        /// <summary>
        /// 整数のビットを反転させる
        /// </summary>
        /// <param name="nValue">反転される値</param>
        /// <returns>反転後の値</returns>
        protected int ReverseBits(int nValue)
        {
            // This complements every bit rather than reversing their order: 0x0000FFFF becomes
            // 0xFFFF0000, which is -65536 as an int.
            return ~nValue;
        }

        /// <summary>
        /// 整数のビットを反転させる
        /// </summary>
        /// <param name="dwValue">反転される値</param>
        /// <returns>反転後の値</returns>
        protected uint ReverseBits(uint dwValue)
        {
            // This is the same complement on the unsigned width. SETUP_SumValue uses this
            // overload, and its ushort cast keeps only the low 16 bits of the result.
            return ~dwValue;
        }

        /// <summary>
        /// sum値を算出する
        /// </summary>
        /// <param name="dataPtr">データのポインタを設定</param>
        /// <param name="uiDataSize">データサイズを設定</param>
        /// <returns>（算出値）</returns>
        protected unsafe virtual ushort SETUP_SumValue(byte* dataPtr, uint uiDataSize)
        {
            // Running total of the per-block results. For the 479840-byte main area summed by the
            // save routines, 15 block results are added here.
            uint uiPartialSum = 0;
            uint uiStep;
            uint uiOffset = 0;

            // サム値計算
            if (uiDataSize != 0)
            {
                // Splits the data into blocks of at most 0x8000 bytes: 479840 bytes gives 14 full
                // blocks plus one of 21088. A zero size skips the loop, the total stays 0, and the
                // returned value is ~0 truncated to 0xFFFF.
                do
                {
                    uint uiTmpBuf = 0;
                    if (uiDataSize <= 0x8000)                                     // 32KB以下か？
                    {
                        uiTmpBuf = uiDataSize;
                    }
                    else
                    {
                        uiTmpBuf = 0x8000;        // 32KB設定
                    }

                    // サム計算
                    uiStep = uiTmpBuf;
                    // Each block result from SETUP_getCksumBad is already complemented, so the
                    // total is a sum of complemented block sums, not of raw words.
                    uiPartialSum = SETUP_getCksumBad(dataPtr + uiOffset, uiStep) + uiPartialSum;

                    // サイズ設定
                    uiDataSize = uiDataSize - uiStep;
                    // Offsets advance by 0x8000, an even number, so every block starts with the
                    // same odd or even address parity as dataPtr.
                    uiOffset = uiStep + uiOffset;

                } while (uiDataSize != 0);
            }

            // bit反転計算
            uiPartialSum = (uiPartialSum >> 16) + (uiPartialSum & 0xffff);
            // The first fold leaves at most 0x1FFFE. This step adds the remaining carry to the
            // whole value, and the ushort cast on return drops the upper bits: 0x1FFFE becomes
            // 0x1FFFF, its low half 0xFFFF complements to 0x0000.
            uiPartialSum = (uiPartialSum >> 16) + (uiPartialSum);

            return ((ushort)(ReverseBits(uiPartialSum)));
        }

        /// <summary>
        /// データをアライメントに合わせてサム計算をする
        /// </summary>
        /// <param name="data">アライメントチェックを行いたいデータを設定</param>
        /// <param name="nbytes">データの長さを設定</param>
        /// <returns>（チェック結果）</returns>
        protected unsafe ushort SETUP_getCksumBad(void* data, uint nbytes)
        {
            // Collects the odd-address lead byte, any leftover single word and the trailing byte.
            // Words are read as native-endian ushort values.
            uint result = 0;

            // アライメント調整
            uint i;
            byte* wordPtr = (byte*)data;

            // When data starts on an odd address, its first byte counts as the high byte of a word
            // (0x12 adds 0x1200). The rest is read from the next, even address, so the ushort
            // reads below are aligned.
            if ((((int)data) & 1) != 0)                                     // データ位置が奇数か？
            {
                result = (uint)((*(byte*)data) << 8);                      // 先頭を中途8ビットとして計算
                wordPtr = ((byte*)data + 1);                               // アライメント調整
                nbytes = nbytes - 1;
            }

            // ワードサイズで先
            uint nwords = nbytes >> 1;

            uint evenSum = 0;
            uint oddSum = 0;
            i = 0;

            // The loop adds two words per pass into separate totals while i < nwords - 1. With 10
            // words it covers words 0 to 9 in five passes and ends with i = 10. With 5 words it
            // covers 0 to 3 and leaves word 4 for the step below. With fewer than two words it is
            // skipped and i stays 0.
            if (2 <= nwords)
            {
                uint endi = nwords - 1;                             // -2～偶数でチェックさせるための条件

                do
                {
                    evenSum = *(((ushort*)wordPtr) + i) + evenSum;                // 短 = 16ビット計算
                    oddSum = *(((ushort*)wordPtr) + i + 1) + oddSum;

                    i = i + 2;

                } while (i < endi);     // 2回処理
            }

            // 奇数のとき
            if (i < nwords)
            {
                // Adds the one word the paired loop could not take. When nwords is 1, this is the
                // only word read.
                result = *(((ushort*)wordPtr) + i) + result;
            }

            // The three uint totals are unfolded word sums. Combining them here lets the two folds
            // below reduce everything to 16 bits.
            result = oddSum + evenSum + result;      // サム計算

            // 奇数の時の最後
            if ((nbytes & 1) != 0)
            {
                // 位置 - バイト（-1）
                result = *(wordPtr + nbytes - 1) + result;
            }

            // チェックサム値はbit反転されている
            result = (result >> 16) + (result & 0xffff);
            // A trailing odd byte has been added as a low byte. The two folds bring the total into
            // 16 bits before the complement, so the caller receives a complemented block sum.
            return ((ushort)~(((result) >> 16) + (result & 0xffff)));
        }

        /// <summary>
        /// ファイルのサイズを計算して、機種を取得する
        /// </summary>
        /// <param name="len"></param>
        /// <param name="model">機種情報（ref引数）</param>
        /// <returns>ファイルサイズ</returns>
        protected virtual ushort CheckSizeBinNx4(int len, ref string model)
        {
            // Only a length of exactly 301916 is recognised. Any other length leaves model as
            // passed in and returns ushort.MaxValue as the unmatched marker.
            ushort sfVal = ushort.MaxValue;

            if (301916 == len)
            {
                sfVal = 65526;
                model = "NX400";
            }

            return sfVal;
        }

        /// <summary>
        /// ファイルのバージョンを計算して、エラーを出力する
        /// </summary>
        /// <param name="len"></param>
        /// <returns>機種のエラー処理の結果
        /// </returns>
        protected override int CheckSizeBin(int len)
        {
            // GetFileSizeNx4 is overridden per revision, so the accepted length follows the
            // instance: 479888 for the 1.1 class, 479976 for 1.2 and 480120 for 1.3.
            int result;

            // The size must match the revision's GetFileSizeNx4 exactly. There is no tolerance, and
            // there is no fallback to older revisions here.
            if (GetFileSizeNx4() == len)
            {
                result = ResultCode.C3000_NON;
            }
            else
            {
                result = ResultCode.C3022_BINSIZ;
            }

            return result;
        }

        /// <summary>
        /// ファイルのバージョンを計算して、エラーを出力する
        /// </summary>
        /// <param name="pFileBuf">ファイルデータのポインタを設定</param>
        /// <param name="dwFileLen">ファイルデータの長さを設定</param>
        /// <returns>（リザルトコード）</returns>
        protected abstract unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen);

        #endregion
    }
}
