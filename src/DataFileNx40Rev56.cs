/*
 * Handles the V56x revision of the NX4 recorder settings binary on top of the Rev50 handling.
 * Load, save and CSV load first run the base step and return its failure code unchanged, then add
 * the setup-error-detect byte at offset 301902. Saving also stamps the header word and recomputes
 * the checksum after that byte is written. Version word 0xFFE8 at offset 4 and file size 471416
 * are accepted here, and any other value is passed to the base class checks.
 */
using System;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx40Rev56 : DataFileNx40Rev50
    {
        #region 画面から戻る
        /// <summary>
        /// レコーダーバイナリーロード関数
        /// </summary>
        /// <param name="pDat">データへのポインタ</param>
        /// <param name="nFileSize">ファイルサイズ</param>
        /// <param name="propRec">アサインドキュメント</param>
        /// <returns>0=正常終了　 0以外はエラー</returns>
        protected unsafe override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int nRtn;

            //基底関数を呼び出し
            nRtn = base.LoadBinNx(pDat, nFileSize, propRec);
            if (ExportAndImport.RESULT_OK != nRtn)
            {
                return nRtn;
            }

            // The setting is one unsigned byte at offset 301902, widened to int, so values 0 to
            // 255 reach the property unchanged.
            propRec.SetValue(TblID.TBID_ERR_SETUP_ERR_DETECT, (int)(*((Byte*)pDat + 301902)));
            return ExportAndImport.RESULT_OK;
        }

        protected unsafe override int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // The base writes the Rev50 content first; this override only adds this revision's
            // fields, so the checksum below has to be computed last.
            int nRtn = base.SaveBinNx(pDat, nFileSize, propRec);
            if (ExportAndImport.RESULT_OK != nRtn)
            {
                return nRtn;
            }

            *((Int32*)pDat + 0) = unchecked((Int32)0xE77EE77E);   //ソフトファイル

            //■ERROR
            Int32 nWk = 0;
            // The byte must be stored before the sum is taken, because the sum covers bytes 0 to
            // 301911 and is stored at 301912; writing it afterwards would leave a stale checksum.
            propRec.GetValue(TblID.TBID_ERR_SETUP_ERR_DETECT, ref nWk);
            *((SByte*)pDat + 301902) = (SByte)nWk;

            *(UInt16*)((Byte*)pDat + 301912) = SETUP_SumValue((Byte*)pDat, 301912u);
            return ExportAndImport.RESULT_OK;
        }

        /// <summary>
        /// レコーダーバイナリーデータロード関数
        /// </summary>
        /// <param name="pDat">データへのポインタ</param>
        /// <param name="nFileSize">ファイルサイズ</param>
        /// <param name="recProp">設定データ</param>
        /// <param name="model">モデル名</param>
        /// <returns>0=正常終了　 0以外はエラー</returns>
        protected unsafe override int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            // Stays null until GetString fills it; each row's text is reset before lookup.
            string strText = null;

            int nRtn = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (ExportAndImport.RESULT_OK != nRtn)
            {
                return nRtn;
            }

            // UInt16 index 2 is byte offset 4, the version word. The extra row is added only when
            // that value is 0xFFE8 or less: 0xFFE8 itself gets the row, 0xFFF0 does not.
            if (0xFFE8 >= *((UInt16*)pDat + 2))
            {
                // A fresh V56x property set is built only to turn the raw byte into its display
                // text.
                RecProperties propRec = new RecPropertiesNx4V56x();
                propRec.InitFuncs(true);
                strText = null;
                // A nonzero result means the raw value has no text, so the CSV cell becomes empty
                // rather than null.
                if (0 != propRec.GetString(TblID.TBID_ERR_SETUP_ERR_DETECT, (int)(*((Byte*)pDat + 301902)), ref strText))
                {
                    strText = string.Empty;
                }
                RecStructData recData;
                recData = new RecStructData("sMaintenance.bSetupErrDetect", strText,
                    IniFileAssign.TREE_SYSTEM, IniFileAssign.TREE_SYSTEM_SETUP_ERROR_HANDLING, IniFileAssign.ITEM_ERROR_SETUP_ERROR_DETECT, -1, -1, -1);
                // Disposing after Add does not affect the listed row, since RecStructData.Dispose
                // does nothing.
                recProp.Add(recData);
                (recData as IDisposable)?.Dispose();
            }
            return ExportAndImport.RESULT_OK;
        }

        /// <summary>
        /// バイナリファイルチェック
        /// </summary>
        /// <param name="pFileBuf">ファイルデーターへのポインター</param>
        /// <param name="dwFileLen">ファイルサイズ</param>
        protected override unsafe int ValidSetupFileBin(Byte* pFileBuf, int dwFileLen)
        {
            // Unlike the CSV check, this one always checks both version and size, version first,
            // so a wrong version is reported before a wrong size.
            int nRtn;

            //バージョンチェック
            nRtn = CheckVerBin(*((UInt16*)pFileBuf + 2));
            if (ExportAndImport.RESULT_OK != nRtn)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 210, *((UInt16*)pFileBuf + 2)));
                return nRtn;
            }
            //サイズチェック
            nRtn = CheckSizeBin(dwFileLen);
            if (ExportAndImport.RESULT_OK != nRtn)
            {
                AppLog.WriteOld("Size Error!:" + 218);
                return nRtn;
            }
            return ExportAndImport.RESULT_OK;
        }

        /// <summary>
        /// ソフトウェアVer【56X】
        /// </summary>
        /// <returns>ソフトウェアVer</returns>
        protected override UInt16 GetSoftwareVersion()
        {
            return 0xFFE8;
        }

        /// <summary>
        /// Nx格納ファイルサイズ【56X】
        /// </summary>
        /// <returns>データサイズ</returns>
        protected override int GetFileSizeNx4()
        {
            // Offsets 301902 to 301913 written by SaveBinNx lie inside this size; CheckSizeBinAll
            // accepts exactly this length itself.
            return 0x73178; //471416
        }

        /// <summary>
        /// レコーダーバイナリーデータのVersion作成関数
        /// </summary>
        /// <param name="pDat">データへのポインタ</param>
        /// <returns>0=正常終了　 0以外はエラー</returns>
        protected unsafe override int SetupVerBin(void* pDat)
        {
            //★★バージョン
            UInt16 usVer = GetSoftwareVersion();
            *((UInt16*)pDat + 2) = usVer;	//ソフトウェアー
            *((Int16*)pDat + 3) = (Int16)((usVer & 0xFF) + (usVer >> 8));//リレー1
            // Worked example: 0xFFE8 stores 0xE8 + 0xFF = 0x1E7 (487) at offset 6, beside the
            // version word at offset 4.
            return ExportAndImport.RESULT_OK;
        }

        /// <summary>
        /// バイナリファイルチェック
        /// </summary>
        /// <param name="pFileBuf">ファイルデーターへのポインター</param>
        /// <param name="dwFileLen">ファイルサイズ</param>
        protected unsafe override int ValidSetupFileBinCsv(Byte* pFileBuf, int dwFileLen)
        {
            // Byte 8 must be 0x10; any other type byte fails before the version is read.
            int nRtn;

            //形式チェック file.header.pHead->usKegasyu
            if (0x10 != *(pFileBuf + 8))
            {
                return ExportAndImport.RESULT_BIN_TYPE_ERROR;
            }
            //バージョンチェック
            UInt16 usVer = *((UInt16*)pFileBuf + 2);
            // Version and size are checked only when the word is 0xFFE8 or larger; a smaller word
            // such as 0xFFE0 returns OK with no size check.
            if (GetSoftwareVersion() <= usVer)
            {
                nRtn = CheckVerBinAll(usVer);
                if (ExportAndImport.RESULT_OK != nRtn)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 291, *((UInt16*)pFileBuf + 2)));
                    return nRtn;
                }
                //サイズチェック
                nRtn = CheckSizeBinAll(dwFileLen);
                if (ExportAndImport.RESULT_OK != nRtn)
                {
                    AppLog.WriteOld("Size Error!:" + 299);
                    return nRtn;
                }
            }
            return ExportAndImport.RESULT_OK;
        }
        /// <summary>
        /// バージョンCheck
        /// </summary>
        /// <param name="fileVersion">バージョン</param>
        protected override int CheckVerBinAll(UInt16 fileVersion)
        {
            // Only 0xFFE8 is accepted here; every other version is passed to the base class check.
            if (0xFFE8 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return ExportAndImport.RESULT_OK;
        }

        /// <summary>
        /// サイズCheck
        /// </summary>
        /// <param name="len">ファイルロングの長さ</param>
        protected override int CheckSizeBinAll(int len)
        {
            // Only 471416 bytes is accepted here; other lengths are passed to the base class
            // check.
            if (0x73178 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return ExportAndImport.RESULT_OK;
        }
        #endregion 画面から戻る
    }
}
