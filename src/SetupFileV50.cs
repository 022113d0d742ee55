/*
 * Keeps the SetupFileV43 layout and its 125908-byte size, and changes only the version, to 65001,
 * and the property set used for text conversion, RecPropertiesNx3V50x. Its load, save and
 * text-load steps repeat the SetupFileV43 work on the same trailing block at 125896. The block sum
 * is checked again, property 1031 is read or written again, and the sEventOnvif.bEveRecExtend
 * entry is built again. The load and save overrides first run SetupFileV43's step and return early
 * on any code other than 3000.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
    public class SetupFileV50 : SetupFileV43
    {
        public SetupFileV50()
        {
        }

        protected unsafe override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
        {
            int iRetCode = base.LoadBinNx(pDat, nFileSize, propRec);
            if (3000 != iRetCode)
            {
                return iRetCode;
            }

            ushort wSUM, wCheck;

            // Check CheckSum
            wSUM = SETUP_SumValue((byte*)pDat + 125896, 8);
            wCheck = *(ushort*)((byte*)pDat + 125904);
            // The base call has already tested this same sum over the same bytes, so for a buffer
            // that reached this point the check matches again, and property 1031 receives the same
            // byte.
            if (wSUM != wCheck)
            {
                AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 74, wSUM, wCheck));
                return 3023;
            }

            propRec.SetValue(1031, *((byte*)pDat + 125896));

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

            // The value of property 1031 is written to the same place SetupFileV43 used, and the
            // block sum at 125904 is retaken over it, so the two levels leave the block in step.
            int iVal = 0;
            propRec.GetValue(1031, ref iVal);
            byte* pbDat = (byte*)pDat + 125896;
            *((sbyte*)pbDat) = (sbyte)iVal;

            *(ushort*)((byte*)pDat + 125904) = SETUP_SumValue(pbDat, 8);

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
            ushort WkSum, FileSum;

            // SetupFileV43's override has already added sEventOnvif.bEveRecExtend for any file at
            // 65002 or lower, so a file at 65001 or lower gets that name in recProp from both
            // levels. The entry here is converted through RecPropertiesNx3V50x.
            if (65001 >= *(ushort*)((byte*)pDat + 4))
            {
                RecProperties propFile = new RecPropertiesNx3V50x();
                propFile.InitFuncs(true);
                data = null;

                WkSum = SETUP_SumValue((byte*)pDat + 125896, 8);
                FileSum = *(ushort*)((byte*)pDat + 125904);
                if (WkSum != FileSum)
                {
                    AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 364, WkSum, FileSum));
                    return 3023;
                }
                if (0 != propFile.GetString(1031, *((byte*)pDat + 125896), ref data))
                {
                    data = String.Empty;
                }
                RecStructData recData = new RecStructData("sEventOnvif.bEveRecExtend", data, 6010013, 6040001, 6050002, 6040393, -1, -1);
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
            // The version is tested before the size, so a file failing both logs only the version
            // error.
            int retCode = CheckVerBin(*(ushort*)(pFileBuf + 4));
            if (3000 != retCode)
            {
                AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 157, *(ushort*)(pFileBuf + 4)));
                return retCode;
            }

            retCode = CheckSizeBin(dwFileLen);
            if (3000 != retCode)
            {
                AppLog.WriteOld("Size Error!:" + 165);
                return retCode;
            }
            return 3000;
        }

        protected override ushort GetSoftwareVersion()
        {
            return 65001;
        }
        protected override int GetFileSizeNx4()
        {
            return 125908;
        }

        protected unsafe override int SetupVerBin(void* pDat)
        {
            ushort nTmp;

            // 65001 is 0xFDE9, so offset 6 receives 0xE9 + 0xFD = 486.
            nTmp = GetSoftwareVersion();
            *(ushort*)((byte*)pDat + 4) = nTmp;
            *(short*)((byte*)pDat + 6) = (short)((nTmp & 0xFF) + (nTmp >> 8));
            return 3000;
        }

        protected unsafe override int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
        {
            // Any value other than 17 at byte 8 returns 3014 without logging.
            if (*(pFileBuf + 8) != 17)
            {
                return 3014;
            }

            ushort nChkVer = *(ushort*)(pFileBuf + 4);
            // 65001 and any higher version go through the base checks. A lower version passes
            // here.
            if (GetSoftwareVersion() <= nChkVer)
            {
                // For example, 65003 fails the tests in this class and in SetupFileV43 and is
                // accepted by SetupFileV42's override.
                int retCode = CheckVerBinAll(nChkVer);
                if (3000 != retCode)
                {
                    AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 198, nChkVer));
                    return retCode;
                }

                /* Check Size */
                retCode = CheckSizeBinAll(dwFileLen);
                // The size is checked on its own: 125896 passes through this class and
                // SetupFileV43 to SetupFileV42's override, whatever version the file carries.
                if (3000 != retCode)
                {
                    AppLog.WriteOld("Size Error!:" + 206);
                    return retCode;
                }
            }
            return 3000;
        }

        protected override int CheckVerBinAll(ushort fileVersion)
        {
            // A match ends the chain at 3000; otherwise the number goes to SetupFileV43, then
            // SetupFileV42 and SetupFileV41, each accepting only its own number.
            if (65001 != fileVersion)
            {
                return base.CheckVerBinAll(fileVersion);
            }
            return 3000;
        }
        protected override int CheckSizeBinAll(int len)
        {
            if (125908 != len)
            {
                return base.CheckSizeBinAll(len);
            }
            return 3000;

        }
    }
}
