/*
 * Reads and writes the binary setup layout stamped 0xFCEC. It adds two things to the base layout:
 * one byte at 0x1939d, and an eight-byte block at 0x1a4cc with its own checksum at 0x1a4d4. Each
 * load, save and CSV-load method runs the base class first and returns its error unchanged, so
 * older levels' fields are handled before this level's. CheckVerBinAll and CheckSizeBinAll accept
 * this level's stamp and length, then defer to the base, so a chain of subclasses accepts every
 * stamp and length along it.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNx10v41x : DataFileNx10v40x
    {
        #region Constructor

        public DataFileNx10v41x() : base() { }

        #endregion

        #region ProtectedMethods
        /// <summary>
        /// Both checksums must match before either item is copied into propRec; on a mismatch it
        /// returns ERROR_READ_FILE_DATA and leaves these two items unset.
        /// </summary>
        protected override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int rc = base.LoadBinNx(pDat, nFileSize, propRec);
            if (RC.OK != rc)
            {
                return rc;
            }
            // The main sum covers bytes 0 through 0x193b7 and is stored just after them, so the
            // 0x1939d byte is protected by it.
            ushort hSum = SETUP_SumValue((byte*)pDat, (uint)0x193b8);
            ushort hSumOK = *(ushort*)((byte*)pDat + 0x193b8);
            if (hSum != hSumOK)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 84, hSum, hSumOK));
                return (int)RC.ERROR_READ_FILE_DATA;
            }

            // The 0x1a4cc block lies past 0x193b8, outside the main range, so it is summed on its
            // own over 8 bytes with the result stored at 0x1a4d4.
            hSum = SETUP_SumValue((byte*)pDat + 0x1a4cc, 8);
            hSumOK = *(ushort*)((byte*)pDat + 0x1a4cc + 8);
            if (hSum != hSumOK)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 94, hSum, hSumOK));
                return (int)RC.ERROR_READ_FILE_DATA;
            }

            propRec.SetValue((int)SETUP_ITEM.nS_MAINTE_POE_ERROR_DETECT, (int)*((byte*)pDat + 0x1939d));

            // All eight block bytes load into the indexed item, with index i matching byte offset
            // i.
            for (int i = 0; i < 8; i++)
            {
                propRec.SetValue((int)SETUP_ITEM.nS_SECURE_TLS_VERSION, i, (int)*((byte*)pDat + 0x1a4cc + i));
            }

            return RC.OK;
        }

        /// <summary>
        /// Values are written first and both checksums are recomputed last, so the stored sums
        /// match the bytes just written.
        /// </summary>
        protected override unsafe int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int rc = base.SaveBinNx(pDat, nFileSize, propRec);
            if (RC.OK != rc)
            {
                return rc;
            }
            ///////////////////////////////////ここから下は手動で作る場合の処理と同じ///////////////////////////////////
            ///////////////////////////////////////バージョン記録//////////////////////////////////////////
            *(int*)pDat = unchecked((int)0xE77EE77E);
            int value = 0;

            // Only the low eight bits of value reach the file.
            propRec.GetValue((int)SETUP_ITEM.nS_MAINTE_POE_ERROR_DETECT, ref value);
            *((sbyte*)pDat + 0x1939d) = (sbyte)value;

            // The block pointer is reused for the block checksum, so that sum covers exactly
            // 0x1a4cc to 0x1a4d3.
            void* pTlsBlock = (void*)((byte*)pDat + 0x1a4cc);
            for (int i = 0; i < 8; i++)
            {
                propRec.GetValue((int)SETUP_ITEM.nS_SECURE_TLS_VERSION, i, ref value);
                *((sbyte*)pTlsBlock + i) = (sbyte)value;
            }

            *(ushort*)((byte*)pDat + 0x193b8) = SETUP_SumValue((byte*)pDat, (uint)0x193b8);
            *(ushort*)((byte*)pDat + 0x1a4cc + 8) = SETUP_SumValue((byte*)pTlsBlock, (uint)8);

            return RC.OK;
        }

        /// <summary>
        /// Entries are added only when the stamp at offset 4 is 0xFCEC or lower. Stamps fall as
        /// levels get newer, so 0xFCEA passes while 0xFCED returns OK with only the base's entries.
        /// </summary>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int rc = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (RC.OK != rc)
            {
                return rc;
            }

            if (0xFCEC >= *(ushort*)((byte*)pDat + 4))
            {
                // This property set is used only to turn raw bytes into display strings through
                // GetString.
                RecProperties cPropTempNXv41x = new RecPropertiesNx1V41x();
                cPropTempNXv41x.InitFuncs(true);
                string strValue = null;
                // 各項目の再定義はシートごとにまとめて行います
                ushort hSum = SETUP_SumValue((byte*)pDat + 0x1a4cc, (uint)8);
                ushort hSumOK = *(ushort*)((byte*)pDat + 0x1a4cc + 8);
                if (hSum != hSumOK)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 402, hSum, hSumOK));
                    return (int)RC.ERROR_READ_FILE_DATA;
                }
                // A byte that GetString cannot map still yields an entry, with an empty string.
                if (cPropTempNXv41x.GetString((int)SETUP_ITEM.nS_MAINTE_POE_ERROR_DETECT, *((byte*)pDat + 0x1939d), ref strValue) != RC.OK)
                {
                    strValue = string.Empty;
                }
                RecStructData cStru = new RecStructData("sMaintenance.bPoeSupErrDetect", strValue, 6010017, 6080002, 6080235, -1, -1, -1);
                recProp.Add(cStru);
                (cStru as IDisposable)?.Dispose();

                // Only block bytes 1 and 2 (0x1a4cd, 0x1a4ce) become entries, named with 1-based
                // indexes: i = 0 gives "sSecPcTls.bVersion[1]" and ID 6000391.
                for (int i = 0; i < 2; i++)
                {
                    if (cPropTempNXv41x.GetString((int)SETUP_ITEM.nS_SECURE_TLS_VERSION, *((byte*)pDat + 0x1a4cc + 1 + i), ref strValue) != RC.OK)
                    {
                        strValue = string.Empty;
                    }
                    cStru = new RecStructData("sSecPcTls.bVersion" + "[" + Convert.ToString(i + 1) + "]", strValue, 6010019, 6040279, 6040281, 6000391 + i, -1, -1);
                    recProp.Add(cStru);
                    (cStru as IDisposable)?.Dispose();
                }
            }
            return RC.OK;
        }

        /// <summary>
        /// The version is checked before the size. CheckSizeBin compares against the runtime
        /// class's GetFileSizeNx4.
        /// </summary>
        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // The stamp read here is the 16-bit field that SetupVerBin writes at offset 4.
            int ret = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (RC.OK != ret)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 210, *(ushort*)(pFileBuf + 4)));
                return ret;
            }

            ret = CheckSizeBin(dwFileLen);
            if (RC.OK != ret)
            {
                AppLog.WriteOld("Size Error!:" + 218);
                return ret;
            }
            return RC.OK;
        }

        #region abstract Methods implements

        protected override ushort GetSoftwareVersion()
        {
            return 0xFCEC;
        }

        protected override int GetFileSizeNx4()
        {
            return 0x1a4d8;
        }

        /// <summary>
        /// Offset 6 receives the sum of the version's two bytes: 0xEC + 0xFC = 0x1E8.
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            ushort version = GetSoftwareVersion();
            *(ushort*)((byte*)pDat + 0x04) = version;
            *(short*)((byte*)pDat + 0x06) = (short)((version & 0xFF) + (version >> 8));

            return RC.OK;
        }

        /// <summary>
        /// Byte 8 must be 0x13. Stamps below 0xFCEC skip both checks and return OK. This level's
        /// stamp, or an older one, must pass CheckVerBinAll and CheckSizeBinAll.
        /// </summary>
        protected override unsafe int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            if (pFileBuf[8] != 0x13)
            {
                return (int)RC.ERROR_CSV_NOT_BIN_FILE;
            }
            ushort version = *(ushort*)(pFileBuf + 4);
            if (GetSoftwareVersion() <= version)
            {
                int nRet = CheckVerBinAll(version);
                if (RC.OK != nRet)
                {
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 251, *(ushort*)(pFileBuf + 4)));
                    return nRet;
                }

                nRet = CheckSizeBinAll(dwFileLen);
                if (RC.OK != nRet)
                {
                    AppLog.WriteOld("Size Error!:" + 259);
                    return nRet;
                }
            }

            return RC.OK;
        }

        /// <summary>
        /// Any stamp other than 0xFCEC is passed to the base class, so the answer depends on the
        /// whole chain of overrides.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if(0xFCEC != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return RC.OK;
        }

        /// <summary>
        /// 0x1a4d8 passes here; other lengths go to the base.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if(0x1a4d8 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return RC.OK;
        }

        #endregion
        #endregion
    }
}
