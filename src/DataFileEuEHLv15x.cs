/*
 * Adds the layout stamped 63739, which is 123064 bytes long and has a 28-byte block at 123032
 * guarded by a checksum word at 123060. Loading and saving both run the parent chain first. They
 * then handle one byte at 122840, four bytes at 123032..123035 and sixteen per-camera bytes at
 * 123044..123059. Because the save writes byte 122840, which lies inside the range summed into
 * 122896, it recomputes that checksum as well as its own. CSV loading appends descriptive records
 * after the parent's, and validation accepts 63739 and 123064 before deferring to the parent.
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
    public class DataFileEuEHLv15x : DataFileEuEHLv14x
    {
        /// <summary>コンストラクタ</summary>
        public DataFileEuEHLv15x()
        {
        }
        #region 通常データのバイナリ読み込みメソッド
        /// <summary>
        /// The parent chain, with its 63741 and 63740 block checks, must succeed first; only then
        /// is the new block checked.
        /// </summary>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int     count_val;             //繰り返し変数
            int     errRetn;               //関数戻り値
            //親クラスの読み込む
            errRetn = base.LoadBinNx(pDat, nFileSize, propRec);
            if (errRetn != OK_CODE)
            {
                return errRetn;
            }
            //プログラム定義

            ushort  wSum;                   //SUMチェック値
            ushort  wChk;                   //BINファイル記載SUM値

            //SUM計算
            wSum = DataFile.SETUP_SumValue(((byte*)pDat + 123032), 123060 - 123032);
            // Compares the sum of the 28 bytes 123032..123059, the whole new block including all
            // sixteen camera bytes, with the word at 123060.
            wChk = ((ushort*)pDat)[123060 / 2];
            if (wSum != wChk)
            {
                AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, wSum, wChk));
                return ERR_FILE_CHANGE;
            }

            // Byte 122840 lies before the new block and is not covered by this checksum.
            propRec.SetValue((int)StIdNm.ID_MBE_N29_LOGBYTE, (int)(*((byte*)pDat + 122840)));
            propRec.SetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B0_BYTE, (int)(*((byte*)pDat + 123032)));
            propRec.SetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B1_BYTE, (int)(*((byte*)pDat + 123033)));
            propRec.SetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B2_BYTE, (int)(*((byte*)pDat + 123034)));
            propRec.SetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B3_BYTE, (int)(*((byte*)pDat + 123035)));
            // Reads sixteen camera entries, index 0..15, from byte 123044 + index. For example,
            // index 15 reads 123059, the last byte before the checksum word. Bytes 123036..123043
            // are not read in this method.
            count_val = 0;
            do
            {
                propRec.SetValue((int)StIdNm.ID_MLT_AI_CAM_BASE, count_val
                    , (int)(*((byte*)pDat + 123044 + count_val)));
                count_val = count_val + 1;
            } while (count_val < 16);
            return OK_CODE;
        }
        #endregion

        #region 通常データのバイナリ書き込みメソッド
        /// <summary>
        /// The parent save, which already computed its own checksums, runs first. Writing byte
        /// 122840 afterwards changes the range 0..122895, so the word at 122896 is recomputed at
        /// the end. Without that step the stored word would no longer match the bytes it sums. The
        /// new block's sum at 123060 is computed after all of its bytes are written.
        /// </summary>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int     count_val = 0;                   //繰返し変数
            int errRtn;                      //関数処理値
            int val = 0;

            errRtn = base.SaveBinNx(pDat, nFileSize, propRec);
            if (errRtn != OK_CODE)
            {
                return errRtn;
            }


            *((Int32*)pDat) = -411113602;

            // Each sbyte cast keeps the low 8 bits of the value, as in the parent's save.
            propRec.GetValue((int)StIdNm.ID_MBE_N29_LOGBYTE, ref val);
            *((sbyte*)pDat + 122840) = (sbyte)val;
            propRec.GetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B0_BYTE, ref val);
            *((sbyte*)pDat + 123032) = (sbyte)val;
            propRec.GetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B1_BYTE, ref val);
            *((sbyte*)pDat + 123033) = (sbyte)val;
            propRec.GetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B2_BYTE, ref val);
            *((sbyte*)pDat + 123034) = (sbyte)val;
            propRec.GetValue((int)StIdNm.ID_MBE_N34_MLT_AI_B3_BYTE, ref val);
            *((sbyte*)pDat + 123035) = (sbyte)val;

            // Writes camera index 0..15 to byte 123044 + index, mirroring the load loop. All
            // sixteen bytes land inside the 28-byte block summed into 123060.
            count_val = 0;        //繰返し変数
            do
            {
                //プロパティをInsCamに格納
                propRec.GetValue((int)StIdNm.ID_MLT_AI_CAM_BASE, count_val, ref val);
                *((sbyte*)pDat + 123044 + count_val) = (sbyte)val;

                count_val = count_val + 1;
            } while (count_val < 16);

            //GPHチェックサム計算
            ((ushort*)pDat)[122896 / 2] = DataFile.SETUP_SumValue(((byte*)pDat), 122896);

            //NAND領域のチェックサム
            ((ushort*)pDat)[123060 / 2] = DataFile.SETUP_SumValue(((byte*)pDat + 123032), 123060 - 123032);

            return OK_CODE;
        }
        #endregion

        #region 通常データのCSV読込メソッド
        /// <summary>
        /// Records are added only for version words numerically at most 63739; a higher number
        /// returns OK_CODE with just the parent's records. A checksum failure returns after the
        /// parent's records have already been appended.
        /// </summary>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int count_val = 0;             //繰り返し変数
            int errRetn;                     //関数戻り値
            string binValCont;
            RecProperties recPropDef;       //レコードクラス

            //結果返却の初期化
            errRetn = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (errRetn != OK_CODE)
            {
                return errRetn;
            }

            //ファイルバージョンチェック
            if (63739 >= ((ushort*)pDat)[4 / 2])
            {
                //その機種のdef単位設定クラスを作る
                if ("Eu301" == model)
                {
                    // The model name is compared exactly with "Eu301", "Eu201" and "Eu101" in this
                    // spelling; any other string selects RecPropertiesCommonNu005.
                    recPropDef = new RecPropertiesEu301V15x();
                }
                else if ("Eu201" == model)
                {
                    recPropDef = new RecPropertiesEu201V15x();
                }
                else if ("Eu101" == model)
                {
                    recPropDef = new RecPropertiesEu101V15x();
                }
                else
                {
                    recPropDef = new RecPropertiesCommonNu005();
                }
                recPropDef.InitFuncs(true);

                binValCont = null;

                //SUMチェック
                ushort wSum;                   //計算用ＳＵＭ値
                ushort wChk;                   //BINファイルに記載されているＳＵＭ値
                // The block is checked before any of this layout's records are added.
                wSum = DataFile.SETUP_SumValue(((byte*)pDat + 123032), 123060 - 123032);
                wChk = ((ushort*)pDat)[123060 / 2];
                if (wSum != wChk)           
                {
                    AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 265, wSum, wChk));
                    return ERR_FILE_CHANGE;
                }

                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N29_LOGBYTE, (int)(*((byte*)pDat + 122840)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData = new RecStructData("sMaintenance.bSetupErrDetect", binValCont
                        , 6010017
                        , 6080026
                        , 6080277);
                recProp.Add(recData);
                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N34_MLT_AI_B0_BYTE, (int)(*((byte*)pDat + 123032)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData2 = new RecStructData("sMltAi.bWriteMode", binValCont
                                ,6040437
                                ,6040438
                                ,-1);
                recProp.Add(recData2);
                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N34_MLT_AI_B1_BYTE, (int)(*((byte*)pDat + 123033)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData3 = new RecStructData("sMltAi.bPeriod_Human", binValCont
                                ,6040437
                                ,6040439
                                ,6040440
                                ,6040441);
                recProp.Add(recData3);
                
                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N34_MLT_AI_B2_BYTE, (int)(*((byte*)pDat + 123034)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData4 = new RecStructData("sMltAi.bPeriod_Vehicle", binValCont
                                ,6040437
                                ,6040439
                                ,6040440
                                ,6040442);
                recProp.Add(recData4);
                
                //取り込む
                if (0 != recPropDef.GetString((int)StIdNm.ID_MBE_N34_MLT_AI_B3_BYTE, (int)(*((byte*)pDat + 123035)), ref binValCont))
                {
                    binValCont = string.Empty;
                }
                //追加
                var recData5 = new RecStructData("sMltAi.bDel_Hour", binValCont
                                ,6040437
                                ,6040439
                                ,6040443);
                recProp.Add(recData5);
                
                // count_val starts at 0 from its declaration. The loop adds sixteen records,
                // bCam[0]..bCam[15], each made from byte 123044 + index through GetString, with an
                // empty string when the lookup fails.
                do
                {
                    //取り込む
                    if (0 != recPropDef.GetString((int)StIdNm.ID_MLT_AI_CAM_BASE, (int)(*((byte*)pDat + 123044 + count_val)), ref binValCont))
                    {
                        binValCont = string.Empty;
                    }
                    //追加
                    var recData6 = new RecStructData("sMltAi.bCam[" + count_val + "]", binValCont
                                    , 6040437
                                    , 6040445
                                    , -1);
                    recProp.Add(recData6);
                    count_val = count_val + 1;
                } while (count_val < 16);


            }
            return OK_CODE;
        }
        #endregion

        #region プログラムの中でだけ使用するメソッド
        /// <summary>
        /// Version is checked before size, as in the parents, and each failure is logged with its
        /// own number.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {            
            //ファイルバージョンチェック
            int chkVal = CheckVerBin((((ushort*)pFileBuf)[4 / 2]));
            if (OK_CODE != chkVal)
            {
                AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 350, (((ushort*)pFileBuf)[4 / 2])));
                return chkVal;
            }

            //ファイルサイズチェック
            chkVal = CheckSizeBin(dwFileLen);
            if (OK_CODE != chkVal)
            {
                AppLog.WriteOld("Size Error!:" + 358);
                return chkVal;
            }

            return OK_CODE;
        }
        #endregion 

        #region クラス変数に依存した処理メソッド
        /// <summary>
        /// 63739 is one below DataFileEuEHLv14x's 63740.
        /// </summary>
        protected override ushort GetSoftwareVersion()
        {
            return 63739;
        }

        /// <summary>
        /// 123064 is four bytes past the checksum word at 123060.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 123064;
        }

        /// <summary>
        /// 63739 is 0xF8FB, so byte 6 gets 0xFB + 0xF8 = 251 + 248 = 499.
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
        /// An unknown model id at byte 8 returns ERR_MODEL_CHANGE first. With 63739 as the
        /// threshold, every version numerically at least 63739 then goes through CheckVerBinAll and
        /// CheckSizeBinAll.
        /// </summary>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            int chkVal;                             //チェック値
            switch (*(pFileBuf + 8))                        //機種IDチェック
            {
                case (byte)SetupDevCode.RR_SOU_I:               // 通常データ
                case (byte)SetupDevCode.RR_SOU_I_2:               // 通常データ
                case (byte)SetupDevCode.SH_SOS_I:               // 通常データ
                    {
                        ushort fileVer = ((ushort*)pFileBuf)[4 / 2];
                        if (GetSoftwareVersion() <= fileVer)
                        {
                            //バージョンチェック
                            chkVal = CheckVerBinAll(fileVer);
                            if (chkVal != OK_CODE)
                            {
                                AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 431, (((ushort*)pFileBuf)[4 / 2])));
                                return chkVal;
                            }

                            chkVal = CheckSizeBinAll(dwFileLen);
                            if (chkVal != OK_CODE)
                            {
                                AppLog.WriteOld("Size Error!:" + 439);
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
        /// This is the first link of the version chain. 63739 is accepted here, 63740 and 63741 by
        /// the parents, and anything else goes on to DataFileEuEHLv10x's CheckVerBinAll.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (63739 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }

            return OK_CODE;
        }

        /// <summary>
        /// 123064 is accepted here; 123032 and 122944 are accepted by the parents' overrides.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (123064 != len)
            {
                return base.CheckSizeBinAll(len);
            }

            return OK_CODE;
        }

        #endregion 
    }
}
