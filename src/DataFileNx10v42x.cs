/*
 * Extends the 0xFCEC layout to the 0xFCEB stamp by adding one byte at 0x17851. That byte lies
 * inside the main checksummed range, so saving it means recomputing the main sum. The file length
 * stays 0x1a4d8. Load, save and CSV load each run the base first and return its error unchanged.
 */
using Lorvolin.Bus.AdminConsole.AcDocument;
using System;
using System.Collections.Generic;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public unsafe class DataFileNx10v42x : DataFileNx10v41x
    {
        #region Constructor

        public DataFileNx10v42x() : base() { }

        #endregion

        #region ProtectedMethods

        /// <summary>
        /// The 41x base load has already verified the main sum covering 0x17851 before this byte is
        /// read.
        /// </summary>
        protected override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int rc = base.LoadBinNx(pDat, nFileSize, propRec);
            if (RC.OK != rc)
            {
                return rc;
            }
            propRec.SetValue((int)SETUP_ITEM.nS_NW_SNMP_TRAP_SUB_NET, (int)*((byte*)pDat + 0x17851));

            return RC.OK;

        }

        /// <summary>
        /// The byte sits below 0x193b8, so the main sum is recomputed after writing it. The 0x1a4cc
        /// block is untouched and keeps the sum the base wrote.
        /// </summary>
        protected override int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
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

            // Only the low eight bits of value are stored.
            propRec.GetValue((int)SETUP_ITEM.nS_NW_SNMP_TRAP_SUB_NET, ref value);
            *((sbyte*)pDat + 0x17851) = (sbyte)value;

            *(ushort*)((byte*)pDat + 0x193b8) = SETUP_SumValue((byte*)pDat, (uint)0x193b8);

            return RC.OK;
        }

        /// <summary>
        /// The entry is added for stamps 0xFCEB or lower, which means this level and newer; 0xFCEC
        /// returns with only the base's entries.
        /// </summary>
        protected override unsafe int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, string model)
        {
            int rc = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (RC.OK != rc)
            {
                return rc;
            }

            if (0xFCEB >= *(ushort*)((byte*)pDat + 4))
            {
                // 各項目の再定義はシートごとにまとめて行います
                RecProperties cPropTemp = new RecPropertiesNx1V42x();
                cPropTemp.InitFuncs(true);
                string strValue = null;
                // A value GetString cannot map gives an entry with an empty string.
                if (cPropTemp.GetString((int)SETUP_ITEM.nS_NW_SNMP_TRAP_SUB_NET, *((byte*)pDat + 0x17851), ref strValue) != RC.OK)
                {
                    strValue = string.Empty;
                }
                RecStructData cStru = new RecStructData("sNWSetup.sNwSnmp.bSubNetOnly", strValue, 6010015, 6060047, 6060123, -1, -1, -1);
                recProp.Add(cStru);
                (cStru as IDisposable)?.Dispose();
            }
            return RC.OK;
        }

        protected override unsafe int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            // CheckSizeBin uses GetFileSizeNx4 of the runtime object, so a plain 42x object
            // requires 0x1a4d8.
            int ret = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (RC.OK != ret)
            {
                AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 158, *(ushort*)(pFileBuf + 4)));
                return ret;
            }

            ret = CheckSizeBin(dwFileLen);
            if (RC.OK != ret)
            {
                AppLog.WriteOld("Size Error!:" + 166);
                return ret;
            }

            return RC.OK;
        }

        #region abstract Methods implements

        protected override ushort GetSoftwareVersion()
        {
            return 0xFCEB;
        }

        /// <summary>
        /// Same length as 41x, because the new byte sits inside the existing range.
        /// </summary>
        protected override int GetFileSizeNx4()
        {
            return 0x1a4d8;
        }

        /// <summary>
        /// For 0xFCEB the value at offset 6 is 0xEB + 0xFC = 0x1E7.
        /// </summary>
        protected override unsafe int SetupVerBin(void* pDat)
        {
            ushort version = GetSoftwareVersion();
            *(ushort*)((byte*)pDat + 0x04) = version;
            *(short*)((byte*)pDat + 0x06) = (short)((version & 0xFF) + (version >> 8));

            return RC.OK;
        }

        /// <summary>
        /// A file stamped 0xFCEC is older, so it is checked. CheckVerBinAll falls through to 41x,
        /// which accepts it, and CheckSizeBinAll accepts 0x1a4d8 here. A file stamped 0xFCEA skips
        /// both checks.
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
                    AppLog.WriteOld(string.Format("File Version Error!::{0:D} 0x{1:X2}", 199, *(ushort*)(pFileBuf + 4)));
                    return nRet;
                }

                nRet = CheckSizeBinAll(dwFileLen);
                if (RC.OK != nRet)
                {
                    AppLog.WriteOld("Size Error!:" + 207);
                    return nRet;
                }
            }

            return RC.OK;
        }

        /// <summary>
        /// Accepts 0xFCEB; other stamps fall through to the 41x check.
        /// </summary>
        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (0xFCEB != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return RC.OK;
        }

        /// <summary>
        /// Both levels share 0x1a4d8, so the base sees only other lengths.
        /// </summary>
        protected override int CheckSizeBinAll(int len)
        {
            if (0x1a4d8 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return RC.OK;
        }

        #endregion
        #endregion
    }
}
