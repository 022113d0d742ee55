/*
 * Tests FirmUpFileManager's catalogue of firmware files in a folder. Files are grouped under a key
 * taken from their names, and each file's version is found in its name, in its parent folder, or
 * inside a recorder .tgz package. MakeFirmVerUpInfoFilesDic must run before the lookups. The
 * lookups then choose the newest file, the newest file under a limit, the file within a range, or
 * an intermediate file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Xunit;

namespace AcFileIO.Tests
{
    public class FirmUpFileManagerTests : TempDirTest
    {
        private string Tgz(string name, string verText)
        {
            // Builds a .tgz whose only entry is system/hd300ver.txt with the given text. The
            // manager reads the recorder's version from that entry.
            return VersionUpFileTests.MakeTgz(Path.Combine(m_dir, name), new Dictionary<string, string> { { "system/hd300ver.txt", verText } });
        }

        private string Touch(string relPath)
        {
            string path = Path.Combine(m_dir, relPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The content does not matter, because these files are versioned only by their names
            // or folders.
            File.WriteAllText(path, "x");
            return path;
        }

        [Fact]
        public void MakeFirmVerUpInfoFilesDic_CataloguesTheFolder()
        {
            // the version of a recorder package is read from inside it, not from its name
            string oldRec = Tgz("HD300_v9.99.tgz", "HW\nv3.10\n");
            // The names say v9.99 and v0.01, but the packages inside say v3.10 and v3.40, which is
            // the reverse order.
            string newRec = Tgz("HD300_v0.01.tgz", "HW\nv3.40\n");
            string cam = Touch("CAM_MULTI_v1.00.img");
            string dv = Touch("dn120.img");
            Touch("readme.txt");
            string dvInFolder = Touch(Path.Combine("E-F500_v1.05(2011-09-14)", "mdus123.img"));
            // Sets the list of intermediate versions to { 1.0 }, which the intermediate lookups
            // below use.
            FirmUpFileManager.InitIntermediateOSVersionList(null, new List<double> { 1.0 });

            FirmUpFileManager manager = new FirmUpFileManager(m_dir);
            manager.MakeFirmVerUpInfoFilesDic();

            // readme.txt is not catalogued. Names with "_v" are keyed by the part before it, and
            // the other files by their whole file name.
            Assert.Equal(new[] { "CAM_MULTI", "HD300", "dn120.img", "mdus123.img" }, manager.MaxFirmVerUpInfoFilesDic.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // The newest HD300 is the package whose inner version is v3.40.
            Assert.Equal(newRec, manager.MaxFirmVerUpInfoFilesDic["HD300"].m_strFilePath);
            Assert.Equal(2, manager.FirmVerUpInfosFilesDic["HD300"].Count);
            // With a limit of 3.1 the v3.40 package is passed over and the v3.10 package is
            // chosen.
            Assert.Equal(oldRec, manager.GetMaxFirmVerUpInfoByLimitVersion("HD300", 3.1).m_strFilePath);
            // 3.40 lies between 3.0 and 3.5, so the newer package is the one returned.
            Assert.Equal(newRec, manager.GetNormalFirmVerUpInfo("HD300", 3.0, 3.5).m_strFilePath);
            Assert.Equal(cam, manager.GetIntermediateFirmVerUpInfo("CAM_MULTI", true, 1.0).m_strFilePath);
            // Called with false and no version, the lookup returns null for CAM_MULTI.
            Assert.Null(manager.GetIntermediateFirmVerUpInfo("CAM_MULTI", false));
            Assert.Equal(dv, manager.GetMaxFirmVerUpInfoByLimitVersion("dn120.img", 1.2).m_strFilePath);
            // no version in the name: the folder gives it
            Assert.Equal(dvInFolder, manager.GetMaxFirmVerUpInfoByLimitVersion("mdus123.img", 1.05).m_strFilePath);
            // A file whose version comes from its folder keeps its plain file name as the firmware
            // name.
            Assert.Equal("mdus123.img", manager.MaxFirmVerUpInfoFilesDic["mdus123.img"].m_strFirmwareName);
            // A key that was never catalogued returns null, not an exception.
            Assert.Null(manager.GetNormalFirmVerUpInfo("ND300", 0.0, 99.0));
        }

        [Fact]
        public void MakeFirmVerUpInfoFilesDic_Throws_OnAMissingFolder_AndOnABrokenPackage()
        {
            FirmUpFileManager missing = new FirmUpFileManager(Path.Combine(m_dir, "none"));
            // A folder that does not exist throws, and the catalogue stays empty.
            Assert.Throws<DirectoryNotFoundException>(() => missing.MakeFirmVerUpInfoFilesDic());
            // A lookup on the empty catalogue gives null.
            Assert.Null(missing.GetMaxFirmVerUpInfoByLimitVersion("HD300", 3.4));

            // The version text here is a single line, not the two-line form of the good packages,
            // and the scan then throws AdminConsoleException.
            Tgz("HD300_v3.40.tgz", "v3.40");
            Assert.Throws<AdminConsoleException>(() => new FirmUpFileManager(m_dir).MakeFirmVerUpInfoFilesDic());
        }
    }
}
