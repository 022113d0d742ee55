/*
 * Extends the DataFileNx30v10x setup-file handler with a 40-byte block at offset 120856, guarded
 * by a 16-bit sum stored right after it at 120896. Each override runs the base implementation
 * first and continues only when it returns 3000, so the older part of the file is handled before
 * this block is read or written. Loading moves the block's mode byte and 33-byte UTF-8 field into
 * property records 1001 and 1002. Saving writes them back and then recomputes the block sum, and
 * the CSV path turns the same bytes into text rows. The version and size checks accept this
 * layout's values (0xFDF3, 120900 bytes) and pass any other value down to the base class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx30v20x : DataFileNx30v10x
    {

        public unsafe DataFileNx30v20x()
        {
        }
		#region バイナリ設定用
		/// <summary>
		/// 一括読み込み処理
		/// </summary>
		/// <param name="pDat">Setupバイナリ</param>
		/// <param name="nFileSize">バイナリサイズ</param>
		/// <param name="propRec">共通プロパティレコード（バイナリデータ）</param>
		/// <returns>処理結果</returns>
		protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
		{
			int ret = base.LoadBinNx(pDat, nFileSize, propRec);
			if (3000 != ret)
			{
				return ret;
			}
			// The sum covers all 40 bytes from 120856, including bytes this code never reads, and
			// must equal the ushort at 120896. On a mismatch the method returns 3023 before any
			// property is set.
			ushort Cs = SETUP_SumValue((byte*)((nint)pDat + 120856), 40);
			if (Cs != *((ushort*)((nint)pDat + 120896)))
			{
				AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 73, Cs, *(ushort*)((nint)pDat + 120896)));
				return 3023;
			}
			propRec.SetValue(1001, (int)*(byte*)((nint)pDat + 120856));
			string PassWord = GetStringUtf8((byte*)((nint)pDat + 120860), 33);
			propRec.SetValue(1002, PassWord);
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
			System.Text.Encoding u8Enc = Encoding.GetEncoding("utf-8");	//UTF-8変換用

			*(int*)pDat = -411113602; // 0xE77EE77E
			int nVal = 0;
			propRec.GetValue(1001, ref nVal);
			// pViewer marks the block start. The mode is stored as one signed byte, so only the
			// low 8 bits of the record value survive.
			void* pViewer= (void*)((nint)pDat + 120856);
			*(sbyte*)pViewer = (sbyte)nVal;

			string val = null;
			propRec.GetValue(1002, ref val);
			byte[] b = u8Enc.GetBytes(val);
			int nLoop = 0;
			// Longer UTF-8 passwords are cut at 33 bytes, so a multi-byte character at the limit
			// can be split. The rest of the 33-byte field is cleared.
			int nCopyLen = Math.Min(b.Length, 33);
			// All 33 positions are written byte by byte. Only after that is the block sum at
			// 120896 recomputed over the 40 bytes, so the stored sum matches the new contents.
			void* p = (void*)((nint)pDat + 120860);
			do
			{
				*(byte*)((nint)p + nLoop) = (nLoop < nCopyLen) ? b[nLoop] : (byte)0;
				nLoop++;
			} while (nLoop < 33);
	
			*((ushort*)((nint)pDat +120896)) = SETUP_SumValue((byte*)pViewer, 40);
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
			};

			// Version numbers fall as layouts are added: this class uses 0xFDF3 and the derived
			// classes below use 0xFDF2 and 0xFDF1. The <= test therefore exports the block for
			// this layout and every later one, while a file stamped 0xFDF4 skips it.
			if (0xFDF3 >= *(ushort*)((nint)pDat + 4))
			{

				ushort Cs = SETUP_SumValue((byte*)((nint)pDat + 120856), 40);
				if (Cs != *((ushort*)((nint)pDat + 120896)))
				{
					AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 365, Cs, *(ushort*)((nint)pDat + 120896)));
					return 3023;
				}

				// A fresh RecPropertiesNx3V20x, set up with InitFuncs(true), turns the raw mode
				// byte into text. A nonzero GetString result leaves the cell empty.
				RecProperties renPropRec = new RecPropertiesNx3V20x();

				renPropRec.InitFuncs(true);
				str = null;
				if (0 != renPropRec.GetString(1001, *(byte*)((nint)pDat + 120856), ref str))
				{
					str = string.Empty;
				}	
				
				RecStructData tmp = new RecStructData("sHddViewer.bMode", str, 6010017, 6080001, 6080203, -1, -1);
				recProp.Add(tmp);
				(tmp as IDisposable)?.Dispose();

				str = GetStringUtf8((byte*)((nint)pDat + 120860), 33);
				RecStructData tmp2 = new RecStructData("sHddViewer.bPassword", str, 6010017, 6080001, 6030015, -1, -1);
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
			// The version word at offset 4 is checked before the file length; the first non-3000
			// result is logged and returned.
			int ret = CheckVerBin(*(ushort*)((nint)pFileBuf + 4));
			if (3000 != ret)
			{
				AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 169, *(ushort*)((nint)pFileBuf + 4)));
				return ret;
			};

			ret = CheckSizeBin(dwFileLen);
			if (3000 != ret)
			{
				AppLog.WriteOld("Size Error!:" + (object)177);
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
			return 0xFDF3;
		}

		/// <summary>
		/// バイナリファイルのサイズを取得
		/// </summary>
		/// <returns>バイナリファイルのサイズ(byte)</returns>
		protected override int GetFileSizeNx4()
		{
			// The block ends at 120896, its sum takes two bytes, and two further bytes follow,
			// giving 120900. That is where the next layout's block begins.
			return 120900;
		}

		/// <summary>
		/// バージョンを設定
		/// </summary>
		/// <param name="pDat">バイナリ領域</param>
		/// <returns>処理結果</returns>
		protected override unsafe int SetupVerBin(void* pDat)
		{
			// Stores the version at offset 4 and, at offset 6, the sum of its two bytes: for
			// 0xFDF3 that is 0xF3 + 0xFD = 243 + 253 = 496.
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
            // Returns 3014 unless the byte at offset 8 equals 17.
            if (17 != (*(byte*)((nint)pFileBuf + 8) & 0xff)) { return 3014; }

            ushort testVer = *(ushort*)((nint)pFileBuf + 4);
            // Version and size are checked only when the file's version is numerically at least
            // this class's. A file stamped lower passes here with 3000.
            if ((int)(GetSoftwareVersion()) <= (int)testVer)
            {
                int ret = CheckVerBinAll(testVer);
                if (3000 != ret)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 210, *(ushort*)((nint)pFileBuf + 4)));
                    return ret;
                };

                ret = CheckSizeBinAll(dwFileLen);
                if (3000 != ret)
                {
                    AppLog.WriteOld("Size Error!:" + (object)218);
                    return ret;
                }
            }
            return 3000;
        }

        /// <summary>
        /// Accepts exactly 0xFDF3 and hands any other version to the base class, so the check walks
        /// down the inheritance chain until some layer recognises it.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (0xFDF3 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return 3000;
        }

        /// <summary>
        /// The same chain applies to sizes: 120900 is accepted here, and other lengths are judged
        /// by the base class.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (120900 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return 3000;//正常
        }

	}
}
