/*
 * Adds a 4096-byte block at offset 121224, the end of the DataFileNx30v22x layout, with its 16-bit
 * sum at 125320. It also adds one byte in each of 32 records of 76 bytes, plus a single byte at
 * 114715 in the older area. The block is a 32 by 32 grid of 4-byte cells, and each cell uses its
 * first two bytes as a pair of flags. Loading converts each pair to a code 0, 1 or 2 in property
 * 1009 and saving converts it back, while 1008 and 1010 carry the per-record bytes and the single
 * byte. The CSV path exports the raw flag bytes. Version 0xFDF1 and size 125324 identify this
 * layout; other values go down the base chain.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx30v23x : DataFileNx30v22x
    {
        public unsafe DataFileNx30v23x()
        {
        }

        #region バイナリ設定用
        /// <summary>
        /// バイナリ読み込み処理
        /// </summary>
        /// <param name="pDat">データ領域</param>
        /// <param name="nFileSize">ファイルサイズ</param>
        /// <param name="propRec">プロパティレコード</param>
        /// <returns>処理結果</returns>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int ret = base.LoadBinNx(pDat, nFileSize, propRec);
            if (3000 != ret)
            {
                return ret;
            }

            // The sum covers the whole grid, 32 x 32 x 4 = 4096 bytes. The bytes at 114715 and at
            // 114791 + 76*i lie outside it.
            ushort Cs = SETUP_SumValue((byte*)((nint)pDat + 121224), 4096);
            if (Cs != *((ushort*)((nint)pDat + 125320)))
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 74, Cs, *(ushort*)((nint)pDat + 125320)));
                return 3023;
            }

            int i = 0;
            // Entry i is the byte at 114716 + 75 + 76*i: entry 0 is at 114791 and entry 31 at
            // 117147.
            void* p = (void*)((nint)pDat + 114716 + 75);
            do
            {
                propRec.SetValue(1008, i, (int)*(byte*)p);
                i++;
                p = (void*)((nint)p + 76);
            } while (i < 32);

            i = 0;
            // p starts one byte into the grid, so p2 - 1 is a cell's first flag and p2 its second.
            // Cell (i, k) starts at 121224 + 128*i + 4*k; for example, (1, 2) is at 121360.
            p = (void*)((nint)pDat + 121224 + 1);
            do
            {
                int k = 0;
                void* p2 = p;
                do
                {
                    // First flag 1 with second flag 1 gives 0. First flag 1 with any other second
                    // flag gives 1. A first flag other than 1 gives 2, whatever the second holds.
                    // Bytes 2 and 3 of each cell are never read.
                    if (1 == *(byte*)((nint)p2 - 1))
                    {
                        if (1 == *(byte*)((nint)p2 - 0))
                        {
                            propRec.SetValue(1009, i, k, 0);
                        }
                        else
                        {
                            propRec.SetValue(1009, i, k, 1);
                        }
                    }
                    else
                    {
                        propRec.SetValue(1009, i, k, 2);
                    }
                    k++;
                    p2 = (void*)((nint)p2 + 4);
                } while (k < 32);
                i++;
                // After 32 cells p2 has moved 128 bytes, which is exactly the start of the next
                // row.
                p = p2;
            } while (i < 32);

            // Index 0 is the only slot used for 1010. Its byte sits one before the 114716 base of
            // the 1008 records.
            propRec.SetValue(1010, 0, (int)*(byte*)((nint)pDat + 114715));

            return 3000;
        }

        /// <summary>
        /// バイナリ保存処理
        /// </summary>
        /// <param name="pDat">バイナリ領域</param>
        /// <param name="nFileSize">バイナリサイズ</param>
        /// <param name="propRec">共通プロパティレコード</param>
        /// <returns>処理結果</returns>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int ret = base.SaveBinNx(pDat, nFileSize, propRec);
            if (3000 != ret)
            {
                return ret;
            }

            *(int*)pDat = -411113602; // 0xE77EE77E
            int nLoop = 0;
            // Writes the low 8 bits of each 1008 value into the same 76-byte stride that LoadBinNx
            // reads.
            void* p = (void*)((nint)pDat + 114716 + 75);
            do
            {
                int nVal = 0;
                propRec.GetValue(1008, nLoop, ref nVal);
                *(sbyte*)p = (sbyte)nVal;
                nLoop++;
                p = (void*)((nint)p + 76);
            } while (nLoop < 32);

            nLoop = 0;
            p = (void*)((nint)pDat + 121224 + 1);
            do
            {
                int AddUsr = 0;
                int k = 0;
                void* p2 = p;
                do
                {
                    // This is the inverse of the load mapping: 0 writes (1, 1), 1 writes (1, 0),
                    // and any other value writes (0, 0). A pair loaded as (1, 5) reads as 1 and is
                    // saved back as (1, 0).
                    propRec.GetValue(1009, nLoop, k, ref AddUsr);
                    if (0 == AddUsr)
                    {
                        *(sbyte*)((nint)p2 - 1) = (sbyte)1;
                        *(sbyte*)((nint)p2 - 0) = (sbyte)1;
                    }
                    else if (1 == AddUsr)
                    {
                        *(sbyte*)((nint)p2 - 1) = (sbyte)1;
                        *(sbyte*)((nint)p2 - 0) = (sbyte)0;
                    }
                    else
                    {
                        *(sbyte*)((nint)p2 - 1) = (sbyte)0;
                        *(sbyte*)((nint)p2 - 0) = (sbyte)0;
                    }

                    k++;
                    p2 = (void*)((nint)p2 + 4);
                } while (k < 32);
                nLoop++;
                p = p2;
            } while (nLoop < 32);

            int Admin = 0;
            // The single value is stored back at 114715 as one signed byte.
            propRec.GetValue(1010, 0, ref Admin);
            *(sbyte*)((nint)pDat + 114715) = (sbyte)Admin;

            *((ushort*)((nint)pDat + 125320)) = SETUP_SumValue((byte*)((nint)pDat + 121224), 4096);

            *((ushort*)((nint)pDat + 119448)) = SETUP_SumValue((byte*)pDat, 119448);

            // The grid's sum at 125320 is recomputed first. Then comes the sum over the first
            // 119448 bytes, stored at 119448, which covers the marker at offset 0, the 1008 bytes
            // and the byte at 114715 written above.
            return 3000;
        }

        #endregion

        #region Csv設定用
        /// <summary>
        /// csvデータ読み込み処理
        /// </summary>
        /// <param name="pDat">Setupバイナリ</param>
        /// <param name="nFileSize">バイナリサイズ</param>
        /// <param name="recProp">読み取ったcsvデータを納めるリスト</param>
        /// <param name="model">モデルコード</param>
        /// <returns>成功時：3000 エラー時：エラーコード</returns>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            string str = null;

            int ret = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (3000 != ret)
            {
                return ret;
            }
            // Exported only for files stamped 0xFDF1 or lower; 0xFDF2 and 0xFDF3 files have no
            // grid.
            if (0xFDF1 >= *(ushort*)((nint)pDat + 4))
            {
                RecProperties renPropRec = new RecPropertiesNx3V23x();

                renPropRec.InitFuncs(true);
                str = null;
                ushort Cs = SETUP_SumValue((byte*)((nint)pDat + 121224), 4096);
                if (Cs != *((ushort*)((nint)pDat + 125320)))
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 468, Cs, *(ushort*)((nint)pDat + 125320)));
                    return 3023;
                }

                for (int lop = 0; 32 > lop; lop++)
                {
                    // Each record's mode byte is translated through the RecPropertiesNx3V23x
                    // record. A nonzero GetString result gives an empty cell.
                    if (0 != renPropRec.GetString(1008, *(byte*)((nint)pDat + (76 * lop) + (75 + 114716)), ref str))
                    {
                        str = string.Empty;
                    }
                    RecStructData tmp = new RecStructData("pBinDat->sUserSetup.sAddUsr[" + lop + "].bCamParMode", str, 6010016, 6070001, 6070121, -1, lop, -1, 1);
                    recProp.Add(tmp);
                    (tmp as IDisposable)?.Dispose();
                }

                for (int lop = 0; 32 > lop; lop++)
                {
                    for (int lop2 = 0; 32 > lop2; lop2++)
                    {
                        // Unlike LoadBinNx, the CSV rows carry the two raw flag bytes of each cell
                        // as decimal text, not the 0/1/2 code. For cell (lop, lop2) they are at
                        // 121224 + 128*lop + 4*lop2 and the byte after it.
                        str = (*(byte*)((nint)pDat + (4 * lop2) + lop * 32 * 4 + 121224)).ToString();
						RecStructData tmp = new RecStructData("pBinDat->sCamPartition.sUsr[" + lop + "].sCam[" + lop2 + "].bDisp", str, 6070121, 6070123, 6070126, -1, lop, lop2, 1, 1);
                        recProp.Add(tmp);
                        (tmp as IDisposable)?.Dispose();

                        str = (*(byte*)((nint)pDat + (4 * lop2) + lop * 32 * 4 + 121225)).ToString();
						tmp = new RecStructData("pBinDat->sCamPartition.sUsr[" + lop + "].sCam[" + lop2 + "].bCtrl", str, 6070121, 6070123, 6060078, -1, lop, lop2, 1, 1);
                        recProp.Add(tmp);
                        (tmp as IDisposable)?.Dispose();
                    }
                }

                // The single byte at 114715 is exported under index 0 and translated in the same
                // way as the per-record bytes.
                if (0 != renPropRec.GetString(1010, *(byte*)((nint)pDat + 114715), ref str))
				{
					str = string.Empty;
				}
				RecStructData tmp2 = new RecStructData("pBinDat->sUserSetup.sAddAdmin[" + 0 + "].bCamParMode", str, 6010016, 6070002, 6070121, -1, 0, -1, 1);
				recProp.Add(tmp2);
				(tmp2 as IDisposable)?.Dispose();
			}
            return 3000;
        }
        #endregion

        /// <summary>
        /// バイナリ用テスト処理
        /// </summary>
        /// <param name="pFileBuf">設定データ</param>
        /// <param name="dwFileLen">設定データサイズ</param>
        /// <returns>処理結果</returns>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // The version word at offset 4 is checked before the length; the first failure is
            // logged and returned.
            int ret = CheckVerBin(*(ushort*)((nint)pFileBuf + 4));
            if (3000 != ret)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 264, *(ushort*)((nint)pFileBuf + 4)));
                return ret;
            };

            ret = CheckSizeBin(dwFileLen);
            if (3000 != ret)
            {
                AppLog.WriteOld("Size Error!:" + (object)272);
                return ret;
            }
            return 3000;
        }

        /// <summary>
        /// ソフトウェアバージョンを取得
        /// </summary>
        /// <returns>ソフトウェアバージョン</returns>
        protected override ushort GetSoftwareVersion()
        {
            return 0xFDF1;
        }

        /// <summary>
        /// バイナリファイルのサイズを取得
        /// </summary>
        /// <returns>バイナリファイルのサイズ(byte)</returns>
        protected override int GetFileSizeNx4()
        {
            // 125320 plus two sum bytes plus two further bytes.
            return 125324;
        }

        /// <summary>
        /// バージョンを設定
        /// </summary>
        /// <param name="pDat">バイナリ領域</param>
        /// <returns>処理結果</returns>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            // For 0xFDF1 the word at offset 6 is 0xF1 + 0xFD = 241 + 253 = 494.
            ushort vs = GetSoftwareVersion();
            *((ushort*)((nint)pDat + 4)) = vs;
            *((short*)((nint)pDat + 6)) = (short)((vs & 0xFF) + (vs >> 8));
            return 3000;
        }

        /// <summary>
        /// バイナリ用テスト処理
        /// </summary>
        /// <param name="pFileBuf">設定データ</param>
        /// <param name="dwFileLen">設定データサイズ</param>
        /// <returns>処理結果</returns>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // Byte 8 must be 17. Files stamped 0xFDF1 or higher go through the chained version and
            // size checks; lower stamps return 3000 unchecked.
            if (17 != (*(byte*)((nint)pFileBuf + 8) & 0xff)) { return 3014; }

            ushort testVer = *(ushort*)((nint)pFileBuf + 4);
            if ((int)(GetSoftwareVersion()) <= (int)testVer)
            {
                int ret = CheckVerBinAll(testVer);
                if (3000 != ret)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 305, *(ushort*)((nint)pFileBuf + 4)));
                    return ret;
                };

                ret = CheckSizeBinAll(dwFileLen);
                if (3000 != ret)
                {
                    AppLog.WriteOld("Size Error!:" + (object)313);
                    return ret;
                }
            }
            return 3000;
        }

        /// <summary>
        /// Accepts 0xFDF1 and defers other versions to DataFileNx30v22x, which tries 0xFDF2 before
        /// going further down.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (0xFDF1 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return 3000;
        }

        protected override int CheckSizeBinAll(int len)
        {
            // 125324 is accepted here; other lengths are tried against 121224 and then the older
            // sizes in the base classes.
            if (125324 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return 3000;
        }

    }
}
