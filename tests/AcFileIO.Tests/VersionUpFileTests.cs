/*
 * Unit tests for VersionUpFile and MultiVersionUpFileForCamera. They check how package and folder
 * names are parsed into device kind, model and version, and how a version is read from a text file
 * inside a gzip'd tar that each test builds in its own temp folder. They also check when an
 * expansion unit is allowed for a system version and how version strings are split. Return codes
 * are compared either with exact FileCtrl.MakeDllRetCode pairs or only through IsSuccess.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcFileIO;
using Xunit;

namespace AcFileIO.Tests
{
    public class VersionUpFileTests : TempDirTest
    {
        /// <summary>Writes a gzip'd tar holding the given inner files.</summary>
        internal static string MakeTgz(string path, Dictionary<string, string> files)
        {
            using (FileStream fs = File.Create(path))
            using (GZipOutputStream gz = new GZipOutputStream(fs))
            using (TarOutputStream tar = new TarOutputStream(gz, Encoding.UTF8))
            {
                foreach (KeyValuePair<string, string> file in files)
                {
                    byte[] data = Encoding.UTF8.GetBytes(file.Value);
                    // Keys are tar entry paths, so a key such as system/hd300ver.txt creates that
                    // folder layout inside the archive.
                    TarEntry entry = TarEntry.CreateTarEntry(file.Key);
                    entry.Size = data.Length;
                    tar.PutNextEntry(entry);
                    tar.Write(data, 0, data.Length);
                    tar.CloseEntry();
                }
            }
            return path;
        }

        private static int Check(string name, VersionUpFile.VersionUpFileType type, out ResultCheckFirmwareFileName result)
        {
            // result starts as null; the tests read it only after a successful check.
            result = null;
            return new VersionUpFile(name).CheckValidFormatVersionUpFile(type, ref result);
        }

        [Fact]
        public void CheckValidFormatVersionUpFile_ReadsKindModelAndVersionFromTheName()
        {
            ResultCheckFirmwareFileName result;

            // The bracketed date after the version is accepted and left out of the parsed version,
            // which stays 3.40.
            Assert.Equal(FileCtrl.MakeDllRetCode(3000, 3000), Check("HD300_v3.40(2020-01-10).tgz", VersionUpFile.VersionUpFileType.System, out result));
            Assert.Equal(eSaDeviceKinds.SADEVICE_RECORDER, result.DeviceType);
            Assert.Equal((int)ModelRecorder.HD300, result.ModelNo);
            Assert.Equal("3.40", result.Version);

            // lower-case names are mapped through the firmware name
            Assert.True(FileCtrl.IsSuccess(Check("nd300_v4.50.tgz", VersionUpFile.VersionUpFileType.System, out result)));
            Assert.Equal((int)ModelRecorder.ND300, result.ModelNo);

            Assert.True(FileCtrl.IsSuccess(Check("CAM_MULTI_v1.00.img", VersionUpFile.VersionUpFileType.System, out result)));
            Assert.Equal(eSaDeviceKinds.SADEVICE_CAMERA, result.DeviceType);
            Assert.Equal("1.00", result.Version);

            // For OS packages only the first underscore-separated part, qnx, is asserted; no
            // version field is checked.
            Assert.True(FileCtrl.IsSuccess(Check("qnx_2012-01-23_x.tgz", VersionUpFile.VersionUpFileType.OS, out result)));
            Assert.Equal("qnx", result.SplitFileName[0]);

            // The same digits-only name is read as version 1.23 under Extend, with the first digit
            // as major and the rest as minor. Under System it is read as kind SADEVICE_DV.
            Assert.True(FileCtrl.IsSuccess(Check("mdus123.img", VersionUpFile.VersionUpFileType.Extend, out result)));
            Assert.Equal("1.23", result.Version);
            Assert.True(FileCtrl.IsSuccess(Check("mdus123.img", VersionUpFile.VersionUpFileType.System, out result)));
            Assert.Equal(eSaDeviceKinds.SADEVICE_DV, result.DeviceType);
        }

        [Fact]
        public void CheckValidFormatVersionUpFile_RejectsBadNames()
        {
            ResultCheckFirmwareFileName result;
            // Every failure pairs 3004 with a cause code. A .zip name and an .img name for an OS
            // package both give 3012, an unknown model gives 3015, both unreadable Extend names
            // give 3013, and the Max type gives 3002.
            Assert.Equal(FileCtrl.MakeDllRetCode(3004, 3012), Check("HD300_v3.40.zip", VersionUpFile.VersionUpFileType.System, out result));
            Assert.Equal(FileCtrl.MakeDllRetCode(3004, 3015), Check("XX999_v3.40.tgz", VersionUpFile.VersionUpFileType.System, out result));
            Assert.Equal(FileCtrl.MakeDllRetCode(3004, 3012), Check("qnx_2012.img", VersionUpFile.VersionUpFileType.OS, out result));
            Assert.Equal(FileCtrl.MakeDllRetCode(3004, 3013), Check("abc_1.img", VersionUpFile.VersionUpFileType.Extend, out result));
            Assert.Equal(FileCtrl.MakeDllRetCode(3004, 3013), Check("d123.img", VersionUpFile.VersionUpFileType.Extend, out result));
            Assert.Equal(FileCtrl.MakeDllRetCode(3004, 3002), Check("HD300_v3.40.tgz", VersionUpFile.VersionUpFileType.Max, out result));
        }

        [Fact]
        public void CheckValidFormatVersionUpFolder_ParsesFolderNames()
        {
            ResultCheckFirmwareFileName result = null;
            // v1.005 yields 1.00, so only two minor digits are kept, and a folder name leaves the
            // device kind as SADEVICE_INVALID.
            Assert.True(FileCtrl.IsSuccess(new VersionUpFile("E-F500_v1.005(2011-09-14)").CheckValidFormatVersionUpFolder(ref result)));
            Assert.Equal("1.00", result.Version);
            Assert.Equal(eSaDeviceKinds.SADEVICE_INVALID, result.DeviceType);

            // The multi form takes P as the decimal point in either case: V2P15 gives 2.15 and
            // ver3p025 gives 3.02, again cut to two minor digits. A name with no version part
            // gives 3004, 3013.
            Assert.True(FileCtrl.IsSuccess(new VersionUpFile("CAMFW_V2P15").CheckValidFormatVersionUpFolder_Multi(ref result)));
            Assert.Equal("2.15", result.Version);
            Assert.True(FileCtrl.IsSuccess(new VersionUpFile("ver3p025").CheckValidFormatVersionUpFolder_Multi(ref result)));
            Assert.Equal("3.02", result.Version);
            Assert.Equal(FileCtrl.MakeDllRetCode(3004, 3013), new VersionUpFile("CAMFW").CheckValidFormatVersionUpFolder_Multi(ref result));
        }

        [Fact]
        public void GetVersion_ReadsTheSecondLineOfTheVersionFile()
        {
            // In each version file the first line is a header and the second holds the version.
            // The HD300 file uses CRLF and the OS file uses LF, and the leading v is dropped from
            // the result.
            string tgz = MakeTgz(Path.Combine(m_dir, "HD300_v3.40.tgz"), new Dictionary<string, string>
            {
                { "system/hd300ver.txt", "HW1\r\nv3.45\r\n" },
                { "qnxver.txt", "QNX\n6.5.0\n" },
            });
            VersionUpFile file = new VersionUpFile(tgz);

            string text = null;
            Assert.True(file.IsSuccess(file.GetVersion(VersionUpFile.VersionUpFileType.System, ModelRecorder.HD300, ref text)));
            Assert.Equal("3.45", text);
            string major = null, minor = null;
            Assert.True(file.IsSuccess(file.GetVersion(VersionUpFile.VersionUpFileType.System, ModelRecorder.HD300, ref major, ref minor)));
            Assert.Equal(("3", "45"), (major, minor));
            int nMajor = 0, nMinor = 0;
            // HD400 reads the same hd300ver.txt, so it shares the HD300 path. The int overload
            // turns 3.45 into 3 and 45.
            Assert.True(file.IsSuccess(file.GetVersion(VersionUpFile.VersionUpFileType.System, ModelRecorder.HD400, ref nMajor, ref nMinor)));
            Assert.Equal((3, 45), (nMajor, nMinor));
            Assert.True(file.IsSuccess(file.GetVersion(VersionUpFile.VersionUpFileType.OS, ModelRecorder.HD300, ref text)));
            Assert.Equal("6.5.0", text);

            // the ND300 path is not in this package
            Assert.Equal(FileCtrl.MakeDllRetCode(3001, 3029), file.GetVersion(VersionUpFile.VersionUpFileType.System, ModelRecorder.ND300, ref text));
        }

        [Fact]
        public void GetVersion_ThrowsOnAVersionFileWithoutLineBreak_AndFailsOnAMissingPackage()
        {
            // ND300 keeps its version file under user/ND300/system, a different layout from the
            // HD300 package above.
            string tgz = MakeTgz(Path.Combine(m_dir, "ND300_v4.50.tgz"), new Dictionary<string, string>
            {
                { "user/ND300/system/nd300ver.txt", "v4.50" },
            });
            string text = null;
            // A version file with no line break makes GetVersion throw an AdminConsoleException
            // that carries 3001, 3030 instead of returning a code.
            AdminConsoleException ex = Assert.Throws<AdminConsoleException>(() => new VersionUpFile(tgz).GetVersion(VersionUpFile.VersionUpFileType.System, ModelRecorder.ND300, ref text));
            Assert.Equal(FileCtrl.MakeDllRetCode(3001, 3030), ex.ErrorCode);

            // A missing file and a file that is not gzip data both return a non-success code
            // instead of throwing.
            Assert.False(FileCtrl.IsSuccess(new VersionUpFile(Path.Combine(m_dir, "none.tgz")).GetVersion(VersionUpFile.VersionUpFileType.System, ModelRecorder.ND300, ref text)));
            File.WriteAllText(Path.Combine(m_dir, "broken.tgz"), "not a gzip file");
            Assert.False(FileCtrl.IsSuccess(new VersionUpFile(Path.Combine(m_dir, "broken.tgz")).GetVersion(VersionUpFile.VersionUpFileType.System, ModelRecorder.ND300, ref text)));
        }

        [Fact]
        public void CanVersionUpExtendUnit_ComparesTheSystemVersionWithTheModelLimit()
        {
            VersionUpFile file = new VersionUpFile();
            int nd300 = (int)ModelRecorder.ND300;
            // For ND300 the limit lies above 4.40 and at or below 4.50: 4.50 and 5.10 pass, while
            // 3.60 and 4.40 fail with 3006, 3032.
            Assert.Equal(FileCtrl.MakeDllRetCode(3000, 3000), file.CanVersionUpExtendUnit(eSaDeviceKinds.SADEVICE_RECORDER, nd300, "4.50"));
            Assert.Equal(FileCtrl.MakeDllRetCode(3000, 3000), file.CanVersionUpExtendUnit(eSaDeviceKinds.SADEVICE_RECORDER, nd300, "5.10"));
            Assert.Equal(FileCtrl.MakeDllRetCode(3006, 3032), file.CanVersionUpExtendUnit(eSaDeviceKinds.SADEVICE_RECORDER, nd300, "3.60"));
            Assert.Equal(FileCtrl.MakeDllRetCode(3006, 3032), file.CanVersionUpExtendUnit(eSaDeviceKinds.SADEVICE_RECORDER, nd300, "4.40"));
            // HD400 counts as HD300 (limit 3.35)
            Assert.Equal(FileCtrl.MakeDllRetCode(3000, 3000), file.CanVersionUpExtendUnit(eSaDeviceKinds.SADEVICE_RECORDER, (int)ModelRecorder.HD400, "3.35"));
            // ND200, and a camera kind, give 3006, 3031 even with version 9.99, a different cause
            // code from the too-old case above.
            Assert.Equal(FileCtrl.MakeDllRetCode(3006, 3031), file.CanVersionUpExtendUnit(eSaDeviceKinds.SADEVICE_RECORDER, (int)ModelRecorder.ND200, "9.99"));
            Assert.Equal(FileCtrl.MakeDllRetCode(3006, 3031), file.CanVersionUpExtendUnit(eSaDeviceKinds.SADEVICE_CAMERA, nd300, "9.99"));
        }

        [Fact]
        public void CanVersionUpExtendUnit_ByPackageName()
        {
            // the instance is the expansion unit's package; the version is read from the given system package
            VersionUpFile unit = new VersionUpFile(Path.Combine(m_dir, "EXT_v1.00.img"));
            string tgz = MakeTgz(Path.Combine(m_dir, "HD300_v3.40.tgz"), new Dictionary<string, string> { { "system/hd300ver.txt", "HW\nv3.40\n" } });
            // The system package at 3.40 passes, while 3.10 fails with 3006, 3031, not the 3032
            // seen when a model and version are passed directly.
            Assert.Equal(FileCtrl.MakeDllRetCode(3000, 3000), unit.CanVersionUpExtendUnit(tgz));
            string old = MakeTgz(Path.Combine(m_dir, "HD300_v3.10.tgz"), new Dictionary<string, string> { { "system/hd300ver.txt", "HW\nv3.10\n" } });
            Assert.Equal(FileCtrl.MakeDllRetCode(3006, 3031), unit.CanVersionUpExtendUnit(old));

            // An empty package path gives 3006, 3002, and a path to a file that does not exist
            // gives 3006, 3019.
            Assert.Equal(FileCtrl.MakeDllRetCode(3006, 3002), new VersionUpFile().CanVersionUpExtendUnit(string.Empty));
            Assert.Equal(FileCtrl.MakeDllRetCode(3006, 3019), new VersionUpFile().CanVersionUpExtendUnit(Path.Combine(m_dir, "none.tgz")));
        }

        [Fact]
        public void SplitVersion_SplitVersionMno_RemoveCharExceptForNumeric()
        {
            VersionUpFile file = new VersionUpFile();
            string major = null, minor = null;
            // A one-digit minor is padded to two digits, so 1.5 gives 1 and 50. Without a dot the
            // first digit is the major and the rest is the minor, so 123 gives 1 and 23.
            file.SplitVersion("1.5", ref major, ref minor);
            Assert.Equal(("1", "50"), (major, minor));
            file.SplitVersion("123", ref major, ref minor);
            Assert.Equal(("1", "23"), (major, minor));
            int nMajor = 0, nMinor = 0;
            // The int overload gives 2 and 39 for 2.3a, and a minor of 0 when no digit follows the
            // dot, as in 2.a.
            file.SplitVersion("2.3a", ref nMajor, ref nMinor);
            Assert.Equal((2, 39), (nMajor, nMinor));
            file.SplitVersion("2.a", ref nMajor, ref nMinor);
            Assert.Equal((2, 0), (nMajor, nMinor));

            file.SplitVersionMno("*.1.2.3", ref major, ref minor);
            Assert.Equal(("9", "123"), (major, minor));
            file.SplitVersionMno("1.0.2.3", ref nMajor, ref nMinor);
            Assert.Equal((1, 23), (nMajor, nMinor));
            file.SplitVersionMno("1.5", ref major, ref minor);
            Assert.Equal(("1", "5"), (major, minor));

            // Only digits are kept, so v1.0a5 gives 105, and null gives an empty string.
            Assert.Equal("105", VersionUpFile.RemoveCharExceptForNumeric("v1.0a5"));
            Assert.Equal(string.Empty, VersionUpFile.RemoveCharExceptForNumeric(null));
        }

        [Fact]
        public void MultiVersionUpFileForCamera_AcceptsOnlySystemType()
        {
            ResultCheckFirmwareFileName result = null;
            // The camera subclass accepts only the System type. OS and Extend both return 3004,
            // 3002, the same code the base check gives for the Max type.
            MultiVersionUpFileForCamera file = new MultiVersionUpFileForCamera("CAM_PTZ_v2.10.img", new List<string> { "9." });
            Assert.True(file.IsSuccess(file.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.System, ref result)));
            Assert.Equal(eSaDeviceKinds.SADEVICE_CAMERA, result.DeviceType);
            Assert.Equal("2.10", result.Version);
            Assert.Equal(FileCtrl.MakeDllRetCode(3004, 3002), file.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.OS, ref result));
            Assert.Equal(FileCtrl.MakeDllRetCode(3004, 3002), file.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.Extend, ref result));
        }
    }
}
