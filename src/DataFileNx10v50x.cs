/*
 * Handles the 0xFCE9 stamp, keeping the 0x1A4E4 length and the 0x1A4D8 block introduced at 0xFCEA.
 * After each base call, load, save and CSV load handle that block in the same way as 43x. CSV
 * entries from this class are added only for stamps 0xFCE9 or lower.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNx10v50x : DataFileNx10v43x
    {
        #region Constructor

        public DataFileNx10v50x() : base() { }

        #endregion

        #region ProtectedMethods

        /// <summary>
        /// The block at 0x1A4D8 must match its sum at 0x1A4E0 before its first byte is copied; on a
        /// mismatch it returns ERROR_READ_FILE_DATA.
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
        /// The byte is written before the block sum over 0x1A4D8 to 0x1A4DF, so the sum sees the
        /// new value.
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

            // Only the low eight bits of value are kept.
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

            // A file stamped 0xFCEA fails this test and returns OK with only the base's entries.
            if (0xFCE9 >= *(ushort*)((byte*)pDat + 4))
            {
                RecProperties cPropTempNXv50x = new RecPropertiesNx1V50x();
                cPropTempNXv50x.InitFuncs(true);
                string strValue = null;
                // 各項目の再定義はシートごとにまとめて行います

                ushort hSum = SETUP_SumValue((byte*)pDat + 0x1A4D8, (uint)8);
                ushort hSumOK = *(ushort*)((byte*)pDat + 0x1A4D8 + 8);
                // The block sum must match before the byte is converted.
                if (hSum != hSumOK)
                {
                    AppLog.WriteOld(string.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 351, hSum, hSumOK));
                    return (int)RC.ERROR_READ_FILE_DATA;
                }

                // An unmappable byte gives an empty string.
                if (cPropTempNXv50x.GetString((int)SETUP_ITEM.nSEV_NX4_OPTION_EVENT_REC_EXTEND, *((byte*)pDat + 0x1A4D8), ref strValue) != RC.OK)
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
            return 0xFCE9;
        }

        /// <summary>
        /// Same length as 43x: this level adds no new offsets.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 0x1A4E4;
        }

        /// <summary>
        /// For 0xFCE9 the value at offset 6 is 0xE9 + 0xFC = 0x1E5.
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            ushort version = GetSoftwareVersion();
            *(ushort*)((byte*)pDat + 0x04) = version;
            *(short*)((byte*)pDat + 0x06) = (short)((version & 0xFF) + (version >> 8));

            return RC.OK;
        }

        /// <summary>
        /// Uses CheckSizeBinAll for every stamp it checks, so a file of length 0x1A4E4 passes at
        /// once and other lengths go down the chain.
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

                nRet = CheckSizeBinAll(dwFileLen);
                if (RC.OK != nRet)
                {
                    AppLog.WriteOld("Size Error!:" + 206);
                    return nRet;
                }
            }

            return RC.OK;
        }
        /// <summary>
        /// Accepts 0xFCE9; 0xFCEA and higher stamps defer to 43x and beyond.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (0xFCE9 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return RC.OK;
        }

        /// <summary>
        /// 0x1A4E4 passes here; other lengths go to the base.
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
