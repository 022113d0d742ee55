/*
 * Checksum helper for setup files. The public method walks the buffer in fixed slices, SliceSum
 * reduces each slice to a complemented 16-bit sum, and Complement folds carries and inverts.
 */
using System;

namespace Lorvolin.Bus.AdminConsole.CommonUtil
{
    /// <summary>
    /// 設定ファイル共通処理
    /// </summary>
    public static class DataFile
    {
        /// <summary>
        /// SETUP 用チェックサム
        /// 32768 バイトごとに 16 ビット語の 1 の補数和をとり、その補数を足し合わせて補数にする。
        /// </summary>
        /// <param name="dataPtr">データ</param>
        /// <param name="uiDataSize">データサイズ</param>
        /// <returns>チェックサム（null の場合 0xFFFF）</returns>
        public static unsafe ushort SETUP_SumValue(byte* dataPtr, uint uiDataSize)
        {
            uint uiCkSum = 0;
            if (null == dataPtr)
            {
                return 0xFFFF;
            }
            // A zero size skips the loop and gives Complement(0) = 0xFFFF, the same value as a
            // null pointer.
            for (uint uiOffset = 0; uiOffset < uiDataSize; uiOffset += 32768u)
            {
                uiCkSum += SliceSum(dataPtr + uiOffset, Math.Min(uiDataSize - uiOffset, 32768u));
            }
            return Complement(uiCkSum);
        }

        /// <summary>
        /// 1 スライスの補数和（奇数アドレスから始まる場合、先頭バイトは上位側に足す）
        /// </summary>
        private static unsafe ushort SliceSum(byte* data, uint nbytes)
        {
            uint sum = 0;
            if (0 != ((long)data & 1))
            {
                sum = (uint)(*data) << 8;
                data++;
                nbytes--;
            }
            // Words are read in native byte order. On a little-endian machine, bytes 01 00 02 00
            // sum to 3, which Complement turns into 0xFFFC.
            for (uint ix = 0; (ix + 1) < nbytes; ix += 2)
            {
                sum += *((ushort*)(data + ix));
            }
            if (0 != (nbytes & 1))
            {
                sum += data[nbytes - 1];
            }
            return Complement(sum);
        }

        /// <summary>
        /// 桁上がりを下位 16 ビットに 2 回折り返してから補数をとる
        /// </summary>
        private static ushort Complement(uint sum)
        {
            // Two folds are needed because the first can carry again: 0xFFFFFFFF folds to 0x1FFFE,
            // the second fold gives 0xFFFF, and inverting gives 0x0000.
            sum = (sum >> 16) + (sum & 0xFFFF);
            return (ushort)~((sum >> 16) + (sum & 0xFFFF));
        }
    }
}
