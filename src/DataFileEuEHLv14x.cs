/*
 * Extends the 63741 layout to version 63740, whose file is 123032 bytes long and adds a block
 * starting at byte 122944. Binary loading runs the parent chain, checks that block's 76-byte
 * checksum, then copies two earlier bytes, two port-authentication bytes, a user name and a
 * password into the property record. Binary saving runs the parent save, overwrites the first four
 * bytes with a fixed value, writes the same fields back, pads both strings to 33 bytes and then
 * recomputes two checksums. CSV loading, validation and the version and size checks follow the
 * parent's pattern with this layout's values.
 */
using System;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.CommonUtil;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// ファイル:Eu301,Eu201及びEu101本体設定ファイル.
    /// [内容:]設定データ
    /// [拡張子:] .dat
    /// </summary>
    public class DataFileEuEHLv14x : DataFileEuEHLv13x
    {
        /// <summary>コンストラクタ</summary>
        public DataFileEuEHLv14x()
        {
        }
        #region 通常データのバイナリ読み込みメソッド
        /// <summary>
        /// The parent chain, including the 63741 block checks, runs first. Its error code is
        /// returned as is.
        /// </summary>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            string binValCont;
            ushort   wSum;                   //SUMチェック値
            ushort   wChk;                   //BINファイル記載SUM値
            int errRc;                      //関数処理値

            //親クラスの読み込む
            errRc = base.LoadBinNx(pDat, nFileSize, propRec);
            if (errRc != OK_CODE)
            {
                return errRc;
            }

            //プログラム定義
            wSum = DataFile.SETUP_SumValue(((byte*)pDat + 122944), 76);
            // The 76 bytes 122944..123019 are summed and compared with the word stored at 123028.
            // The 8 bytes 123020..123027 lie between the summed range and that word and are not
            // part of the sum.
            wChk = ((ushort*)pDat)[123028 / 2];
            if (wSum != wChk)                   //ＳＵＭチェック
            {
                AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, wSum, wChk));
                return ERR_FILE_CHANGE;
            }
            //プロパティ設定

            propRec.SetValue((int)StIdNm.ID_MBE_N24_COMMONDISP_BYTE, (int)(*((byte*)pDat + 101020)));
            // Bytes 101020 and 122831 lie in the earlier part of the file, outside the block
            // checked here.
            propRec.SetValue((int)StIdNm.ID_MBE_N29_CHANGEDISP_BYTE, (int)(*((byte*)pDat + 122831)));
            propRec.SetValue((int)StIdNm.ID_MBE_N33_LANBYTE, (int)(*((byte*)pDat + 122944)));
            propRec.SetValue((int)StIdNm.ID_MBE_N33B1_BYTE, (int)(*((byte*)pDat + 122945)));

            // The user name at 122948 and the password at 122984 are each decoded with a length
            // argument of 33. Both fields end inside the checked 76-byte block.
            binValCont = GetStringUtf8((byte*)pDat + 122948, 33);
            propRec.SetValue((int)StIdNm.ID_MBE_N33_PORTUSERNAME, binValCont);
            binValCont = GetStringUtf8((byte*)pDat + 122984, 33);
            propRec.SetValue((int)StIdNm.ID_MBE_N33_PORTPASSWORD, binValCont);
            return OK_CODE;
        }
        #endregion

        #region 通常データのバイナリ書き込みメソッド
        /// <summary>
        /// Fills pDat from propRec after the parent has written its part, and a parent error stops
        /// the save early. Order matters here: every field, including the first four bytes, is
        /// written before the two checksums at the end are computed. The word at 122896 sums bytes
        /// 0..122895, and the word at 123028 sums the 76 bytes from 122944.
        /// </summary>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int errRtn;                      //関数処理値
            int val = 0;
            string strVal = null;
            byte[] strBytes;
            int count_val;                   //繰返し変数
            // This encoder produces the bytes for the two port-authentication strings below.
            Encoding utf8 = Encoding.GetEncoding("utf-8");

            errRtn = base.SaveBinNx(pDat, nFileSize, propRec);
            if (errRtn != OK_CODE)
            {
                return errRtn;
            }

            *((Int32*)pDat) = -411113602;

            // Under C#'s default unchecked conversion, the sbyte cast keeps only the low 8 bits.
            // For example, 200 is stored as 0xC8 and reads back as 200 through the byte read in
            // LoadBinNx.
            propRec.GetValue((int)StIdNm.ID_MBE_N24_COMMONDISP_BYTE, ref val);
            *((sbyte*)pDat + 101020) = (sbyte)val;
            propRec.GetValue((int)StIdNm.ID_MBE_N29_CHANGEDISP_BYTE, ref val);
            *((sbyte*)pDat + 122831) = (sbyte)val;
            propRec.GetValue((int)StIdNm.ID_MBE_N33_LANBYTE, ref val);
            *((sbyte*)pDat + 122944) = (sbyte)val;
            propRec.GetValue((int)StIdNm.ID_MBE_N33B1_BYTE, ref val);
            *((sbyte*)pDat + 122945) = (sbyte)val;

            //ユーザー名を格納
            propRec.GetValue((int)StIdNm.ID_MBE_N33_PORTUSERNAME, ref strVal);
            // At most 33 encoded bytes are copied, and the rest of the 33-byte field is cleared.
            strBytes = utf8.GetBytes(strVal);
            // Zero-filling means a shorter new name leaves no trailing bytes from whatever the
            // buffer held before.
            for (count_val = 0; count_val < 33; count_val++)
            {
                *((byte*)pDat + 122948 + count_val) = (count_val < strBytes.Length) ? strBytes[count_val] : (byte)0;
            }

            //パスワードを格納
            propRec.GetValue((int)StIdNm.ID_MBE_N33_PORTPASSWORD, ref strVal);
            // The password gets the same 33-byte copy into the field at 122984. 122984 + 33 =
            // 123017, which stays inside the checked 76-byte block.
            strBytes = utf8.GetBytes(strVal);
            for (count_val = 0; count_val < 33; count_val++)
            {
                *((byte*)pDat + 122984 + count_val) = (count_val < strBytes.Length) ? strBytes[count_val] : (byte)0;
            }

            //GPHチェックサム計算
            ((ushort*)pDat)[122896 / 2] = DataFile.SETUP_SumValue(((byte*)pDat), 122896);

            //追加領域のチェックサム
            ((ushort*)pDat)[123028 / 2] = DataFile.SETUP_SumValue(((byte*)pDat + 122944), 76);

            return OK_CODE;
        }
        #endregion

        #region 通常データのCSV読込メソッド
        /// <summary>
        /// The parent's records, including the 63741 ones, are appended first. This layout's six
        /// records follow only when the version word is numerically at most 63740. A checksum
        /// failure returns ERR_FILE_CHANGE after the parent's records are already in recProp.
        /// </summary>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int errRetn;                     //関数戻り値
            string binValCont;               //バイナリ値の文字列
            RecProperties recPropDef;        //レコードクラス

            //結果返却の初期化
            errRetn = base.LoadBinCsvNx(pDat, nFileSize , ref recProp, model);
            if (errRetn != OK_CODE)
            {
                return errRetn;
            }

            //ファイルバージョンチェック
            if (63740 >= ((ushort*)pDat)[4 / 2])
            {
                //その機種のdef単位設定クラスを作る
                if ("EU301" == model)
                {
                    // Exact matches on "EU301", "EU201" and "EU101" select the V14x definitions;
                    // any other name gets RecPropertiesCommonNu004.
                    recPropDef = new RecPropertiesEu301V14x();
                }
                else if ("EU201" == model)
                {
                    recPropDef = new RecPropertiesEu201V14x();
                }
                else if ("EU101" == model)
                {
                    recPropDef = new RecPropertiesEu101V14x();
                }
                else
                {
                    recPropDef = new RecPropertiesCommonNu004();
                }
                recPropDef.InitFuncs(true);

                // Reset before the first lookup. Each failed lookup below sets it to an empty
                // string, so no record picks up the previous field's text.
                binValCont = null;


                //ＳＵＭチェック
                ushort wSum;                   //計算用ＳＵＭ値
                ushort wChk;                   //BINファイルに記載されているＳＵＭ値               
                // This is the same 76-byte check as in the binary load. It runs before any record
                // of this layout is added.
                wSum = DataFile.SETUP_SumValue(((byte*)pDat + 122944), 76);
                wChk = ((ushort*)pDat)[123028 / 2];
                if (wSum != wChk)
                {
                    AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 431, wSum, wChk));
                    return ERR_FILE_CHANGE;
                }

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N24_COMMONDISP_BYTE, (int)(*((byte*)pDat + 101020)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData = new RecStructData("sDisplay.sCommon.bFitVrtclFull", binValCont
                        , 6010014
                        , 6050002
                        , 6050095);
                recProp.Add(recData);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N29_CHANGEDISP_BYTE, (int)(*((byte*)pDat + 122831)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData2 = new RecStructData("sMaintenance.bBrwPlayResolve", binValCont
                        , 6010017
                        , 6080002
                        , 6080276);
                recProp.Add(recData2);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N33_LANBYTE, (int)(*((byte*)pDat + 122944)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData3 = new RecStructData("sPortAuth.bMode", binValCont
                        , 6010009
                        , 6040410
                        , 6040415);
                recProp.Add(recData3);

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N33B1_BYTE, (int)(*((byte*)pDat + 122945)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData4 = new RecStructData("sPortAuth.bEapMethod", binValCont
                        , 6010009
                        , 6040410
                        , 6040411);
                recProp.Add(recData4);

                //取り込む
                binValCont = GetStringUtf8((byte*)pDat + 122948, 33);
                //追加
                var recData5 = new RecStructData("sPortAuth.bUserName", binValCont
                        , 6010009
                        , 6040410
                        , 6000254
                        , -1
                        , -1);
                // Like the password record after it, the user-name record carries the decoded text
                // directly, with no GetString lookup.
                recProp.Add(recData5);

                //取り込む
                binValCont= GetStringUtf8((byte*)pDat + 122984, 33);
                //追加
                var recData6 = new RecStructData("sPortAuth.bPassword", binValCont
                        , 6010009
                        , 6040410
                        , 6000255
                        , -1
                        , -1);
                recProp.Add(recData6);
            }
            return OK_CODE;
        }
        #endregion

        #region プログラムの中でだけ使用するメソッド
        /// <summary>
        /// Version is checked before size, as in the parent. Each failure is logged with this
        /// class's own number and its code is returned.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            //ファイルバージョンチェック
            int   chkVal = CheckVerBin((((ushort*)pFileBuf)[4 / 2]));
            if (OK_CODE != chkVal)
            {
                AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 222, (((ushort*)pFileBuf)[4 / 2])));
                return chkVal;
            }

            //ファイルサイズチェック
            chkVal = CheckSizeBin(dwFileLen);
            if (OK_CODE != chkVal)
            {
                AppLog.WriteOld("Size Error!:" + 230);
                return chkVal;
            }

            return OK_CODE;
        }
        #endregion 

        #region クラス変数に依存した処理メソッド
        /// <summary>
        /// 63740 is one below the parent's 63741; the layouts in this chain count down.
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return 63740;
        }

        /// <summary>
        /// 123032 is four bytes past the word at 123028 that holds the new block's checksum.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 123032;
        }

        /// <summary>
        /// Stamps the version the same way as the parent. 63740 is 0xF8FC, so byte 6 gets 0xFC +
        /// 0xF8 = 252 + 248 = 500.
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
        /// Uses the same model-id and version gate as the parent, with 63740 as the threshold. A
        /// file stamped 63741 goes through CheckVerBinAll and CheckSizeBinAll, which chain up to
        /// the parent's values. A file stamped 63739 skips both checks and returns OK_CODE.
        /// </summary>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            //ファイル種類の判別
            switch (*(pFileBuf + 8))              //機種IDチェック
            {
                case (byte)SetupDevCode.RR_SOU_I:               // 通常データ
                case (byte)SetupDevCode.RR_SOU_I_2:               // 通常データ
                case (byte)SetupDevCode.SH_SOS_I:               // 通常データ
                    {
                        int     chkVal;                       //チェック値
                        ushort  fileVer;                       //ファイルバージョン
                        //ファイルバージョンの取出し
                        fileVer = ((ushort*)pFileBuf)[4 / 2];
                        if (GetSoftwareVersion() <= fileVer)
                        {
                            //バージョンチェック
                            chkVal = CheckVerBinAll(fileVer);
                            if (chkVal != OK_CODE)
                            {
                                AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 303, (((ushort*)pFileBuf)[4 / 2])));
                                return chkVal;
                            }

                            //サイズチェック
                            chkVal = CheckSizeBinAll(dwFileLen);
                            if (chkVal != OK_CODE)
                            {
                                AppLog.WriteOld("Size Error!:" + 311);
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
        /// Accepts 63740 and otherwise defers to the 63741 check in DataFileEuEHLv13x, which passes
        /// anything else further up.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (63740 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }

            return OK_CODE;
        }

        /// <summary>
        /// 123032 is accepted here; 122944 and all other lengths are judged by the parent chain.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (123032 != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return OK_CODE;
        }

        #endregion 
    }
}
