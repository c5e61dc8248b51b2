using System;
using System.IO;
using QuabeVex.COBOL.Runtime.Common;
using QuabeVex.COBOL.Runtime.Platform.Common;

// The runtime's Win32 platform, created as the runtime creates it, looks up a device name, reads a
// command's output through a pipe, and reports on the drive of a path (the first argument, or /).
static class PlatformExample
{
    static void Main(string[] args)
    {
        PlatformCommon platform = RuntimePlatform.Platform;
        DeviceMap device = DeviceMap.FindDevice(platform, ":CO");
        Console.WriteLine(":CO is " + device.prop + ", used as " + device.devid);
        using (var pipe = new PipeStream("<uname -sr", FileMode.Open, FileAccess.Read, FileShare.None))
        {
            byte[] output = new byte[256];
            Console.Write("uname: " + CodePage.GetCurrent().GetString(output, 0, pipe.Read(output, 0, output.Length)));
        }
        ILogicalDrive drive = platform.GetDriveInfo(args.Length > 0 ? args[0] : "/");
        Console.WriteLine("drive: " + drive.Status + ", " + drive.BytesAvailable + " of " + drive.BytesOnDisk
            + " bytes free, remote " + drive.IsRemote + ", writable " + drive.CanWrite);
    }
}
