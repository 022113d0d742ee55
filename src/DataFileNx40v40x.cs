/*
 * Reads and writes the fields this setup-file level adds: a privacy recording flag and a pair
 * channel for each of 192 cameras, the viewer camera byte, and a name and message id for each of 8
 * external alarms. Each override first runs the base and then works on the same raw buffer. The
 * camera and viewer bytes lie inside the main range 0..301911, whose sum SaveBinNx stores at
 * 301912. The alarm slots fill the block 320408..320855, which has its own ushort sum at 320856,
 * and the version and size overrides describe a 320860-byte file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

using Lorvolin.Bus.AdminConsole;
using Lorvolin.Bus.AdminConsole.AcCommon;            // Class AcCommon
using Lorvolin.Bus.AdminConsole.AcDocument;          // Class RecProperties, RecPropertiesNxXXX

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class DataFileNx40v40x : DataFileNx40v31x
    {
        public DataFileNx40v40x() : base() { }

        // バイナリファイルを旧情報にロード
        override protected unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int errCode;
            ushort u16SumValue;
            ushort u16FileSum;

            // The base result is returned unchanged, and this level reads nothing after a base
            // failure.
            errCode = base.LoadBinNx(pDat, nFileSize, propRec);
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.18より前のSWで1.0.7.76以降のとき
            {
                // The summed length 320856 - 320408 = 448 is exactly 8 alarm slots of 56 bytes.
                u16SumValue = SETUP_SumValue(((byte*)pDat + 320408), (320856 - 320408));
                u16FileSum = *(ushort*)((byte*)pDat + 320856);

                if (u16SumValue != u16FileSum)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, u16SumValue, u16FileSum)); //75(North America) 418(UL)
                    return AcCode.ERR_SETUP_CHKSUM;
                }

                // U_画像-CAM画像-Cam1～Cam192-プライバシーゾーン記録許可
                for (int no = 0; no < 192; no++)
                {
                    // Camera no has its record flag at 423 + 376*no (457 - 0x22) and its pair
                    // channel 34 bytes later at 457 + 376*no. For no = 191 these are 72239 and
                    // 72273, both in the main range.
                    propRec.SetValue(RecPropPara.RP_SEC_SNW_CAM_SEC_NW_CAM_SET_ARRAY_B_PRIVACY_REC_CAM, no, *((byte*)pDat + 457 - 0x22 + 376 * no));//default:0 //プライバシーゾーン記録有無
                    propRec.SetValue(RecPropPara.RP_SEC_SNW_CAM_SEC_NW_CAM_SET_ARRAY_B_PRIVACY_PAIR_CH, no, *((byte*)pDat + 457 + 376 * no));//default:0 //組み合わせるチャンネル
                }
                // U_記録-イベント記録-ビュワー表示カメラ番号
                propRec.SetValue(RecPropPara.RP_SEC_SREC_EVENT_S_EVENT_SETUP_B_VIEW_CAM, *((byte*)pDat + 79122));//default:0 //ビュワー表示カメラ
                // U_アラーム-外部アラーム- 外部アラーム1～8-コメント
                for (int no = 0; no < 8; no++)
                {
                    // Alarm slot no starts at 320408 + 56*no (320460 - 0x34) with a 49-byte UTF-8
                    // name, and its ushort message id sits at +52. Slot 7 spans 320800..320855 and
                    // ends the summed block.
                    string StrExtAlarmName = GetStringUtf8(((byte*)pDat + 320460 - 0x34 + 56 * no), 16 * 3 + 1);//default:非表示説明
                    propRec.SetValue(RecPropPara.RP_SEC_SEXT_ALARM_S_ALARM_ARRAY_B_NAME, no, StrExtAlarmName);//設定値:[T_O040文字] 名称
                    propRec.SetValue(RecPropPara.RP_SEC_SEXT_ALARM_S_ALARM_ARRAY_W_MSG_ID, no, *(ushort*)((byte*)pDat + 320460 + 56 * no));//default:0 //メッセージ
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
            // The base has laid out and summed the buffer by now; the writes below change it,
            // which is why both sums are recomputed at the end.
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // Utf-8
            System.Text.Encoding u8 = System.Text.Encoding.GetEncoding("utf-8");

            // vA.1.18より前のSWで1.0.7.76以降のとき
            {
                // ファイルフォーマット
                *((int*)pDat + 0) = -411113602;//-0x186A8002;

                // U_画像-CAM画像-Cam1～Cam192-プライバシーゾーン記録許可
                for (int no = 0; no < 192; no++)
                {
                    // The sbyte cast keeps the low byte; in an unchecked context 200 is stored as
                    // 0xC8, and the unsigned read in LoadBinNx gives 200 again.
                    propRec.GetValue(RecPropPara.RP_SEC_SNW_CAM_SEC_NW_CAM_SET_ARRAY_B_PRIVACY_REC_CAM, no, out val);
                    *((sbyte*)pDat + 457 - 0x22 + 376 * no) = (sbyte)val;//default:0 //プライバシーゾーン記録有無

                    propRec.GetValue(RecPropPara.RP_SEC_SNW_CAM_SEC_NW_CAM_SET_ARRAY_B_PRIVACY_PAIR_CH, no, out val);
                    *((sbyte*)pDat + 457 + 376 * no) = (sbyte)val;//default:0 //組み合わせるチャンネル

                }
                // U_記録-イベント記録-ビュワー表示カメラ番号
                propRec.GetValue(RecPropPara.RP_SEC_SREC_EVENT_S_EVENT_SETUP_B_VIEW_CAM, out val);
                *((sbyte*)pDat + 79122) = (sbyte)val;      //［イベント設定］  //0:表示カメラ1 //default:0 //ビュワー表示カメラ
                // U_アラーム-外部アラーム- 外部アラーム1～8-コメント
                for (int no = 0; no < 8; no++)
                {
                    string bName;
                    propRec.GetValue(RecPropPara.RP_SEC_SEXT_ALARM_S_ALARM_ARRAY_B_NAME, no, out bName);
                    // The name is measured in UTF-8 bytes, not characters: a name of three
                    // two-byte characters fills bytes 0..5 of the slot, and bytes 6..48 are
                    // zeroed.
                    byte[] u8Buf = u8.GetBytes(bName);
                    int nLength = 0;

                    {
                        // Copies at most the 49 bytes that the load reads, and clears the rest of
                        // them; the slot holds 52 bytes before the message id at +0x34.
                        do
                        {
                            *((byte*)pDat + 320460 - 0x34 + 56 * no + nLength) = (nLength < u8Buf.Length) ? u8Buf[nLength] : (byte)0;

                            // The do-while writes a byte before testing and stops after index 48,
                            // so exactly 49 bytes are written for any name length, including an
                            // empty name.
                            if (++nLength >= 16 * 3 + 1)
                            {
                                break;
                            }
                        } while (true);
                    }
                    // The short written here and the ushort read on load share the same two bytes,
                    // so the id round-trips.
                    propRec.GetValue(RecPropPara.RP_SEC_SEXT_ALARM_S_ALARM_ARRAY_W_MSG_ID, no, out val);
                    *(short*)((byte*)pDat + 320460 + 56 * no) = (short)val;//default:0 //メッセージ
                }
            }

            // サム部を除いたセットアップファイルサム
            {
                // The main sum over bytes 0..301911 must be computed after the camera and viewer
                // writes above, because those bytes lie in that range. The derived levels compute
                // it again after their own writes, and the alarm block sum follows here.
                u16Sum = SETUP_SumValue((byte*)pDat, 301912);
                *(ushort*)((byte*)pDat + 301912) = u16Sum;    //［整流］  //check sum
                // サム計算 
                u16Sum = SETUP_SumValue(((byte*)pDat + 320408), (320856 - 320408));
                *(ushort*)((byte*)pDat + 320856) = u16Sum;    //［整流］  //check sum
            }

            return AcCode.NO_ERR;
        }

        // csvセットアップファイルリストを非IPカメラのセットアップ情報にロード
        override protected unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int errCode;

            // Base entries come first in recProp.
            errCode = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model); ;
            if (AcCode.NO_ERR != errCode) { return errCode; }

            // vA.1.17より前のSWで1.0.7.76以降のとき
            if (RecPropCtrl.SETUP_VER_3_8 >= *(ushort*)((byte*)pDat + 4))
            {
                // Listed only for files whose version word is at most SETUP_VER_3_8; recPropNx
                // only converts raw bytes into display text.
                RecProperties recPropNx = new RecPropertiesNx4V40x();
                recPropNx.InitFuncs(true);
                string str = null;

                ushort u16SumValue;
                ushort u16FileSum;
                u16SumValue = SETUP_SumValue(((byte*)pDat + 320408), (320856 - 320408));
                u16FileSum = *(ushort*)((byte*)pDat + 320856);

                // A bad alarm block sum ends the listing with ERR_SETUP_CHKSUM after the base
                // entries are already in recProp.
                if (u16SumValue != u16FileSum)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 418, u16SumValue, u16FileSum));
                    return AcCode.ERR_SETUP_CHKSUM;
                }

                for (int no = 0; no < 192; no++)
                {
                    // Privacy bytes are listed as plain decimal text rather than through
                    // GetString, so a raw 0 appears as "0".
                    str = ((int)*((byte*)pDat + 457 - 0x22 + 376 * no)).ToString();
                    using (var tempProp = new RecStructData(
                        "sNW_Cam.sNWCamSet[" + no + "].bPrivacyRecCam", str,
                        RecPropCtrl.U_IMAGE_CAM_SETTING, RecPropCtrl.U_CAM_SETTING_PRIVACY_ZONE, RecPropCtrl.U_CAM_SETTING_PRIVACY_ZONE_REC, -1, -1)) { recProp.Add(tempProp); }

                    str = ((int)*((byte*)pDat + 457 + 376 * no)).ToString();
                    using (var tempProp = new RecStructData(
                        "sNW_Cam.sNWCamSet[" + no + "].bPrivacyPairCH ", str,
                        RecPropCtrl.U_IMAGE_CAM_SETTING, RecPropCtrl.U_CAM_SETTING_PRIVACY_ZONE, RecPropCtrl.U_CAM_SETTING_PRIVACY_ZONE_REC, -1, -1)) { recProp.Add(tempProp); }
                }

                // A nonzero GetString result lists the viewer camera with an empty value.
                if (0 != recPropNx.GetString(RecPropPara.RP_SEC_SREC_EVENT_S_EVENT_SETUP_B_VIEW_CAM, *((byte*)pDat + 79122), out str))//default:0 //ビュワー表示カメラ
                {
                    str = string.Empty;
                }
                using (var tempProp = new RecStructData("sRecEvent.sEventSetup.bViewCam", str,
                    RecPropCtrl.U_EVENT, RecPropCtrl.U_EVENT_EVENT_ACT, RecPropCtrl.U_EVENT_EVENT_ACT_VIEW_CAM, -1, -1, -1)) { recProp.Add(tempProp); }// ビュワー表示カメラ

                for (int no = 0; no < 8; no++)
                {
                    string StrExtAlarmName = GetStringUtf8(((byte*)pDat + 320460 - 0x34 + 56 * no), 16 * 3 + 1);//default:非表示説明
                    using (var tempPropName = new RecStructData("sExtAlarm.sAlarm[" + no + "].bName", StrExtAlarmName,
                        RecPropCtrl.U_EVENT, RecPropCtrl.U_EVENT_EX_ALM, RecPropCtrl.U_EVENT_EX_ALM_ALM, -1, -1)) { recProp.Add(tempPropName); }//設定値:[T_O040文字] 名称

                    // Indexing a ushort pointer with 320460/2 + 56*no/2 reaches byte 320460 +
                    // 56*no, the same message id offset LoadBinNx reads. Both terms are even, so
                    // the halving loses nothing.
                    str = ((int) * ((ushort*)pDat + 320460 / 2 + 56 * no / 2)).ToString();//default:0 //メッセージ
                    using (var tempProp = new RecStructData("sExtAlarm.sAlarm[" + no + "].wMsgId ", str,
                        RecPropCtrl.U_EVENT, RecPropCtrl.U_EVENT_EX_ALM, RecPropCtrl.U_EVENT_EX_ALM_SET, -1, -1)) { recProp.Add(tempProp); }//default:0 //メッセージ
                }
            }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証
        override unsafe protected int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // Version first, then size; only the first failure is logged and returned.
            int errCode = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (AcCode.NO_ERR != errCode)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 227, *(ushort*)(pFileBuf + 4)));
                return errCode;
            }
            errCode = CheckSizeBin(dwFileLen);
            if (AcCode.NO_ERR != errCode)
            {
                AppLog.WriteOld("Size Error!:" + 235);
                return errCode;
            }
            return AcCode.NO_ERR;
        }

        // ソフトウェアバージョンを取得
        override protected ushort GetSoftwareVersion()
        {
            // This value feeds SetupVerBin and the newer-file test in ValidSetupFileBinCsv.
            return RecPropCtrl.SETUP_VER_3_8;
        }

        // ファイルサイズの取得
        override protected int GetFileSizeNx4() { return 320860; }

        // バイナリセットアップファイルにファイルバージョンをセット
        override unsafe protected int SetupVerBin(void* pDat)
        {
            ushort fileVersion = GetSoftwareVersion();

            *(ushort*)((byte*)pDat + 4) = fileVersion;
            *(short*)((byte*)pDat + 6) = (short)((fileVersion & 0x00ff) + (fileVersion >> 8));

            return AcCode.NO_ERR;
        }

        // csvファイルリストセットアップファイルの妥当性検証
        override unsafe protected int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            byte ver;

            // The CSV format byte at offset 8 must equal CSV_VER_3_1 before the version word is
            // looked at.
            ver = *(byte*)(pFileBuf + 8);

            if (RecPropCtrl.CSV_VER_3_1 != ver)
            {
                return AcCode.ERR_INCORRECT_VERSION;
            }

            // US取材用上位バージョンの場合
            ushort u16FileVersion = *((ushort*)(pFileBuf + 4));
            // Older files are accepted here without version or size checks.
            if (GetSoftwareVersion() <= u16FileVersion)
            {
                // ファイルバージョン確認
                int iRet = CheckVerBinAll(u16FileVersion);
                if (AcCode.NO_ERR != iRet)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 308, *(ushort*)(pFileBuf + 4)));
                    return iRet;
                }

                // データサイズ確認
                iRet = CheckSizeBinAll(dwFileLen);
                if (AcCode.NO_ERR != iRet)
                {
                    AppLog.WriteOld("Size Error!:" + 316);
                    return iRet;
                }
            }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証(ファイルバージョン)
        override protected int CheckVerBinAll(ushort fileVersion)
        {
            // Only SETUP_VER_3_8 is accepted at this level; other versions are judged by the base.
            if (RecPropCtrl.SETUP_VER_3_8 != fileVersion) { return base.CheckVerBinAll(fileVersion); }

            return AcCode.NO_ERR;
        }

        // バイナリセットアップファイルの妥当性検証(ファイルサイズ)
        override protected int CheckSizeBinAll(int len)
        {
            // The size test follows the same pattern with SETUP_SIZE_3_8.
            if (RecPropCtrl.SETUP_SIZE_3_8 != len) { return base.CheckSizeBinAll(len); }

            return AcCode.NO_ERR;
        }
    }
}
