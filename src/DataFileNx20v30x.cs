/*
 * Reads and writes the settings-file layout of version SOFT_VERSION_V30X_D on top of
 * DataFileNx20v24x. Every override runs the base version first and then handles only what this
 * layout adds. The additions are one byte at offset 125336, guarded by its own 16-bit sum over the
 * 8 bytes from 125336 stored at 125344, and one byte in each of 192 records of 376 bytes starting
 * at offset 422, inside the area whose sum is kept at 119448. Loading fills a RecProperties,
 * saving writes it back and recomputes both sums, and the CSV path adds one row. The version and
 * size checks chain upward, so any layout an ancestor accepts also passes.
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
    public class DataFileNx20v30x : DataFileNx20v24x
    {
        /// <summary>
        /// constractor
        /// </summary>
        public DataFileNx20v30x()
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
            // The base parse must succeed first, and any error code it returns is passed up
            // unchanged before this layout's fields are touched.
            int ret = base.LoadBinNx(pDat, nFileSize, propRec);
            if (Ac.ERR_SUCCESS != ret)
            {
                return ret;
            }

            System.UInt16 verSum;
            System.UInt16 verOrg;
            // The 8-byte block at 125336..125343 carries its own sum at 125344; a mismatch rejects
            // the file before any value of this layout reaches propRec.
            verSum = SETUP_SumValue((byte*)pDat+125336, 8);
            verOrg = *(System.UInt16*)((byte*)pDat+125344);
            if (verSum != verOrg)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                            76, verSum, verOrg));
                return Ac.ERR_SETUP_FILE_SUMCHK_ERROR;
            }

            // new check sum
            *((ushort*)((byte*)pDat+119448)) =
                SETUP_SumValue((byte*)pDat, 119448);

            // 新規項目 QSUP-209 Start
            propRec.SetValue((int)StructId.LSID_True,
                *((byte*)pDat + 125336));
            // Each record's first byte goes to LSID_Index with the record number as index; record
            // 191 starts at 422 + 376*191 = 72238, so all 192 bytes lie inside the first 119448
            // bytes.
            for (int nCnt = 0; nCnt < 192; nCnt++)
            {
                byte* pSrc = (byte*)pDat+422+(376*nCnt);
                propRec.SetValue((int)StructId.LSID_Index,
                    nCnt, *(pSrc));
            }
            // 新規項目 QSUP-209 End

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
            // The base layout is written first and this layout's fields are layered over it; a
            // base error stops the save before anything here is written.
            int ret = base.SaveBinNx(pDat, nFileSize, propRec);
            if (Ac.ERR_SUCCESS != ret)
            {
                return ret;
            }

            *((int*)pDat) = Const.MAGIC_CODE;

            // work is reused for every GetValue call and only its low byte is stored, so a value
            // of 300 would be saved as 44.
            int work = 0;
            propRec.GetValue((int)StructId.LSID_True,
                ref work);
            *((byte*)pDat+125336) = (byte)work;

            // 新規項目 QSUP-209 Start
            for (int nCnt = 0; nCnt < 192; nCnt++)
            {
                // Same record offsets as LoadBinNx, so a load followed by a save keeps each value
                // in its byte; these bytes sit in the area summed into 119448, which is why that
                // sum is recomputed after the loop.
                byte* pSrc = (byte*)pDat+422+(376*nCnt);
                propRec.GetValue((int)StructId.LSID_Index,
                    nCnt, ref work);
                *(pSrc) = (byte)work;
            }
            // 新規項目 QSUP-209 End

            *((ushort*)((byte*)pDat+125344)) =
                SETUP_SumValue((byte*)pDat+125336, 8);

            *((ushort*)((byte*)pDat+119448)) =
                SETUP_SumValue((byte*)pDat, 119448);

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
            // Rows of the older layouts are added by the base chain first, so this row follows
            // them in recProp.
            int ret = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (Ac.ERR_SUCCESS != ret)
            {
                return ret;
            }

            // Offset 4 holds the file's version; the extra row is produced only when that version
            // is not above SOFT_VERSION_V30X_D.
            if (Const.SOFT_VERSION_V30X_D >= *(ushort*)((byte*)pDat+4))
            {
                // recGen is a lookup for this layout whose GetString turns a stored byte code into
                // the text written to the CSV.
                RecProperties recGen = new RecPropertiesNx2V30x();
                recGen.InitFuncs(true);

                // get st2Disable
                string strProp = null;
                {
                    System.UInt16 verSum;
                    System.UInt16 verOrg;
                    // On a sum mismatch the error is returned while the rows the base call already
                    // added stay in recProp.
                    verSum = SETUP_SumValue((byte*)pDat+125336, 8);
                    verOrg = *(System.UInt16*)((byte*)pDat+125344);
                    if (verSum != verOrg)
                    {
                        AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]",
                                    398, verSum, verOrg));
                        return Ac.ERR_SETUP_FILE_SUMCHK_ERROR;
                    }

                    // A nonzero result means no text for that byte, and the row is then written
                    // with an empty value instead of being skipped.
                    if (0 != recGen.GetString((int)StructId.LSID_True,
                            (int)*((byte*)pDat+125336), ref strProp))
                    {
                        strProp = string.Empty;
                    }
                }

                // set
                RecStructData d = new RecStructData(
                    "sNwCamComExt.bSt2Disable"
                    ,strProp
                    ,6010012
                    ,6030002
                    ,6030239
                    ,-1
                    ,-1
                    ,-1);
                recProp.Add(d);
                ((object)d as IDisposable)?.Dispose();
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
            // バージョン判定(LE処理)
            var checkVer = CheckVerBin(*(ushort*)(pFileBuf+4));
            // Version is checked before length and only the first failure is logged and returned.
            if (Ac.ERR_SUCCESS != checkVer)
            {
                AppLog.WriteOld(string.Format(
                            "File Version Error!::{0:D} 0x{1:X2}",
                            206, *(ushort*)(pFileBuf+4)));
                return checkVer;
            }
            // データサイズ判定(LE処理)
            var checkSize = CheckSizeBin(dwFileLen);
            if (Ac.ERR_SUCCESS != checkSize)
            {
                AppLog.WriteOld("Size Error!:" + 214);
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
            return Const.SOFT_VERSION_V30X_D;
        }

        /// <summary>
        /// get bin size
        /// </summary>
        /// <returns>int</returns>
        override protected int GetFileSizeNx4()
        {
            return (int)Const.FILE_BODY_SIZE_V30X_D;
        }

        /// <summary>
        /// set version
        /// </summary>
        /// <param name="pDat">output</param>
        /// <returns>int</returns>
        override protected unsafe int SetupVerBin(void* pDat)
        {
            // Writes the version at offset 4 and, at offset 6, the sum of its low and high bytes;
            // a version of 0x0123 would give 0x23 + 0x01 = 0x0024.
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
                // The kind byte at offset 8 is checked first, and a mismatch returns without a log
                // entry.
                return Ac.ERR_INPUT_FILE_NOTSUPPORT_ERROR;
            }

            ushort ver = *(ushort*)(pFileBuf+4);
            // Files below this layout's version pass without version or size checks; this version
            // or newer must be accepted by CheckVerBinAll and CheckSizeBinAll.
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
                                247, *(ushort*)(pFileBuf+4)));
                    return chkVer;
                }
                // データサイズ判定
                var chkSize = CheckSizeBinAll(dwFileLen);
                if (Ac.ERR_SUCCESS != chkSize)
                {
                    AppLog.WriteOld("Size Error!:" + 255);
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
            // Accepts exactly this layout's version and hands any other value to the base, so the
            // chain accepts every version some ancestor knows.
            if (Const.SOFT_VERSION_V30X_D != fileVersion)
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
            // Same pattern for length: only FILE_BODY_SIZE_V30X_D is accepted here and any other
            // length is judged by the base.
            if ((int)Const.FILE_BODY_SIZE_V30X_D != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return Ac.ERR_SUCCESS;
        }
    };
};
