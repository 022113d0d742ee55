/*
 * Indexes firmware update files found anywhere under one folder, grouping them by a firmware name
 * taken from each file name and picking one newest file per name. MakeFirmVerUpInfoFilesDic
 * validates each file through MultiVersionUpFileForCamera, derives its firmware name and device
 * type, and reads its version from the file name or its parent folder. It then applies a
 * per-device-type comparison to decide which file is kept as the maximum. Camera files are also
 * sorted into a second table, split by whether their version appears in the intermediate list. The
 * static lists set by InitIntermediateOSVersionList are shared by every instance and read during
 * each scan, so they need to be set before scanning to take effect.
 */
using Microsoft.Win32;
using Lorvolin.Bus.AdminConsole.AcCommon;
using SystemAdmin = Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
	/// <summary>
	/// Holds the results of the last scan of one folder; each scan replaces all three dictionaries.
	/// </summary>
	public class FirmUpFileManager
	{
		private string m_Directory;

		/// <summary>
		/// Firmware name to the file chosen as newest by the device-type rule used in
		/// MakeFirmVerUpInfoFilesDic.
		/// </summary>
		private Dictionary<string, FirmVerUpInfo> m_MaxFirmVerUpInfoFilesDic;

		/// <summary>
		/// Cameras only: firmware name, then whether the version is in the intermediate list, then
		/// exact version, to the preferred file of that version.
		/// </summary>
		private Dictionary<string, Dictionary<bool, Dictionary<double, FirmVerUpInfo>>> m_MaxIntermediateVersionFilesDic;

		/// <summary>
		/// Every accepted file per firmware name, in the order Directory.GetFiles returned them;
		/// the lookup methods search these lists.
		/// </summary>
		private Dictionary<string, List<FirmVerUpInfo>> m_FirmVerUpInfosFilesDic;

		/// <summary>
		/// Handed to each MultiVersionUpFileForCamera, where its entries mark special version
		/// strings.
		/// </summary>
		private static List<string> s_IntermediateOSVersionList;

		/// <summary>
		/// Versions that put a camera file into the true branch of the intermediate table; matched
		/// by exact double equality.
		/// </summary>
		private static List<double> s_IntermediateVersionList;

		/// <summary>
		/// Returns the live field rather than a copy, so it is null before the first scan.
		/// </summary>
		public Dictionary<string, FirmVerUpInfo> MaxFirmVerUpInfoFilesDic => m_MaxFirmVerUpInfoFilesDic;

		public Dictionary<string, Dictionary<bool, Dictionary<double, FirmVerUpInfo>>> MaxIntermediateVersionFilesDic => m_MaxIntermediateVersionFilesDic;

		public Dictionary<string, List<FirmVerUpInfo>> FirmVerUpInfosFilesDic => m_FirmVerUpInfosFilesDic;

		/// <summary>
		/// The folder is only kept here; MakeFirmVerUpInfoFilesDic scans it.
		/// </summary>
		/// <param name="directory">Folder of firmware files (subfolders included)</param>
		public FirmUpFileManager(string directory)
		{
			m_Directory = directory;
		}

		/// <summary>
		/// Rebuilds the dictionaries from every file under the folder, subfolders included; files
		/// that fail the name check are left out and a version that does not parse counts as 0.0.
		/// A missing folder throws DirectoryNotFoundException and keeps the previous results; a
		/// recorder package without a line break in its version file throws AdminConsoleException.
		/// </summary>
		public void MakeFirmVerUpInfoFilesDic()
		{
			string[] files = Directory.GetFiles(m_Directory, "*", SearchOption.AllDirectories);
			m_MaxFirmVerUpInfoFilesDic = new Dictionary<string, FirmVerUpInfo>();
			// Created on the first camera file, so it stays null after a scan that finds none.
			m_MaxIntermediateVersionFilesDic = null;
			m_FirmVerUpInfosFilesDic = new Dictionary<string, List<FirmVerUpInfo>>();
			foreach (string fullPath in files)
			{
				string fileName = null;
				string firmwareName = null;
				ResultCheckFirmwareFileName result = null;
				int deviceType = 0;
				int modelNo = 0;
				// Files that fail validation, or whose firmware name maps to no model, are skipped
				// before any dictionary is touched.
				if (IsFileNameCheckErrForContinue(fullPath, ref fileName, ref result, ref deviceType, ref modelNo, ref firmwareName))
				{
					continue;
				}
				FirmVerUpInfo info = new FirmVerUpInfo();
				// Invariant culture makes "2.05" read as 2.05 whatever the system locale is.
				double.TryParse(GetVersion(result, fullPath), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out info.m_dVersion);
				info.m_update = File.GetLastWriteTime(fullPath);
				info.m_strFilePath = fullPath;
				info.m_strFirmwareName = firmwareName;
				if (!m_FirmVerUpInfosFilesDic.ContainsKey(firmwareName))
				{
					m_FirmVerUpInfosFilesDic.Add(firmwareName, new List<FirmVerUpInfo>());
				}
				m_FirmVerUpInfosFilesDic[firmwareName].Add(info);
				FirmVerUpInfo maxInfo;
				// maxInfo is null for the first file of a name, and every comparison rule treats
				// that as a new maximum.
				m_MaxFirmVerUpInfoFilesDic.TryGetValue(firmwareName, out maxInfo);
				bool isMax;
				if ((int)SystemAdmin.eSaDeviceKinds.SADEVICE_CAMERA == deviceType)
				{
					isMax = IsCamTypeMaxVersion(maxInfo, info);
					// Every camera file enters the intermediate table, whether or not it became
					// the overall maximum.
					MakeCamMaxIntermediateVersionFilesDic(s_IntermediateVersionList != null && s_IntermediateVersionList.Contains(info.m_dVersion), firmwareName, info);
				}
				else if ((int)SystemAdmin.eSaDeviceKinds.SADEVICE_DV == deviceType)
				{
					isMax = IsDecTypeMaxVersion(maxInfo, info);
				}
				else
				{
					isMax = IsRecTypeMaxVersion(maxInfo, info);
				}
				if (isMax)
				{
					// Replaces the previous holder; the per-name list still keeps both files.
					m_MaxFirmVerUpInfoFilesDic[firmwareName] = info;
				}
			}
		}

		/// <summary>
		/// Prefers the version read from the file name. When that is empty, the parent folder's
		/// name is checked as a version-up folder, first in the single format and then in the multi
		/// format if that fails or yields no version.
		/// </summary>
		private string GetVersion(ResultCheckFirmwareFileName resultCheckFirmFile, string fullPath)
		{
			if (resultCheckFirmFile.Version != string.Empty)
			{
				return resultCheckFirmFile.Version;
			}
			// Only the immediate parent folder's name is checked; for example, a file at
			// X/pkg/f.bin checks "pkg".
			VersionUpFile VersionUpFileClass = new VersionUpFile(Path.GetFileName(Path.GetDirectoryName(fullPath)));
			ResultCheckFirmwareFileName result = null;
			if (!VersionUpFileClass.IsSuccess(VersionUpFileClass.CheckValidFormatVersionUpFolder(ref result)) || result.Version == string.Empty)
			{
				result = null;
				if (VersionUpFileClass.IsSuccess(VersionUpFileClass.CheckValidFormatVersionUpFolder_Multi(ref result)))
				{
					return result.Version;
				}
			}
			// Reached when the single-format check succeeded, or when the multi check failed; then
			// any result it left is used, otherwise an empty string, which the caller parses as
			// 0.0.
			if (result != null)
			{
				return result.Version;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns true when the file should be skipped. On false, resultCheckFirmFile,
		/// firmwareName, deviceType and modelNo are filled in.
		/// </summary>
		private bool IsFileNameCheckErrForContinue(string fullName, ref string fileName, ref ResultCheckFirmwareFileName resultCheckFirmFile, ref int deviceType, ref int modelNo, ref string firmwareName)
		{
			string[] strArr = null;
			fileName = Path.GetFileName(fullName);
			MultiVersionUpFileForCamera VersionUpFileClass = new MultiVersionUpFileForCamera(fullName, s_IntermediateOSVersionList);
			int resCheck = VersionUpFileClass.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.System, ref resultCheckFirmFile);
			if (!VersionUpFileClass.IsSuccess(resCheck))
			{
				return true;
			}
			string strExtension = Path.GetExtension(fileName);
			// .tgz packages are accepted only for recorders, and their version is read from the
			// package, overwriting any version taken from the name.
			if (0 == string.Compare(".tgz", strExtension, StringComparison.CurrentCultureIgnoreCase))
			{
				if (SystemAdmin.eSaDeviceKinds.SaDeviceKinds_Recorder != resultCheckFirmFile.DeviceType)
				{
					return true;
				}
				string strRes = string.Empty;
				resCheck = VersionUpFileClass.GetVersion(VersionUpFile.VersionUpFileType.System, (SystemAdmin.ModelRecorder)resultCheckFirmFile.ModelNo, ref strRes);
				if (!VersionUpFileClass.IsSuccess(resCheck))
				{
					return true;
				}
				resultCheckFirmFile.Version = strRes;
			}
			char[] splitChars = new char[1] { '_' };
			strArr = fileName.Split(splitChars);
			if (1 > strArr.Length)
			{
				return true;
			}
			// For cameras whose second underscore part contains MULTI or PTZ, the first two parts
			// form the firmware name; for example, "ABC_MULTI_1.0.bin" gives "ABC_MULTI".
			if (SystemAdmin.eSaDeviceKinds.SaDeviceKinds_Camera == resultCheckFirmFile.DeviceType && (Regex.IsMatch(strArr[1], "MULTI") || Regex.IsMatch(strArr[1], "PTZ")))
			{
				strArr[0] = $"{strArr[0]}_{strArr[1]}";
				strArr[1] = strArr[2];
				Array.Resize(ref strArr, 2);
			}
			string firm = strArr[0];
			firmwareName = firm;
			// The firmware name is first tried directly as a model name, then through the model
			// name that DeviceInfoBasic maps it to.
			if (!DeviceInfoBasic.ChangeModelNo(firm, ref deviceType, ref modelNo))
			{
				string strModel = DeviceInfoBasic.GetModelNameByFirmware(firmwareName);
				if (!DeviceInfoBasic.ChangeModelNo(strModel, ref deviceType, ref modelNo))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Any candidate beats a missing maximum, and a higher version wins. An equal version wins
		/// only with a later last-write time, so exact duplicates keep the first file scanned.
		/// </summary>
		private bool IsMaxVersionForCommonType(FirmVerUpInfo maxVersion, FirmVerUpInfo firmVerUpInfo)
		{
			bool retbool = false;
			if (maxVersion == null)
			{
				retbool = true;
			}
			else
			{
				double maxVer = maxVersion.m_dVersion;
				double targetVer = firmVerUpInfo.m_dVersion;
				if (maxVer < targetVer || (maxVer == targetVer && maxVersion.m_update < firmVerUpInfo.m_update))
				{
					retbool = true;
				}
			}
			return retbool;
		}

		private bool IsRecTypeMaxVersion(FirmVerUpInfo maxVersion, FirmVerUpInfo firmVerUpInfo)
		{
			return IsMaxVersionForCommonType(maxVersion, firmVerUpInfo);
		}

		private bool IsDecTypeMaxVersion(FirmVerUpInfo maxVersion, FirmVerUpInfo firmVerUpInfo)
		{
			bool retbool = false;
			// A version of 0.0, including one that failed to parse, always takes over, so the last
			// zero-version decoder file scanned is kept.
			if (firmVerUpInfo.m_dVersion == 0.0 || IsMaxVersionForCommonType(maxVersion, firmVerUpInfo))
			{
				retbool = true;
			}
			return retbool;
		}

		public bool IsCamTypeMaxVersion(FirmVerUpInfo maxVersion, FirmVerUpInfo firmVerUpInfo)
		{
			bool retbool = false;
			if (maxVersion == null)
			{
				retbool = true;
			}
			else
			{
				// Only the candidate's integer part is tested. A 9.x candidate wins only over a
				// maximum below 2, so 9.3 replaces 1.8 but not 2.0 or another 9.x, while 10.0
				// replaces 9.3 by the common rule.
				int majorVersion = (int)firmVerUpInfo.m_dVersion;
				if ((majorVersion == 9 && (int)maxVersion.m_dVersion < 2) || (majorVersion != 9 && IsMaxVersionForCommonType(maxVersion, firmVerUpInfo)))
				{
					retbool = true;
				}
			}
			return retbool;
		}

		private void MakeCamMaxIntermediateVersionFilesDic(bool isIntermediateVersion, string firmwareName, FirmVerUpInfo firmVerUpInfo)
		{
			if (firmVerUpInfo != null)
			{
				if (m_MaxIntermediateVersionFilesDic == null)
				{
					m_MaxIntermediateVersionFilesDic = new Dictionary<string, Dictionary<bool, Dictionary<double, FirmVerUpInfo>>>();
				}
				if (!m_MaxIntermediateVersionFilesDic.ContainsKey(firmwareName))
				{
					Dictionary<bool, Dictionary<double, FirmVerUpInfo>> newInBoolMaxVersions = new Dictionary<bool, Dictionary<double, FirmVerUpInfo>>();
					m_MaxIntermediateVersionFilesDic.Add(firmwareName, newInBoolMaxVersions);
				}
				Dictionary<bool, Dictionary<double, FirmVerUpInfo>> maxIntermediateVersions = m_MaxIntermediateVersionFilesDic[firmwareName];
				if (!maxIntermediateVersions.ContainsKey(isIntermediateVersion))
				{
					Dictionary<double, FirmVerUpInfo> newInnerBoolFirmVerUpInfos = new Dictionary<double, FirmVerUpInfo>();
					maxIntermediateVersions.Add(isIntermediateVersion, newInnerBoolFirmVerUpInfos);
				}
				Dictionary<double, FirmVerUpInfo> firmVerUpInfos = maxIntermediateVersions[isIntermediateVersion];
				// The first file of each exact version is stored as is.
				if (!firmVerUpInfos.ContainsKey(firmVerUpInfo.m_dVersion))
				{
					firmVerUpInfos.Add(firmVerUpInfo.m_dVersion, firmVerUpInfo);
					return;
				}
				FirmVerUpInfo currentMaxInfo = firmVerUpInfos[firmVerUpInfo.m_dVersion];
				// Versions are equal here, so for 9.x the first file scanned stays, and for other
				// versions a later last-write time wins.
				if (IsCamTypeMaxVersion(currentMaxInfo, firmVerUpInfo))
				{
					firmVerUpInfos[firmVerUpInfo.m_dVersion] = firmVerUpInfo;
				}
			}
		}

		/// <summary>
		/// Stores the list references, not copies, as static state for all instances, so later
		/// changes to those lists affect the next scan; passing null disables that handling.
		/// </summary>
		public static void InitIntermediateOSVersionList(List<string> intermediateOSVersionList, List<double> intermediateVersionList)
		{
			s_IntermediateOSVersionList = intermediateOSVersionList;
			s_IntermediateVersionList = intermediateVersionList;
		}

		/// <summary>
		/// Returns the first file in scan order whose version equals limitVersion exactly, or null
		/// when none matches or no scan has run.
		/// </summary>
		public FirmVerUpInfo GetMaxFirmVerUpInfoByLimitVersion(string firmwareName, double limitVersion)
		{
			FirmVerUpInfo versionInfo = null;
			if (m_FirmVerUpInfosFilesDic != null && m_FirmVerUpInfosFilesDic.ContainsKey(firmwareName))
			{
				foreach (FirmVerUpInfo info in m_FirmVerUpInfosFilesDic[firmwareName])
				{
					if (info.m_dVersion != limitVersion)
					{
						continue;
					}
					versionInfo = info;
					break;
				}
			}
			return versionInfo;
		}

		/// <summary>
		/// Returns the live inner table for one name and branch, or null if the scan saw no
		/// matching camera file.
		/// </summary>
		public Dictionary<double, FirmVerUpInfo> GetIntermediateFirmVerUpInfo(string firmwareName, bool isIntermediateVersion)
		{
			if (m_MaxIntermediateVersionFilesDic != null && m_MaxIntermediateVersionFilesDic.ContainsKey(firmwareName))
			{
				Dictionary<bool, Dictionary<double, FirmVerUpInfo>> dic = m_MaxIntermediateVersionFilesDic[firmwareName];
				if (dic.ContainsKey(isIntermediateVersion))
				{
					return dic[isIntermediateVersion];
				}
			}
			return null;
		}

		/// <summary>
		/// Uses an exact double key, so 2.1 finds only a file whose parsed version is exactly 2.1.
		/// </summary>
		public FirmVerUpInfo GetIntermediateFirmVerUpInfo(string firmwareName, bool isIntermediateVersion, double dVersion)
		{
			Dictionary<double, FirmVerUpInfo> value = GetIntermediateFirmVerUpInfo(firmwareName, isIntermediateVersion);
			if (value != null && value.ContainsKey(dVersion))
			{
				return value[dVersion];
			}
			return null;
		}

		/// <summary>
		/// Picks the highest version in the inclusive range from min to max, and on equal versions
		/// keeps the earlier file. For example, versions 1.0, 2.5 and 3.0 with min 1.0 and max 2.9
		/// give the 2.5 file.
		/// </summary>
		public FirmVerUpInfo GetNormalFirmVerUpInfo(string firmwareName, double min, double max)
		{
			FirmVerUpInfo versionInfo = null;
			if (m_FirmVerUpInfosFilesDic != null && m_FirmVerUpInfosFilesDic.ContainsKey(firmwareName))
			{
				double dVersion = 0.0;
				foreach (FirmVerUpInfo info in m_FirmVerUpInfosFilesDic[firmwareName])
				{
					double dTargetVersion = info.m_dVersion;
					if (min <= dTargetVersion && dTargetVersion <= max && (versionInfo == null || dVersion < dTargetVersion))
					{
						versionInfo = info;
						dVersion = dTargetVersion;
					}
				}
			}
			return versionInfo;
		}
	}
}
