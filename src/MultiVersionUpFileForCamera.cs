/*
 * Specializes VersionUpFile for camera firmware checks by supplying a caller-given list of version
 * substrings that count as special. Only the System file type is validated here.
 */
using System.Collections.Generic;
using Lorvolin.Bus.AdminConsole.AcCommon;

namespace Lorvolin.Bus.AdminConsole.AcFileIO
{
	public class MultiVersionUpFileForCamera : VersionUpFile
	{
		private List<string> m_SpecialVersionList;

		public MultiVersionUpFileForCamera(string versionUpFileName, List<string> specialVersionList)
			: base(versionUpFileName)
		{
			try
			{
				m_SpecialVersionList = specialVersionList;
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Other file types get the code built by MakeDllRetCode without the file being examined.
		/// </summary>
		public override int CheckValidFormatVersionUpFile(VersionUpFileType type, ref ResultCheckFirmwareFileName result)
		{
			int nRetCode = MakeDllRetCode(3004, 3002);
			if (VersionUpFileType.System == type)
			{
				nRetCode = CheckValidFormatVersionUpFileSystem(ref result);
			}
			return nRetCode;
		}

		/// <summary>
		/// A version is special when it contains any listed entry as a case-sensitive substring; a
		/// null list marks none.
		/// </summary>
		protected override bool IsSpecialVersion(string strVersion)
		{
			List<string> specialVersionList = m_SpecialVersionList;
			if (specialVersionList != null)
			{
				foreach (string specialVersion in specialVersionList)
				{
					if (strVersion.Contains(specialVersion))
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
