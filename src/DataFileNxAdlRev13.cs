/*
 * Adds the 1.3 fields on top of the 1.2 layer. A 140-byte block starts at 479976, where the 1.2
 * file ends, and holds four setting bytes at 479976 to 479979 and a 128-byte array at 479988. It
 * is guarded by a checksum at 480116, and one more byte sits in the main area at 479784. LoadBinNx
 * and SaveBinNx move these between the buffer and properties 1070 to 1075, and SaveBinNx
 * recomputes the main checksum because 479784 lies inside it. LoadBinCsvNx emits one row per
 * setting and one per array entry. The validators fix this layer at version 63483 and size 480120.
 */
using System;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// クライアントソフト NX ADL 310 V1.3.x、NX 310 V1.3.0 ファイル処理クラス
    /// </summary>
    public class DataFileNxAdlRev13 : DataFileNxAdlRev12
    {
        #region Protected メソッド

        /// <summary>
        /// binファイル内のデータを物理メモリに読み込んで、PropertyにSetする
        /// </summary>
        /// <param name="pDat">データのポインタを設定</param>
        /// <param name="nFileSize">データの長さを設定</param>
        /// <param name="propRec">SETUP_PARAM_NXデータの格納先</param>
        /// <returns>（リザルトコード）</returns>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // The parent chain is loaded first. Its error is returned without reading any 1.3
            // byte.
            int err = ResultCode.C3000_NON;                      // 処理結果格納変数初期化 

            // BASE_PARAM_NXから先の設定値を格納した構造体から読み出し処理
            if (ResultCode.C3000_NON != (err = base.LoadBinNx(pDat, nFileSize, propRec)))
            {
                return err;
            }

            int i;

            ushort usSum;                                           // 領域のサム格納変数初期化
            ushort usFileSum;                                       // 領域のサム格納変数初期化

            //--------------------------------
            // サムのチェック
            //--------------------------------
            usSum = SETUP_SumValue((byte*)pDat + 479976, 140);
            // The 140 bytes from 479976 end at 480115, and the stored sum follows at 480116. Bytes
            // 479980 to 479987 are summed but read into no property, and the byte at 479784 lies
            // outside this block.
            usFileSum = *(ushort*)((byte*)pDat + 480116);

            if (usSum != usFileSum)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, usSum, usFileSum));
                return ResultCode.C3023_CHECK;
            }

            //-------------------------------
            // Setup Error Detection
            //-------------------------------
            propRec.SetValue(1070, (int)*((byte*)pDat + 479784));

            //-------------------------------
            // AI Write Mode
            //-------------------------------
            propRec.SetValue(1071, (int)*((byte*)pDat + 479976));

            //-------------------------------
            // Period Human
            //-------------------------------
            propRec.SetValue(1072, (int)*((byte*)pDat + 479977));

            //-------------------------------
            // Period Vehicle
            //-------------------------------
            propRec.SetValue(1073, (int)*((byte*)pDat + 479978));

            //-------------------------------
            // Del Hour
            //-------------------------------
            propRec.SetValue(1074, (int)*((byte*)pDat + 479979));

            //-------------------------------
            // AiCam
            //-------------------------------
            for (i = 0; i < 128; ++i)
            {
                // 電源起動Cam
                propRec.SetValue(1075, i, (int)*((byte*)pDat + 479988 + i));
            }

            // The 128 array bytes fill 479988 to 480115, ending where the block checksum starts.
            // Element i of property 1075 comes from byte 479988 + i.
            return ResultCode.C3000_NON;
        }

        /// <summary>
        /// PropertyのデータをＳｅｔｕｐファイルのBINパラメータフォーマットに変換して、セットする
        /// </summary>
        /// <param name="pDat">データのポインタを設定</param>
        /// <param name="nFileSize">データの長さを設定</param>
        /// <param name="propRec">SETUP_PARAM_NXデータの格納先</param>
        /// <returns>（リザルトコード）</returns>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // The 1.2 save runs first and has already written both of its checksums. This layer
            // then changes 479784 in the main area, which is why the main sum is computed again at
            // the end.
            int err = ResultCode.C3000_NON;                      // 処理結果格納変数初期化 

            // BASE_PARAM_NXから先の設定値を格納した構造体にデータを設定言
            if (ResultCode.C3000_NON != (err = base.SaveBinNx(pDat, nFileSize, propRec)))
            {
                return err;
            }


            int i;
            // Values are truncated to one byte on write, so 257 is stored as 1.
            int work = 0;
            // The constant written next at offset 0 is inside the main checksum area, which is
            // recomputed after all fields below.
            byte* ptr;

            // ファイルバージョンセット（クライアント固有なので、サーバーとクライアントのconfig.hにバージョンを入力する必要がある）
            *(int*)pDat = unchecked((int)0xE77EE77E);

            //-------------------------------
            // Setup Error Detection
            //-------------------------------
            propRec.GetValue(1070, ref work);
            *((byte*)pDat + 479784) = (byte)work;

            //-------------------------------
            // AI Write Mode
            //-------------------------------
            propRec.GetValue(1071, ref work);
            *((byte*)pDat + 479976) = (byte)work;

            //-------------------------------
            // Period Human
            //-------------------------------
            propRec.GetValue(1072, ref work);
            *((byte*)pDat + 479977) = (byte)work;

            //-------------------------------
            // Period Vehicle
            //-------------------------------
            propRec.GetValue(1073, ref work);
            *((byte*)pDat + 479978) = (byte)work;

            //-------------------------------
            // Del Hour
            //-------------------------------
            propRec.GetValue(1074, ref work);
            *((byte*)pDat + 479979) = (byte)work;

            //-------------------------------
            // AiCam
            //-------------------------------

            ptr = ((byte*)pDat + 479988);

            // Element i of property 1075 goes to byte 479988 + i, for i from 0 to 127.
            for (i = 0; i < 128; ++i)
            {
                propRec.GetValue(1075, i, ref work);
                *(ptr + i) = (byte)work;
            }

            *(ushort*)((byte*)pDat + 479840) = SETUP_SumValue((byte*)pDat, 479840);

            *(ushort*)((byte*)pDat + 480116) = SETUP_SumValue((byte*)pDat + 479976, 140);

            // The main sum over bytes 0 to 479839 is recomputed after 479784 changes, and the 1.3
            // block sum over 479976 to 480115 is stored at 480116. The 1.2 block sum is left as
            // the parent wrote it, because no byte between 479888 and 479963 is touched here.
            return ResultCode.C3000_NON;
        }

        /// <summary>
        /// binファイル内のデータを物理メモリに読み込んで、BashPropertyにSetする
        /// </summary>
        /// <param name="pDat">データのポインタを設定</param>
        /// <param name="nFileSize">データの長さを設定</param>
        /// <param name="recProp">BaseＰropertyデータの格納先</param>
        /// <param name="model">ファイルのデータから取った機種情報が格納される</param>
        /// <returns>（リザルトコード）</returns>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int err = ResultCode.C3000_NON;                      // 処理結果格納変数初期化 

            // Rows of the 1.1 and 1.2 layers, when their version tests pass, are added before
            // these.
            if (ResultCode.C3000_NON != (err = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model)))
            {
                return err;
            }

            // ソフトバージョン確認
            if (63483 >= *(ushort*)((byte*)pDat + 4))
            {
                // Only files with version 63483 or lower get the 1.3 rows. A 1.2 file (63484) or
                // 1.1 file (63485) skips this block.
                int i;
                string strTmp = null;
                RecProperties recPropNx;

                // sUserSetup
                if ("NX510" == model)
                {
                    recPropNx = new RecPropertiesNx510V13x();
                }
                else if ("NX410" == model)
                {
                    recPropNx = new RecPropertiesNx410V13x();
                }
                else if ("NX310" == model)
                {
                    recPropNx = new RecPropertiesNx310V13x();
                }
                else
                {
                    recPropNx = new RecPropertiesCommonNu005();
                }
                // Models other than NX510, NX410 and NX310, including null, use
                // RecPropertiesCommonNu005.
                recPropNx.InitFuncs(true);

                ushort usSum;                                           // 領域のサム格納変数初期化
                ushort usFileSum;                                       // 領域のサム格納変数初期化

                strTmp = null;
                usSum = SETUP_SumValue((byte*)pDat + 479976, 140);
                usFileSum = *(ushort*)((byte*)pDat + 480116);

                // A damaged 1.3 block stops the CSV load here, after the parent layers have
                // already added their rows to recProp.
                if (usSum != usFileSum)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 265, usSum, usFileSum));
                    return ResultCode.C3023_CHECK;
                }

                //-------------------------
                // 追加
                //-------------------------
                if (0 != recPropNx.GetString(1070, *((byte*)pDat + 479784), ref strTmp))
                {
                    strTmp = string.Empty;
                }
                // Setup Error Detection comes from 479784, in the main area rather than in the 1.3
                // block.
                var stItem1 = new RecStructData("sMaintenance.bSetupErrDetect",
                        strTmp,
                        6010017,    // メンテナンスパラメータ
                        6080026,    // メンテナンスパラメータ：起動故障検出回数
                        6080277,
                        -1, -1, -1);

                recProp.Add(stItem1);
                ((object)stItem1 as IDisposable)?.Dispose();

                // Vertical AI Write Mode
                if (0 != recPropNx.GetString(1071, *((byte*)pDat + 479976), ref strTmp))
                {
                    strTmp = string.Empty;
                }
                // Bytes 479976 to 479979 are converted through properties 1071 to 1074, the same
                // ids LoadBinNx fills from them.
                var stItem2 = new RecStructData("sMltAi.bWriteMode",
                        strTmp,
                        6040437,    // MLT・AIパラメータ
                        6040438,
                        -1, -1, -1, -1);

                recProp.Add(stItem2);
                ((object)stItem2 as IDisposable)?.Dispose();

                // AI Human1
                if (0 != recPropNx.GetString(1072, *((byte*)pDat + 479977), ref strTmp))
                {
                    strTmp = string.Empty;
                }
                // The human and vehicle period rows share their first three ids and differ only in
                // the fourth, 6040441 and 6040442.
                var stItem3 = new RecStructData("sMltAi.bPeriod_Human",
                        strTmp,
                        6040437,    // MLT,AIパラメータ
                        6040439,     // AIパラメータ
                        6040440,     // AIパラメータ:検出期間
                        6040441,     // AIパラメータ:検出期間：人物
                        -1, -1);

                recProp.Add(stItem3);
                ((object)stItem3 as IDisposable)?.Dispose();

                // AI Vehicle1
                if (0 != recPropNx.GetString(1073, *((byte*)pDat + 479978), ref strTmp))
                {
                    strTmp = string.Empty;
                }
                var stItem4 = new RecStructData("sMltAi.bPeriod_Vehicle",
                        strTmp,
                        6040437,
                        6040439,
                        6040440,
                        6040442,
                        -1, -1);

                recProp.Add(stItem4);
                ((object)stItem4 as IDisposable)?.Dispose();

                // AI Del Hour1
                if (0 != recPropNx.GetString(1074, *((byte*)pDat + 479979), ref strTmp))
                {
                    strTmp = string.Empty;
                }
                // The Del Hour row shares 6040437 and 6040439 with the period rows but uses
                // 6040443 in place of 6040440.
                var stItem5 = new RecStructData("sMltAi.bDel_Hour",
                        strTmp,
                        6040437,
                        6040439,
                        6040443,
                        -1, -1, -1);

                recProp.Add(stItem5);
                ((object)stItem5 as IDisposable)?.Dispose();

                // AI Cam
                byte* ptrAiCam = ((byte*)pDat + 479988);
                // One row per array byte, 128 in all, named sMltAi.bCam[0] to sMltAi.bCam[127]. A
                // failed lookup gives an empty value rather than dropping the row.
                for (i = 0; i < 128; ++i)
                {
                    if (0 != recPropNx.GetString(1075, *(ptrAiCam + i), ref strTmp))
                    {
                        strTmp = string.Empty;
                    }
                    var stItem6 = new RecStructData("sMltAi.bCam[" + i + "]",
                        strTmp,
                        6040437,
                        6040445,
                        -1, -1, -1, -1);

                    recProp.Add(stItem6);
                    ((object)stItem6 as IDisposable)?.Dispose();
                }

            }

            return ResultCode.C3000_NON;
        }

        /// <summary>
        /// ファイルのバージョンを計算して、エラーを出力する
        /// </summary>
        /// <param name="pFileBuf">ファイルデータのポインタを設定</param>
        /// <param name="dwFileLen">ファイルデータの長さを設定</param>
        /// <returns>（リザルトコード）</returns>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            int nResultCode;

            // Version is tested before size, and each failure logs its own code.
            if ((nResultCode = CheckVerBin(*(ushort*)(pFileBuf + 4))) != ResultCode.C3000_NON)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 350, *(ushort*)(pFileBuf + 4)));
                return nResultCode;
            }
            if ((nResultCode = CheckSizeBin(dwFileLen)) != ResultCode.C3000_NON)
            {
                AppLog.WriteOld("Size Error!:" + 358);
                return nResultCode;
            }

            return ResultCode.C3000_NON;
        }

        /// <summary>
        /// CSTRSS_SW_VERSION_NXを取得
        /// </summary>
        /// <returns>CSTRSS_SW_VERSION_NX</returns>
        protected override ushort GetSoftwareVersion()
        {
            // Third step down the sequence 63485, 63484, 63483 used by the 1.1, 1.2 and 1.3
            // layers.
            return 63483;
        }

        /// <summary>
        /// ファイルサイズを取得
        /// </summary>
        /// <returns>（ファイルサイズ）</returns>
        protected override int GetFileSizeNx4()
        {
            // 480120 is 4 bytes past the block checksum offset 480116.
            return 480120;
        }

        /// <summary>
        /// ファイルのバージョンをセットして、インクリメントする
        /// </summary>
        /// <param name="pDat">データのポインタを設定</param>
        /// <returns>（リザルトコード）</returns>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            // 63483 is 0xF7FB, so offset 6 receives 0xFB + 0xF7 = 251 + 247 = 498.
            ushort setSoftver = GetSoftwareVersion();
            *((ushort*)((byte*)pDat + 4)) = setSoftver;
            *((short*)((byte*)pDat + 6)) = (short)((setSoftver & 0xff) + (setSoftver >> 8));

            return ResultCode.C3000_NON;
        }

        /// <summary>
        /// ファイルのバージョンを計算して、エラーを出力する
        /// </summary>
        /// <param name="pFileBuf">ファイルデータのポインタを設定</param>
        /// <param name="dwFileLen">ファイルデータの長さを設定</param>
        /// <returns>（リザルトコード）</returns>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // Type gate at offset 8: only 29, 30 or 31 continue, and anything else returns
            // C3014_SETTYPE.
            switch (*(pFileBuf + 8))
            {
                case 29:
                case 30:
                case 31:
                    {
                        int nResultCode;

                        // With threshold 63483, a file declaring 63483, 63484 or 63485 has its
                        // version and size checked. A smaller number skips both.
                        if ((uint)GetSoftwareVersion() <= *(ushort*)(pFileBuf + 4))
                        {
                            if ((nResultCode = CheckVerBinAll(*(ushort*)(pFileBuf + 4))) != ResultCode.C3000_NON)
                            {
                                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 431, *(ushort*)(pFileBuf + 4)));
                                return nResultCode;
                            }
                            if ((nResultCode = CheckSizeBinAll(dwFileLen)) != ResultCode.C3000_NON)
                            {
                                AppLog.WriteOld("Size Error!:" + 439);
                                return nResultCode;
                            }
                        }
                    }
                    break;

                default:
                    return ResultCode.C3014_SETTYPE;
            }

            return ResultCode.C3000_NON;
        }

        /// <summary>
        /// ファイルのバージョンを計算して、エラーを出力する
        /// </summary>
        /// <param name="fileVersion"></param>
        /// <returns>（リザルトコード）</returns>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            int nResultCode;

            // On an instance of this class the chain accepts 63483 here, 63484 in the 1.2 layer
            // and 63485 in the 1.1 layer. Other values reach the layers above those.
            if (63483 != fileVersion)
            {
                nResultCode = base.CheckVerBinAll(fileVersion);

                return nResultCode;
            }

            nResultCode = ResultCode.C3000_NON;

            return nResultCode;
        }


        /// <summary>
        /// ファイルのサイズを計算して、エラーを出力する
        /// </summary>
        /// <param name="len"></param>
        /// <returns>ファイルサイズ</returns>
        protected override int CheckSizeBinAll(int len)
        {
            int nResultCode;

            // 480120 passes here, while 479976 and 479888 pass in the parent layers. The length is
            // not compared with the version tested earlier.
            if (480120 != len)
            {
                nResultCode = base.CheckSizeBinAll(len);

                return nResultCode;
            }

            nResultCode = ResultCode.C3000_NON;

            return nResultCode;
        }

        #endregion
    }
}
