/*
 * Adds a 320-byte block at offset 120900, the end of the DataFileNx30v20x layout, with its 16-bit
 * sum at 121220. It also adds one byte in each of 192 records of 376 bytes starting at offset 421
 * in the older area. The block holds 20 records of 16 bytes: a flag byte at the record start, then
 * three 4-byte addresses at record offsets 4, 8 and 12. After the base class has done its part,
 * loading and saving move these bytes to and from property records 1003 to 1007, and the CSV path
 * exports them as text rows. Version 0xFDF2 and size 121224 identify this layout; other values go
 * down the base chain.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
	public class DataFileNx30v22x : DataFileNx30v20x
	{
		public unsafe DataFileNx30v22x()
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

			// Only the new 320-byte block is summed here. The bytes at 421 + 376*i are not covered
			// by this sum.
			ushort Cs = SETUP_SumValue((byte*)((nint)pDat + 120900), 320);
			if (Cs != *((ushort*)((nint)pDat + 121220)))
			{
				AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, Cs, *(ushort*)((nint)pDat + 121220)));
				return 3023;
			}

			// Entry i is the byte at 421 + 376*i, with the stride written as 388 - 12: entry 1 is
			// at 797 and entry 191 at 72237.
			void* p = (void*)((nint)pDat + 421);
			int i = 0;
			do
			{
				propRec.SetValue(1003, i, (int)*(byte*)p);
				i++;
				p = (void*)((nint)p + 388 - 12);
			} while (i < 192);
			i = 0;

			// p points at each record's first address, four bytes past the record start, so the
			// flag is read at p - 4. Record 0 has its flag at 120900 and its first address at
			// 120904, and 20 records of 16 bytes end exactly at the sum at 121220.
			p = (void*)((nint)pDat + 120904);
			do
			{
				propRec.SetValue(1004, i, (int)*(byte*)((nint)p - 4));

				// Each address is copied in file order into its own newly allocated 4-byte array,
				// so 1005, 1006 and 1007 are given separate buffers.
				byte[] ip = new byte[4];
				
				int b = 0;
				void* p2 = (void*)((nint)p + 0);
				do
				{
					ip[b] = *(byte*)p2;
					b++;
					p2 = (void*)((nint)p2 + 1);
				} while (b < 4);
				propRec.SetValue(1005, i, ip);

				ip = new byte[4];
				b = 0;
				p2 = (void*)((nint)p + 4);
				do
				{
					ip[b] = *(byte*)p2;
					b++;
					p2 = (void*)((nint)p2 + 1);
				} while (b < 4);
				propRec.SetValue(1006, i, ip);

				ip = new byte[4];
				b = 0;
				p2 = (void*)((nint)p + 8);
				do
				{
					ip[b] = *(byte*)p2;
					b++;
					p2 = (void*)((nint)p2 + 1);
				} while (b < 4);
				propRec.SetValue(1007, i, ip);
				i++;
				p = (void*)((nint)p + 16);

			} while (i < 20);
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
			int nLoop = 0;

			*(int*)pDat = -411113602; // 0xE77EE77E
			// Writes the low 8 bits of each 1003 value back into the same 376-byte stride that
			// LoadBinNx reads.
			void* p = (void*)((nint)pDat + 421);
			do
			{
				int nVal = 0;
				propRec.GetValue(1003, nLoop, ref nVal);
				*(sbyte*)p = (sbyte)nVal;
				nLoop++;
				p = (void*)((nint)p + 388 - 12);
			} while (nLoop < 192);

			nLoop = 0;
			p = (void*)((nint)pDat + 120904);
			do
			{
				int nVal = 0;
				// The flag goes back to p - 4 as one signed byte. The three addresses follow as
				// exactly four bytes each at p, p + 4 and p + 8, mirroring the load layout.
				propRec.GetValue(1004, nLoop, ref nVal);
				*(sbyte*)((nint)p - 4) = (sbyte)nVal;

				byte[] ip = new byte[4];
				propRec.GetValue(1005, nLoop, ref ip);
				int b = 0;
				void* p2 = (void*)((nint)p + 0);
				do
				{
					*(byte*)p2 = ip[b];
					b++;
					p2 = (void*)((nint)p2 + 1);
				} while (b < 4);

				ip = new byte[4];
				propRec.GetValue(1006, nLoop, ref ip);
				b = 0;
				p2 = (void*)((nint)p + 4);
				do
				{
					*(byte*)p2 = ip[b];
					b++;
					p2 = (void*)((nint)p2 + 1);
				} while (b < 4);

				ip = new byte[4];
				propRec.GetValue(1007, nLoop, ref ip);
				b = 0;
				p2 = (void*)((nint)p + 8);
				do
				{
					*(byte*)p2 = ip[b];
					b++;
					p2 = (void*)((nint)p2 + 1);
				} while (b < 4);
				nLoop++;
				p = (void*)((nint)p + 16);
			} while (nLoop < 20);

			*((ushort*)((nint)pDat + 121220)) = SETUP_SumValue((byte*)((nint)pDat + 120900), (ushort)320);

			*((ushort*)((nint)pDat + 119448)) = SETUP_SumValue((byte*)pDat, 119448);

			// The two sums above must be refreshed in that order. First the new block's sum goes
			// to 121220; then the sum over the first 119448 bytes is stored at 119448. That second
			// sum has to come after the writes at offset 0 and at 421 + 376*i, because those bytes
			// lie inside its range.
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
			// Exported only for files stamped 0xFDF2 or lower; a 0xFDF3 file has no block at
			// 120900 and gets only the base rows.
			if (0xFDF2 >= *(ushort*)((nint)pDat + 4))
			{
				RecProperties renPropRec = new RecPropertiesNx3V22x();

				renPropRec.InitFuncs(true);
				str = null;
				// By this point the base rows are already in recProp, so a 3023 return here leaves
				// them in the list.
				ushort Cs = SETUP_SumValue((byte*)((nint)pDat + 120900), 320);
				if (Cs != *((ushort*)((nint)pDat + 121220)))
				{
					AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 459, Cs, *(ushort*)((nint)pDat + 121220)));
					return 3023;
				}

				for (int lop = 0; 192 > lop; lop++)
				{
					// The raw byte of entry lop, at 421 + 376*lop, is turned into text by the
					// RecPropertiesNx3V22x record. A nonzero result gives an empty cell.
					if (0 != renPropRec.GetString(1003, *(byte*)((nint)pDat + (376 * lop) + 421), ref str))
					{
						str = string.Empty;
					}
					RecStructData tmp = new RecStructData("sNW_Cam.sNWCamSet[" + lop + "].bHttpAuth", str, 6010012, 6030000, 6000184, -1, lop, -1, 1);
					recProp.Add(tmp);
					(tmp as IDisposable)?.Dispose();
				}
				for (int lop = 0; 20 > lop; lop++)
				{
					// The flag byte of record lop sits at 120900 + 16*lop, written as 120904 - 4.
					if (0 != renPropRec.GetString(1004, *(byte*)((nint)pDat + (16 * lop) + 120904 - 4), ref str))
					{
						str = string.Empty;
					}
					RecStructData tmp = new RecStructData("sStaticRoot.sRoot[" + lop + "].bRootOnOff", str, 6010015, 6060106, -1, -1, -1);
					recProp.Add(tmp);
					(tmp as IDisposable)?.Dispose();

					// The three addresses are rendered as dotted decimal straight from the raw
					// bytes, without any lookup: bytes 192, 168, 0, 1 become 192.168.0.1. They are
					// read at record offsets 4, 8 and 12.
					str = string.Empty;
					for (int lop2 = 0; 4 > lop2; lop2++)
					{
						str += *(byte*)((nint)pDat + lop2 + (16 * lop) + 120904);
						if (3 > lop2)
						{
							str += ".";
						}
					}
					tmp = new RecStructData("sStaticRoot.sRoot[" + lop + "].bIpAdr", str, 6010015, 6060106, 6060012, -1, -1);
					recProp.Add(tmp);
					(tmp as IDisposable)?.Dispose();

					str = string.Empty;
					for (int lop2 = 0; 4 > lop2; lop2++)
					{
						str += *(byte*)((nint)pDat + (16 * lop) + 120908 + lop2);
						if (3 > lop2)
						{
							str += ".";
						}
					}
					tmp = new RecStructData("sStaticRoot.sRoot[" + lop + "].bNetMask", str, 6010015, 6060106, 6060013, -1, -1);
					recProp.Add(tmp);
					(tmp as IDisposable)?.Dispose();

					str = string.Empty;
					for (int lop2 = 0; 4 > lop2; lop2++)
					{
						str += *(byte*)((nint)pDat + lop2 + (16 * lop) + 120912);
						if (3 > lop2)
						{
							str += ".";
						}
					}
					tmp = new RecStructData("sStaticRoot.sRoot[" + lop + "].bGateWay", str, 6010015, 6060106, 6060014, -1, -1);
					recProp.Add(tmp);
					(tmp as IDisposable)?.Dispose();
				}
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
				AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 255, *(ushort*)((nint)pFileBuf + 4)));
				return ret;
			};

			ret = CheckSizeBin(dwFileLen);
			if (3000 != ret)
			{
				AppLog.WriteOld("Size Error!:" + (object)263);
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
			return 0xFDF2;
		}

		/// <summary>
		/// バイナリファイルのサイズを取得
		/// </summary>
		/// <returns>バイナリファイルのサイズ(byte)</returns>
		protected override int GetFileSizeNx4()
		{
			// 121220 plus two sum bytes plus two further bytes. The DataFileNx30v23x block starts
			// at this offset.
			return 121224;
		}

		/// <summary>
		/// バージョンを設定
		/// </summary>
		/// <param name="pDat">バイナリ領域</param>
		/// <returns>処理結果</returns>
		protected override unsafe int SetupVerBin(void* pDat)
		{
			// For 0xFDF2 the word at offset 6 is 0xF2 + 0xFD = 242 + 253 = 495.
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
            // Byte 8 must be 17. Version and size are checked only when the file version is at
            // least 0xFDF2; lower stamps return 3000 unchecked.
            if (17 != (*(byte*)((nint)pFileBuf + 8) & 0xff)) { return 3014; }

            ushort testVer = *(ushort*)((nint)pFileBuf + 4);
            if ((int)(GetSoftwareVersion()) <= (int)testVer)
            {
                int ret = CheckVerBinAll(testVer);
                if (3000 != ret)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 296, *(ushort*)((nint)pFileBuf + 4)));
                    return ret;
                };

                ret = CheckSizeBinAll(dwFileLen);
                if (3000 != ret)
                {
                    AppLog.WriteOld("Size Error!:" + (object)304);
                    return ret;
                }
            }
            return 3000;
        }

        /// <summary>
        /// Accepts only 0xFDF2 itself; 0xFDF3 and any other value are passed to DataFileNx30v20x
        /// and further down.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (0xFDF2 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return 3000;
        }

        protected override int CheckSizeBinAll(int len)
        {
            // 121224 is accepted here; 120900 and any other length fall through to the base check.
            if (121224 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return 3000;
        }
    }
}
