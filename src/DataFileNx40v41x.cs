/*
 * Adds two fields: the PoE error detection byte at 301901, inside the main summed range, and eight
 * TLS version bytes. The TLS bytes form their own block, 320860..320867, with a ushort sum at
 * 320868. Load, save and CSV listing each run the base chain first and then handle these bytes,
 * and save recomputes both sums afterwards. The version and size overrides describe a 320872-byte
 * file, so the new block starts exactly where the DataFileNx40v40x file ended.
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
    public class DataFileNx40v41x : DataFileNx40v40x
    {
        public DataFileNx40v41x() : base() { }

        // バイナリファイルを旧情報にロード
        override protected unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int errCode;
            ushort u16SumValue;
            ushort u16FileSum;

            // The DataFileNx40v40x reads and checks run first, and their failure is passed
            // straight back.
            errCode = base.LoadBinNx(pDat, nFileSize, propRec);
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.19より前のSWのとき
            {
                // The block is 320868 - 320860 = 8 bytes, exactly the eight TLS entries.
                u16SumValue = SETUP_SumValue(((byte*)pDat + 320860), (320868 - 320860));
                u16FileSum = *(ushort*)((byte*)pDat + 320868);

                // On mismatch neither the PoE nor the TLS values are stored, while whatever the
                // base stored stays in propRec.
                if (u16SumValue != u16FileSum)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, u16SumValue, u16FileSum)); //75(North America) 418(UL)
                    return AcCode.ERR_SETUP_CHKSUM;
                }

                // U_システム-外部管理-セキュリティ-PoEサポート対象外機器のPoE給電エラー検出
                propRec.SetValue(RecPropPara.RP_SEC_SMAINTE_NANCE_B_POE_SUP_ERR_DETECT, *((byte*)pDat + 301901));//default:0//PoEサポート対象外機器のPoE給電エラー検出有無
                // U_ネットワーク-セキュリティ-PC TLS-TLSバージョン
                for (int no = 0; no < 8; no++)
                {
                    // TLS entry no is simply byte 320860 + no, for no = 0..7.
                    propRec.SetValue(RecPropPara.RP_SEC_SSEC_PC_TLS_B_VERSION, no, (*((byte*)pDat + 320860 + no)));//設定値  //default:0:TLS v1.2
                }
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
            // The base has already written its fields and sums; the PoE and TLS writes below are
            // followed by a fresh computation of both sums.
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.19より前のSWのとき
            {
                // ファイルフォーマット
                *((int*)pDat + 0) = -411113602;//-0x186A8002;

                // U_システム-外部管理-セキュリティ-PoEサポート対象外機器のPoE給電エラー検出
                propRec.GetValue(RecPropPara.RP_SEC_SMAINTE_NANCE_B_POE_SUP_ERR_DETECT, out val);
                *((sbyte*)pDat + 301901) = (sbyte)val;//default:0//PoEサポート対象外機器のPoE給電エラー検出有無
                // U_ネットワーク-セキュリティ-PC TLS-TLSバージョン
                for (int no = 0; no < 8; no++)
                {
                    propRec.GetValue(RecPropPara.RP_SEC_SSEC_PC_TLS_B_VERSION, no, out val); //設定値  //default:0:TLS v1.2
                    *((sbyte*)pDat + 320860 + no) = (sbyte)val;
                }
            }

            // サム部を除いたセットアップファイルサム
            {
                // The main sum must be recomputed because byte 301901 lies in 0..301911, while the
                // TLS bytes change only the block sum at 320868.
                u16Sum = SETUP_SumValue((byte*)pDat, 301912);
                *(ushort*)((byte*)pDat + 301912) = u16Sum;    //［整流］  //check sum
                // サム計算 
                u16Sum = SETUP_SumValue(((byte*)pDat + 320860), (320868 - 320860));
                *(ushort*)((byte*)pDat + 320868) = u16Sum;    //［整流］  //check sum
            }

            return AcCode.NO_ERR;
        }

        // csvセットアップファイルリストを非IPカメラのセットアップ情報にロード
        override protected unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int errCode;

            // Base entries precede this level's entries in recProp.
            errCode = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model); ;
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.18より前のSWのとき
            if (RecPropCtrl.SETUP_VER_3_9 >= *(ushort*)((byte*)pDat + 4))
            {
                // Runs only for files with a version word of at most SETUP_VER_3_9; recPropNx
                // converts raw bytes to display text.
                RecProperties recPropNx = new RecPropertiesNx4V41x();
                recPropNx.InitFuncs(true);
                string str = null;

                ushort u16SumValue;
                ushort u16FileSum;
                u16SumValue = SETUP_SumValue(((byte*)pDat + 320860), (320868 - 320860));
                u16FileSum = *(ushort*)((byte*)pDat + 320868);

                // A bad TLS block sum ends the listing after the base entries and before the PoE
                // entry.
                if (u16SumValue != u16FileSum)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 383, u16SumValue, u16FileSum)); //75(North America) 419(UL) 383(ManagementIPC)
                    return AcCode.ERR_SETUP_CHKSUM;
                }

                // A nonzero GetString result gives an empty value rather than an error.
                if (0 != recPropNx.GetString(RecPropPara.RP_SEC_SMAINTE_NANCE_B_POE_SUP_ERR_DETECT, *((byte*)pDat + 301901), out str))//default:0//PoEサポート対象外機器のPoE給電エラー検出有無
                {
                    str = string.Empty;
                }
                using (var tempProp = new RecStructData("sMaintenance.bPoeSupErrDetect", str,
                    RecPropCtrl.U_MAIN, RecPropCtrl.U_MAIN_OTH, RecPropCtrl.U_MAIN_OTH_POE_ERR, -1, -1, -1)) { recProp.Add(tempProp); }// PoEサポート対象外機器のPoE給電エラー検出有無

                // Only entries 1 and 2 are listed, bytes 320861 and 320862, with ids 6000391 + no
                // - 1, which gives 6000391 and 6000392.
                for (int no = 1; no <= 2; no++)
                {
                    if (0 != recPropNx.GetString(RecPropPara.RP_SEC_SSEC_PC_TLS_B_VERSION, *((byte*)pDat + 320860 + no), out str))//default:0 //設定値  //default:0:TLS v1.2
                    {
                        str = string.Empty;
                    }
                    using (var tempProp = new RecStructData("sSecPcTls.bVersion[" + no + "]", str,
                        RecPropCtrl.U_NETWORK, RecPropCtrl.U_NETWORK_SECUT, RecPropCtrl.U_NETWORK_SECUT_PC_TLS, 6000391 + no - 1, -1, -1)) { recProp.Add(tempProp); }//設定値
                }
            }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証
        override unsafe protected int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // Logs and returns the version error before the size is checked.
            int errCode = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (AcCode.NO_ERR != errCode)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 192, *(ushort*)(pFileBuf + 4)));
                return errCode;
            }
            errCode = CheckSizeBin(dwFileLen);
            if (AcCode.NO_ERR != errCode)
            {
                AppLog.WriteOld("Size Error!:" + 200);
                return errCode;
            }
            return AcCode.NO_ERR;
        }

        // ソフトウェアバージョンを取得
        override protected ushort GetSoftwareVersion()
        {
            return RecPropCtrl.SETUP_VER_3_9;
        }

        // ファイルサイズの取得
        override protected int GetFileSizeNx4() { return 320872; }

        // バイナリセットアップファイルにファイルバージョンをセット
        override unsafe protected int SetupVerBin(void* pDat)
        {
            // The word at offset 6 is the byte sum of the version; a version word 0x0203 would
            // give 0x02 + 0x03 = 5.
            ushort fileVersion = GetSoftwareVersion();

            *(ushort*)((byte*)pDat + 4) = fileVersion;
            *(short*)((byte*)pDat + 6) = (short)((fileVersion & 0x00ff) + (fileVersion >> 8));

            return AcCode.NO_ERR;
        }

        // csvファイルリストセットアップファイルの妥当性検証
        override unsafe protected int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            byte ver;

            // Offset 8 holds the CSV format byte, which must equal CSV_VER_3_1.
            ver = *(byte*)(pFileBuf + 8);

            if (RecPropCtrl.CSV_VER_3_1 != ver)
            {
                return AcCode.ERR_INCORRECT_VERSION;
            }

            // US取材用上位バージョンの場合
            ushort u16FileVersion = *((ushort*)(pFileBuf + 4));
            // Versions below SETUP_VER_3_9 skip both checks; equal or newer ones are validated
            // against the chain.
            if (GetSoftwareVersion() <= u16FileVersion)
            {
                // ファイルバージョン確認
                int iRet = CheckVerBinAll(u16FileVersion);
                if (AcCode.NO_ERR != iRet)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 273, *(ushort*)(pFileBuf + 4)));
                    return iRet;
                }

                // データサイズ確認
                iRet = CheckSizeBinAll(dwFileLen);
                if (AcCode.NO_ERR != iRet)
                {
                    AppLog.WriteOld("Size Error!:" + 281);
                    return iRet;
                }
            }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証(ファイルバージョン)
        override protected int CheckVerBinAll(ushort fileVersion)
        {
            // Accepts SETUP_VER_3_9 and leaves any other value to the base.
            if (RecPropCtrl.SETUP_VER_3_9 != fileVersion) { return base.CheckVerBinAll(fileVersion); }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証(ファイルサイズ)
        override protected int CheckSizeBinAll(int len)
        {
            // Sizes other than SETUP_SIZE_3_9 are judged by the base.
            if (RecPropCtrl.SETUP_SIZE_3_9 != len) { return base.CheckSizeBinAll(len); }

            return AcCode.NO_ERR;
        }
    }
}
