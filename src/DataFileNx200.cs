/*
 * Abstract base for these binary setup files. It inverts every byte before writing, computes the
 * 16-bit folded, complemented sums that subclasses store and verify, and compares file length with
 * the runtime class's GetFileSizeNx4. SETUP_SumValue splits a range into chunks of at most 0x8000
 * bytes and adds SETUP_getCksumBad's result for each chunk.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public abstract unsafe class DataFileNx200 : DataFileCtrlNx
    {
        // v4での独自仕様
        protected List<RecStructData> m_fRecPropNx4;    // CSVを解析して得られる各アイテムの情報

        #region abstractMethods

        /// <summary>
        /// v4で独自に対応が必要なアイテムについて登録。併せてその他アイテムも登録。
        /// </summary>
        /// <param name="pDat">CSVファイル読み込み用バッファーのポインタ</param>
        /// <param name="nFileSize">CSVファイル読み込み用バッファーのサイズ</param>
        /// <param name="recProp">登録先のリスト</param>
        protected abstract int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model);

        /// <summary>
        /// v4独自仕様に対応したファイルであるかを判定
        /// </summary>
        /// <param name="pFileBuf">読み込んだファイルのバッファーのポインタ</param>
        /// <param name="dwFileLen">読み込んだファイルのサイズ</param>
        protected abstract int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen);

        #endregion


        #region Constructor

        public DataFileNx200() : base() { }

        #endregion
        #region ProtectedMethods

        /// <summary>
        /// Inverts the caller's buffer in place before the base write, so buf holds inverted bytes
        /// afterwards; a bufLen of zero or less inverts nothing.
        /// </summary>
        protected override int WriteBinary(string binFileName, byte *buf, int bufLen)
        {
            
            int index = 0;
            if (0 < bufLen)
            {
                do
                {
                    *(sbyte*)(buf + index) = (sbyte)~*(buf + index);
                    ++index;
                } while (index < bufLen);
            }
           return base.WriteBinary(binFileName, buf, bufLen);
        }
        
        /// <summary>
        /// v4で独自に対応が必要なアイテムの読み込みを行う
        /// </summary>
        /// <param name="pDat">バッファー</param>
        /// <param name="nFileSize">バッファーサイズ</param>
        /// <param name="propRec">各アイテムを一斉に管理するオブジェクト</param>
        /// <returns></returns>
        protected virtual int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            return RC.OK;
        }

        /// <summary>
        /// Both overloads return the bitwise complement, and applying one twice gives back the
        /// input.
        /// </summary>
        protected int ReverseBits(int nValue)
        {
            return ~nValue;
        }
        protected uint ReverseBits(uint dwValue)
        {
            return ~dwValue;
        }

        /// <summary>
        /// データチェックサムを計算します
        /// チェックサムは全行の足し算チェックです。（繰り上がり分はキャリーします）
        /// </summary>
        /// <param name="dataPtr">データの場所を示すポインタ</param>
        /// <param name="uiDataSize">データサイズ</param>
        /// <returns>足し算チェック</returns>
        protected virtual ushort SETUP_SumValue(byte* dataPtr, uint uiDataSize)
        {
            uint checksum = 0;
            uint adrInc = 0;
            if (uiDataSize != 0)
            {
                //繰り返し
                uint datasize;
                do
                {
                    // A 0x8000-byte chunk holds 0x4000 words whose sum stays below 0x40000000, so
                    // chunk accumulators cannot overflow. For example, 0x193b8 bytes split into
                    // three 0x8000 chunks plus one of 0x13b8.
                    if (uiDataSize > 0x8000) datasize = (uint)0x8000;
                    else datasize = uiDataSize;
                    checksum += SETUP_getCksumBad(&dataPtr[adrInc], datasize);

                    uiDataSize -= datasize;
                    adrInc += datasize;

                }
                while (uiDataSize != 0);
            }
            // Folds carries twice and then complements; an empty range leaves checksum 0 and
            // returns 0xFFFF.
            checksum = (checksum >> 16) + (checksum & 0xFFff);
            return (ushort)~unchecked((checksum >> 16) + checksum);
        }
        /// <summary>
        /// 指定範囲の足し算チェックを計算します
        /// </summary>
        protected unsafe ushort SETUP_getCksumBad(void *data, uint nbytes)
        {
            byte* tmpAddr;
            uint sumtemp;
            uint limit;
            uint sigma, sigma2;
            uint count;

            tmpAddr = (byte*)data;
            sumtemp = 0;
            // At an odd address the first byte counts as a word's high byte, and words are read
            // from the next, even address.
            if (((long)data & 1) != 0)
            {
                sumtemp = (uint)(*((byte*)data) << 8);
                tmpAddr = (byte*)data + 1;
                --nbytes;
            }
            sigma2 = 0;
            sigma = 0;
            count = 0;
            limit = nbytes >> 1;
            // Two accumulators take words in pairs. With 8 bytes, limit is 4: the loop adds words
            // 0–1, then 2–3, and stops at count 4.
            if (limit >= 2)
            {
                uint loopLimit = limit - 1;
                do
                {
                    sigma = *((ushort*)tmpAddr + count) + sigma;
                    sigma2 = *((ushort*)tmpAddr + count + 1) + sigma2;
                    count += 2;
                } while (count < loopLimit);
            }
            // Adds one leftover word. With 10 bytes, the loop stops at count 4 and word 4 is added
            // here; with 2 or 3 bytes the loop is skipped and word 0 is added.
            if (count < limit)
            {
                sumtemp = *((ushort*)tmpAddr + count) + sumtemp;
            }
            sumtemp = sigma2 + sigma + sumtemp;
            // An odd trailing byte is added as a low byte.
            if ((nbytes & 0x1) != 0)
            {
                sumtemp = (tmpAddr[nbytes - 1]) + sumtemp;
            }
            sumtemp = (sumtemp >> 16) + (sumtemp & 0xFFff);
            return (ushort)~unchecked((sumtemp >> 16) + (sumtemp & 0xFFff));
        }

        /// <summary>
        /// ファイルサイズを返す
        /// </summary>
        /// <param name="len">ファイル長</param>
        /// <returns>ファイルサイズがNX200ならnSize</returns>
        protected virtual ushort CheckSizeBinNx4(int len, ref string model)
        {
            // Only length 0x1D29C is recognised: it returns 0xFEF6 and sets model to "NX200". Any
            // other length returns 0xFFF5 and leaves model unchanged.
            ushort ret = 0xFFF5;
            if(0x1D29C == len)
            {
                ret = 0xFEF6;
                model = "NX200";
            }

            return ret;
        }
        /// <summary>
        /// GetFileSizeNx4 is virtual, so the expected length is the runtime subclass's: 0x1A4E4 for
        /// a 56x object, 0x1a4d8 for a 41x object.
        /// </summary>
        protected override int CheckSizeBin(int len)
        {
            int rc;
            if (GetFileSizeNx4() == len)
            {
                rc = RC.OK;
            }
            else
            {
                rc = (int)RC.ERROR_FILE_SIZE;
            }
            return rc;
        }

        #endregion
    }
}
