/*
 * Adds a separate trailing block to the file: eight bytes at 125896, where the SetupFileV42 layout
 * ended, followed by their own 16-bit sum at 125904. This grows the file to 125908 bytes. Only the
 * first byte of the block carries a value, property 1031, which is shown as
 * sEventOnvif.bEveRecExtend for files stamped 65002 or lower. The load and save overrides run the
 * SetupFileV42 step first and return early on any code other than 3000. The version and size
 * checks accept 65002 and 125908 before deferring upward.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
	public unsafe class SetupFileV43 : SetupFileV42
	{
		public SetupFileV43()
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
			// The block sum is tested before the value is taken, so a bad block fails with 3023
			// after the base levels have already filled their properties but before 1031 is set.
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

			// Only the first of the eight block bytes is written; the other seven keep whatever
			// the buffer holds, and the block sum below still covers all eight. The whole-file sum
			// at 119448 is not retaken, because 125896 lies outside bytes 0 to 119447.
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

			if (65002 >= *(ushort*)((byte*)pDat + 4))
			{
				RecProperties propFile = new RecPropertiesNx3V43x();
				propFile.InitFuncs(true);
				data = null;

				// This block lies outside the range covered by the sum checked at the SetupFileV41
				// level, so its own sum is tested here before the byte is converted.
				WkSum = SETUP_SumValue((byte*)pDat + 125896, 8);
				FileSum = *(ushort*)((byte*)pDat + 125904);
				if (WkSum != FileSum)
				{
					AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 362, WkSum, FileSum));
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
			return 65002;
		}
		protected override int GetFileSizeNx4()
		{
			return 125908;
		}

		protected unsafe override int SetupVerBin(void* pDat)
		{
			ushort nTmp;

			// 65002 is 0xFDEA, so offset 6 receives 0xEA + 0xFD = 487.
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
			if (GetSoftwareVersion() <= nChkVer)
			{
				int retCode = CheckVerBinAll(nChkVer);
				if (3000 != retCode)
				{
					AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 198, nChkVer));
					return retCode;
				}

				/* Check Size */
				retCode = CheckSizeBinAll(dwFileLen);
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
			if (65002 != fileVersion)
			{
				return base.CheckVerBinAll(fileVersion);
			}
			return 3000;
		}
		protected override int CheckSizeBinAll(int len)
		{
			// 125908 is 12 bytes more than 125896: the eight block bytes, the two-byte sum at
			// 125904 and two more bytes.
			if (125908 != len)
			{
				return base.CheckSizeBinAll(len);
			}
			return 3000;

		}
	}
}
