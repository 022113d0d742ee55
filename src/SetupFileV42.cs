/*
 * Extends the SetupFileV41 layout with one more byte at offset 112129. The byte is exposed as
 * property 1030 and, for files stamped 65003 or lower, as the RecStructData entry
 * sNWSetup.sNwSnmp.bSubNetOnly. The load and save overrides run the SetupFileV41 step first and
 * stop on any code other than 3000, so this class only adds to what the base already read or
 * wrote. The file size stays 125896, and the version and size checks accept 65003 and 125896
 * before deferring to SetupFileV41.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lorvolin.Bus.AdminConsole.AcDocument;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
	public class SetupFileV42 : SetupFileV41
	{
		public SetupFileV42()
		{
		}

		protected unsafe override int LoadBinNx(void* pDat, int nFileSize, RecProperties propRec)
		{
			int iRetCode = base.LoadBinNx(pDat, nFileSize, propRec);
			if (3000 != iRetCode)
			{
				return iRetCode;
			}

			propRec.SetValue(1030, *((byte*)pDat + 112129));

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

			// The base has already stored the whole-file sum, but offset 112129 lies inside bytes
			// 0 to 119447. After this byte is written, the sum at 119448 has to be taken again, or
			// it would no longer match the bytes.
			int iVal = 0;
			propRec.GetValue(1030, ref iVal);
			*((sbyte*)pDat + 112129) = (sbyte)iVal;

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

			// No sum is tested here: a file at 65003 or below also meets the base's 65004 test, so
			// the block sum at 125892 was already checked there, and a mismatch would have
			// returned 3023 before this point.
			if (65003 >= *(ushort*)((byte*)pDat + 4))
			{
				RecProperties propFile = new RecPropertiesNx3V42x();
				propFile.InitFuncs(true);

				data = null;
				if (0 != propFile.GetString(1030, *((byte*)pDat + 112129), ref data))
				{
					data = String.Empty;
				}
				RecStructData recData = new RecStructData("sNWSetup.sNwSnmp.bSubNetOnly", data, 6010015, 6060047, 6060123, -1, -1, -1);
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
				AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 158, *(ushort*)(pFileBuf + 4)));
				return retCode;
			}

			retCode = CheckSizeBin(dwFileLen);
			if (3000 != retCode)
			{
				AppLog.WriteOld("Size Error!:" + 166);
				return retCode;
			}
			return 3000;
		}

		protected override ushort GetSoftwareVersion()
		{
			return 65003;
		}
		protected override int GetFileSizeNx4()
		{
			return 125896;
		}

		protected unsafe override int SetupVerBin(void* pDat)
		{
			ushort nTmp;

			// 65003 is 0xFDEB, so offset 6 receives 0xEB + 0xFD = 488.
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
			// This tests any file at 65003 or above. For example, 65004 fails the 65003 test in
			// CheckVerBinAll and is accepted by SetupFileV41's override.
			if (GetSoftwareVersion() <= nChkVer)
			{
				int retCode = CheckVerBinAll(nChkVer);
				if (3000 != retCode)
				{
					AppLog.WriteOld(String.Format("File Version Error!::{0:D} 0x{1:X2}", 199, nChkVer));
					return retCode;
				}

				/* Check Size */
				retCode = CheckSizeBinAll(dwFileLen);
				if (3000 != retCode)
				{
					AppLog.WriteOld("Size Error!:" + 207);
					return retCode;
				}
			}
			return 3000;
		}

		protected override int CheckVerBinAll(ushort fileVersion)
		{
			if (65003 != fileVersion)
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
