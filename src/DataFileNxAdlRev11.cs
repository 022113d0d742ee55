/*
 * Adds the fields of the 1.1 file layout on top of the parent layer. These are four copy-guide
 * flags read with an 8-byte stride from offset 324327, and a 9-byte UTF-8 string at 479864 inside
 * a 20-byte area guarded by a checksum stored at 479884. LoadBinNx copies these bytes into
 * properties 1062 and 1063. LoadBinCsvNx turns them into display rows through a model-specific
 * RecProperties lookup. Both loaders call the parent first and stop on its error. The validators
 * pin this layer to version 63485 and size 479888 and hand other values to the parent.
 */
using System;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;


namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// クライアントソフト NX ADL 310 V1.1.x、NX 310 V1.1.0 ファイル処理クラス
    /// </summary>
    public class DataFileNxAdlRev11 : DataFileNxAdlRev10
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
            // The parent's fields are read first. Any error from it is returned unchanged, and
            // nothing from this layer is read.
            int err = ResultCode.C3000_NON;                      // 処理結果格納変数初期化 

            // BASE_PARAM_NXから先の設定値を格納した構造体から読み出し処理
            if (ResultCode.C3000_NON != (err = base.LoadBinNx(pDat, nFileSize, propRec)))
            {
                return err;
            }
            int i;
            byte* ptr;
            bool loadBool;
            string str = null;

            ushort usSum;                                           // 領域のサム格納変数初期化
            ushort usFileSum;                                       // 領域のサム格納変数初期化

            //--------------------------------
            // サムのチェック
            //--------------------------------
            usSum = SETUP_SumValue((byte*)pDat + 479864, 20);
            // The stored checksum is the ushort right after the 20 summed bytes (479864 + 20 =
            // 479884). A mismatch logs both values and rejects the file before any 1.1 property is
            // set.
            usFileSum = *(ushort*)((byte*)pDat + 479884);

            if (usSum != usFileSum)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 77, usSum, usFileSum));
                return ResultCode.C3023_CHECK;
            }

            //----------------------------------------
            // 追加 PROPドキュメントに値を設定する
            //----------------------------------------
            i = 0;
            // The four flag entries lie 8 bytes apart at 324327, 324335, 324343 and 324351, and
            // only the first byte of each is read. Only the value 1 counts as true, so 2 or 0xFF
            // load as false.
            ptr = (byte*)pDat + 324327;
            do
            {
                loadBool = (1 == *ptr);
                // The loop index becomes the element index of property 1062, so file entry 0 maps
                // to element 0.
                propRec.SetValue(1062, i, loadBool);
                ++i;
                ptr += 8;          // sizoef( byte ) + sizeof( int )
            } while (i < 4);   // 最大4種類

            //-------------------------------
            // 刻印文字列
            //-------------------------------
            str = GetStringUtf8((byte*)pDat + 479864, 9);
            // The 9 bytes start at the same offset as the checksummed area, so this string is
            // covered by the check above.
            propRec.SetValue(1063, str);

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

            // Rows from the parent layer are appended to recProp first, so this layer's rows
            // follow them in the list.
            if (ResultCode.C3000_NON != (err = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model)))
            {
                return err;
            }

            // ソフトバージョン確認
            if (63485 >= *(ushort*)((byte*)pDat + 4))
            {
                // This block runs only when the file's version at offset 4 is 63485 or lower. The
                // later layers use 63484 and 63483, so files of those revisions also get these
                // rows, while a higher number skips them.
                RecProperties recPropNx;

                // sUserSetup
                if ("NX510" == model)
                {
                    recPropNx = new RecPropertiesNx510V11x();
                }
                else if ("NX410" == model)
                {
                    recPropNx = new RecPropertiesNx410V11x();
                }
                else if ("NX310" == model)
                {
                    recPropNx = new RecPropertiesNx310V11x();
                }
                else
                {
                    recPropNx = new RecPropertiesCommonNu003();
                }
                // Any model other than the three named ones, including null, uses
                // RecPropertiesCommonNu003. InitFuncs(true) is called once before any GetString
                // lookup below.
                recPropNx.InitFuncs(true);

                string strTmp = null;

                ushort usSum;                                           // 領域のサム格納変数初期化
                ushort usFileSum;                                       // 領域のサム格納変数初期化

                usSum = SETUP_SumValue((byte*)pDat + 479864, 20);
                usFileSum = *(ushort*)((byte*)pDat + 479884);

                // The same 20-byte checksum as in LoadBinNx is verified here, so the CSV path
                // rejects a damaged area on its own.
                if (usSum != usFileSum)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 409, usSum, usFileSum));
                    return ResultCode.C3023_CHECK;
                }

                // -------------------------
                // 追加
                // -------------------------

                // Copy Guideの登録可能タイプの取得
                int i;

                byte* ptrCopyGuide = (byte*)pDat + 324327;
                for (i = 0; i < 4; ++i)
                {
                    // GetString receives the raw flag byte, not a bool. A nonzero return is
                    // treated as failure and leaves an empty text in the row instead of aborting
                    // the load.
                    if (0 != recPropNx.GetString(1062, *ptrCopyGuide, ref strTmp))
                    {
                        strTmp = string.Empty;
                    }

                    // Each of the four rows is named with its loop index: the entry at 324343
                    // becomes sUserSetup.sLevel[2].bSnapShot. The index i is also passed as one of
                    // the numeric arguments.
                    var stItem1 = new RecStructData("sUserSetup.sLevel[" + i + "].bSnapShot",
                            strTmp,
                        6010016,
                        6070017, // 管理者機能設定：ユーザー設定の書込み設定
                        6070029,
                        -1, i, -1,
                        7);

                    recProp.Add(stItem1);
                    ((object)stItem1 as IDisposable)?.Dispose();

                    // Advances to the next entry with the same 8-byte stride used in LoadBinNx.
                    ptrCopyGuide = ptrCopyGuide + 8;
                }

                // Copy
                // 刻印文字列
                strTmp = GetStringUtf8((byte*)pDat + 479864, 9);

                // The string row takes the decoded text directly with no GetString lookup. Its
                // bytes lie inside the 20 bytes checked above.
                var stItem2 = new RecStructData("sCopyUsr.bPassword",
                        strTmp, 6010016,
                        6070026, // 刻印
                        6000255,
                        -1, -1);

                recProp.Add(stItem2);
                ((object)stItem2 as IDisposable)?.Dispose();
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

            // Version is checked before size, so a file wrong in both logs and returns only the
            // version error.
            if ((nResultCode = CheckVerBin(*(ushort*)(pFileBuf + 4))) != ResultCode.C3000_NON)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 200, *(ushort*)(pFileBuf + 4)));
                return nResultCode;
            }
            // CheckSizeBin compares against GetFileSizeNx4, which this class sets to 479888.
            if ((nResultCode = CheckSizeBin(dwFileLen)) != ResultCode.C3000_NON)
            {
                AppLog.WriteOld("Size Error!:" + 208);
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
            // Version numbers decrease with each later layer (63485 here, then 63484 and 63483).
            // That is why the "this version or lower" tests in LoadBinCsvNx include newer files.
            return 63485;
        }

        /// <summary>
        /// ファイルサイズを取得
        /// </summary>
        /// <returns>（ファイルサイズ）</returns>
        protected override int GetFileSizeNx4()
        {
            // 479888 is 4 bytes past the checksum offset 479884.
            return 479888;
        }

        /// <summary>
        /// ファイルのバージョンをセットして、インクリメントする
        /// </summary>
        /// <param name="pDat">データのポインタを設定</param>
        /// <returns>（リザルトコード）</returns>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            // Writes the version at offset 4 and, at offset 6, the sum of its two bytes. 63485 is
            // 0xF7FD, so 0xFD + 0xF7 = 253 + 247 = 500 is stored.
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
            // The byte at offset 8 must be 29, 30 or 31. Any other value returns C3014_SETTYPE
            // before the version is read.
            switch (*(pFileBuf + 8))
            {
                case 29:
                case 30:
                case 31:
                    {
                        int nResultCode;

                        // Version and size are checked only when the file's version is at least
                        // this layer's 63485. A file with a smaller number, such as 63484, skips
                        // both checks and passes here.
                        if ((uint)GetSoftwareVersion() <= *(ushort*)(pFileBuf + 4))
                        {
                            // CheckVerBinAll and CheckSizeBinAll are virtual, so on a derived
                            // instance the most derived override runs first and walks up the
                            // chain.
                            if ((nResultCode = CheckVerBinAll(*(ushort*)(pFileBuf + 4))) != ResultCode.C3000_NON)
                            {
                                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 281, *(ushort*)(pFileBuf + 4)));
                                return nResultCode;
                            }
                            if ((nResultCode = CheckSizeBinAll(dwFileLen)) != ResultCode.C3000_NON)
                            {
                                AppLog.WriteOld("Size Error!:" + 289);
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

            // Only the exact value 63485 is accepted here. Anything else is passed to the parent,
            // so each layer on the chain adds one accepted version.
            if (63485 != fileVersion)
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

            // 479888 passes here whatever version the file declares. Any other length is left to
            // the parent.
            if (479888 != len)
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
