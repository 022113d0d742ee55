/*
 * Reads and writes one revision of a fixed-size binary setup file on top of the layout handled by
 * DataFileNx30v40x. It adds a byte at offset 119405 and an eight-byte block at 125884, which is
 * guarded by its own 16-bit sum at 125892. LoadBinNx, SaveBinNx and LoadBinCsvNx call the base
 * first and go on only when it returns 3000, so fields are layered in inheritance order and any
 * earlier error code passes straight through. LoadBinNx and SaveBinNx move the values between the
 * buffer and a RecProperties under keys 1028 and 1029. LoadBinCsvNx turns the same bytes into
 * named RecStructData text entries. Version 65004 and size 125896 identify this layout;
 * CheckVerBinAll and CheckSizeBinAll accept them and hand anything else to the base class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
	public class SetupFileV41 : DataFileNx30v40x
	{
		public SetupFileV41()
		{
		}

		protected unsafe override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
		{
			int iRetCode = base.LoadBinNx(pDat, nFileSize, propRec);
			if (3000 != iRetCode)
			{
				return iRetCode;
			}

			int	i;
			byte* pbDat;
			ushort wSUM, wCheck;

			// Check CheckSum
			wSUM = SETUP_SumValue((byte*)pDat + 125884, 8);
			// The sum covers exactly the eight bytes 125884 to 125891, and the stored value sits
			// right after them, so a mismatch returns 3023 before either property is set here.
			wCheck = *(ushort*)((byte*)pDat + 125892);
			if (wSUM != wCheck)
			{
				AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 75, wSUM, wCheck));
				return 3023;
			}

			propRec.SetValue(1028, *((byte*)pDat + 119405));

			pbDat = (byte*)pDat + 125884;
			for (i = 0; i < 8; i++)
			{
				propRec.SetValue(1029, i, *(pbDat + i));
			}

			return 3000;
		}

		protected unsafe override int SaveBinNx(void* pDat, int nFileSize, RecProperties propRec)
		{
			int iRetCode = base.SaveBinNx(pDat, nFileSize, propRec);
			if (3000 != iRetCode)
			{
				return iRetCode;
			}

			int i;
			int iVal = 0;
			byte* pbDat;

			*(int*)pDat = -411113602;

			// Each value is narrowed to one byte, so only its low 8 bits reach the file; in an
			// unchecked context 300 would be stored as 44.
			propRec.GetValue(1028, ref iVal);
			*((sbyte*)pDat + 119405) = (sbyte)iVal;

			// Both sums are taken last. The whole-file sum over bytes 0 to 119447, stored at
			// 119448, includes the value at offset 0 and the byte at 119405. The block sum at
			// 125892 covers the eight bytes written here, so writing any of them after the sums
			// would leave the sums stale.
			pbDat = (byte*)pDat + 125884;
			for (i = 0; i < 8; i++)
			{
				propRec.GetValue(1029, i, ref iVal);
				*((sbyte*)pbDat + i) = (sbyte)iVal;
			}

			*(ushort*)((byte*)pDat + 119448) = SETUP_SumValue((byte*)pDat, 119448);
			*(ushort*)((byte*)pDat + 125892) = SETUP_SumValue(pbDat, 8);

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
			ushort FileSum, WkSum;
			int i;
			byte* pbDT;
			RecStructData recData;
			IDisposable disposable;

			// Version numbers fall as the subclasses go down the chain (65003 for SetupFileV42 to
			// 65000 for SetupFileV56), so this block runs for files stamped 65004 or any lower
			// number; a higher number adds nothing and still returns 3000.
			if (65004 >= *(ushort*)((byte*)pDat + 4))
			{
				RecProperties propFile = new RecPropertiesNx3V41x();
				propFile.InitFuncs(true);
				data = null;

				WkSum = SETUP_SumValue((byte*)pDat + 125884, 8);
				FileSum = *(ushort*)((byte*)pDat + 125892);
				if (WkSum != FileSum)
				{
					AppLog.WriteOld(String.Format("CheckSum Error!:{0:D} [Sum:0x{1:X04}][File:0x{2:X04}]", 396, WkSum, FileSum));
					return 3023;
				}

				// A non-zero return from GetString leaves the entry in place with an empty value.
				if (0 != propFile.GetString(1028, *((byte*)pDat + 119405), ref data))
				{
					data = String.Empty;
				}
				recData = new RecStructData("sMaintenance.bPoeSupErrDetect", data, 6010017, 6080002, 6080235, -1, -1, -1);
				recProp.Add(recData);
				disposable = recData as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}

				// The loop starts one byte into the block and stops after two: i = 0 reads 125885
				// as bVersion[1] with id 6000391, and i = 1 reads 125886 as bVersion[2] with id
				// 6000392.
				pbDT = (byte*)pDat + 125885;
				for (i = 0; i < 2; i++)
				{
					if (0 != propFile.GetString(1029, *(pbDT + i), ref data))
					{
						data = String.Empty;
					}
					recData = new RecStructData("sSecPcTls.bVersion[" + (i + 1) + "]", data, 6010019, 6040279, 6040281, 6000391 + i, -1, -1);
					recProp.Add(recData);
					disposable = recData as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			return 3000;
		}

		protected unsafe override int ValidSetupFileBin(byte* pFileBuf, int dwFileLen)
		{
			// The version is tested before the size, so a file failing both logs and returns only
			// the version error.
			int retCode = CheckVerBin(*(ushort*)(pFileBuf + 4));
			if (3000 != retCode)
			{
				AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 191, *(ushort*)(pFileBuf + 4)));
				return retCode;
			}

			retCode = CheckSizeBin(dwFileLen);
			if (3000 != retCode)
			{
				AppLog.WriteOld("Size Error!:" + 199);
				return retCode;
			}
			return 3000;
		}

		protected override ushort GetSoftwareVersion()
		{
			return 65004;
		}
		protected override int GetFileSizeNx4()
		{
			return 125896;
		}

		protected unsafe override int SetupVerBin(void* pDat)
		{
			ushort nTmp;

			// Offset 6 gets the sum of the version's two bytes: 65004 is 0xFDEC, so 0xEC + 0xFD =
			// 489 is stored.
			nTmp = GetSoftwareVersion();
			*(ushort*)((byte*)pDat + 4) = nTmp;
			*(short*)((byte*)pDat + 6) = (short)((nTmp & 0xFF) + (nTmp >> 8));
			return 3000;
		}

		protected unsafe override int ValidSetupFileBinCsv(byte* pFileBuf, int dwFileLen)
		{
			// Byte 8 must be 17, or the file is rejected with 3014 without logging and before any
			// version test.
			if (*(pFileBuf + 8) != 17)
			{
				return 3014;
			}


			ushort nChkVer = *(ushort*)(pFileBuf + 4);
			// Only files stamped 65004 or higher are checked; lower numbers pass with 3000.
			if (GetSoftwareVersion() <= nChkVer)
			{
				int retCode = CheckVerBinAll(nChkVer);
				if (3000 != retCode)
				{
					AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 232, nChkVer));
					return retCode;
				}

				/* Check Size */
				retCode = CheckSizeBinAll(dwFileLen);
				if (3000 != retCode)
				{
					AppLog.WriteOld("Size Error!:" + 240);
					return retCode;
				}
			}

			return 3000;
		}

		protected override int CheckVerBinAll(ushort fileVersion)
		{
			// Each level accepts only its own number and passes anything else up the chain, so the
			// failure code comes from the base class.
			if (65004 != fileVersion)
			{
				return base.CheckVerBinAll(fileVersion);
			}
			return 3000;
		}
		protected override int CheckSizeBinAll(int len)
		{
			if (125896 != len)
			{
				return base.CheckSizeBinAll(len);
			}
			return 3000;
		}
	}
}
