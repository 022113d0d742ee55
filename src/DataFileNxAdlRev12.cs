/*
 * Adds the 1.2 fields on top of the 1.1 layer. A 76-byte block starting at 479888, where the 1.1
 * file ends, holds two authentication bytes and two 33-byte UTF-8 strings, with its checksum
 * stored at 479972. Two further bytes sit in the older area at 309340 and 479775. LoadBinNx copies
 * these into properties 1064 to 1069. SaveBinNx writes them back and then refreshes both the main
 * checksum and the block checksum. LoadBinCsvNx turns them into display rows. Each override calls
 * the parent first and returns its error unchanged, and the validators tie this layer to version
 * 63484 and size 479976.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// クライアントソフト NX ADL 310 V1.2.x、NX 310 V1.2.0 ファイル処理クラス
    /// </summary>
    public class DataFileNxAdlRev12 : DataFileNxAdlRev11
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
            // Parent layers are loaded first. On their error, this layer reads nothing.
            int err = ResultCode.C3000_NON;                      // 処理結果格納変数初期化 

            // BASE_PARAM_NXから先の設定値を格納した構造体から読み出し処理
            if (ResultCode.C3000_NON != (err = base.LoadBinNx(pDat, nFileSize, propRec)))
            {
                return err;
            }

            ushort usSum;                                           // 領域のサム格納変数初期化
            ushort usFileSum;                                       // 領域のサム格納変数初期化

            string str = null;

            //--------------------------------
            // サムのチェック
            //--------------------------------
            usSum = SETUP_SumValue((byte*)pDat + 479888, 76);
            // Block checksum: 76 bytes from 479888 compared with the ushort at 479972, rejecting
            // the file before any 1.2 property is set. The bytes at 309340 and 479775 lie below
            // 479888, so this check does not cover them.
            usFileSum = *(ushort*)((byte*)pDat + 479972);

            if (usSum != usFileSum)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, usSum, usFileSum));
                return ResultCode.C3023_CHECK;
            }

            //-------------------------------
            // Fit Vertical Full
            //-------------------------------
            propRec.SetValue(1064, (int)*((byte*)pDat + 309340));

            //-------------------------------
            // Brw Play Resolution
            //-------------------------------
            propRec.SetValue(1065, (int)*((byte*)pDat + 479775));

            //-------------------------------
            // Authentication 1
            //-------------------------------
            propRec.SetValue(1066, (int)*((byte*)pDat + 479888));

            //-------------------------------
            // Authentication 2
            //-------------------------------
            propRec.SetValue(1067, (int)*((byte*)pDat + 479889));

            //-------------------------------
            // 認証情報ID
            //-------------------------------
            str = GetStringUtf8((byte*)pDat + 479892, 33);
            // The ID and password fields are 33 bytes each, starting 36 bytes apart at 479892 and
            // 479928. Both lie inside the checksummed block.
            propRec.SetValue(1068, str);
            //-------------------------------
            // 認証情報Password
            //-------------------------------
            str = GetStringUtf8((byte*)pDat + 479928, 33);
            // The 33-byte read width matches the width SaveBinNx fills for each string, so a saved
            // field is read back over the same range.
            propRec.SetValue(1069, str);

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
            // The parent save runs first, so the 1.1 and older fields are already in the buffer
            // when this layer adds its own.
            int err = ResultCode.C3000_NON;                      // 処理結果格納変数初期化 

            // BASE_PARAM_NXから先の設定値を格納した構造体にデータを設定言
            if (ResultCode.C3000_NON != (err = base.SaveBinNx(pDat, nFileSize, propRec)))
            {
                return err;
            }

            uint i;
            // Each integer property is truncated to its low byte on write, so 300 is stored as 44.
            // Values above 255 therefore do not come back unchanged after a save and reload.
            int work = 0;
            // UTF-8 is used for the two string fields below, matching the GetStringUtf8 reads in
            // LoadBinNx.
            var encoding = Encoding.GetEncoding("utf-8");
            string str = null;
            byte[] baStr;
            // The 4-byte constant written next at offset 0 lies inside the main checksum area. It
            // is written before that sum is recomputed at the end.
            byte* ptr;

            // ファイルバージョンセット（クライアント固有なので、サーバーとクライアントのconfig.hにバージョンを入力する必要がある）
            *(int*)pDat = unchecked((int)0xE77EE77E);

            //-------------------------------
            // Fit Vertical Full
            //-------------------------------
            propRec.GetValue(1064, ref work);
            *((byte*)pDat + 309340) = (byte)work;

            //-------------------------------
            // Brw Play Resolution
            //-------------------------------
            propRec.GetValue(1065, ref work);
            *((byte*)pDat + 479775) = (byte)work;

            //-------------------------------
            // Authentication 1
            //-------------------------------
            propRec.GetValue(1066, ref work);
            *((byte*)pDat + 479888) = (byte)work;

            //-------------------------------
            // Authentication 2
            //-------------------------------
            propRec.GetValue(1067, ref work);
            *((byte*)pDat + 479889) = (byte)work;

            //-------------------------------
            // 認証情報ID（要注意！）
            //-------------------------------
            propRec.GetValue(1068, ref str);
            // At most 33 encoded bytes are copied, and the rest of the 33-byte field is cleared.
            baStr = encoding.GetBytes(str);
            // An ID of "ABC" encodes to 3 bytes: 479892 to 479894 receive them and 479895 to
            // 479924 are zeroed.
            ptr = ((byte*)pDat + 479892);

            // The do-while runs exactly 33 times whatever the string length, so an empty string
            // zeroes the whole field.
            i = 0;
            do
            {
                *(ptr + i) = (i < baStr.Length) ? baStr[i] : (byte)0;
                ++i;
            } while (i < 33);

            //-------------------------------
            // 認証情報Password（要注意！）
            //-------------------------------
            propRec.GetValue(1069, ref str);
            // Same copy rule as the ID.
            baStr = encoding.GetBytes(str);
            // The password field spans 479928 to 479960 and ends before the block's last bytes up
            // to 479963.
            ptr = ((byte*)pDat + 479928);

            // The same fixed 33-pass copy as the ID: encoded bytes first, zero bytes after them.
            i = 0;
            do
            {
                *(ptr + i) = (i < baStr.Length) ? baStr[i] : (byte)0;
                ++i;
            } while (i < 33);

            *(ushort*)((byte*)pDat + 479840) = SETUP_SumValue((byte*)pDat, 479840);

            *(ushort*)((byte*)pDat + 479972) = SETUP_SumValue((byte*)pDat + 479888, 76);

            // Both checksums are computed only after every field is written. The main sum over
            // bytes 0 to 479839, stored at 479840, covers the constant at offset 0 and the bytes
            // at 309340 and 479775. The block sum over 479888 to 479963, stored at 479972, covers
            // the authentication fields and strings.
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
            // Parent rows are appended first. An error from the parent stops this layer before it
            // adds anything.
            int err = ResultCode.C3000_NON;                      // 処理結果格納変数初期化 

            if (ResultCode.C3000_NON != (err = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model)))
            {
                return err;
            }

            // ソフトバージョン確認
            if (63484 >= *(ushort*)((byte*)pDat + 4))
            {
                // Runs only for files whose version at offset 4 is 63484 or lower, that is this
                // revision and the 1.3 layer's 63483. A 1.1 file (63485) gets no 1.2 rows.
                RecProperties recPropNx;

                // sUserSetup
                if ("NX510" == model)
                {
                    recPropNx = new RecPropertiesNx510V12x();
                }
                else if ("NX410" == model)
                {
                    recPropNx = new RecPropertiesNx410V12x();
                }
                else if ("NX310" == model)
                {
                    recPropNx = new RecPropertiesNx310V12x();
                }
                else
                {
                    recPropNx = new RecPropertiesCommonNu004();
                }
                // Unknown or null models fall back to RecPropertiesCommonNu004. InitFuncs(true) is
                // called before the lookups below.
                recPropNx.InitFuncs(true);

                string strTmp = null;

                ushort usSum;                                           // 領域のサム格納変数初期化
                ushort usFileSum;                                       // 領域のサム格納変数初期化

                usSum = SETUP_SumValue((byte*)pDat + 479888, 76);
                usFileSum = *(ushort*)((byte*)pDat + 479972);

                // The block checksum is rechecked here, so the CSV path rejects a damaged 1.2
                // block on its own.
                if (usSum != usFileSum)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 431, usSum, usFileSum));
                    return ResultCode.C3023_CHECK;
                }

                //-------------------------
                // 追加
                //-------------------------

                // Fit Vertical Full
                if (0 != recPropNx.GetString(1064, *((byte*)pDat + 309340), ref strTmp))
                {
                    // A nonzero GetString result means the raw byte had no text. The row is still
                    // added with an empty value.
                    strTmp = string.Empty;
                }
                // Fit Vertical Full is read from 309340, outside the checksummed block, and
                // becomes the sDisplay.sCommon.bFitVrtclFull row.
                var stItem1 = new RecStructData("sDisplay.sCommon.bFitVrtclFull",
                        strTmp,
                    6010014, // Dispaly Setup
                    6050002, // Common Setup
                    6050095,
                    -1, -1, -1);

                recProp.Add(stItem1);
                ((object)stItem1 as IDisposable)?.Dispose();

                // Brw Play Resolution Down
                if (0 != recPropNx.GetString(1065, *((byte*)pDat + 479775), ref strTmp))
                {
                    strTmp = string.Empty;
                }
                // Reads the byte at 479775, the same one LoadBinNx stores in property 1065.
                var stItem2 = new RecStructData("sMaintenance.bBrwPlayResolve",
                        strTmp,
                    6010017, 6080002,
                    6080276,
                    -1, -1, -1);

                recProp.Add(stItem2);
                ((object)stItem2 as IDisposable)?.Dispose();

                // Authentication 設定（バイ）
                if (0 != recPropNx.GetString(1066, *((byte*)pDat + 479888), ref strTmp))
                {
                    strTmp = string.Empty;
                }
                // The authentication bytes at 479888 and 479889 become the sPortAuth.bMode and
                // sPortAuth.bEapMethod rows, each converted through its own property id, 1066 and
                // 1067.
                var stItem3 = new RecStructData("sPortAuth.bMode",
                        strTmp,
                    6010009, 6040410, 6040415,
                    -1, -1, -1);

                recProp.Add(stItem3);
                ((object)stItem3 as IDisposable)?.Dispose();

                // Authentication2（バイ）
                if (0 != recPropNx.GetString(1067, *((byte*)pDat + 479889), ref strTmp))
                {
                    strTmp = string.Empty;
                }
                var stItem4 = new RecStructData("sPortAuth.bEapMethod",
                        strTmp,
                    6010009, 6040410,
                    6040411,
                    -1, -1, -1);

                recProp.Add(stItem4);
                ((object)stItem4 as IDisposable)?.Dispose();

                // 認証情報ID
                strTmp = GetStringUtf8((byte*)pDat + 479892, 33);

                // The ID and password rows take the decoded string directly with no GetString
                // lookup, and pass one fewer numeric argument than the lookup rows.
                var stItem5 = new RecStructData("sPortAuth.bUserName",
                        strTmp,
                    6010009, 6040410,
                    6000254,
                    -1, -1);

                recProp.Add(stItem5);
                ((object)stItem5 as IDisposable)?.Dispose();

                // 認証情報Password
                strTmp = GetStringUtf8((byte*)pDat + 479928, 33);

                var stItem6 = new RecStructData("sPortAuth.bPassword",
                        strTmp,
                    6010009, 6040410,
                    6000255,
                    -1, -1);

                recProp.Add(stItem6);
                ((object)stItem6 as IDisposable)?.Dispose();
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

            // Version is checked first, then size. The first failure is logged with its own code
            // and returned.
            if ((nResultCode = CheckVerBin(*(ushort*)(pFileBuf + 4))) != ResultCode.C3000_NON)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 222, *(ushort*)(pFileBuf + 4)));
                return nResultCode;
            }
            if ((nResultCode = CheckSizeBin(dwFileLen)) != ResultCode.C3000_NON)
            {
                AppLog.WriteOld("Size Error!:" + 230);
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
            // One below the 1.1 layer's 63485.
            return 63484;
        }

        /// <summary>
        /// ファイルサイズを取得
        /// </summary>
        /// <returns>（ファイルサイズ）</returns>
        protected override int GetFileSizeNx4()
        {
            // 479976 is 4 bytes past the block checksum offset 479972.
            return 479976;
        }

        /// <summary>
        /// ファイルのバージョンをセットして、インクリメントする
        /// </summary>
        /// <param name="pDat">データのポインタを設定</param>
        /// <returns>（リザルトコード）</returns>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            // 63484 is 0xF7FC, so offset 6 receives 0xFC + 0xF7 = 252 + 247 = 499.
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
            // Same type gate as the 1.1 layer: any value other than 29, 30 or 31 at offset 8 gives
            // C3014_SETTYPE.
            switch (*(pFileBuf + 8))
            {
                case 29:
                case 30:
                case 31:
                    {
                        int nResultCode;

                        // With threshold 63484, a file carrying 63485 is checked. It fails this
                        // layer's exact test, then passes the parent's exact 63485, and its 479888
                        // size passes the same way. A file with 63483 skips the checks.
                        if ((uint)GetSoftwareVersion() <= *(ushort*)(pFileBuf + 4))
                        {
                            if ((nResultCode = CheckVerBinAll(*(ushort*)(pFileBuf + 4))) != ResultCode.C3000_NON)
                            {
                                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 303, *(ushort*)(pFileBuf + 4)));
                                return nResultCode;
                            }
                            if ((nResultCode = CheckSizeBinAll(dwFileLen)) != ResultCode.C3000_NON)
                            {
                                AppLog.WriteOld("Size Error!:" + 311);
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

            // Exact 63484 passes. Otherwise the 1.1 layer accepts 63485, and anything else goes
            // further up.
            if (63484 != fileVersion)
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

            // 479976 passes here and 479888 passes in the parent, so an instance of this class
            // accepts both sizes.
            if (479976 != len)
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
