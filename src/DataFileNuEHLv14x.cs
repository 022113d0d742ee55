/*
 * Extends the V13x reader to the V14x layout, which grows the file to 123032 bytes. The new layout
 * adds a 76-byte block at 122944 with its own checksum at 123028, plus fields at 101020 and
 * 122831. Loading chains through V13x, so the older fields are checked and read first; the new
 * block is then verified and read into ids 1064 to 1069 or into CSV rows. SaveBinNx lets the base
 * fill the buffer, then writes the marker and the new fields, and recomputes two checksums last.
 * Version and size checks fall back to the V13x overrides, so a V13x file also passes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU EHL V14x ファイルクラス
    /// NU EHL V13x ファイルクラスを継承
    /// </summary>
    public class DataFileNuEHLv14x : DataFileNuEHLv13x
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataFileNuEHLv14x()
        {
        }

        /// <summary>
        /// バイナリ読込み
        /// </summary>
        /// <param name="pDat">バッファ</param>
        /// <param name="nFileSize">データサイズ</param>
        /// <param name="propRec">管理するRec</param>
        /// <returns>正常時：3000　異常時：3001以降エラーコード</returns>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            // The V13x and older loaders run first. Their checksum, version or size errors are
            // returned unchanged before the new block is examined.
            int nRet = base.LoadBinNx(pDat, nFileSize, propRec);
            if (SUCCESS != nRet)
            {
                return nRet;
            }

            ushort nSum;
            // The span 122944 to 123019 holds the mode, the EAP method, the user name (33 bytes at
            // 122948) and the password (33 bytes at 122984), and its sum sits at 123028. A
            // mismatch returns before ids 1064 to 1069 are set, while values already set by the
            // base loaders stay in propRec.
            nSum = this.SETUP_SumValue((byte*)((long)(pDat) + 122944), 76); // SETUP76バイト
            ushort nWk;
            nWk = *((ushort*)((long)(pDat) + 123028));                 // チェックサム文字列

            if (nSum != nWk)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 0x4B, nSum, nWk));
                return E_SETUP_FILE_VALUE;
            }

            // データ取得
            propRec.SetValue(1064, *((byte*)((long)(pDat) + 101020)));   // 1064|sDisplay.sCommon.bFitVrtclFull
            // The bytes at 101020 and 122831 lie outside the 76-byte span, so its checksum does
            // not cover them.
            propRec.SetValue(1065, *((byte*)((long)(pDat) + 122831)));   // 1065|sMaintenance.bBrwPlayResolve
            propRec.SetValue(1066, *((byte*)((long)(pDat) + 122944)));   // 1066|sPortAuth.bMode
            propRec.SetValue(1067, *((byte*)((long)(pDat) + 122945)));   // 1067|sPortAuth.bEapMethod
            string strWk;
            // Both strings are read from 33-byte (0x21) fields, the same width SaveBinNx writes
            // and zero-fills.
            strWk = this.GetStringUtf8((byte*)((long)(pDat) + 122948), 0x21);
            propRec.SetValue(1068, strWk);      // 1068|sPortAuth.bUserName
            strWk = this.GetStringUtf8((byte*)((long)(pDat) + 122984), 0x21);
            propRec.SetValue(1069, strWk);      // 1069|sPortAuth.bPassword

            return SUCCESS;
        }

        /// <summary>
        /// バイナリ保存
        /// </summary>
        /// <param name="pDat">バッファ</param>
        /// <param name="nFileSize">データサイズ</param>
        /// <param name="propRec">管理するRec</param>
        /// <returns>正常時：3000　異常時：3001以降エラーコード</returns>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int nLen;
            int nPos;
            int nWk = 0;
            byte[] abytWk;
            int nRet;

            // The base save fills the buffer first, and a base failure returns before anything
            // here is written. The lines below then overwrite parts of what the base produced.
            nRet = base.SaveBinNx(pDat, nFileSize, propRec);
            if (SUCCESS != nRet)
            {
                return nRet;
            }
            // The marker is written at offset 0 after the base save, so it replaces whatever the
            // base left in those four bytes. It also falls inside the 122896-byte span that is
            // summed at the end.
            Encoding utf8Encoding;
            utf8Encoding = Encoding.GetEncoding("utf-8");
            *((int*)pDat) = unchecked((int)0xE77EE77E);                      // NXマーカー

            // ver 6.3.16 追加分
            propRec.GetValue(1064, ref nWk);
            *((sbyte*)((long)(pDat) + 101020)) = (sbyte)nWk;          // 1064|sDisplay.sCommon.bFitVrtclFull
            // Each record value is cast to sbyte, so exactly one byte is written per field.
            propRec.GetValue(1065, ref nWk);
            *((sbyte*)((long)(pDat) + 122831)) = (sbyte)nWk;          // 122831|sMaintenance.bBrwPlayResolve
            propRec.GetValue(1066, ref nWk);
            *((sbyte*)((long)(pDat) + 122944)) = (sbyte)nWk;          // 122944|sPortAuth.bMode
            propRec.GetValue(1067, ref nWk);
            *((sbyte*)((long)(pDat) + 122945)) = (sbyte)nWk;          // 122945|sPortAuth.bEapMethod
            string strWk = null;
            propRec.GetValue(1068, ref strWk);
            // At most 33 bytes are copied, and the rest of the field is cleared. A longer string
            // is cut off, possibly in the middle of a UTF-8 character.
            abytWk = utf8Encoding.GetBytes(strWk);
            for (nPos = 0; nPos < 0x21; nPos++)
            {
                *((byte*)((long)(pDat) + 122948 + nPos)) = (nPos < abytWk.Length) ? abytWk[nPos] : (byte)0;
            }
            // The password gets the same 33-byte copy with zero fill, into 122984 to 123016. If
            // the record yields a null string, Encoding.GetBytes throws ArgumentNullException.
            propRec.GetValue(1069, ref strWk);
            abytWk = utf8Encoding.GetBytes(strWk);
            for (nLen = 0; nLen < 0x21; nLen++)
            {
                *((byte*)((long)(pDat) + 122984 + nLen)) = (nLen < abytWk.Length) ? abytWk[nLen] : (byte)0;
            }

            *((ushort*)((long)(pDat) + 122896)) = this.SETUP_SumValue((byte*)pDat, 122896); // SETUP122896バイト
            *((ushort*)((long)(pDat) + 123028)) = this.SETUP_SumValue((byte*)((long)(pDat) + 122944), 76); // SETUP76バイト
            // The two sums just written cover the first 122896 bytes (stored at 122896) and the
            // 76-byte block (stored at 123028). They are computed after every field write, because
            // a byte changed later would not be reflected in them, and LoadBinNx rejects a 76-byte
            // block whose sum does not match.
            return SUCCESS;
        }

        /// <summary>
        /// バイナリ読込み(サトラーレ用）
        /// </summary>
        /// <param name="pDat">バッファ</param>
        /// <param name="nFileSize">データサイズ</param>
        /// <param name="recProp">管理するCSV Rec</param>
        /// <param name="model">モデル名</param>
        /// <returns>正常時：3000　異常時：3001以降エラーコード</returns>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            string strData = null;

            RecProperties propRec;

            // The V13x CSV reader runs first, and it appends rows for ids 1053 to 1063 when the
            // version word is 0xF9FD or lower.
            int nRet = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (SUCCESS != nRet)
            {
                return nRet;
            }

            // バージョン確認
            if (0xF9FCu >= (*((ushort*)((long)(pDat) + 4))))
            {
                // RecPropertiesクラスを機種別で切り替え
                if ("NU301" == model)
                {
                    // This gate requires 0xF9FC or lower, while the V13x gate requires 0xF9FD or
                    // lower. A 0xF9FD file therefore gets only the V13x rows, and a 0xF9FC file
                    // gets both sets, with the V13x rows first. Unmatched models, including null,
                    // use RecPropertiesCommonNu004.
                    propRec = new RecPropertiesNu301V14x();
                }
                else if ("NU300" == model)
                {
                    propRec = new RecPropertiesNu300V14x();
                }
                else if ("NU201" == model)
                {
                    propRec = new RecPropertiesNu201V14x();
                }
                else if ("NU101" == model)
                {
                    propRec = new RecPropertiesNu101V14x();
                }
                else
                {
                    propRec = new RecPropertiesCommonNu004();
                }
                // This is a separate instance from the one V13x created. It is initialised before
                // the GetString calls below.
                propRec.InitFuncs(true);
                // データ取得
                strData = null;

                // ver 6.3.08 追加分のサム確認
                {
                    ushort nSum;
                    // Only the 76-byte block is checked here; the older spans were already checked
                    // by the base call before it appended its rows.
                    nSum = SETUP_SumValue((byte*)((long)(pDat) + 122944), 76); // SETUP76バイト
                    ushort nWk;
                    nWk = *((ushort*)((long)(pDat) + 123028));                 // チェックサム文字列

                    if (nSum != nWk)
                    {
                        AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 0x1B4, nSum, nWk));
                        return E_SETUP_FILE_VALUE;
                    }
                }
                // データ取得
                if (0 != propRec.GetString(
                    1064,
                    *((byte*)((long)(pDat) + 101020)), ref strData))
                { // 1064|sDisplay.sCommon.bFitVrtclFull
                    // A nonzero GetString result still adds the row, with an empty value, as in
                    // the V13x reader.
                    strData = string.Empty;
                }
                RecStructData bufProp = new RecStructData(
                    "sDisplay.sCommon.bFitVrtclFull",
                    strData, 6010014, 6050002, 6050095, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(
                    1065,
                    *((byte*)((long)(pDat) + 122831)), ref strData))
                { // 1065|sMaintenance.bBrwPlayResolve
                    strData = string.Empty;
                }
                bufProp = new RecStructData(
                    "sMaintenance.bBrwPlayResolve", strData, 6010017, 6080002, 6080276, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(1066, (*((byte*)((long)(pDat) + 122944))), ref strData))
                { // 1066|sPortAuth.bMode
                    strData = string.Empty;
                }
                bufProp = new RecStructData("sPortAuth.bMode", strData, 6010009, 6040410, 6040415, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(1067, (*((byte*)((long)(pDat) + 122945))), ref strData))
                { // 1067|sPortAuth.bEapMethod
                    strData = string.Empty;
                }
                bufProp = new RecStructData("sPortAuth.bEapMethod", strData, 6010009, 6040410, 6040411, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();
                {
                    string strWk2;

                    // The user name and password rows take the UTF-8 text straight from their
                    // 33-byte fields, without GetString.
                    strWk2 = this.GetStringUtf8((byte*)((long)(pDat) + 122948), 0x21);
                    bufProp = new RecStructData("sPortAuth.bUserName", strWk2, 6010009, 6040410, 6000254, -1, -1);
                    recProp.Add(bufProp);
                    (bufProp as IDisposable)?.Dispose();
                }
                {
                    string strWk2;

                    strWk2 = this.GetStringUtf8((byte*)((long)(pDat) + 122984), 0x21);
                    bufProp = new RecStructData("sPortAuth.bPassword", strWk2, 6010009, 6040410, 6000255, -1, -1);
                    recProp.Add(bufProp);
                    (bufProp as IDisposable)?.Dispose();
                }
            }

            // Also returned when the version gate skipped every row added by this override.
            return SUCCESS;
        }

        /// <summary>
        /// Binファイルバージョン確認
        /// </summary>
        /// <param name="pFileBuf">取得バッファ</param>
        /// <param name="dwFileLen">バッファ長</param>
        /// <returns>成功3000　失敗3000代以上を返す</returns>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            int nRet;

            // The version is checked before the length, so a file failing both reports only the
            // version error.
            nRet = this.CheckVerBin(*((ushort*)((long)(pFileBuf) + 4)));
            if (SUCCESS != nRet)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 0xDE, *((ushort*)((long)(pFileBuf) + 4))));
                return nRet;
            }
            nRet = this.CheckSizeBin(dwFileLen);
            if (SUCCESS != nRet)
            {
                AppLog.WriteOld("Size Error!:" + 0xE6);
                return nRet;
            }

            return SUCCESS;
        }

        /// <summary>
        /// ソフトウェアバージョン取得
        /// </summary>
        /// <returns></returns>
        protected override ushort GetSoftwareVersion()
        {
            // This is lower than the V13x value 0xF9FD. The CSV gates and ValidSetupFileBinCsv
            // rely on that ordering to tell the two layouts apart.
            return 0xF9FC;          //FCバージョン
        }

        /// <summary>
        /// ファイルサイズバイナリ専用NX4
        /// </summary>
        /// <returns></returns>
        protected override int GetFileSizeNx4()
        {
            // The length CheckSizeBinAll accepts directly. It ends four bytes after the start of
            // the 76-byte block's sum at 123028.
            return 123032;      // FCエリア＋122616
        }

        /// <summary>
        /// Setupデータバージョン内容の設定
        /// </summary>
        /// <param name="pDat"></param>
        /// <returns></returns>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            ushort dwVer;
            short verSum;

            dwVer = this.GetSoftwareVersion();                                 // 0xF9FC FCバージョン
            *((ushort*)((long)pDat + 4)) = dwVer;
            // Offset 6 receives 0xFC + 0xF9 = 0x1F5 (501).
            verSum = (short)((dwVer & 0xFF) + (dwVer >> 8));
            *((short*)((long)pDat + 6)) = verSum;

            return SUCCESS;
        }

        /// <summary>
        /// CSVファイルバージョン確認
        /// </summary>
        /// <param name="pFileBuf">取得バッファ</param>
        /// <param name="dwFileLen">バッファ長</param>
        /// <returns>成功3000　失敗3000代以上を返す</returns>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            int nRet;
            ushort version;

            int sysVerUpNo; // システムバージョンアップ通番
            // The byte at offset 8 must be 0x16 to 0x19, as in V13x; any other value returns
            // E_SETUP_FILE_TYPE.
            sysVerUpNo = (int)(*(pFileBuf + 8));
            switch (sysVerUpNo)
            {
                case 0x16:
                case 0x17:
                case 0x18:
                case 0x19:
                    version = (*((ushort*)((long)(pFileBuf) + 4)));
                    // The full checks run for versions of 0xF9FC or above, so a V13x file with
                    // 0xF9FD is checked too. CheckVerBinAll passes it on to the V13x override, and
                    // its 122944-byte length passes through the V13x CheckSizeBinAll.
                    if (this.GetSoftwareVersion() <= version)
                    {
                        nRet = this.CheckVerBinAll(version);
                        if (SUCCESS != nRet)
                        {
                            AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 0x130, *((ushort*)((long)(pFileBuf) + 4))));
                            return nRet;
                        }
                        nRet = this.CheckSizeBinAll(dwFileLen);
                        if (SUCCESS != nRet)
                        {
                            AppLog.WriteOld("Size Error!:" + 0x138);
                            return nRet;
                        }
                    }
                    return SUCCESS;
                default:
                    return E_SETUP_FILE_TYPE;
            }
        }

        /// <summary>
        /// Setupデータバージョン内容の比較
        /// </summary>
        /// <param name="fileVersion"></param>
        /// <returns></returns>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            // 0xF9FC passes here. 0xF9FD goes to the V13x override, which accepts it, and other
            // values continue further down the chain.
            if (0xF9FC != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return SUCCESS;
        }

        /// <summary>
        /// ファイル全体でのバッファサイズ確認
        /// </summary>
        /// <param name="len"></param>
        /// <returns></returns>
        protected override int CheckSizeBinAll(int len)
        {
            // 123032 passes here. 122944 is accepted by the V13x override, and other lengths are
            // judged further down the chain.
            if (123032 != len)
            {  // FCエリア＋122616
                return base.CheckSizeBinAll(len);
            }
            return SUCCESS;
        }
    }
}
