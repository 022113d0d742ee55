/*
 * Adds one byte at offset 119406, next to the SetupFileV41 byte at 119405. The byte is exposed as
 * property 1070 and, for files stamped 65000 or lower, as the sMaintenance.bSetupErrDetect text
 * entry. The file size stays 125908, so only the version number, 65000, sets this layout apart
 * from SetupFileV50. The load and save overrides run the SetupFileV50 step first and return early
 * on any code other than 3000, so every ancestor's fields are handled before this one.
 */
using System;
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
	public class SetupFileV56 : SetupFileV50
    {
        public SetupFileV56()
        {
        }

        protected unsafe override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int iRetCode = base.LoadBinNx(pDat, nFileSize, propRec);
            if (3000 != iRetCode)
            {
                return iRetCode;
            }

            propRec.SetValue(1070, *((byte*)pDat + 119406));

            return 3000;
        }

        protected unsafe override int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int iRetCode = base.SaveBinNx(pDat, nFileSize, propRec);
            if (3000 != iRetCode)
            {
                return iRetCode;
            }

            *(int*)pDat = -411113602;

            // Offset 119406 lies inside bytes 0 to 119447, so the whole-file sum at 119448 is
            // retaken after the write. The trailing block sum at 125904 stays as the base wrote
            // it, since this byte is outside that block.
            int iVal = 0;
            propRec.GetValue(1070, ref iVal);
            *((sbyte*)pDat + 119406) = (sbyte)iVal;

            *(ushort*)((byte*)pDat + 119448) = SETUP_SumValue((byte*)pDat, 119448);
            return 3000;
        }

        protected unsafe override int LoadBinCsvNx(void* pDat, int nFileSize, ref List<RecStructData> recProp, String model)
        {
            int iRetCode = base.LoadBinCsvNx(pDat, nFileSize, ref recProp, model);
            if (3000 != iRetCode)
            {
                return iRetCode;
            }

            String data = null;

            // Because the base call runs first, this entry is appended after all the entries the
            // ancestor levels added.
            if (65000 >= *(ushort*)((byte*)pDat + 4))
            {
                RecProperties propFile = new RecPropertiesNx3V56x();
                propFile.InitFuncs(true);
                data = null;

                // A non-zero return from GetString still adds the entry, with an empty value.
                if (0 != propFile.GetString(1070, *((byte*)pDat + 119406), ref data))
                {
                    data = String.Empty;
                }
                RecStructData recData = new RecStructData("sMaintenance.bSetupErrDetect", data, 6010017, 6080026, 6080277, -1, -1, -1);
                recProp.Add(recData);
                IDisposable disposable = recData as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            return 3000;
        }

        protected unsafe override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
        {
            int retCode = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (3000 != retCode)
            {
                AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 211, *(ushort*)(pFileBuf + 4)));
                return retCode;
            }

            retCode = CheckSizeBin(dwFileLen);
            if (3000 != retCode)
            {
                AppLog.WriteOld("Size Error!:" + 219);
                return retCode;
            }
            return 3000;
        }

        protected override ushort GetSoftwareVersion()
        {
            return 65000;
        }
        protected override int GetFileSizeNx4()
        {
            return 125908;
        }

        protected unsafe override int SetupVerBin(void* pDat)
        {
            ushort nTmp;

            // 65000 is 0xFDE8, so offset 6 receives 0xE8 + 0xFD = 485.
            nTmp = GetSoftwareVersion();
            *(ushort*)((byte*)pDat + 4) = nTmp;
            *(short*)((byte*)pDat + 6) = (short)((nTmp & 0xFF) + (nTmp >> 8));
            return 3000;
        }

        protected unsafe override int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            if (*(pFileBuf + 8) != 17)
            {
                return 3014;
            }

            ushort nChkVer = *(ushort*)(pFileBuf + 4);
            // Any file at 65000 or above is checked, which, with the falling numbers, covers every
            // version in the chain. For example, 65004 fails the tests in this class,
            // SetupFileV50, SetupFileV43 and SetupFileV42 before SetupFileV41 accepts it.
            if (GetSoftwareVersion() <= nChkVer)
            {
                int retCode = CheckVerBinAll(nChkVer);
                if (3000 != retCode)
                {
                    AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 292, nChkVer));
                    return retCode;
                }

                /* Check Size */
                retCode = CheckSizeBinAll(dwFileLen);
                if (3000 != retCode)
                {
                    AppLog.WriteOld("Size Error!:" + 300);
                    return retCode;
                }
            }

            return 3000;

        }

        protected override int CheckVerBinAll(ushort fileVersion)
        {
            if (65000 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return 3000;
        }
        protected override int CheckSizeBinAll(int len)
        {
            // 125908 is accepted here, and 125896 goes up to SetupFileV42, so both sizes used in
            // the chain pass.
            if (125908 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return 3000;
        }
    }
}
