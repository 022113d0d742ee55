/*
 * Extends the parent NX setup-file reader and writer with one more block of settings. LoadBinNx
 * and SaveBinNx first let the parent handle its part of the raw buffer. They then move six values
 * between the buffer and RecProperties numbers 980 to 985: four sit in a 12-byte block at 0x1D29C
 * guarded by a 16-bit sum at 0x1D2A8, and two are single bytes at 0x195F4 and 0x1980F.
 * LoadBinCsvNx turns the same values into named CSV rows. The version and size overrides accept
 * this layout's version and its 119468-byte length, and defer every other value to the parent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx20v11x : DataFileNx20v10x
    {
        public DataFileNx20v11x()
        {
        }

        /// <summary>
        /// If the parent fails, its code is returned and nothing here is read. The sum is checked
        /// before any SetValue call, so on a mismatch propRec keeps the parent's values but none of
        /// the six set below.
        /// </summary>
        unsafe protected override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            //------------------------------------------
            // Version:0x0001からNX2.0対応
            //------------------------------------------
            // 親クラスのLoadBinNxを呼びデータを取得する
            int ret = base.LoadBinNx(pDat, nFileSize, propRec);
            if (ret != AcErrorCode.COMMON_NO_ERROR)
            {
                return ret;
            }

            /* NX2.0以降拡張 */
            ushort valWithEndianness, sum;

            //オフセット範囲0x1D29C〜0x1D2A9
            //サブストリーム間QOD設定
            //sum値取得
            sum = DataFileNx.SETUP_SumValue((byte*)pDat + 0x1D29C, 12);
            // The 12 summed bytes, 0x1D29C to 0x1D2A7, are exactly the two 16-bit frame rates and
            // the two 32-bit bit rates read below (2+2+4+4). The stored sum follows them directly.
            valWithEndianness = *(ushort*)((byte*)pDat + 0x1D2A8);

            //計算値と読込んだ保存値チェック
            if (sum != valWithEndianness)
            {               
                AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 71, sum, valWithEndianness));
                return AcErrorCode.COMMON_FILE_INVALID_DATA;
            }
            //サブストリームフレームレート（先頭アドレス0x1D29C） H.264/H.265
            //サブストリームビットレート（先頭アドレス0x1D2A0） H.264/H.265
            propRec.SetValue(980, *((ushort*)((byte*)pDat + 0x1D29C)));
            propRec.SetValue(981, *((ushort*)((byte*)pDat + 0x1D29E)));
            // 980 and 981 are read as ushort, 982 and 983 as int, and SaveBinNx writes them back
            // at the same widths.
            propRec.SetValue(982, *((int*)((byte*)pDat + 0x1D2A0)));
            propRec.SetValue(983, *((int*)((byte*)pDat + 0x1D2A4)));
            //タイムセーブ再生
            //ビデオ出力設定
            propRec.SetValue(984, *((byte*)pDat + 0x195F4));
            // These two bytes lie outside the 12-byte block, so the sum check above does not cover
            // them.
            propRec.SetValue(985, *((byte*)pDat + 0x1980F));
            return AcErrorCode.COMMON_NO_ERROR;
        }

        unsafe protected override int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            //------------------------------------------
            // ファイル取得
            //------------------------------------------
            int ret = base.SaveBinNx(pDat, nFileSize, propRec);
            if (ret != AcErrorCode.COMMON_NO_ERROR)
            {
                return ret;
            }

            /* NX2.0以降拡張 */
            int val = 0;

            // File ID
            *((int*)pDat) = DataFileNx.SETUP_FILE_ID;

            //サブストリームフレームレート（先頭アドレス0x1D29C） H.264/H.265
            //サブストリームビットレート（先頭アドレス0x1D2A0） H.264/H.265
            propRec.GetValue(980, ref val);
            *((short*)((byte*)pDat + 0x1D29C)) = (short)val;
            // GetValue refills the same int each time. The short cast keeps only the low 16 bits,
            // so a value of 70000 (0x11170) would be stored as 0x1170.
            propRec.GetValue(981, ref val);
            *((short*)((byte*)pDat + 0x1D29E)) = (short)val;
            propRec.GetValue(982, ref val);
            *((int*)((byte*)pDat + 0x1D2A0)) = val;
            propRec.GetValue(983, ref val);
            *((int*)((byte*)pDat + 0x1D2A4)) = val;
            //タイムセーブ再生
            //ビデオ出力設定
            propRec.GetValue(984, ref val);
            *((sbyte*)((byte*)pDat + 0x195F4)) = (sbyte)val;
            // This byte, like the one at 0x195F4 and the file ID at offset 0, lies inside the
            // first 119448 bytes summed into 0x1D298. That sum must therefore be computed after
            // these writes, or it would be stale. The sbyte cast keeps the low 8 bits, so 300 is
            // stored as 0x2C.
            propRec.GetValue(985, ref val);
            *((sbyte*)((byte*)pDat + 0x1980F)) = (sbyte)val;

            //sum値
            *((ushort*)((byte*)pDat + 0x1D2A8)) = DataFileNx.SETUP_SumValue((byte*)pDat + 0x1D29C, 12);
            //データ部のsum
            *((ushort*)((byte*)pDat + 0x1D298)) = DataFileNx.SETUP_SumValue((byte*)pDat, 119448);
            // The block sum is written before the whole-data sum. 0x1D298 = 119448, so the
            // whole-data sum covers only bytes below 0x1D298. The block at 0x1D29C and its sum at
            // 0x1D2A8 lie outside it.
            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// Rows are added only when the version word at offset 4 is no greater than
        /// MDI_HDRLOG_SETUP_VER4. Otherwise the method returns success with no extra rows and no
        /// sum check. A sum mismatch fails the call but leaves the parent's rows in recProp. Where
        /// GetString returns non-zero, the row gets an empty value instead of failing the load.
        /// </summary>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            //------------------------------------------
            // Version:0x0001からNX2.0対応
            //------------------------------------------
            // 親クラスを処理を呼びデータを取得する
            int ret = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (ret != AcErrorCode.COMMON_NO_ERROR)
            {
                return ret;
            }

            /* NX2.0以降拡張 */
            string strVal = null;
            ushort valWithEndianness, sum;

            if (MDI_HDRLOG_SETUP_VER4 >= *((ushort*)((byte*)pDat + 4)))
            {
                var pRecNx2 = new RecPropertiesNx2V11x();
                pRecNx2.InitFuncs(true);
                strVal = null;

                //オフセット範囲0x1D29C〜0x1D2A9
                //サブストリーム間QOD設定
                //sum値取得
                sum = DataFileNx.SETUP_SumValue((byte*)pDat + 0x1D29C, 12);
                valWithEndianness = *(ushort*)((byte*)pDat + 0x1D2A8);
                //計算値と読込んだ保存値チェック
                if (sum != valWithEndianness)
                {
                    AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 399, sum, valWithEndianness));
                    return AcErrorCode.COMMON_FILE_INVALID_DATA;
                }
                //サブストリームフレームレート（先頭アドレス0x1D29C） H.264/H.265
                if (pRecNx2.GetString(980, *((ushort*)((byte*)pDat + 0x1D29C)), ref strVal) != 0)
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sSubStream.wFrameRate_H264", strVal, 6040000, 6040260, 6040021, 6000508, -1));
                if (pRecNx2.GetString(981, *((ushort*)((byte*)pDat + 0x1D29E)), ref strVal) != 0)
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sSubStream.wFrameRate_H265", strVal, 6040000, 6040260, 6040021, 6000512, -1));
                //サブストリームビットレート（先頭アドレス0x1D2A0） H.264/H.265
                if (pRecNx2.GetString(982, *(int*)((byte*)pDat + 0x1D2A0), ref strVal) != 0)
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sSubStream.uiBandwidth_H264", strVal, 6040000, 6040260, 6040323, 6000508, -1));
                if (pRecNx2.GetString(983, *(int*)((byte*)pDat + 0x1D2A4), ref strVal) != 0)
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sSubStream.uiBandwidth_H265", strVal, 6040000, 6040260, 6040323, 6000512, -1));

                if (pRecNx2.GetString(984, *((byte*)pDat + 0x195F4), ref strVal) != 0)
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sDisplay.sMainMoni.sExt.bTimeSavePlay", strVal, 6010014, 6050000, 6050074, -1, -1, -1));
                if (pRecNx2.GetString(985, *((byte*)pDat + 0x1980F), ref strVal) != 0)
                {
                    strVal = string.Empty;
                }
                recProp.Add(new RecStructData("sDisplay.sCommon.bSpot2nd", strVal, 6010014, 6050002, 6050075, -1, -1, -1));
            }
            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// The version is checked before the size, so a file with a bad version word fails without
        /// its length being examined. Each failure logs the rejected value before returning its
        /// code.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            //バージョンチェック
            var ret = CheckVerBin(*((ushort*)(pFileBuf + 4)));
            if (AcErrorCode.COMMON_NO_ERROR != ret)
            {
                AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "File Version Error!::{0:D} 0x{1:X2}", 207, *((ushort*)(pFileBuf + 4))));
                return ret;
            }

            //フォーマットのサイズチェック
            ret = CheckSizeBin(dwFileLen);
            if (AcErrorCode.COMMON_NO_ERROR != ret)
            {
                AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "Size Error!:{0:D}", 215));
                return ret;
            }
            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// SetupVerBin stamps this value into saved files, and ValidSetupFileBinCsv uses it as the
        /// lowest version it fully checks.
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return DataFileNx.MDI_HDRLOG_SETUP_VER4;
        }

        /// <summary>
        /// 119468 is 0x1D2AC, so the buffer ends two bytes past the end of the sum word at 0x1D2A8.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 119468;
        }

        /// <summary>
        /// 放送設定(NX用)のバージョンを設定する
        /// </summary>
        /// <param name="pDat">[in] 読込んだデータ</param>
        /// <returns>エラーコード</returns>
        unsafe protected override int SetupVerBin(void* pDat)
        {
            //バージョンを設定する
            ushort verFile = GetSoftwareVersion();
            *((ushort*)((byte*)pDat + 4)) = verFile;            //ASMで参照していない為、GetSoftwareVersion()から設定
            *((short*)((byte*)pDat + 6)) = (short)((verFile & 0x00FF) + ((verFile & 0xFF00) >> 8));
            // Offset 6 holds the sum of the version word's two bytes. For a version of 0x0104,
            // that is 0x01 + 0x04 = 0x0005.
            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// Byte 8 must equal DATA_NX_FORMAT_CSV, or COMMON_NOT_SUPPORT is returned. The version and
        /// size are checked only when the file's version is at least GetSoftwareVersion(). An older
        /// file returns success without either check.
        /// </summary>
        unsafe protected override int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            //File ID
            if (*(pFileBuf + 8) != DataFileNx.DATA_NX_FORMAT_CSV)
            {
                return AcErrorCode.COMMON_NOT_SUPPORT;
            }

            //バージョンチェック
            int ret;
            ushort nVers = *((ushort*)(pFileBuf + 4));
            if (GetSoftwareVersion() <= nVers)
            {
                // CheckVerBinAll and CheckSizeBinAll each accept this class's own value and pass
                // anything else to the parent. A file therefore passes when some class in the
                // chain accepts its version and some class accepts its length.
                ret = CheckVerBinAll(nVers);
                if (AcErrorCode.COMMON_NO_ERROR != ret)
                {
                    AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "File Version Error!::{0:D} 0x{1:X2}", 248, *((ushort*)(pFileBuf + 4))));
                    return ret;
                }

                //フォーマットのサイズチェック
                ret = CheckSizeBinAll(dwFileLen);
                if (AcErrorCode.COMMON_NO_ERROR != ret)
                {
                    AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "Size Error!:{0:D}", 256));
                    return ret;
                }
            }
            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// バージョンチェック
        /// </summary>
        /// <param name="fileVersion">[In] ファイルのバージョン</param>
        /// <returns>エラーコード</returns>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (DataFileNx.MDI_HDRLOG_SETUP_VER4 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// ファイルサイズチェック
        /// </summary>
        /// <param name="len">[In] ファイルサイズ</param>
        /// <returns>エラーコード</returns>
        protected override int CheckSizeBinAll(int len)
        {
            // A length of 119468 succeeds here at once, and any other length is judged by the
            // parent.
            if (119468 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return AcErrorCode.COMMON_NO_ERROR;
        }

    }
}
