/*
 * Adds the SNMP subnet-only byte at offset 292897 to the setup-file chain. The byte lies inside
 * the main range 0..301911, so no new block or checksum is added. Load reads it after the base
 * chain, save writes it and recomputes the main sum at 301912, and the file size stays 320872 as
 * in DataFileNx40v41x. The version overrides report and accept SETUP_VER_3_10 before deferring to
 * the base.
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
    public class DataFileNx40v42x : DataFileNx40v41x
    {
        public DataFileNx40v42x() : base() { }

        // バイナリファイルを旧情報にロード
        override protected unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int errCode;

            // This level checks no sum of its own; the byte is read only once the base chain has
            // succeeded.
            errCode = base.LoadBinNx(pDat, nFileSize, propRec);
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.20より前のSWのとき
            {
                // U_ネットワーク-ネットワーク-SNMP-サブネット内限定
                propRec.SetValue(RecPropPara.RP_SEC_SNWSET_UP_S_NW_SNMP_B_SUB_NET_ONLY, *((byte*)pDat + 292897));//default:0//サブネット内限定
            }

            return AcCode.NO_ERR;
        }

        // バイナリファイルを非IPカメラ設定ファイルにセーブ
        override protected unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int errCode;
            int val;

            // 旧セットアップメニューファイルをセーブ
            errCode = base.SaveBinNx(pDat, nFileSize, propRec);
            // Base fields and sums are in place, but the SNMP byte written below changes the main
            // range, so the main sum is rebuilt after it.
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.20より前のSWのとき
            {
                // ファイルフォーマット
                *((int*)pDat + 0) = -411113602;//-0x186A8002;

                // U_ネットワーク-ネットワーク-SNMP-サブネット内限定
                propRec.GetValue(RecPropPara.RP_SEC_SNWSET_UP_S_NW_SNMP_B_SUB_NET_ONLY, out val);
                *((sbyte*)pDat + 292897) = (sbyte)val;//default:0//サブネット内限定
            }

            // サム部を除いたセットアップファイルサム
            {
                ushort u16Sum;
                // DataFileNx40Rev43 writes only past 320872, so this is the last main-sum
                // computation when that class saves, and every main-range write must come before
                // it.
                u16Sum = SETUP_SumValue((byte*)pDat, 301912);
                *(ushort*)((byte*)pDat + 301912) = u16Sum;    //［整流］  //check sum
            }

            return AcCode.NO_ERR;
        }

        // csvセットアップファイルリストを非IPカメラのセットアップ情報にロード
        override protected unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int errCode;

            // Base entries precede the SNMP entry in recProp.
            errCode = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model); ;
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.19より前のSWのとき
            if (RecPropCtrl.SETUP_VER_3_10 >= *(ushort*)((byte*)pDat + 4))
            {
                // Listed only for files whose version word is at most SETUP_VER_3_10; no checksum
                // guards this byte here.
                RecProperties recPropNx = new RecPropertiesNx4V42x();
                recPropNx.InitFuncs(true);
                string str = null;

                // A nonzero GetString result lists the entry with an empty value.
                if (0 != recPropNx.GetString(RecPropPara.RP_SEC_SNWSET_UP_S_NW_SNMP_B_SUB_NET_ONLY, *((byte*)pDat + 292897), out str))//default:0//サブネット内限定
                {
                    str = string.Empty;
                }
                using (var tempProp = new RecStructData("sNWSetup.sNwSnmp.bSubNetOnly", str,
                    RecPropCtrl.U_NETWORK, RecPropCtrl.U_NETWORK_NETWORK, RecPropCtrl.U_NETWORK_NETWORK_SNMP, -1, -1, -1)) { recProp.Add(tempProp); }// サブネット内限定
            }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証
        override unsafe protected int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // Version before size; the first failure is logged and returned.
            int errCode = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (AcCode.NO_ERR != errCode)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 158, *(ushort*)(pFileBuf + 4)));
                return errCode;
            }
            errCode = CheckSizeBin(dwFileLen);
            if (AcCode.NO_ERR != errCode)
            {
                AppLog.WriteOld("Size Error!:" + 166);
                return errCode;
            }
            return AcCode.NO_ERR;
        }

        // ソフトウェアバージョンを取得
        override protected ushort GetSoftwareVersion()
        {
            return RecPropCtrl.SETUP_VER_3_10;
        }

        // ファイルサイズの取得
        override protected int GetFileSizeNx4() { return 320872; }

        // バイナリセットアップファイルにファイルバージョンをセット
        override unsafe protected int SetupVerBin(void* pDat)
        {
            // Offset 6 gets the sum of the version's low and high bytes, for example 0x01 + 0x04 =
            // 5 for 0x0104.
            ushort fileVersion = GetSoftwareVersion();

            *(ushort*)((byte*)pDat + 4) = fileVersion;
            *(short*)((byte*)pDat + 6) = (short)((fileVersion & 0x00ff) + (fileVersion >> 8));

            return AcCode.NO_ERR;
        }

        // csvファイルリストセットアップファイルの妥当性検証
        override unsafe protected int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            byte ver;

            // A CSV format byte other than CSV_VER_3_1 is rejected with ERR_INCORRECT_VERSION.
            ver = *(byte*)(pFileBuf + 8);

            if (RecPropCtrl.CSV_VER_3_1 != ver)
            {
                return AcCode.ERR_INCORRECT_VERSION;
            }

            // US取材用上位バージョンの場合
            ushort u16FileVersion = *((ushort*)(pFileBuf + 4));
            // Only files at or above SETUP_VER_3_10 have their version and size checked; older
            // ones pass as they are.
            if (GetSoftwareVersion() <= u16FileVersion)
            {
                // ファイルバージョン確認
                int iRet = CheckVerBinAll(u16FileVersion);
                if (AcCode.NO_ERR != iRet)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 239, *(ushort*)(pFileBuf + 4)));
                    return iRet;
                }

                // データサイズ確認
                iRet = CheckSizeBinAll(dwFileLen);
                if (AcCode.NO_ERR != iRet)
                {
                    AppLog.WriteOld("Size Error!:" + 247);
                    return iRet;
                }
            }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証(ファイルバージョン)
        override protected int CheckVerBinAll(ushort fileVersion)
        {
            // SETUP_VER_3_10 is accepted here; other versions go to the base.
            if (RecPropCtrl.SETUP_VER_3_10 != fileVersion) { return base.CheckVerBinAll(fileVersion); }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証(ファイルサイズ)
        override protected int CheckSizeBinAll(int len)
        {
            // SETUP_SIZE_3_10 is accepted here; other sizes go to the base.
            if (RecPropCtrl.SETUP_SIZE_3_10 != len) { return base.CheckSizeBinAll(len); }

            return AcCode.NO_ERR;
        }
    }
}
