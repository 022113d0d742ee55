/*
 * Reads and validates one revision of a recorder's binary setup file, adding a per-user block on
 * top of what the base revision already parses. Both load paths first run the base loader, then
 * compare a 16-bit sum over the user block with the word stored right after it, and only then walk
 * 256 user records of 588 bytes each. LoadBinNx writes decoded values into the given property
 * document, while LoadBinCsvNx appends named text rows to a list for export. GetSoftwareVersion
 * supplies the version word that SetupVerBin writes and that ValidSetupFileBinCsv compares
 * against. CheckVerBinAll and CheckSizeBinAll accept this revision's exact values and otherwise
 * defer to the base class.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx40Rev50 : DataFileNx40Rev43
    {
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
            string strMsg;

            //基底関数を呼び出し
            nRtn = base.LoadBinNx(pDat, nFileSize, propRec);
            // Any base failure is returned unchanged, so the user block below is never read from a
            // file the base loader already rejected.
            if (ExportAndImport.RESULT_OK != nRtn)
            {
                return nRtn;
            }

            // The summed range starts at 320884 and runs 150528 bytes, ending exactly at 471412
            // where the stored sum word sits; 150528 is 256 records of 588 bytes, so the sum
            // covers the whole user block and nothing else.
            UInt16 usSum;
            UInt16 usFile;

            //サムチェック
            usSum = SETUP_SumValue(((Byte*)pDat + 320884), 150528u);
            usFile = *(UInt16*)((Byte*)pDat + 471412);
            if (usSum != usFile)
            {
                // A mismatch rejects the file before any user value is written into propRec, so
                // the document holds only what the base loader set.
                strMsg = string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 78, usSum, usFile);
                AppLog.WriteOld(strMsg);
                return ExportAndImport.RESULT_CHECSUM_ERROR;
            }
            else
            {
                UInt32 i;

                // Record i starts at 320884 + i*588 and pUsrExt points 36 bytes into it; for i = 2
                // the name is read at 320884 + 1176 = 322060 and pUsrExt is 322096. Name and
                // password are each read as 33 bytes of UTF-8.
                for (i = 0; i < 256; i++)
                {
                    Byte* pUsrExt = (Byte*)pDat + 320920 + (i * 588);
                    strMsg = GetStringUtf8(pUsrExt - 36, 33);
                    propRec.SetValue(TblID.TBID_SMONI_ADD_NAME, (int)i, strMsg);

                    strMsg = GetStringUtf8(pUsrExt, 33);
                    propRec.SetValue(TblID.TBID_SMONI_ADD_PASS, (int)i, strMsg);

                    bool bPsR;
                    // Only a byte of exactly 0x01 counts as set; 0x00 and any other value such as
                    // 0x02 store false.
                    if (0x01 == *(pUsrExt + 36))
                    {
                        bPsR = true;
                    }
                    else
                    {
                        bPsR = false;
                    }
                    propRec.SetValue(TblID.TBID_SMONI_ADD_PS_R, (int)i, bPsR);

                    // The camera, auth and start-monitor bytes at pUsrExt offsets 37 to 39 are
                    // stored as raw integers with no range check.
                    propRec.SetValue(TblID.TBID_SMONI_ADD_CAMERA, (int)i, (int)*(pUsrExt + 37));
                    propRec.SetValue(TblID.TBID_SMONI_ADD_AUTH, (int)i, (int)*(pUsrExt + 38));
                    propRec.SetValue(TblID.TBID_SMONI_ADD_START_MONI, (int)i, (int)*(pUsrExt + 39));
                }
            }
            {
                // Second pass over the same 256 records: each four-byte camera entry j starts at
                // record offset 76 + 4*j, so 128 entries end exactly at 588; only the first two
                // bytes of each entry are read.
                UInt32 i, j;

                for (i = 0; i < 256; i++)
                {
                    for (j = 0; j < 128; j++)
                    {
                        // For user 0, camera 1: pZone = 320961 + 4 = 320965, and the display flag
                        // is the byte before it at 320964.
                        Byte* pZone = (Byte*)pDat + 320961 + (i * 588) + (j * 4);
                        // The two bytes fold into a three-way code: first 0x01 and second 0x01
                        // gives 0, first 0x01 with any other second byte gives 1, and a first byte
                        // other than 0x01 gives 2 without the second byte being looked at.
                        if (0x01 == *(pZone - 1))
                        {
                            if (0x01 == *pZone)
                            {//0x0101
                                propRec.SetValue(TblID.TBID_CAM_DISP, (int)i, (int)j, 0);
                            }
                            else
                            {//0x0100
                                propRec.SetValue(TblID.TBID_CAM_DISP, (int)i, (int)j, 1);
                            }
                        }
                        else
                        {//0x0000
                            propRec.SetValue(TblID.TBID_CAM_DISP, (int)i, (int)j, 2);
                        }
                    }
                }
            }
            return ExportAndImport.RESULT_OK;
        }

        /// <summary>
        /// Export counterpart of LoadBinNx: the same offsets and checksum are used, but values
        /// become named text rows appended to recProp instead of typed document values.
        /// </summary>
        protected unsafe override int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int nRtn;
            string strMsg;
            string strText = null;

            //基底関数を呼び出し
            nRtn = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (ExportAndImport.RESULT_OK != nRtn)
            {
                return nRtn;
            }

            // The user block is read only when the file's version word at byte offset 4 is at most
            // 0xFFE9; for a larger value the method returns RESULT_OK with only the rows the base
            // call added.
            if (0xFFE9 >= *((UInt16*)pDat + 2))
            {
                // This property object is used here only for the GetString lookups that turn the
                // camera and start-monitor bytes into text.
                RecProperties propRec = new RecPropertiesNx4V50x();
                propRec.InitFuncs(true);
                strText = null;

                UInt16 usSum;
                UInt16 usFile;

                //サムチェック
                usSum = SETUP_SumValue(((Byte*)pDat + 320884), 150528u);
                usFile = *(UInt16*)((Byte*)pDat + 471412);
                // On a sum mismatch the rows already added by the base call stay in recProp even
                // though this method reports a checksum error.
                if (usSum != usFile)
                {
                    strMsg = string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 496, usSum, usFile);
                    AppLog.WriteOld(strMsg);
                    return ExportAndImport.RESULT_CHECSUM_ERROR;
                }
                else
                {
                    UInt32 i;

                    for (i = 0; i < 256; i++)
                    {
                        Byte* pUsrExt = (Byte*)pDat + 320920 + (i * 588);
                        strText = GetStringUtf8(pUsrExt - 36, 33);
                        RecStructData recData;
                        recData = new RecStructData("sUserExt.sAddUsr[" + i + "].bUserName", strText,
                            IniFileAssign.TREE_USER, IniFileAssign.TREE_SYSTEM_SETUP_ONSCREEN, IniFileAssign.ITEM_SYSTEM_USED, -1, (int)i, -1, IniFileAssign.Item_Text);
                        recProp.Add(recData);
                        (recData as IDisposable)?.Dispose();

                        strText = GetStringUtf8(pUsrExt, 33);
                        recData = new RecStructData("sUserExt.sAddUsr[" + i + "].bPassword", strText,
                            IniFileAssign.TREE_USER, IniFileAssign.TREE_SYSTEM_SETUP_ONSCREEN, IniFileAssign.ITEM_SYSTEM_PASSWORD
                            , -1, (int)i, -1, IniFileAssign.Item_Text, 6
                            );
                        recProp.Add(recData);
                        (recData as IDisposable)?.Dispose();

                        // The registration byte is exported as its decimal value, so 1 becomes
                        // "1", whereas LoadBinNx reduces it to a bool.
                        strText = (*(pUsrExt + 36)).ToString();
                        recData = new RecStructData("sUserExt.sAddUsr[" + i + "].bReg", strText,
                            IniFileAssign.TREE_USER, IniFileAssign.TREE_SYSTEM_SETUP_ONSCREEN, -1
                            , -1, (int)i, -1, IniFileAssign.Item_Text);
                        recProp.Add(recData);
                        (recData as IDisposable)?.Dispose();

                        // The camera byte is exported under the user-level item name and, further
                        // down, the start-monitor byte under start-monitor. A value with no lookup
                        // text exports as an empty string rather than failing.
                        if (0 != propRec.GetString(TblID.TBID_SMONI_ADD_CAMERA, (int)*(pUsrExt + 37), ref strText))
                        {
                            strText = string.Empty;
                        }
                        recData = new RecStructData("sUserExt.sAddUsr[" + i + "].bLevel", strText,
                            IniFileAssign.TREE_USER, IniFileAssign.TREE_SYSTEM_SETUP_ONSCREEN, IniFileAssign.ITEM_SYSTEM_USERLEVEL
                            , -1, (int)i, -1, IniFileAssign.Item_Text);
                        recProp.Add(recData);
                        (recData as IDisposable)?.Dispose();

                        if (0 != propRec.GetString(TblID.TBID_SMONI_ADD_START_MONI, (int)*(pUsrExt + 39), ref strText))
                        {
                            strText = string.Empty;
                        }
                        recData = new RecStructData("sUserExt.sAddUsr[" + i + "].bStartMoni", strText,
                            IniFileAssign.TREE_USER, IniFileAssign.TREE_SYSTEM_SETUP_ONSCREEN, IniFileAssign.ITEM_SYSTEM_STARTUPLIVE
                            , -1, (int)i, -1, IniFileAssign.Item_Text);
                        recProp.Add(recData);
                        (recData as IDisposable)?.Dispose();
                    }
                }
                {
                    UInt32 i, j;

                    // Here the two zone bytes are exported separately as raw decimal text under
                    // bDisp and bCtrl instead of being folded into the 0/1/2 code, and their keys
                    // carry a pBinDat-> prefix the user rows don't.
                    for (i = 0; i < 256; i++)
                    {
                        for (j = 0; j < 128; j++)
                        {
                            Byte* pZone = (Byte*)pDat + 320961 + (i * 588) + (j * 4);

                            strText = (*(pZone - 1)).ToString();
                            RecStructData recData;

                            recData = new RecStructData("pBinDat->sUserExt.sAddUsr[" + i + "].sCamPartition.sCam[" + j + "].bDisp", strText,
                                6070121, IniFileAssign.TREE_SYSTEM_ZONE, IniFileAssign.ITEM_SYSTEM_CAMERA_TITLE_OSD, -1, (int)i, (int)j, IniFileAssign.Item_Text, 1);
                            recProp.Add(recData);
                            (recData as IDisposable)?.Dispose();

                            strText = (*pZone).ToString();
                            recData = new RecStructData("pBinDat->sUserExt.sAddUsr[" + i + "].sCamPartition.sCam[" + j + "].bCtrl", strText,
                                6070121, IniFileAssign.TREE_SYSTEM_ZONE, IniFileAssign.ITEM_SYSTEM_CAMERA_AUTH, -1, (int)i, (int)j, IniFileAssign.Item_Text, 1);
                            recProp.Add(recData);
                            (recData as IDisposable)?.Dispose();
                        }
                    }
                }
            }
            return ExportAndImport.RESULT_OK;
        }

        /// <summary>
        /// バイナリファイルチェック
        /// </summary>
        /// <param name="pFileBuf">ファイルデーターへのポインター</param>
        /// <param name="dwFileLen">ファイルサイズ</param>
        protected unsafe override int ValidSetupFileBin(Byte* pFileBuf, int dwFileLen)
        {
            // Version is checked before size, so a file with both wrong reports only the version
            // error.
            int nRtn;

            //バージョンチェック
            nRtn = CheckVerBin(*((UInt16*)pFileBuf + 2));
            if (ExportAndImport.RESULT_OK != nRtn)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 300, *((UInt16*)pFileBuf + 2)));
                return nRtn;
            }
            //サイズチェック
            nRtn = CheckSizeBin(dwFileLen);
            if (ExportAndImport.RESULT_OK != nRtn)
            {
                AppLog.WriteOld("Size Error!:" + 308);
                return nRtn;
            }
            return ExportAndImport.RESULT_OK;
        }

        /// <summary>
        /// ソフトウェアVer【50X】
        /// </summary>
        /// <returns>ソフトウェアVer</returns>
        protected override UInt16 GetSoftwareVersion()
        {
            // SetupVerBin writes this as the file's version word, and ValidSetupFileBinCsv uses it
            // as the lower bound that triggers the full version and size checks.
            return 0xFFE9;
        }

        /// <summary>
        /// Nx格納ファイルサイズ【50X】
        /// </summary>
        /// <returns>データサイズ</returns>
        protected override int GetFileSizeNx4()
        {
            // This equals the stored sum's offset 471412 plus 4 bytes, so the file ends two bytes
            // after the checksum word.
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
            // The pair written above puts the version word at byte 4 and, at byte 6, the sum of
            // its two bytes: for 0xFFE9 that is 0xE9 + 0xFF = 233 + 255 = 488.
            return ExportAndImport.RESULT_OK;
        }

        /// <summary>
        /// バイナリファイルチェック
        /// </summary>
        /// <param name="pFileBuf">ファイルデーターへのポインター</param>
        /// <param name="dwFileLen">ファイルサイズ</param>
        protected unsafe override int ValidSetupFileBinCsv(Byte* pFileBuf, int dwFileLen)
        {
            int nRtn;

            //形式チェック file.header.pHead->usKegasyu
            if (0x10 != *(pFileBuf + 8))
            {
                // Byte 8 of the header must be 0x10; any other value is rejected as the wrong file
                // type before the version is read.
                return ExportAndImport.RESULT_BIN_TYPE_ERROR;
            }
            //バージョンチェック
            UInt16 usVer = *((UInt16*)pFileBuf + 2);
            // Only versions at or above 0xFFE9 get the version and size checks, and a lower
            // version word passes straight through as RESULT_OK; 0xFFE9 itself is thus the one
            // value that is both checked here and has its user block read by LoadBinCsvNx.
            if (GetSoftwareVersion() <= usVer)
            {
                nRtn = CheckVerBinAll(usVer);
                if (ExportAndImport.RESULT_OK != nRtn)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 381, *((UInt16*)pFileBuf + 2)));
                    return nRtn;
                }
                //サイズチェック
                nRtn = CheckSizeBinAll(dwFileLen);
                if (ExportAndImport.RESULT_OK != nRtn)
                {
                    AppLog.WriteOld("Size Error!:" + 389);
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
            // Only the exact value 0xFFE9 is accepted here; every other version goes to the base
            // class's check.
            if (0xFFE9 != fileVersion)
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
            // Size follows the same pattern: exactly 0x73178 bytes passes, and any other length is
            // judged by the base class.
            if (0x73178 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return ExportAndImport.RESULT_OK;
        }
    }
}
