/*
 * Command-line example with two modes, chosen by argument count. One or two arguments treat the
 * first as a firmware package: it checks the package name and prints the device kind, model and
 * version found there, and for recorders also the version stored inside. Three or more arguments
 * create a settings-file class by name, then validate, load and list the CSV rows of the file.
 * Exit codes are 2 for bad usage or an unknown class, 1 when the package name check fails, and 0
 * otherwise.
 */
using System;
using System.Collections.Generic;

using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcDocument;
using Lorvolin.Bus.AdminConsole.AcCommon.SystemAdmin;
using Lorvolin.Bus.AdminConsole.AcFileIO;

namespace FirmwareInfo
{
    /// <summary>
    /// Example caller: prints what AcFileIO reads from a firmware package, or from a settings file.
    /// Usage: FirmwareInfo.exe PACKAGE
    ///        FirmwareInfo.exe SETTINGS_CLASS SETTINGS_FILE MODEL   (e.g. DataFileEu201v14x setup.dat EU201)
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (1 > args.Length)
            {
                Console.Error.WriteLine("usage: FirmwareInfo.exe PACKAGE | SETTINGS_CLASS SETTINGS_FILE MODEL");
                return 2;
            }
            // Three or more arguments select settings mode, and any extra arguments are ignored;
            // with exactly two, the second is ignored and package mode runs.
            if (3 <= args.Length)
            {
                return PrintSettingsFile(args[0], args[1], args[2]);
            }

            using (VersionUpFile file = new VersionUpFile(args[0]))
            {
                ResultCheckFirmwareFileName result = null;
                int ret = file.CheckValidFormatVersionUpFile(VersionUpFile.VersionUpFileType.System, ref result);
                Console.WriteLine("name check: {0}/{1}", file.GetDllErrClass(ret), file.GetDllErrDetail(ret));
                // Returning here keeps the lines below, which dereference result, from running
                // when the name check fails.
                if (false == file.IsSuccess(ret))
                {
                    return 1;
                }
                // Recorder model numbers are printed as their ModelRecorder name, so 5 prints as
                // HD300; other device kinds print the raw number.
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

        private static int PrintSettingsFile(string className, string fileName, string model)
        {
            // The class is looked up in the assembly and namespace of DataFileCtrl, and only
            // concrete DataFileCtrl subclasses pass the check; Activator then also needs a public
            // parameterless constructor.
            Type type = typeof(DataFileCtrl).Assembly.GetType(typeof(DataFileCtrl).Namespace + "." + className);
            if ((null == type) || !typeof(DataFileCtrl).IsAssignableFrom(type) || type.IsAbstract)
            {
                Console.Error.WriteLine("unknown settings class: {0}", className);
                return 2;
            }
            DataFileCtrl file = (DataFileCtrl)Activator.CreateInstance(type);
            // Each step runs whatever the previous one returned, and the method returns 0 even if
            // all of them fail.
            Console.WriteLine("validate: {0}", file.ValidSetupFile(fileName));
            Console.WriteLine("load: {0}", file.LoadSetupFile(fileName, new RecProperties()));
            List<RecStructData> rows = new List<RecStructData>();
            Console.WriteLine("csv: {0}, {1} rows", file.LoadSetupFileCsv(fileName, ref rows, model), rows.Count);
            foreach (RecStructData row in rows)
            {
                Console.WriteLine("{0},{1}", row.ItemName, row.Value);
            }
            return 0;
        }
    }
}
