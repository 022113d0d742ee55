/*
 * Handles the 0xFCEA stamp, which grows the file to 0x1A4E4. It appends an eight-byte block at
 * 0x1A4D8, the old end of file, with its own checksum at 0x1A4E0, and only the block's first byte
 * carries a value. Save writes that byte and the block sum after the base save. Load and CSV load
 * verify the block sum before reading the byte. CSV-source validation requires this level's exact
 * size for a file carrying this very stamp.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNx10v43x : DataFileNx10v42x
    {
        #region Constructor

        public DataFileNx10v43x() : base() { }

        #endregion

        #region ProtectedMethods

        /// <summary>
        /// The base has already checked the main and 0x1a4cc sums. This adds the new block's check,
        /// and a mismatch returns ERROR_READ_FILE_DATA before the item is set.
        /// </summary>
        protected override unsafe int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int rc = base.LoadBinNx(pDat, nFileSize, propRec);

            if (RC.OK != rc)
            {
                return rc;
            }
            ushort hSum = SETUP_SumValue((byte*)pDat + 0x1A4D8, (uint)8);
            ushort hSumOK = *(ushort*)((byte*)pDat + 0x1A4D8 + 8);
            if (hSum != hSumOK)
            {
                AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 74, hSum, hSumOK));
                return (int)RC.ERROR_READ_FILE_DATA;
            }

            propRec.SetValue((int)SETUP_ITEM.nSEV_NX4_OPTION_EVENT_REC_EXTEND, (int)*((byte*)pDat + 0x1A4D8));

            return RC.OK;
        }

        /// <summary>
        /// Only the new block is written and summed. The offset-0 marker is the same value the 42x
        /// save wrote before computing the main sum, so that sum stays valid.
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

            // The value is cut to its low eight bits and stored in the block's first byte; the sum
            // over all eight block bytes follows.
            propRec.GetValue((int)SETUP_ITEM.nSEV_NX4_OPTION_EVENT_REC_EXTEND, ref value);
            void* pEventBlock = (void*)((byte*)pDat + 0x1A4D8);
            *(sbyte*)pEventBlock = (sbyte)value;

            *(ushort*)((byte*)pEventBlock + 8) = SETUP_SumValue((byte*)pEventBlock, (uint)8);

            return RC.OK;
        }

        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int rc = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (RC.OK != rc)
            {
                return rc;
            }

            // Files stamped above 0xFCEA are at most 0x1a4d8 long and end where this block would
            // start, so the check keeps this path from reading past them.
            if (0xFCEA >= *(ushort*)((byte*)pDat + 4))
            {
                RecProperties cPropTempNXv43x = new RecPropertiesNx1V43x();
                cPropTempNXv43x.InitFuncs(true);
                string strValue = null;
                // 各項目の再定義はシートごとにまとめて行います

                ushort hSum = SETUP_SumValue((byte*)pDat + 0x1A4D8, (uint)8);
                ushort hSumOK = *(ushort*)((byte*)pDat + 0x1A4D8 + 8);
                if (hSum != hSumOK)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 349, hSum, hSumOK));
                    return (int)RC.ERROR_READ_FILE_DATA;
                }

                // An unmappable byte still produces an entry, with an empty string.
                if (cPropTempNXv43x.GetString((int)SETUP_ITEM.nSEV_NX4_OPTION_EVENT_REC_EXTEND, *((byte*)pDat + 0x1A4D8), ref strValue) != RC.OK)
                {
                    strValue = string.Empty;
                }
                RecStructData cStru = new RecStructData("sEventOnvif.bEveRecExtend", strValue, 6010013, 6040001, 6050002, 6040393, -1, -1);
                recProp.Add(cStru);
                (cStru as IDisposable)?.Dispose();
            }
            return RC.OK;
        }

        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            int ret = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (RC.OK != ret)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 157, *(ushort*)(pFileBuf + 4)));
                return ret;
            }

            ret = CheckSizeBin(dwFileLen);
            if (RC.OK != ret)
            {
                AppLog.WriteOld("Size Error!:" + 165);
                return ret;
            }

            return RC.OK;
        }

        #region abstract Methods implements

        protected override ushort GetSoftwareVersion()
        {
            return 0xFCEA;
        }

        /// <summary>
        /// Grows from 0x1a4d8 by 0xC bytes, which holds the 0x1A4D8 block and its sum at 0x1A4E0.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 0x1A4E4;
        }

        /// <summary>
        /// For 0xFCEA the value at offset 6 is 0xEA + 0xFC = 0x1E6.
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            ushort version = GetSoftwareVersion();
            *(ushort*)((byte*)pDat + 0x04) = version;
            *(short*)((byte*)pDat + 0x06) = (short)((version & 0xFF) + (version >> 8));

            return RC.OK;
        }

        /// <summary>
        /// Byte 8 must be 0x13 first; stamps below 0xFCEA return OK unchecked.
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
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 198, *(ushort*)(pFileBuf + 4)));
                    return nRet;
                }

                // A file stamped 0xFCEA must have this level's size, not an older level's.
                nRet = (GetSoftwareVersion() == version) ? CheckSizeBin(dwFileLen) : CheckSizeBinAll(dwFileLen);
                if (RC.OK != nRet)
                {
                    AppLog.WriteOld("Size Error!:" + 206);
                    return nRet;
                }
            }

            return RC.OK;
        }

        /// <summary>
        /// Accepts 0xFCEA; 0xFCEB and 0xFCEC are accepted further down the chain.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (0xFCEA != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return RC.OK;
        }

        /// <summary>
        /// Other lengths defer, so 0x1a4d8 passes through the 42x override.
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
