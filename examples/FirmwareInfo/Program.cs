using System;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcFileIO;

namespace FirmwareInfo
{
    /// <summary>
    /// Example caller: prints what AcFileIO reads from a firmware package.
    /// Usage: FirmwareInfo.exe PACKAGE
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (1 > args.Length)
            {
                Console.Error.WriteLine("usage: FirmwareInfo.exe PACKAGE");
                return 2;
            }

            using (VersionUpFile file = new VersionUpFile(args[0]))
            {
                ResultCheckFirmwareFileName result = null;
                int ret = file.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.System, ref result);
                Console.WriteLine("name check: {0}/{1}", file.GetDllErrClass(ret), file.GetDllErrDetail(ret));
                if (false == file.IsSuccess(ret))
                {
                    return 1;
                }
                string model = (eSaDeviceKinds.SADEVICE_RECORDER == result.DeviceType) ? ((ModelRecorder)result.ModelNo).ToString() : result.ModelNo.ToString();
                Console.WriteLine("device kind: {0}, model: {1}, version from name: {2}", result.DeviceType, model, result.Version);

                if (eSaDeviceKinds.SADEVICE_RECORDER == result.DeviceType)
                {
                    string version = string.Empty;
                    ret = file.GetVersion(VersionUpFile.VersionUpFileType.System, (ModelRecorder)result.ModelNo, ref version);
                    Console.WriteLine("version in package: {0} ({1}/{2})", version, file.GetDllErrClass(ret), file.GetDllErrDetail(ret));
                }
            }
            return 0;
        }
    }
}
