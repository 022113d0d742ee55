/*
 * Handles the 0xFCE8 stamp, adding one byte at 0x1939e next to the 41x byte at 0x1939d. The new
 * byte is inside the main checksummed range, and the 0x1A4E4 length is kept. Save recomputes the
 * main sum after writing the byte. Load reads the byte only after the base classes' checksum
 * checks have passed.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNx10v56x : DataFileNx10v50x
    {
        #region Constructor

        public DataFileNx10v56x() : base() { }

        #endregion

        #region ProtectedMethods

        /// <summary>
        /// The 41x base has already verified the main sum that covers 0x1939e.
        /// </summary>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int rc = base.LoadBinNx(pDat, nFileSize, propRec);

            if (RC.OK != rc)
            {
                return rc;
            }

            propRec.SetValue((int)SETUP_ITEM.nS_MAINTE_ERROR_DETECT, (int)*((byte*)pDat + 0x1939e));

            return RC.OK;
        }

        /// <summary>
        /// The main sum is recomputed last; without it, a changed byte would make the 41x load
        /// return ERROR_READ_FILE_DATA.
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
            propRec.GetValue((int)SETUP_ITEM.nS_MAINTE_ERROR_DETECT, ref value);
            *((sbyte*)pDat + 0x1939e) = (sbyte)value;

            *(ushort*)((byte*)pDat + 0x193b8) = SETUP_SumValue((byte*)pDat, (uint)0x193b8);

            return RC.OK;
        }

        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int rc = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (RC.OK != rc)
            {
                return rc;
            }

            // Stamps 0xFCE9 and higher return here with only the base's entries.
            if (0xFCE8 >= *(ushort*)((byte*)pDat + 4))
            {
                // 各項目の再定義はシートごとにまとめて行います
                RecProperties cPropTempNXv56x = new RecPropertiesNx1V56x();
                cPropTempNXv56x.InitFuncs(true);
                string strValue = null;
                // A byte GetString cannot map gives an entry with an empty string.
                if (cPropTempNXv56x.GetString((int)SETUP_ITEM.nS_MAINTE_ERROR_DETECT, *((byte*)pDat + 0x1939e), ref strValue) != RC.OK)
                {
                    strValue = string.Empty;
                }
                RecStructData cStru = new RecStructData("sMaintenance.bSetupErrDetect", strValue, 6010017, 6080026, 6080277, -1, -1, -1);
                recProp.Add(cStru);
                (cStru as IDisposable)?.Dispose();
            }
            return RC.OK;
        }

        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // CheckSizeBin requires exactly 0x1A4E4 for a 56x object.
            int ret = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (RC.OK != ret)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 211, *(ushort*)(pFileBuf + 4)));
                return ret;
            }

            ret = CheckSizeBin(dwFileLen);
            if (RC.OK != ret)
            {
                AppLog.WriteOld("Size Error!:" + 219);
                return ret;
            }

            return RC.OK;
        }

        #region abstract Methods implements

        protected override ushort GetSoftwareVersion()
        {
            return 0xFCE8;
        }

        protected override int GetFileSizeNx4()
        {
            return 0x1A4E4;
        }

        /// <summary>
        /// For 0xFCE8 the value at offset 6 is 0xE8 + 0xFC = 0x1E4.
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            ushort version = GetSoftwareVersion();
            *(ushort*)((byte*)pDat + 0x04) = version;
            *(short*)((byte*)pDat + 0x06) = (short)((version & 0xFF) + (version >> 8));

            return RC.OK;
        }

        /// <summary>
        /// A stamp of 0xFCE9 is older, so it is checked. CheckVerBinAll falls through to the 50x
        /// override, and CheckSizeBinAll accepts 0x1A4E4 here.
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
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 292, *(ushort*)(pFileBuf + 4)));
                    return nRet;
                }

                nRet = CheckSizeBinAll(dwFileLen);
                if (RC.OK != nRet)
                {
                    AppLog.WriteOld("Size Error!:" + 300);
                    return nRet;
                }
            }

            return RC.OK;
        }

        /// <summary>
        /// Accepts 0xFCE8; other stamps try 50x, 43x, 42x and 41x in turn.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (0xFCE8 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return RC.OK;
        }

        /// <summary>
        /// Other lengths go to the base.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (0x1A4E4 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return RC.OK;
        }

        #endregion
        #endregion
    }
}
