/*
 * Extends the DataFileNx40v42x handler with one byte, the external alarm recording extension at
 * offset 320872. That byte sits in its own 8-byte block, 320872..320879, with a ushort sum at
 * 320880. Load, save and CSV listing each run the whole base chain first and then handle only this
 * byte, so all older fields are processed before it. The version and size overrides describe a
 * 320884-byte file, accept this level's version and pass any other version to the base.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Microsoft.Win32;

// 外部参照
using Lorvolin.Bus.AdminConsole.AcCommon;            // Class AcCommon
using Lorvolin.Bus.AdminConsole.AcDocument;          // Class RecProperties

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx40Rev43 : DataFileNx40v42x
    {
        public DataFileNx40Rev43() : base() { }

        // バイナリファイルを旧情報にロード
        override protected unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int errCode;
            ushort u16SumValue;
            ushort u16FileSum;

            // The base chain parses and checks every older block first, and its error is returned
            // before this block is read.
            errCode = base.LoadBinNx(pDat, nFileSize, propRec);
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.21より前のSWのとき
            {
                // The length 320880 - 320872 = 8 covers the whole block, though only its first
                // byte holds a field.
                u16SumValue = SETUP_SumValue(((byte*)pDat + 320872), (320880 - 320872));
                u16FileSum = *(ushort*)((byte*)pDat + 320880);

                // A mismatch returns after the base has already stored its values in propRec, so
                // those stay set while the extension field is left unset.
                if (u16SumValue != u16FileSum)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 74, u16SumValue, u16FileSum)); //75(North America) 418(UL)
                    return AcCode.ERR_SETUP_CHKSUM;
                }

                // U_記録-イベント記録-外部アラーム記録期間延長
                propRec.SetValue(RecPropPara.RP_SEC_SEVENT_ONVIF_B_EVE_REC_EXTEND, *((byte*)pDat + 320872));//default:0//外部アラーム記録期間延長
            }

            return AcCode.NO_ERR;
        }

        // バイナリファイルを非IPカメラ設定ファイルにセーブ
        override protected unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int errCode;
            int val;
            ushort u16Sum;

            // 旧セットアップメニューファイルをセーブ
            errCode = base.SaveBinNx(pDat, nFileSize, propRec);
            // By now the base has written and summed everything up to offset 320872; below, the
            // format word is rewritten and only the extension byte is added.
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.21より前のSWのとき
            {
                // ファイルフォーマット
                *((int*)pDat + 0) = -411113602;//-0x186A8002;

                // U_記録-イベント記録-外部アラーム記録期間延長
                propRec.GetValue(RecPropPara.RP_SEC_SEVENT_ONVIF_B_EVE_REC_EXTEND, out val);
                *((sbyte*)pDat + 320872) = (sbyte)val;//default:0//外部アラーム記録期間延長
            }

            // サム計算 
            {
                // The byte lies past the main sum range 0..301911, so only this block's sum is
                // refreshed. The sum must be computed after the byte is written, or LoadBinNx
                // would reject the saved file.
                byte* pTemp = (((byte*)pDat) + 320872);
                u16Sum = SETUP_SumValue(pTemp, 8);
                *(ushort*)((byte*)pDat + 320880) = u16Sum;    //［整流］  //check sum
            }

            return AcCode.NO_ERR;
        }

        // csvセットアップファイルリストを非IPカメラのセットアップ情報にロード
        override protected unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int errCode;

            // Base entries go into recProp first, so this level's entry is appended after them.
            errCode = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model); ;
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.20より前のSWのとき
            if (RecPropCtrl.SETUP_VER_3_11 >= *(ushort*)((byte*)pDat + 4))
            {
                // Reached only for files whose version word at offset 4 is at most SETUP_VER_3_11;
                // recPropNx is used only to turn the raw byte into display text.
                RecProperties recPropNx = new RecPropertiesNx4V43x();
                recPropNx.InitFuncs(true);
                string str = null;

                ushort u16SumValue;
                ushort u16FileSum;
                u16SumValue = SETUP_SumValue(((byte*)pDat + 320872), (320880 - 320872));
                u16FileSum = *(ushort*)((byte*)pDat + 320880);

                // Here the sum is checked only inside the version branch, so a newer file skips
                // both the check and the entry.
                if (u16SumValue != u16FileSum)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 348, u16SumValue, u16FileSum)); //75(North America) 419(UL)
                    return AcCode.ERR_SETUP_CHKSUM;
                }

                // A nonzero GetString result lists the entry with an empty value instead of ending
                // the listing.
                if (0 != recPropNx.GetString(RecPropPara.RP_SEC_SEVENT_ONVIF_B_EVE_REC_EXTEND, *((byte*)pDat + 320872), out str))//default:0//外部アラーム記録期間延長
                {
                    str = string.Empty;
                }
                using (var tempProp = new RecStructData("sEventOnvif.bEveRecExtend", str,
                    RecPropCtrl.U_EVENT, RecPropCtrl.U_EVENT_EVENT_ACT, 6050002, 6040393, -1, -1)) { recProp.Add(tempProp); }// 外部アラーム記録期間延長
            }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証
        override unsafe protected int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // The version is checked before the size, so a file that is wrong in both reports only
            // the version error.
            int errCode = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (AcCode.NO_ERR != errCode)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 157, *(ushort*)(pFileBuf + 4)));
                return errCode;
            }
            errCode = CheckSizeBin(dwFileLen);
            if (AcCode.NO_ERR != errCode)
            {
                AppLog.WriteOld("Size Error!:" + 165);
                return errCode;
            }
            return AcCode.NO_ERR;
        }

        // ソフトウェアバージョンを取得
        override protected ushort GetSoftwareVersion()
        {
            return RecPropCtrl.SETUP_VER_3_11;
        }

        // ファイルサイズの取得
        override protected int GetFileSizeNx4() { return 320884; }

        // バイナリセットアップファイルにファイルバージョンをセット
        override unsafe protected int SetupVerBin(void* pDat)
        {
            // Writes the version word at offset 4 and the sum of its two bytes at offset 6; for a
            // version word 0x0102 that sum is 0x01 + 0x02 = 3.
            ushort fileVersion = GetSoftwareVersion();

            *(ushort*)((byte*)pDat + 4) = fileVersion;
            *(short*)((byte*)pDat + 6) = (short)((fileVersion & 0x00ff) + (fileVersion >> 8));

            return AcCode.NO_ERR;
        }

        // csvファイルリストセットアップファイルの妥当性検証
        override unsafe protected int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            byte ver;

            ver = *(byte*)(pFileBuf + 8);

            if (RecPropCtrl.CSV_VER_3_1 != ver)
            {
                return AcCode.ERR_INCORRECT_VERSION;
            }

            // US取材用上位バージョンの場合
            ushort u16FileVersion = *((ushort*)(pFileBuf + 4));
            // Files older than this level pass without version or size checks; only equal or newer
            // versions are validated.
            if (GetSoftwareVersion() <= u16FileVersion)
            {
                // ファイルバージョン確認
                int iRet = CheckVerBinAll(u16FileVersion);
                if (AcCode.NO_ERR != iRet)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 238, *(ushort*)(pFileBuf + 4)));
                    return iRet;
                }

                // データサイズ確認
                iRet = CheckSizeBinAll(dwFileLen);
                if (AcCode.NO_ERR != iRet)
                {
                    AppLog.WriteOld("Size Error!:" + 246);
                    return iRet;
                }
            }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証(ファイルバージョン)
        override protected int CheckVerBinAll(ushort fileVersion)
        {
            // Each level accepts its own version here, and its own size below, and passes any
            // other value to the base, so each level accepts one more value than its base.
            if (RecPropCtrl.SETUP_VER_3_11 != fileVersion) { return base.CheckVerBinAll(fileVersion); }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証(ファイルサイズ)
        override protected int CheckSizeBinAll(int len)
        {
            if (RecPropCtrl.SETUP_SIZE_3_11 != len) { return base.CheckSizeBinAll(len); }

            return AcCode.NO_ERR;
        }
    }
}
