/*
 * Extends the V31X_E layout to version SOFT_VERSION_V40X_D. It adds two bytes in each of the 192
 * camera records, at 423 + 376*n and 457 + 376*n, and one byte at 76626, all inside the area
 * covered by the main sum at 119448. It also adds eight 56-byte alarm records that form a 448-byte
 * block from 125432, with their own sum at 125880. LoadBinNx and SaveBinNx move these values
 * between buffer and RecProperties after the base chain has run, with both sums recomputed on
 * save, and LoadBinCsvNx turns them into CSV rows. Version and size checks chain to the base as in
 * the earlier layouts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    /// <summary>
    /// NSVR20 Setting
    /// </summary>
    public class DataFileNx20v40x : DataFileNx20v31x
    {
        /// <summary>
        /// constractor
        /// </summary>
        public DataFileNx20v40x()
        {
            // nop
        }

        /// <summary>
        /// parse bin
        /// </summary>
        /// <param name="pDat">input</param>
        /// <param name="nFileSize">input</param>
        /// <param name="propRec">output</param>
        /// <returns>int</returns>
        override protected unsafe int LoadBinNx(void* pDat, int nFileSize,
            AcDocument.RecProperties propRec)
        {
            int ret = base.LoadBinNx(pDat, nFileSize, propRec);
            if (Ac.ERR_SUCCESS != ret)
            {
                return ret;
            }

            System.UInt16 verSum;
            System.UInt16 verOrg;
            // The alarm block runs 125432..125879, exactly 8 records of 56 bytes, and its sum is
            // stored right after it at 125880.
            verSum = SETUP_SumValue((byte*)pDat+125432, 448);
            verOrg = *(System.UInt16*)((byte*)pDat+125880);
            if (verSum != verOrg)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                            75, verSum, verOrg));
                return Ac.ERR_SETUP_FILE_SUMCHK_ERROR;
            }

            // 新規項目 Start 
            // 機能追加の情報変更

            /* privacy_rec_headertime */
           for (int nCnt = 0; nCnt < 192; nCnt ++)
            {
                // 457 - 34 = 423, so record n gives the byte at 423 + 376*n to LSID_TIndex_CamSet
                // and, in the next loop, the byte at 457 + 376*n to LSID_TIndex_CompPairCH; for n
                // = 1 these are 799 and 833.
                byte* pSrc = (byte*)pDat+457+(376*nCnt)-34;
                propRec.SetValue((int)StructId.LSID_TIndex_CamSet,
                    nCnt, *(pSrc));
            }

            /* privacy_rec_headertime */
            for (int nCnt = 0; nCnt < 192; nCnt ++)
            {
                byte* pSrc = (byte*)pDat+457+(376*nCnt);
                propRec.SetValue((int)StructId.LSID_TIndex_CompPairCH,
                    nCnt, *(pSrc));
            }

            /* m_nViewCamera */
            propRec.SetValue((int)StructId.LSID_Swb_AddMod,
                *((byte*)pDat+76626));

            /* alarm */
            for (int nCnt = 0; nCnt < 8; nCnt ++)
            {
                // 125484 - 52 = 125432, so record n starts at 125432 + 56*n with 49 bytes of name
                // text, and the ushort read next sits at record offset 52; for n = 7 the name
                // starts at 125824 and the ushort fills 125876..125877, just below the sum.
                byte* pSrc = (byte*)pDat+125484+(56*nCnt)-52;
                string work = GetStringUtf8(pSrc, 49);
                propRec.SetValue((int)StructId.LSID_TIndex_AlarmSet,
                    nCnt, work);

                pSrc = (byte*)pDat+125484+(56*nCnt);
                propRec.SetValue((int)StructId.LSID_TIndex_AlarmSetShort,
                    nCnt, *((ushort*)pSrc));
            }

            // 新規項目 End

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// parse into bin
        /// </summary>
        /// <param name="pDat">output</param>
        /// <param name="nFileSize">output</param>
        /// <param name="propRec">input</param>
        /// <returns>int</returns>
        override protected unsafe int SaveBinNx(void* pDat, int nFileSize,
            AcDocument.RecProperties propRec)
        {
            int ret = base.SaveBinNx(pDat, nFileSize, propRec);
            if (Ac.ERR_SUCCESS != ret)
            {
                return ret;
            }

            // The UTF-8 encoder produces the bytes of the eight alarm names.
            Encoding enc = System.Text.Encoding.GetEncoding("utf-8");

            *((int*)pDat) = Const.MAGIC_CODE;

            int work = 0;

            // 新規項目 Start 
            // 機能追加の情報変更

            /* privacy_rec_headertime */
            for (int nCnt = 0; nCnt < 192; nCnt ++)
            {
                // Same offsets as LoadBinNx with only the low byte of each value stored; these
                // bytes and the one at 76626 lie below 119448, so the main sum is rewritten at the
                // end, after the alarm block sum.
                byte* pSrc = (byte*)pDat+457+(376*nCnt)-34;
                propRec.GetValue((int)StructId.LSID_TIndex_CamSet,
                    nCnt, ref work);
                *(pSrc) = (byte)work;
            }

            /* privacy_rec_headertime */
            for (int nCnt = 0; nCnt < 192; nCnt ++)
            {
                byte* pSrc = (byte*)pDat+457+(376*nCnt);
                propRec.GetValue((int)StructId.LSID_TIndex_CompPairCH,
                    nCnt, ref work);
                *(pSrc) = (byte)work;
            }

            /* m_nViewCamera */
            propRec.GetValue((int)StructId.LSID_Swb_AddMod,
                ref work);
            *((byte*)pDat+76626) = (byte)work;

            /* alarm */
            for (int nCnt = 0; nCnt < 8; nCnt ++)
            {
                byte* pSrc = (byte*)pDat+125484+(56*nCnt)-52;
                string str = null;
                propRec.GetValue((int)StructId.LSID_TIndex_AlarmSet,
                    nCnt, ref str);
                // str must not be null here, as Encoding.GetBytes throws ArgumentNullException on
                // null input.
                byte[] data = enc.GetBytes(str);
                work = 0;
                // The name is trimmed to at most 49 bytes on a character boundary; the copy loop
                // uses work as its counter, which the next GetValue then overwrites.
                int copyLen = FitUtf8Length(data, 49);
                if (0 < copyLen)
                {
                    for (work = 0 ; work < copyLen ; work++)
                    {
                        *pSrc = data[work];
                        pSrc++;
                    }
                }

                // The message value is stored through a 16-bit signed cast at record offset 52;
                // LoadBinNx reads the same two bytes back as unsigned.
                pSrc = (byte*)pDat+125484+(56*nCnt);
                propRec.GetValue((int)StructId.LSID_TIndex_AlarmSetShort,
                    nCnt, ref work);
                *((short*)pSrc) = (short)work;
            }

            // 新規項目 End

            *((ushort*)((byte*)pDat+119448)) =
                SETUP_SumValue((byte*)pDat, 119448);

            *((ushort*)((byte*)pDat+125880)) =
                SETUP_SumValue((byte*)pDat+125432, 448);

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// parse bin and csv out
        /// </summary>
        /// <param name="pDat">input</param>
        /// <param name="nFileSize">input</param>
        /// <param name="recProp">output</param>
        /// <param name="model">input</param>
        /// <returns>int</returns>
        override protected unsafe int LoadBinCsvNx(void* pDat, int nFileSize,
            ref List<RecStructData> recProp, string model)
        {
            // Base rows come first, and the rows below are added only when the file's version at
            // offset 4 is not above SOFT_VERSION_V40X_D.
            int ret = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (Ac.ERR_SUCCESS != ret)
            {
                return ret;
            }

            if (Const.SOFT_VERSION_V40X_D >= *(ushort*)((byte*)pDat+4))
            {
                RecProperties recGen = new RecPropertiesNx2V40x();
                recGen.InitFuncs(true);

                string strProp = null;
                {
                    System.UInt16 verSum;
                    System.UInt16 verOrg;
                    // On a bad alarm-block sum the error is returned while the base rows stay in
                    // recProp.
                    verSum = SETUP_SumValue((byte*)pDat+125432, 448);
                    verOrg = *(System.UInt16*)((byte*)pDat+125880);
                    if (verSum != verOrg)
                    {
                        AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                    418, verSum, verOrg));
                        return Ac.ERR_SETUP_FILE_SUMCHK_ERROR;
                    }
                }

                // add cam set
                for (int nCnt = 0; nCnt < 192 ; nCnt ++)
                {
                    {
                        // Both camera bytes are exported as decimal numbers via ToString, not
                        // through recGen, giving 384 rows: CamSet byte, then pair byte, for each
                        // record.
                        strProp = ( *((byte*)pDat+457+(376*nCnt)-34) ).ToString();
                        RecStructData d = new RecStructData(
                            "sNW_Cam.sNWCamSet[" + nCnt + "].bPrivacyRecCam"
                            ,strProp
                            ,6010012
                            ,6030246
                            ,6030245
                            ,-1
                            ,-1);
                        recProp.Add(d);
                        ((object)d as IDisposable)?.Dispose();
                    }
    
                    {
                        strProp = ( *((byte*)pDat+457+(376*nCnt)) ).ToString();
                        RecStructData d = new RecStructData(
                            "sNW_Cam.sNWCamSet[" + nCnt + "].bPrivacyPairCH "
                            ,strProp
                            ,6010012
                            ,6030246
                            ,6030245
                            ,-1
                            ,-1);
                        recProp.Add(d);
                        ((object)d as IDisposable)?.Dispose();
                    }
                }

                // add general set
                {
                    // Only the byte at 76626 is translated through recGen, and a failed lookup
                    // leaves the row value empty.
                    if (0 != recGen.GetString((int)StructId.LSID_Swb_AddMod,
                            (int)*((byte*)pDat+76626), ref strProp))
                    {
                        strProp = string.Empty;
                    }
                }

                {
                    RecStructData d = new RecStructData(
                        "sRecEvent.sEventSetup.bViewCam"
                        ,strProp
                        ,6010013
                        ,6040001
                        ,6040391
                        ,-1
                        ,-1
                        ,-1);
                    recProp.Add(d);
                    ((object)d as IDisposable)?.Dispose();
                }

                // add al set
                for (int nCnt = 0; nCnt < 8 ; nCnt ++)
                {
                    // Each alarm record yields a name row from the 49-byte text at 125432 + 56*n
                    // and a row with the decimal ushort at 125484 + 56*n, 16 rows in all.
                    strProp = GetStringUtf8(((byte*)pDat+125484+(56*nCnt)-52), 49);
                    RecStructData d = new RecStructData(
                        "sExtAlarm.sAlarm[" + nCnt + "].bName"
                        ,strProp
                        ,6010013
                        ,6040388
                        ,6040131
                        ,-1
                        ,-1);
                    recProp.Add(d);
                    ((object)d as IDisposable)?.Dispose();

                    strProp = (*(ushort*)((byte*)pDat+125484+(56*nCnt))).ToString();
                    d = new RecStructData(
                        "sExtAlarm.sAlarm[" + nCnt + "].wMsgId "
                        ,strProp
                        ,6010013
                        ,6040388
                        ,6040389
                        ,-1
                        ,-1);
                    recProp.Add(d);
                    ((object)d as IDisposable)?.Dispose();
                }
            }

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// check valid bin
        /// </summary>
        /// <param name="dwFileLen">input</param>
        /// <returns>int</returns>
        override protected unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // バージョン判定
            var checkVer = CheckVerBin(*(ushort*)(pFileBuf+4));
            // Version is checked before length and only the first failure is logged and returned.
            if (Ac.ERR_SUCCESS != checkVer)
            {
                AppLog.WriteOld(string.Format(
                            "File Version Error!::{0:D} 0x{1:X2}",
                            226, *(ushort*)(pFileBuf+4)));
                return checkVer;
            }
            // データサイズ判定
            var checkSize = CheckSizeBin(dwFileLen);
            if (Ac.ERR_SUCCESS != checkSize)
            {
                AppLog.WriteOld("Size Error!:" + 234);
                return checkSize;
            }

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// get version
        /// </summary>
        /// <returns>ushort</returns>
        override protected ushort GetSoftwareVersion()
        {
            return Const.SOFT_VERSION_V40X_D;
        }

        /// <summary>
        /// get bin size
        /// </summary>
        /// <returns>int</returns>
        override protected int GetFileSizeNx4()
        {
            return (int)Const.FILE_BODY_SIZE_V40X_D;
        }

        /// <summary>
        /// set version
        /// </summary>
        /// <param name="pDat">output</param>
        /// <returns>int</returns>
        override protected unsafe int SetupVerBin(void* pDat)
        {
            // A version of 0x0400 would store 0x00 + 0x04 = 0x0004 as the check word at offset 6.
            ushort ver = GetSoftwareVersion();
            *((System.UInt16*)((byte*)pDat+4)) = ver;
            *((System.Int16*)((byte*)pDat+6)) =
                (System.Int16)(((ver & (System.UInt16)0xFF) + (ver >> 8)));
            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// check valid csv
        /// </summary>
        /// <param name="dwFileLen">input</param>
        /// <returns>int</returns>
        override protected unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // データ種別判定
            if (KIND_STORE != *(pFileBuf+8))
            {
                return Ac.ERR_INPUT_FILE_NOTSUPPORT_ERROR;
            }

            ushort ver = *(ushort*)(pFileBuf+4);
            // Older files skip the checks; this version or newer must pass CheckVerBinAll and
            // CheckSizeBinAll.
            if (ver < GetSoftwareVersion())
            {
            }
            else
            {
                // バージョン判定
                var chkVer = CheckVerBinAll(ver);
                if (Ac.ERR_SUCCESS != chkVer)
                {
                    AppLog.WriteOld(string.Format(
                                "File Version Error!::{0:D} 0x{1:X2}",
                                267, *(ushort*)(pFileBuf+4)));
                    return chkVer;
                }
                // データサイズ判定
                var chkSize = CheckSizeBinAll(dwFileLen);
                if (Ac.ERR_SUCCESS != chkSize)
                {
                    AppLog.WriteOld("Size Error!:" + 275);
                    return chkSize;
                }
            }

            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// check valid all version
        /// </summary>
        /// <param name="fileVersion">input</param>
        /// <returns>int</returns>
        override protected int CheckVerBinAll(ushort fileVersion)
        {
            // Accepts V40X_D and defers other versions to the ancestor chain.
            if (Const.SOFT_VERSION_V40X_D != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// check valid all file size
        /// </summary>
        /// <param name="len">input</param>
        /// <returns>int</returns>
        override protected int CheckSizeBinAll(System.Int32 len)
        {
            // Accepts FILE_BODY_SIZE_V40X_D and lets the base judge any other length.
            if ((int)Const.FILE_BODY_SIZE_V40X_D != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return Ac.ERR_SUCCESS;
        }

        /// <summary>
        /// The method of the same name in DataFileNx20v31x is private, so this class keeps its own
        /// copy. With maxLen 49 and a 50-byte array whose last two bytes form one character,
        /// data[49] is a continuation byte and the result is 48.
        /// </summary>
        private static int FitUtf8Length(byte[] data, int maxLen)
        {
            int len = Math.Min(data.Length, maxLen);
            if (len < data.Length)
            {
                while (len > 0 && (data[len] & 0xC0) == 0x80)
                {
                    len--;
                }
            }
            return len;
        }
    };
};
