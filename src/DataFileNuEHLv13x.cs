/*
 * Reads and validates the NU EHL V13x layout of a setup binary, adding fields that sit near the
 * end of a 122944-byte buffer to what the inherited loader handles. LoadBinNx and LoadBinCsvNx
 * both let the base class parse and validate first. They then verify two extra checksummed spans
 * and take the values for record ids 1053 through 1063, either into a RecProperties object or as
 * RecStructData rows. The version word at offset 4 ties the class together: SetupVerBin writes
 * 0xF9FD there, and ValidSetupFileBinCsv and LoadBinCsvNx compare the file's word against it.
 * CheckVerBinAll and CheckSizeBinAll accept this level's version and size and hand anything else
 * to the base class.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NU EHL V13x ファイルクラス
    /// EHL V10x ファイルクラスを継承
    /// </summary>
    public class DataFileNuEHLv13x : SetupFileLoader
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DataFileNuEHLv13x()
        {
        }

        /// <summary>
        /// バイナリ読込み
        /// </summary>
        /// <param name="pDat">バッファ</param>
        /// <param name="nFileSize">データサイズ</param>
        /// <param name="propRec">管理するRec</param>
        /// <returns>正常時：3000　異常時：3001以降エラーコード</returns>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, AcDocument.RecProperties propRec)
        {
            int nPos;
            ushort nSum;
            ushort nWk;
            byte* p8;

            // The base loader runs first, and any non-SUCCESS code is returned unchanged. Nothing
            // below runs in that case, so the extra fields are only read once the base has
            // accepted the buffer.
            int nRet = base.LoadBinNx(pDat, nFileSize, propRec);
            if (SUCCESS != nRet)
            {
                return nRet;
            }

            // ver 6.3.08 追加分のサム確認
            {
                // Both checksums are compared before any value below is stored, so a mismatch
                // returns E_SETUP_FILE_VALUE without setting ids 1053 to 1063. The first span is
                // bytes 122900 to 122915, and its stored sum is the ushort right after it at
                // 122916. The bytes read below at 122900, 122901 and 122908 to 122910 lie inside
                // this span.
                nSum = SETUP_SumValue((byte*)((long)(pDat) + 122900), 16); // sDisplay.sMainMoni.sExt.bAlm1ScreenPlay
                                                                           // sDetectFrame.bFrame +
                                                                           // sDetectFrame.bDetermine +
                                                                           // sDetectFrame.bTrace + 
                                                                           // sLiveMoniExt.bHdmiFixed +
                                                                           // sLiveMoniExt.bHdmiResol +
                                                                           // sLiveMoniExt.bMicAnalogReception +
                                                                           // sUserSetup.sLevel[0].bSnapShot +
                                                                           // sUserSetup.sLevel[1].bSnapShot +
                                                                           // sUserSetup.sLevel[2].bSnapShot +
                                                                           // sUserSetup.sLevel[3].bSnapShot chksum
                nWk = *((ushort*)((long)(pDat) + 122916));                 // チェックサム文字列
                if (nSum != nWk)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 0x4E, nSum, nWk));
                    return E_SETUP_FILE_VALUE;
                }

                // The second span is bytes 122920 to 122939, with its sum at 122940. The nine-byte
                // string stored under id 1063 is read from the start of this span.
                nSum = SETUP_SumValue((byte*)((long)(pDat) + 122920), 20); // sDisplay.sMainMoni.bPassWord ～ sDisplay.sMainMoni.sExt.bDef[2];
                nWk = *((ushort*)((long)(pDat) + 122940));                 // チェックサム文字列
                if (nSum != nWk)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 0x58, nSum, nWk));
                    return E_SETUP_FILE_VALUE;
                }
            }

            // データ取得
            propRec.SetValue(1053, *((byte*)((long)(pDat) + 100514)));            // 1053|sDisplay.sMainMoni.sExt.bAlm1ScreenPlay
            propRec.SetValue(1054, *((byte*)((long)(pDat) + 122908)));            // 1054|sDetectFrame.bFrame
            propRec.SetValue(1055, *((byte*)((long)(pDat) + 122909)));            // 1055|sDetectFrame.bDetermine
            propRec.SetValue(1056, *((byte*)((long)(pDat) + 122910)));            // 1056|sDetectFrame.bTrace
            propRec.SetValue(1057, *((byte*)((long)(pDat) + 122900)));            // 1057|sLiveMoniExt.bHdmiFixed
            propRec.SetValue(1058, *((byte*)((long)(pDat) + 122901)));            // 1058|sLiveMoniExt.bHdmiResol
            // The bytes at offsets 100514, 101040, 111405 and 75698, and the snapshot bytes below,
            // lie outside both spans checked above.
            propRec.SetValue(1059, *((byte*)((long)(pDat) + 101040)));            // 1059|sNWSetup.sNwBase.bHttpServer
            propRec.SetValue(1060, *((byte*)((long)(pDat) + 111405)));            // 1060|sNWSetup.sNwNtp.bServer[0]
            propRec.SetValue(1061, *((byte*)((long)(pDat) + 75698)));             // 1061|sNW_Cam.sNwCamComExt.bDetailedErrorNotify
            // The four snapshot flags are single bytes 8 apart, at 115671, 115679, 115687 and
            // 115695. Each is stored under id 1062 with its level index nPos. Only a byte equal to
            // exactly 0x01 gives true, so 0x02 or 0xFF are stored as false.
            p8 = (byte*)((long)(pDat) + 115671);
            for (nPos = 0; nPos < 4; nPos++)
            {
                propRec.SetValue(1062, nPos, ((0x01 == *((byte*)p8)) ? (true) : (false)));        // 1062|sUserSetup.sLevel[0].bSnapShot⇔[3]
                p8 = (byte*)((long)(p8) + 8);
            }
            string strWk2;
            // Reads 9 bytes from 122920 as UTF-8 text and stores the result under id 1063.
            strWk2 = this.GetStringUtf8((byte*)((long)(pDat) + 122920), 9);
            propRec.SetValue(1063, strWk2);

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
            int nPos;
            ushort nSum;
            ushort nWk;
            byte* p8;

            AcDocument.RecProperties propRec;

            // Same order as LoadBinNx: the base appends its rows to recProp first. A base failure
            // returns before any row is added here.
            int nRet = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (SUCCESS != nRet)
            {
                return nRet;
            }

            // バージョン確認
            if (0xF9FD >= (*((ushort*)((long)(pDat) + 4))))
            {
                // RecPropertiesクラスを機種別で切り替え
                if ("NU301" == model)
                {
                    // This point is reached only when the file's version word is 0xF9FD or lower;
                    // the derived V14x class uses 0xF9FC. A file with a higher version gets no
                    // rows from this method and still returns SUCCESS. The model string must match
                    // exactly, and any other value, including null, falls through to
                    // RecPropertiesCommonNu003.
                    propRec = new AcDocument.RecPropertiesNu301V13x();
                }
                else if ("NU300" == model)
                {
                    propRec = new AcDocument.RecPropertiesNu300V13x();
                }
                else if ("NU201" == model)
                {
                    propRec = new AcDocument.RecPropertiesNu201V13x();
                }
                else if ("NU101" == model)
                {
                    propRec = new AcDocument.RecPropertiesNu101V13x();
                }
                else
                {
                    propRec = new AcDocument.RecPropertiesCommonNu003();
                }
                // InitFuncs(true) has to run before the GetString calls below, which use this
                // object to turn each raw byte into strData.
                propRec.InitFuncs(true);
                // データ取得
                strData = null;

                // ver 6.3.08 追加分のサム確認
                {
                    // The same two spans as in LoadBinNx are checked before any row is appended
                    // here. On a mismatch the method returns E_SETUP_FILE_VALUE, and the rows
                    // already added by the base call stay in recProp.
                    nSum = SETUP_SumValue((byte*)((long)(pDat) + 122900), 16); // sDisplay.sMainMoni.sExt.bAlm1ScreenPlay
                                                                               // sDetectFrame.bFrame +
                                                                               // sDetectFrame.bDetermine +
                                                                               // sDetectFrame.bTrace + 
                                                                               // sLiveMoniExt.bHdmiFixed +
                                                                               // sLiveMoniExt.bHdmiResol +
                                                                               // sLiveMoniExt.bMicAnalogReception +
                                                                               // sUserSetup.sLevel[0].bSnapShot +
                                                                               // sUserSetup.sLevel[1].bSnapShot +
                                                                               // sUserSetup.sLevel[2].bSnapShot +
                                                                               // sUserSetup.sLevel[3].bSnapShot chksum
                    nWk = *((ushort*)((long)(pDat) + 122916));                 // チェックサム文字列
                    if (nSum != nWk)
                    {
                        AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 0x1F2, nSum, nWk));
                        return E_SETUP_FILE_VALUE;
                    }

                    nSum = SETUP_SumValue((byte*)((long)(pDat) + 122920), 20); // sDisplay.sMainMoni.bPassWord ～ sDisplay.sMainMoni.sExt.bDef[2];
                    nWk = *((ushort*)((long)(pDat) + 122940));                 // チェックサム文字列
                    if (nSum != nWk)
                    {
                        AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 0x1FC, nSum, nWk));
                        return E_SETUP_FILE_VALUE;
                    }
                }

                // データ取得
                if (0 != propRec.GetString(
                    1053,
                    *((byte*)((long)(pDat) + 100514)), ref strData))
                { // 1053|sDisplay.sMainMoni.sExt.bAlm1ScreenPlay
                    // When GetString returns nonzero, the row is still added, with an empty value.
                    // The number of rows therefore does not depend on the byte values, and the
                    // same pattern repeats for each byte field below.
                    strData = string.Empty;
                }
                RecStructData bufProp = new RecStructData(
                    "sDisplay.sMainMoni.sExt.bAlm1ScreenPlay", strData, 6010014, 6050000, 6050089, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(
                    1054,
                    *((byte*)((long)(pDat) + 122908)), ref strData))
                { // 1054|sDetectFrame.bFrame
                    strData = string.Empty;
                }
                bufProp = new RecStructData(
                    "sDetectFrame.bFrame", strData, 6010014, 6050000, 6050091, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(
                    1055,
                    *((byte*)((long)(pDat) + 122909)), ref strData))
                { // 1055|sDetectFrame.bDetermine
                    strData = string.Empty;
                }
                bufProp = new RecStructData(
                    "sDetectFrame.bDetermine", strData, 6010014, 6050000, 6050091, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(
                    1056,
                    *((byte*)((long)(pDat) + 122910)), ref strData))
                { // 1056|sDetectFrame.bTrace
                    strData = string.Empty;
                }
                bufProp = new RecStructData(
                    "sDetectFrame.bTrace", strData, 6010014, 6050000, 6050094, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(
                    1057,
                    *((byte*)((long)(pDat) + 122900)), ref strData))
                { // 1057|sLiveMoniExt.bHdmiFixed
                    strData = string.Empty;
                }
                // The bytes at 122900 and 122901 read here and in the next block lie inside the
                // first checksum span verified above.
                bufProp = new RecStructData("sLiveMoniExt.bHdmiFixed", strData, 6010014, 6050003, 6050072, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(
                    1058,
                    *((byte*)((long)(pDat) + 122901)), ref strData))
                { // 1058|sLiveMoniExt.bHdmiResol
                    strData = string.Empty;
                }
                bufProp = new RecStructData("sLiveMoniExt.bHdmiResol", strData, 6010014, 6050003, 6040042, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(
                    1059,
                    *((byte*)((long)(pDat) + 101040)), ref strData))
                { // 1059|sNWSetup.sNwBase.bHttpServer
                    strData = string.Empty;
                }
                // This byte at 101040, like the ones at 111405 and 75698 below, lies outside both
                // checksum spans checked above.
                bufProp = new RecStructData(
                    "sNWSetup.sNwBase.bHttpServer", strData, 6010009, 6030002, 6040407, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(
                    1060,
                    *((byte*)((long)(pDat) + 111405)), ref strData))
                { // 1060|sNWSetup.sNwNtp.bServer
                    strData = string.Empty;
                }
                bufProp = new RecStructData("sNWSetup.sNwNtp.bServer", strData, 6010009, 6030002, 6040406, -1, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                if (0 != propRec.GetString(
                    1061,
                    *((byte*)((long)(pDat) + 75698)), ref strData))
                { // 1061|sNW_Cam.sNwCamComExt.bDetailedErrorNotify
                    strData = string.Empty;
                }
                bufProp = new RecStructData(
                    "sNW_Cam.sNwCamComExt.bOnvifH264VideoStrm", strData,
                    6010012, 6030002, 6030255, 6030256, -1, -1);
                recProp.Add(bufProp);
                (bufProp as IDisposable)?.Dispose();

                // These are the same four bytes, 8 apart, as in LoadBinNx, but here each becomes
                // its own row. The row label carries the index; for example, nPos 2 gives
                // "sUserSetup.sLevel[2].bSnapShot". The raw byte goes through GetString instead of
                // the 0x01 test.
                p8 = (byte*)((long)(pDat) + 115671);
                for (nPos = 0; nPos < 4; nPos++)
                {
                    if (0 != propRec.GetString(
                        1062,
                        *p8, ref strData))
                    { // 1062|sUserSetup.sLevel[0].bSnapShot⇔[3]
                        strData = string.Empty;
                    }
                    bufProp = new RecStructData(
                        "sUserSetup.sLevel[" + nPos + "]" + ".bSnapShot",
                        strData, 6010016, 6070017, 6070029, -1, nPos, -1, 0x07);
                    recProp.Add(bufProp);
                    (bufProp as IDisposable)?.Dispose();

                    p8 = (byte*)((long)(p8) + 8);
                }

                {
                    string strWk2;
                    // This text is taken directly from the 9-byte span at 122920 without
                    // GetString, so no GetString result can blank it.
                    strWk2 = this.GetStringUtf8((byte*)((long)(pDat) + 122920), 9);
                    bufProp = new RecStructData("sCopyUsr.bPassword", strWk2, 6010016, 6070026, 6000255, -1, -1);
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

            // The version word at offset 4 is checked before the length, so a file that fails both
            // reports only the version error.
            nRet = this.CheckVerBin(*((ushort*)((long)(pFileBuf) + 4)));
            if (SUCCESS != nRet)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 0x11B, *((ushort*)((long)(pFileBuf) + 4))));
                return nRet;
            }
            nRet = this.CheckSizeBin(dwFileLen);
            if (SUCCESS != nRet)
            {
                AppLog.WriteOld("Size Error!:" + 0x123);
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
            // SetupVerBin writes this value into saved files, and ValidSetupFileBinCsv uses it as
            // the threshold for running the full version and size checks.
            return 0xF9FD;          //FCバージョン
        }

        /// <summary>
        /// ファイルサイズバイナリ専用NX4
        /// </summary>
        /// <returns></returns>
        protected override int GetFileSizeNx4()
        {
            // The same length that CheckSizeBinAll accepts without consulting the base class.
            return 122944;  // FCエリア＋122616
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

            dwVer = this.GetSoftwareVersion();                                 // 0xF9FD FCバージョン
            *((ushort*)((long)pDat + 4)) = dwVer;
            // Offset 6 receives the sum of the version word's two bytes: 0xFD + 0xF9 = 0x1F6
            // (502).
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
            // The byte at offset 8 must be 0x16 to 0x19. Any other value returns E_SETUP_FILE_TYPE
            // without looking at the version or the length.
            sysVerUpNo = (int)(*(pFileBuf + 8));
            switch (sysVerUpNo)
            {
                case 0x16:
                case 0x17:
                case 0x18:
                case 0x19:
                    version = *((ushort*)((long)(pFileBuf) + 4));
                    // The full checks run only when the file's version is at least 0xF9FD. A lower
                    // value such as 0xF9FC skips both checks and returns SUCCESS. With 0xF9FD,
                    // CheckVerBinAll passes at once, and the length must then be 122944 or be
                    // accepted by the base CheckSizeBinAll.
                    if (this.GetSoftwareVersion() <= version)
                    {
                        nRet = this.CheckVerBinAll(version);
                        if (SUCCESS != nRet)
                        {
                            AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 0x16D, *((ushort*)((long)(pFileBuf) + 4))));
                            return nRet;
                        }
                        nRet = this.CheckSizeBinAll(dwFileLen);
                        if (SUCCESS != nRet)
                        {
                            AppLog.WriteOld("Size Error!:" + 0x175);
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
            // Only 0xF9FD is accepted here directly. Every other value is judged by the base
            // class, so each override in the chain adds one accepted version.
            if (0xF9FD != fileVersion)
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
            // The length follows the same pattern: exactly 122944 passes here, and any other
            // length is judged by the base class.
            if (122944 != len)
            {  // FCエリア＋122616
                return base.CheckSizeBinAll(len);
            }
            return SUCCESS;
        }
    }
}
