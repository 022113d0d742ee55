/*
 * Extends the parent setup-file handler for the file layout stamped with version 63741, which is
 * 122944 bytes long. Binary loading lets the parent chain read first, then checks two extra
 * checksummed blocks and copies single bytes, four per-level snapshot flags and a password into
 * the property record. CSV loading appends the same fields as named RecStructData entries, with
 * text produced by a model-specific definition object. The version and size checks accept exactly
 * 63741 and 122944 and pass any other value to the parent, so the subclasses can put their own
 * values in front of these.
 */
using System;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.CommonUtil;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ファイル:Eu301及びEu201本体設定ファイル.
    /// [内容:]設定データ
    /// [拡張子:] .dat
    /// </summary>
    public class DataFileEuEHLv13x : DataFileEuEHLv10x
    {
        /// <summary>コンストラクタ</summary>
        public DataFileEuEHLv13x()
        {
        }
        #region 通常データのバイナリ読み込みメソッド
        /// <summary>
        /// The parent's fields are read first, and any parent error is returned unchanged before
        /// this layout is touched. pDat must hold at least 122942 bytes, because the highest offset
        /// read here is the checksum word at 122940.
        /// </summary>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int errRtn;                      //関数戻り値

            //親クラスの読み込む
            errRtn = base.LoadBinNx(pDat, nFileSize, propRec);
            if (errRtn != OK_CODE)
            {
                return errRtn;
            }

            //ＳＵＭチェック
            ushort  wSum;
            // First block: the 16 bytes 122900..122915 are summed and compared with the ushort
            // stored just after them at byte 122916, which is index 61458 in ushort units. On a
            // mismatch both values are logged and ERR_FILE_CHANGE is returned before any property
            // of this layout is set.
            wSum = DataFile.SETUP_SumValue(((byte*)pDat + 122900), 122916 - 122900);
            ushort wChk = ((ushort*)pDat)[122916 / 2];
            if (wSum != wChk)
            {
                AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 78, wSum, wChk));
                return ERR_FILE_CHANGE;
            }

            // Second block: the 20 bytes 122920..122939 are checked against the word at 122940.
            // The password field read below sits in this range.
            wSum = DataFile.SETUP_SumValue(((byte*)pDat + 122920), 122940 - 122920);
            wChk = ((ushort*)pDat)[122940 / 2];
            if (wSum != wChk)
            {
                AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 88, wSum, wChk));
                return ERR_FILE_CHANGE;
            }

            //プロパティ設定
            propRec.SetValue((int)StIdNm.ID_MBE_N24_SMAIN_MONI_BYTE, (int)(*((byte*)pDat + 100514)));
            // The three N27 bytes and the two MONILIVE bytes lie inside the first checked block
            // (122900..122915). They are used only after that block has matched its sum.
            propRec.SetValue((int)StIdNm.ID_MBE_N27_BYTE, (int)(*((byte*)pDat + 122908)));
            propRec.SetValue((int)StIdNm.ID_MBE_N27B2_BYTE, (int)(*((byte*)pDat + 122909)));
            propRec.SetValue((int)StIdNm.ID_MBE_N27B3_BYTE, (int)(*((byte*)pDat + 122910)));
            propRec.SetValue((int)StIdNm.ID_MBE_MONILIVE_BYTE, (int)(*((byte*)pDat + 122900)));
            propRec.SetValue((int)StIdNm.ID_MBE_MONILIVE_BYTE2, (int)(*((byte*)pDat + 122901)));
            // These two bytes and the N13 byte lie outside both blocks checked in this method.
            propRec.SetValue((int)StIdNm.ID_MBE_N21_B12, (int)(*((byte*)pDat + 101040)));
            propRec.SetValue((int)StIdNm.ID_MBE_N30_B11, (int)(*((byte*)pDat + 111405)));
            propRec.SetValue((int)StIdNm.ID_MBE_N13_B33, (int)(*((byte*)pDat + 75698)));

            {
                int j;
                // Four snapshot flags sit 8 bytes apart, so j = 0..3 reads bytes 115671, 115679,
                // 115687 and 115695. Each flag becomes a bool that is true only when the byte is
                // exactly 1, so 2 or 255 give false.
                for (j = 0; j < 4; j++)
                {
                    propRec.SetValue((int)StIdNm.ID_MBE_N19_SNAP_B23_03, j,   //InsSubX
                            (1 == (*(((byte*)pDat + 115671) + (8 * j)))));
                }
            }
            {
                // The password is decoded as UTF-8 from byte 122920 with a length argument of 9,
                // inside the second checked block.
                propRec.SetValue((int)StIdNm.ID_MBE_N25_CMOS_PASSWORD, GetStringUtf8((byte*)pDat + 122920, 9));                   //InsSubX
            }
            return OK_CODE;
        }
        #endregion

        #region 通常データのCSV読込メソッド
        /// <summary>
        /// Builds display records instead of properties. The parent appends its records to recProp
        /// first, so the entries added here always follow them. A parent error is returned before
        /// anything is added.
        /// </summary>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int errRtn;                      //関数戻り値
            string binValCont;
            RecProperties recPropDef;        //レコードクラス
            // j is the snapshot-level index for the do-while loop further down. It starts at 0
            // here and is not reset before that loop.
            int j = 0;

            //結果返却の初期化
            errRtn = base.LoadBinCsvNx(pDat, nFileSize , ref recProp, model);
            if (errRtn != OK_CODE)
            {
                return errRtn;
            }

            //ファイルバージョンチェック
            if (63741 >= ((ushort*)pDat)[4 / 2])
            {
                //その機種のdef単位設定クラスを作る
                if ("EU301" == model)
                {
                    // This block runs only when the version word at byte 4 is numerically at most
                    // 63741. The subclasses in this document stamp 63740 and 63739, so their files
                    // take this branch too. A higher number skips the block, and the method
                    // returns OK_CODE with only the parent's records. The model name must match
                    // "EU301", "EU201" or "EU101" exactly; any other string gets
                    // RecPropertiesCommonNu003.
                    recPropDef = new RecPropertiesEu301V13x();
                }
                else if ("EU201" == model)
                {
                    recPropDef = new RecPropertiesEu201V13x();
                }
                else if ("EU101" == model)
                {
                    recPropDef = new RecPropertiesEu101V13x();
                }
                else
                {
                    recPropDef = new RecPropertiesCommonNu003();
                }
                recPropDef.InitFuncs(true);

                // binValCont is shared by every record below. Each lookup either overwrites it or,
                // on a non-zero return, replaces it with an empty string, so a failed lookup never
                // carries the previous field's text into the next record.
                binValCont = null;

                //ＳＵＭチェック
                ushort  wSum;
                // These are the same two block checks as in the binary load. They run before any
                // record of this layout is added, so a bad block adds none of these records. The
                // parent's records stay in recProp.
                wSum = DataFile.SETUP_SumValue(((byte*)pDat + 122900), 122916 - 122900);
                ushort  wChk = ((ushort*)pDat)[122916 / 2];
                if (wSum != wChk)
                {
                    AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 493, wSum, wChk));
                    return ERR_FILE_CHANGE;
                }

                wSum = DataFile.SETUP_SumValue(((byte*)pDat + 122920), 122940 - 122920);
                wChk = ((ushort*)pDat)[122940 / 2];
                if (wSum != wChk)
                {
                    AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 503, wSum, wChk));
                    return ERR_FILE_CHANGE;
                }

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N24_SMAIN_MONI_BYTE, (int)(*((byte*)pDat + 100514)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData = new RecStructData("sDisplay.sMainMoni.sExt.bAlm1ScreenPlay", binValCont
                        , 6010014
                        , 6050000
                        , 6050089);
                recProp.Add(recData);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N27_BYTE, (int)(*((byte*)pDat + 122908)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData2 = new RecStructData("sDetectFrame.bFrame", binValCont
                        , 6010014
                        , 6050000
                        , 6050091);
                recProp.Add(recData2);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N27B2_BYTE, (int)(*((byte*)pDat + 122909)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData3 = new RecStructData("sDetectFrame.bDetermine", binValCont
                        , 6010014
                        , 6050000
                        , 6050091);
                recProp.Add(recData3);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N27B3_BYTE, (int)(*((byte*)pDat + 122910)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData4 = new RecStructData("sDetectFrame.bTrace", binValCont
                        , 6010014
                        , 6050000
                        , 6050094);
                recProp.Add(recData4);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_MONILIVE_BYTE, (int)(*((byte*)pDat + 122900)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData5 = new RecStructData("sLiveMoniExt.bHdmiFixed", binValCont
                        , 6010014
                        , 6050003
                        , 6050072);
                recProp.Add(recData5);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_MONILIVE_BYTE2, (int)(*((byte*)pDat + 122901)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData6 = new RecStructData("sLiveMoniExt.bHdmiResol", binValCont
                        , 6010014
                        , 6050003
                        , 6040042);
                recProp.Add(recData6);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N21_B12, (int)(*((byte*)pDat + 101040)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData7 = new RecStructData("sNWSetup.sNwBase.bHttpServer", binValCont
                        , 6010009
                        , 6030002
                        , 6040407);
                recProp.Add(recData7);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N30_B11, (int)(*((byte*)pDat + 111405)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData8 = new RecStructData("sNWSetup.sNwNtp.bServer", binValCont
                        , 6010009
                        , 6030002
                        , 6040406);
                recProp.Add(recData8);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N13_B33, (int)(*((byte*)pDat + 75698)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData9 = new RecStructData("sNW_Cam.sNwCamComExt.bOnvifH264VideoStrm", binValCont
                        , 6010012
                        , 6030002
                        , 6030255
                        , 6030256);
                recProp.Add(recData9);

                // The do-while visits levels j = 0..3. It reads the same bytes as the binary load
                // (115671 + 8*j) but maps each one through GetString instead of the == 1 test. The
                // level index becomes both the [j] in the setting path and the Y argument.
                do
                {
                    //取り込む
                    if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N19_SNAP_B23_03, (int)(*((byte*)pDat + 115671 + (8 * j))), ref binValCont))
                    {
                        binValCont = string.Empty;
                    }
                    //追加
                    var recData10 = new RecStructData("sUserSetup.sLevel[" + j + "].bSnapShot", binValCont
                            , 6010016
                            , 6070017
                            , 6070029
                            , -1   //X
                            , j    //Y
                            , -1   //Z
                            , 7);  //A
                    recProp.Add(recData10);
                    j++;
                } while (j < 4);

                //取り込む
                binValCont = GetStringUtf8((byte*)pDat + 122920, 9);
                //追加
                var recData11 = new RecStructData("sCopyUsr.bPassword", binValCont
                        , 6010016
                        , 6070026
                        , 6000255
                        , -1
                        , -1);
                // The password record takes the decoded string as is, with no GetString lookup, so
                // a lookup failure never blanks it.
                recProp.Add(recData11);
            }
            return OK_CODE;
        }
        #endregion

        #region プログラムの中でだけ使用するメソッド
        /// <summary>
        /// The version word at byte 4 is checked before the length. The first failure is logged
        /// with its own number and its code is returned, so a bad version is reported even when the
        /// size is also wrong.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {            
            //ファイルバージョンチェック
            int   chkVal = CheckVerBin((((ushort*)pFileBuf)[4 / 2]));
            if (OK_CODE != chkVal)
            {
                AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 283, (((ushort*)pFileBuf)[4 / 2])));
                return chkVal;
            }

            //ファイルサイズチェック
            chkVal = CheckSizeBin(dwFileLen);
            if (OK_CODE != chkVal)
            {
                AppLog.WriteOld("Size Error!:" + 291);
                return chkVal;
            }

            return OK_CODE;
        }
        #endregion

        #region クラス変数に依存した処理メソッド
        /// <summary>
        /// The later layouts in this hierarchy use smaller numbers (63740, 63739). That is why the
        /// version tests in the CSV paths use &lt;= and &gt;= instead of equality alone.
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return 63741;
        }

        /// <summary>
        /// Total length of this layout: the checksum word at 122940 ends at byte 122942, and the
        /// file runs two bytes beyond it.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 122944;
        }

        /// <summary>
        /// Writes the version at byte 4 and, at byte 6, the sum of its two bytes. 63741 is 0xF8FD,
        /// so 0xFD + 0xF8 = 253 + 248 = 501 is stored.
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            ushort wk;
            wk = GetSoftwareVersion();
            ((ushort*)pDat)[4 / 2] = wk;
            ((short*)pDat)[6 / 2] = (short)((wk & 0xFF) + (wk >> 8));
            return OK_CODE;
        }
        #endregion

        #region プログラムの中でだけ使用する書込メソッド

        /// <summary>
        /// Byte 8 holds the model id. Only the three listed codes are accepted; any other id
        /// returns ERR_MODEL_CHANGE without looking at the version or the size. The version and
        /// size are checked only when the file's version is numerically at least 63741. A smaller
        /// number, which is the stamp of a later layout in this chain, returns OK_CODE here with no
        /// further check.
        /// </summary>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            int   chkVal;                             //チェック値
            switch (*(pFileBuf + 8))                        //機種IDチェック
            {
                case (byte)SetupDevCode.RR_SOU_I:               // 通常データ
                case (byte)SetupDevCode.RR_SOU_I_2:               // 通常データ
                case (byte)SetupDevCode.SH_SOS_I:               // 通常データ
                    {
                        ushort  fileVer = ((ushort*)pFileBuf)[4 / 2];
                        if (GetSoftwareVersion() <= fileVer)
                        {
                            //バージョンチェック
                            chkVal = CheckVerBinAll(fileVer);
                            if (chkVal != OK_CODE)
                            {
                                AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 364, (((ushort*)pFileBuf)[4 / 2])));
                                return chkVal;
                            }

                            chkVal = CheckSizeBinAll(dwFileLen);
                            if (chkVal != OK_CODE)
                            {
                                AppLog.WriteOld("Size Error!:" + 372);
                                return chkVal;
                            }
                        }
                        break;
                    }
                /* 機種ID ERROR */
                default:
                    {
                        return ERR_MODEL_CHANGE;
                    }
            }

            return OK_CODE;
        }

        /// <summary>
        /// Accepts exactly 63741 and hands every other value to the parent's check, so each
        /// override in the chain accepts its own layout's version in turn. For example, in a
        /// DataFileEuEHLv15x object, 63741 fails the 63739 and 63740 tests and is accepted here.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (63741 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }

            return OK_CODE;
        }

        /// <summary>
        /// Length follows the same chained pattern: 122944 is accepted here, and any other length
        /// goes to the parent's check.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (122944 != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return OK_CODE;
        }

        #endregion 
    }
}
