/*
 * Adds a second extension layout on top of DataFileNx20v11x. LoadBinNx and SaveBinNx let the
 * parent handle its data first. They then move language, USB backup, dual-recorder, timeline and
 * remote-viewer settings between the buffer and RecProperties numbers 986 to 1002. These fields
 * sit in two checksummed blocks: 1384 bytes at 0x1D2AC with its sum at 0x1D814, and 40 bytes at
 * 0x1D818 with its sum at 0x1D840. Loading checks both sums before storing any of these values,
 * and saving writes both sums last. Text fields are fixed-length UTF-8, and repeated entries use
 * fixed strides. The version and size overrides accept this layout's version and 120900 bytes, and
 * defer everything else to the parent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx20v20x : DataFileNx20v11x
    {
        public DataFileNx20v20x()
        {
        }

        /// <summary>
        /// The parent load runs first with its own sum check, so failures there return before
        /// anything below. A mismatch in either sum here returns COMMON_FILE_INVALID_DATA, with
        /// propRec holding only the values the parents set.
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
            int i, j;
            ushort valWithEndianness, sum;
            byte[] byteFileName;
            string strVal;

            //オフセット範囲0x1D2AC〜
            // sum値取得
            sum = DataFileNx.SETUP_SumValue((byte*)pDat + 0x1D2AC, 1384);
            // 1384 bytes (0x568) from 0x1D2AC end exactly at 0x1D814, where the stored sum sits,
            // so the block covers every byte up to its sum word.
            valWithEndianness = *((ushort*)((byte*)pDat + 0x1D814));

            // 計算値と読込んだ保存値チェック
            if (sum != valWithEndianness)
            {
                AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 78, sum, valWithEndianness));
                return AcErrorCode.COMMON_FILE_INVALID_DATA;
            }

            //sum値取得 2013.01.29
            sum = DataFileNx.SETUP_SumValue((byte*)pDat + 0x1D818, 40);
            // The second block runs for 40 bytes (0x28) from 0x1D818 up to its sum at 0x1D840. It
            // holds the remote-viewer mode byte and the password read at the end of this method.
            valWithEndianness = *((ushort*)((byte*)pDat + 0x1D840));

            //計算値と読込んだ保存値チェック
            if (sum != valWithEndianness)
            {
                AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 88, sum, valWithEndianness));
                return AcErrorCode.COMMON_FILE_INVALID_DATA;
            }

            //言語
            propRec.SetValue(986, *((byte*)pDat + 0x1D2AC));
            propRec.SetValue(987, *((byte*)pDat + 0x1D2AD));
            propRec.SetValue(988, *((byte*)pDat + 0x1D2AE));
            //バックアップ設定
            for (i = 0; i < DataFileNx.MAX_BU_USB_BRAND; i++)
            {
                propRec.SetValue(989, i, *((byte*)pDat + 0x1D2B0 + i));
            }
            for (i = 0; i < DataFileNx.MAX_BU_USB_SEL; i++)
            {
                // Each USB selection record is 0x144 (324) bytes long, and its selection byte sits
                // 4 bytes before the record's name field. For i = 1, the selection byte is at
                // 0x1D2D0 + 0x144 = 0x1D414, and the raw name bytes start at 0x1D418.
                propRec.SetValue(990, i, *((byte*)(pDat) + 0x1D2D4 - 0x4 + i * 0x144));
                byteFileName = new byte[DataFileNx.MAX_BU_FILENAME];
                for (j = 0; j < DataFileNx.MAX_BU_FILENAME; j++)
                {
                    byteFileName[j] = *((byte*)pDat + 0x1D2D4 + i * 0x144 + j);
                }
                // The first MAX_BU_FILENAME bytes of each record go to property 991 as a raw byte
                // array, a fresh one per record, rather than as text.
                propRec.SetValue(991, i, byteFileName);
                strVal = GetStringUtf8((byte*)pDat + 0x1D2D4 + i * 0x144 + DataFileNx.MAX_BU_FILENAME, DataFileNx.MAX_BU_USB_FILENAME);
                propRec.SetValue(992, i, strVal);
            }

            //デュアルレコーダ
            for (i = 0; i < 2; i++)
            {
                // There are two dual-recorder entries, 8 bytes apart. Relative to 0x1D559, the
                // four bytes read are at -1, 0, +3 and +4, so entry 1 uses 0x1D560, 0x1D561,
                // 0x1D564 and 0x1D565.
                propRec.SetValue(993, i, *((byte*)pDat + 0x1D559 - 0x1 + i * 0x8));
                propRec.SetValue(994, i, *((byte*)pDat + 0x1D559 + i * 0x8));
                propRec.SetValue(995, i, *((byte*)pDat + 0x1D559 + 0x3 + i * 0x8));
                propRec.SetValue(996, i, *((byte*)pDat + 0x1D559 + 0x4 + i * 0x8));
            }
            propRec.SetValue(997, *((byte*)pDat + 0x1D568));

            //タイムライン
            for (i = 0; i < DataFileNx.MAX_TL_CAM; i++)
            {
                byteFileName = new byte[DataFileNx.MAX_TL_STR];
                for (j = 0; j < DataFileNx.MAX_TL_STR; j++)
                {
                    // Each timeline entry is 0x88 (136) bytes long. Its raw MAX_TL_STR bytes end
                    // where the first camera name begins, at 0x1D5AC + i*0x88, and the second name
                    // starts 0x24 bytes after that.
                    byteFileName[j] = *((byte*)pDat + 0x1D5AC - DataFileNx.MAX_TL_STR + j + i * 0x88);
                }
                propRec.SetValue(998, i, byteFileName);
                strVal = GetStringUtf8((byte*)pDat + 0x1D5AC + i * 0x88, DataFileNx.MAX_TL_CAM_NAME);
                propRec.SetValue(999, i, strVal);
                strVal = GetStringUtf8((byte*)pDat + 0x1D5AC + 0x24 + i * 0x88, DataFileNx.MAX_TL_CAM_NAME);
                propRec.SetValue(1000, i, strVal);
            }

            //リモートビュワー
            propRec.SetValue(1001, *((byte*)pDat + 0x1D818));
            // The password starts 4 bytes after the mode byte, at 0x1D81C, and is read as
            // MDI_HDD_PASSWARD_LENG bytes of UTF-8.
            strVal = GetStringUtf8((byte*)pDat + 0x1D818 + 0x4, DataFileNx.MDI_HDD_PASSWARD_LENG);
            propRec.SetValue(1002, strVal);

            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// The parent writes its data and its sums first. The file ID rewritten below is the same
        /// constant the parent wrote before computing its data sum at 0x1D298, so that sum is not
        /// disturbed.
        /// </summary>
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
            int j;
            byte[] byteFileName;
            Encoding e = Encoding.GetEncoding("utf-8");
            string strVal = null;
            void* pDes;

            // File ID
            *((int*)pDat) = DataFileNx.SETUP_FILE_ID;

            //言語
            propRec.GetValue(986, ref val);
            *(sbyte*)((byte*)pDat + 0x1D2AC) = (sbyte)val;
            propRec.GetValue(987, ref val);
            *(sbyte*)((byte*)pDat + 0x1D2AD) = (sbyte)val;
            propRec.GetValue(988, ref val);
            *(sbyte*)((byte*)pDat + 0x1D2AE) = (sbyte)val;

            //バックアップ設定
            for (int i = 0; i < DataFileNx.MAX_BU_USB_BRAND; i++)
            {
                propRec.GetValue(989, i, ref val);
                *((sbyte*)((byte*)pDat + 0x1D2B0) + i) = (sbyte)val;
            }
            for (int i = 0; i < DataFileNx.MAX_BU_USB_SEL; i++)
            {
                // The i*0x144 step is added after the cast to sbyte*. Because sbyte is one byte,
                // this reaches the same address the load uses, 0x1D2D0 + i*0x144.
                propRec.GetValue(990, i, ref val);
                *((sbyte*)((byte*)pDat + 0x1D2D4 - 0x4) + i * 0x144) = (sbyte)val;

                byteFileName = new byte[DataFileNx.MAX_BU_FILENAME];
                propRec.GetValue(991, i, ref byteFileName);
                for (j = 0; j < DataFileNx.MAX_BU_FILENAME; j++)
                {
                    *((byte*)pDat + 0x1D2D4 + i * 0x144 + j) = byteFileName[j];
                }
                propRec.GetValue(992, i, ref strVal);
                byteFileName = e.GetBytes(strVal);
                // The copy stops at the shorter of the encoded length and MAX_BU_USB_FILENAME, so
                // longer text is cut off. An empty string copies nothing, and the field's bytes
                // past the copied text keep whatever the buffer already held. Camera names and the
                // password below follow the same rule with their own caps.
                if (byteFileName.Length > 0)
                {
                    pDes = (byte*)(pDat) + 0x1D2D4 + i * 0x144 + DataFileNx.MAX_BU_FILENAME;
                    for (j = 0; j < byteFileName.Length && j < DataFileNx.MAX_BU_USB_FILENAME; j++)
                    {
                        *((byte*)pDes + j) = byteFileName[j];
                    }
                }
            }

            //デュアルレコーダ
            for (int i = 0; i < 2; i++)
            {
                propRec.GetValue(993, i, ref val);
                *((sbyte*)((byte*)pDat + 0x1D559 - 0x1) + i * 0x8) = (sbyte)val;
                propRec.GetValue(994, i, ref val);
                *((sbyte*)((byte*)pDat + 0x1D559) + i * 0x8) = (sbyte)val;
                propRec.GetValue(995, i, ref val);
                *((sbyte*)((byte*)pDat + 0x1D559 + 0x3) + i * 0x8) = (sbyte)val;
                propRec.GetValue(996, i, ref val);
                *((sbyte*)((byte*)pDat + 0x1D559 + 0x4) + i * 0x8) = (sbyte)val;
            }
            propRec.GetValue(997, ref val);
            *((sbyte*)((byte*)pDat + 0x1D568)) = (sbyte)val;

            //タイムライン
            for (int i = 0; i < DataFileNx.MAX_TL_CAM; i++)
            {
                byteFileName = new byte[DataFileNx.MAX_TL_STR];
                // All MAX_TL_STR bytes of the returned array are copied back, starting MAX_TL_STR
                // bytes before each camera name, as on load.
                propRec.GetValue(998, i, ref byteFileName);
                for (j = 0; j < DataFileNx.MAX_TL_STR; j++)
                {
                    *((byte*)pDat + 0x1D5AC - DataFileNx.MAX_TL_STR + j + i * 0x88) = byteFileName[j];
                }

                propRec.GetValue(999, i, ref strVal);
                byteFileName = e.GetBytes(strVal);
                if (byteFileName.Length > 0)
                {
                    pDes = (byte*)pDat + 0x1D5AC + i * 0x88;
                    for (j = 0; j < byteFileName.Length && j < DataFileNx.MAX_TL_CAM_NAME; j++)
                    {
                        *((byte*)pDes + j) = byteFileName[j];
                    }
                }

                propRec.GetValue(1000, i, ref strVal);
                byteFileName = e.GetBytes(strVal);
                if (byteFileName.Length > 0)
                {
                    pDes = (byte*)pDat + 0x1D5AC + 0x24 + i * 0x88;
                    for (j = 0; j < byteFileName.Length && j < DataFileNx.MAX_TL_CAM_NAME; j++)
                    {
                        *((byte*)pDes + j) = byteFileName[j];

                    }
                }
            }

            //リモートビュワー
            propRec.GetValue(1001, ref val);
            // From here on, pDes stays at 0x1D818. The password is written at pDes + 4, and the
            // second block sum is computed from pDes after all fields are written. Reassigning
            // pDes before that sum would checksum the wrong bytes.
            pDes = (byte*)pDat + 0x1D818;
            *((sbyte*)pDes) = (sbyte)val;

            propRec.GetValue(1002, ref strVal);
            byteFileName = e.GetBytes(strVal);
            if (byteFileName.Length > 0)
            {
                for (j = 0; j < byteFileName.Length && j < DataFileNx.MDI_HDD_PASSWARD_LENG; j++)
                {
                    *((byte*)pDes + 0x4 + j) = byteFileName[j];
                }
            }

            //sum値 2013.01.23
            *((ushort*)((byte*)pDat + 0x1D814)) = DataFileNx.SETUP_SumValue((byte*)pDat + 0x1D2AC, 1384);
            //sum値 2013.01.09
            *((ushort*)((byte*)pDat + 0x1D840)) = DataFileNx.SETUP_SumValue((byte*)pDes, 40);

            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// Adds only two rows, the remote-viewer mode and password, after the rows from the parent
        /// chain. It does so only when the version word at offset 4 is no greater than
        /// MDI_HDRLOG_SETUP_VER5. Both block sums are checked first, even though only the second
        /// block is exported, so damage anywhere in the 1384-byte block also fails the CSV load.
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

            if (MDI_HDRLOG_SETUP_VER5 >= *((ushort*)((byte*)pDat + 4)))
            {
                var pRecNx2 = new RecPropertiesNx2V20x();
                pRecNx2.InitFuncs(true);
                strVal = null;

                //オフセット範囲0x1D2AC〜
                //言語設定
                //sum値取得
                sum = DataFileNx.SETUP_SumValue((byte*)pDat + 0x1D2AC, 1384);
                valWithEndianness = *((ushort*)((byte*)pDat + 0x1D814));
                //計算値と読込んだ保存値チェック
                if (sum != valWithEndianness)
                {
                    AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 577, sum, valWithEndianness));
                    return AcErrorCode.COMMON_FILE_INVALID_DATA;
                }

                //sum値取得 2013.01.29
                sum = DataFileNx.SETUP_SumValue((byte*)pDat + 0x1D818, 40);
                valWithEndianness = *((ushort*)((byte*)pDat + 0x1D840));

                //計算値と読込んだ保存値チェック
                if (sum != valWithEndianness)
                {
                    AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 587, sum, valWithEndianness));
                    return AcErrorCode.COMMON_FILE_INVALID_DATA;
                }

                //sHddViewer.bMode
                if (pRecNx2.GetString(1001, *((byte*)pDat + 0x1D818), ref strVal) != 0)
                {
                    strVal = string.Empty;
                }
                // The mode byte becomes text through pRecNx2.GetString with property 1001, and a
                // non-zero result gives an empty field.
                recProp.Add(new RecStructData("sHddViewer.bMode", strVal, 6010017, 6080001, 6080203, -1, -1));
                //sHddViewer.bPassword
                strVal = GetStringUtf8((byte*)pDat + 0x1D818 + 0x4, DataFileNx.MDI_HDD_PASSWARD_LENG);
                // The password row takes the UTF-8 text straight from the buffer, without going
                // through GetString.
                recProp.Add(new RecStructData("sHddViewer.bPassword", strVal, 6010017, 6080001, 6030015, -1, -1));
            }
            return AcErrorCode.COMMON_NO_ERROR;
        }	

        unsafe protected override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            //バージョンチェック
            var ret = CheckVerBin(*((ushort*)(pFileBuf + 4)));
            if (AcErrorCode.COMMON_NO_ERROR != ret)
            {
                AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "File Version Error!::{0:D} 0x{1:X2}", 380, *((ushort*)(pFileBuf + 4))));
                return ret;
            }

            //フォーマットのサイズチェック
            ret = CheckSizeBin(dwFileLen);
            if (AcErrorCode.COMMON_NO_ERROR != ret)
            {
                AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "Size Error!:{0:D}", 388));
                return ret;
            }
            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// Returning VER5 changes both the version SetupVerBin stamps into saved files and the
        /// threshold ValidSetupFileBinCsv applies.
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return DataFileNx.MDI_HDRLOG_SETUP_VER5;
        }

        /// <summary>
        /// 120900 is 0x1D844, which ends the buffer two bytes past the end of the sum word at
        /// 0x1D840. That is 1432 bytes longer than the parent's 119468-byte layout.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 120900;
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
            return AcErrorCode.COMMON_NO_ERROR;
        }

        /// <summary>
        /// The logic matches the parent's, but GetSoftwareVersion now returns VER5, so a file with
        /// an older version word skips the checks below.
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
                // Version and size are judged separately through the override chain. A VER5 file
                // of 119468 bytes also passes, because DataFileNx20v11x accepts that length.
                ret = CheckVerBinAll(nVers);
                if (AcErrorCode.COMMON_NO_ERROR != ret)
                {
                    AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "File Version Error!::{0:D} 0x{1:X2}", 421, *((ushort*)(pFileBuf + 4))));
                    return ret;
                }

                //フォーマットのサイズチェック
                ret = CheckSizeBinAll(dwFileLen);
                if (AcErrorCode.COMMON_NO_ERROR != ret)
                {
                    AppLog.WriteOld(string.Format(CultureInfo.InvariantCulture, "Size Error!:{0:D}", 429));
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
            // VER5 is accepted here. Any other version goes to DataFileNx20v11x, which accepts
            // VER4 before deferring further.
            if (DataFileNx.MDI_HDRLOG_SETUP_VER5 != fileVersion)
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
            // 120900 is accepted here. Other lengths go to DataFileNx20v11x, which accepts 119468
            // before deferring again.
            if (120900 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return AcErrorCode.COMMON_NO_ERROR;
        }
    }
}
