using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using QuabeVex.COBOL.FileHandler;
using QuabeVex.COBOL.Program;
using QuabeVex.COBOL.Runtime.Common;
using QuabeVex.COBOL.Runtime.Platform.Common;
using QuabeVex.COBOL.Runtime.Win32;
using Xunit;

namespace CobolTools.Tests
{
    // The runtime's Win32 platform, as the runtime creates it, on the Windows API stand-in
    // (stubs/win32) that the test build makes and maps in with the runtime's dllmap config.
    public class RuntimePlatformTests
    {
        /// <summary>
        /// One platform instance is shared by every test, so run units and environment changes made
        /// in one test remain visible to the others.
        /// </summary>
        static readonly PlatformCommon Platform = RuntimePlatform.Platform;

        /// <summary>
        /// The GUID gives each call its own temp file; name is only the suffix.
        /// </summary>
        static string Temp(string name) => Path.Combine(Path.GetTempPath(), "qvrt-" + Guid.NewGuid().ToString("N") + name);

        [Fact]
        public void DeviceMapFindsTheConsoleDevicesThatThePlatformRegisters()
        {
            Assert.Equal("stdin", DeviceMap.FindDevice(Platform, "stdin").prop);
            Assert.Equal("stdin", DeviceMap.FindDevice(Platform, ":CI").prop);
            Assert.Equal("stdout", DeviceMap.FindDevice(Platform, ":CO").prop);
            Assert.Equal("stderr", DeviceMap.FindDevice(Platform, ":CE").prop);
            Assert.Equal("stderr", DeviceMap.FindDevice(Platform, "ERR").prop);
            Assert.Equal(DeviceMap.FindDevice(Platform, "stdout").devid, DeviceMap.FindDevice(Platform, ":CO").devid);
            Assert.True(DeviceMap.IsValidDevice(Platform, "stderr"));
        }

        [Fact]
        public void DeviceNamesMatchWithoutCaseATrailingColonOrAShortFolder()
        {
            Assert.Equal("stdout", DeviceMap.FindDevice(Platform, "StdOut").prop);
            Assert.Equal("stdout", DeviceMap.FindDevice(Platform, ":co:").prop);
            Assert.Equal("stderr", DeviceMap.FindDevice(Platform, "d/ERR").prop);
            // Longer names match prefix entries only, and the COM prefix only a real serial port.
            Assert.Null(DeviceMap.FindDevice(Platform, "dir/stdout"));
            Assert.Null(DeviceMap.FindDevice(Platform, "COM9:9600"));
            Assert.Null(DeviceMap.FindDevice(Platform, "report.txt"));
            Assert.True(Platform.IsSerialPortDeviceHandler(typeof(SerialPortStream)));
            Assert.False(Platform.IsComPort("COM9"));
        }

        [Fact]
        public void PipeReadsACommandsOutputWritesItsInputOrBoth()
        {
            byte[] buffer = new byte[64];
            using (var pipe = new PipeStream("<echo hello", FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.True(pipe.CanRead && !pipe.CanWrite);
                Assert.Equal("hello\n", Encoding.ASCII.GetString(buffer, 0, pipe.Read(buffer, 0, buffer.Length)));
            }
            string file = Temp(".txt");
            // status=none keeps dd from printing its transfer summary; the file is read only after
            // Dispose, once the command has finished writing.
            using (var pipe = new PipeStream(">dd of=" + file + " status=none", FileMode.Open, FileAccess.Write, FileShare.None))
            {
                pipe.Write(Encoding.ASCII.GetBytes("written"), 0, 7);
            }
            Assert.Equal("written", File.ReadAllText(file));
            File.Delete(file);
            using (var pipe = new PipeStream("| cat", FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                pipe.Write(Encoding.ASCII.GetBytes("ping\n"), 0, 5);
                // Flush before Read so the bytes reach cat; otherwise Read could wait for an echo
                // of input that was never sent.
                pipe.Flush();
                Assert.Equal(5, pipe.Read(buffer, 0, 5));
                Assert.Equal("ping\n", Encoding.ASCII.GetString(buffer, 0, 5));
            }
            // Under a multi-byte code page, as where no codepage is configured, each byte of a character is read.
            var current = typeof(CodePage).GetField("current", BindingFlags.NonPublic | BindingFlags.Static);
            var configured = current.GetValue(null);
            current.SetValue(null, Encoding.UTF8);
            try
            {
                // In UTF-8, "café\n" is 6 bytes (é takes 2), and one Read must return all of them
                // for the string to match.
                using (var pipe = new PipeStream("<echo café", FileMode.Open, FileAccess.Read, FileShare.None))
                    Assert.Equal("café\n", Encoding.UTF8.GetString(buffer, 0, pipe.Read(buffer, 0, buffer.Length)));
            }
            finally
            {
                current.SetValue(null, configured);
            }
        }

        [Fact]
        public void PipeRefusesTheWrongDirectionAndUnknownPrefixes()
        {
            Assert.Throws<FileNotFoundException>(() => new PipeStream("<echo", FileMode.Open, FileAccess.Write, FileShare.None));
            Assert.Throws<FileNotFoundException>(() => new PipeStream(">cat", FileMode.Open, FileAccess.Read, FileShare.None));
            Assert.Throws<FileNotFoundException>(() => new PipeStream("!cat", FileMode.Open, FileAccess.Read, FileShare.None));
        }

        [Fact]
        public void ConfigurationSectionsAndTuneablesComeFromTheAppConfiguration()
        {
            NameValueCollection comtty = Platform.GetConfigurationSection("QuabeVex.COBOL.Runtime/comtty");
            Assert.Equal("200", comtty["READTIMEOUT"]);
            Assert.Equal("200", RuntimePlatform.GetConfigurationSection(ConfigSectionId.ComTTYOptionId)["READTIMEOUT"]);
            Assert.Null(Platform.GetConfigurationSection("QuabeVex.COBOL.Runtime/none"));
            Assert.True(RuntimePlatformTuneables.Printer_Redirection);
            Assert.False(RuntimePlatformTuneables.Printer_Raw_Redirection);
            Assert.Equal(28591, CodePage.GetCurrent().CodePage);
        }

        [Fact]
        public void TracingConfigurationIsReadFromTheEnvironmentFirstThenTheCdataSection()
        {
            Assert.Equal(new[] { "", "level=2", "file=trace.log", "" }, Platform.GetTracingConfiguration());
            string file = Temp(".cfg");
            File.WriteAllLines(file, new[] { "level=5" });
            Environment.SetEnvironmentVariable(PlatformCommon.TracingConfigurationVariable, file);
            try
            {
                Assert.Equal(new[] { "level=5" }, Platform.GetTracingConfiguration());
            }
            finally
            {
                // Setting the value to null removes the variable from the process.
                Environment.SetEnvironmentVariable(PlatformCommon.TracingConfigurationVariable, null);
                File.Delete(file);
            }
        }

        [Fact]
        public void SetEnvironmentVariableSetsTheProcessEnvironment()
        {
            // The variable stays set for the remainder of the test process.
            Assert.True(Platform.SetEnvironmentVariable("QVRT_TEST", "on"));
            Assert.Equal("on", Environment.GetEnvironmentVariable("QVRT_TEST"));
        }

        [Fact]
        public void NativeLibrariesLoadAndGiveTheirEntryPointsAndFileName()
        {
            Assert.NotEqual(IntPtr.Zero, Platform.LoadNativeLibrary("libc.so.6"));
            Assert.Equal(IntPtr.Zero, Platform.LoadNativeLibrary("nosuchlibrary.dll"));
            Assert.NotEqual(IntPtr.Zero, Platform.GetHInstance());
            using (var libc = new NativeDll("libc.so.6"))
            {
                Assert.True(libc.IsLoaded);
                Assert.NotEqual(IntPtr.Zero, libc.GetProcAddress("strlen"));
                Assert.Equal(IntPtr.Zero, libc.GetProcAddress("no_such_entry"));
                Assert.True(File.Exists(libc.GetModuleFilename()));
                Assert.Equal(libc.GetModuleFilename(), NativeDll.CheckLoadedModuleFilename("libc.so.6"));
            }
            Assert.False(new NativeDll("nosuchlibrary").IsLoaded);
        }

        [Fact]
        public void SearchPathFindsAProgramOnThePath()
        {
            string sh = Platform.SearchPath("sh");
            Assert.True(File.Exists(sh) && Path.IsPathRooted(sh) && sh.EndsWith("/sh"));
            Assert.Null(Platform.SearchPath("no-such-program"));
        }

        [Fact]
        public void NativeProcedurePointersCallEntryPointsOfTheRunUnitsLibraries()
        {
            PlatformRunUnitDataAbstraction runUnit = Platform.StartRunUnit(11);
            Assert.NotEqual(IntPtr.Zero, Platform.RegisterUnmanagedLibrary(runUnit, "libc.so.6"));
            Assert.Equal(IntPtr.Zero, Platform.RegisterUnmanagedLibrary(runUnit, "nosuchlibrary.dll"));
            INativeProcedurePointer strlen = Platform.GetNativeProcedurePointer(runUnit, "strlen");
            // strlen of "abcd" returns 4.
            Assert.Equal(4, strlen.GetMethodInfo(default(CobolCallConvention), new object[] { "" }).Invoke(null, new object[] { "abcd" }));
            Assert.Null(Platform.GetNativeProcedurePointer(runUnit, "no_such_entry"));
            // Libraries are registered per run unit, so a fresh run unit with none registered
            // finds no strlen.
            Assert.Null(Platform.GetNativeProcedurePointer(Platform.StartRunUnit(12), "strlen"));
        }

        [Fact]
        public void NativeCancelCallsTheRuntimesCancelOnlyForNativePrograms()
        {
            PlatformRunUnitDataAbstraction runUnit = Platform.StartRunUnit(13);
            Platform.RegisterUnmanagedLibrary(runUnit, "libc.so.6");
            Platform.NativeCancel(runUnit, "no_such_program");
            // Cancelling a name not found in the run unit's libraries leaves the native runtime
            // unloaded; only a found entry, as strlen, causes it to load.
            Assert.Equal(IntPtr.Zero, NativeMethods.GetModuleHandle("cblrtsm.dll"));
            // The cancel entry point is registered globally in the native runtime, loaded for it.
            Platform.NativeCancel(runUnit, "strlen");
            Assert.NotEqual(IntPtr.Zero, NativeMethods.GetModuleHandle("cblrtsm.dll"));
        }

        [Fact]
        public void DriveInfoGivesTheSpaceOfTheDriveAndItsKind()
        {
            ILogicalDrive drive = Platform.GetDriveInfo("/");
            Assert.Equal(FileSystemInfoStatus.OK, drive.Status);
            Assert.Equal(new DriveInfo("/").TotalSize, drive.BytesOnDisk);
            // The available bytes must be at least 1 and no more than the free bytes on the disk.
            Assert.InRange(drive.BytesAvailable, 1, drive.FreeBytesOnDisk);
            Assert.False(drive.IsRemote);
            Assert.True(drive.CanWrite);
            Assert.Equal(FileSystemInfoStatus.NotFound, Platform.GetDriveInfo("/no/such/folder").Status);
            // 64-bit access is for Windows NT only; under Mono the platform is Unix.
            Assert.False(Platform.IsDrive64Enabled("/"));
        }

        [Fact]
        public void RunUnitDataKeepsTheAcuExternalDataAndEndRunUnitDropsItsLibraries()
        {
            var runUnit = (PlatformRunUnitData)Platform.StartRunUnit(21);
            var item = new Reference(new byte[8], 2, 4);
            Platform.AcuSyncExternalData(runUnit, "SHARED-ITEM", item);
            Assert.Equal(new[] { item }, runUnit.AcuExternalData);

            Platform.RegisterUnmanagedLibrary(runUnit, "libc.so.6");
            Assert.NotNull(Platform.GetNativeProcedurePointer(runUnit, "strlen"));
            Assert.Null(Platform.EndRunUnit(runUnit, 21));
            Assert.Null(Platform.GetNativeProcedurePointer(runUnit, "strlen"));
            // A plain PlatformRunUnitBaseData, not a PlatformRunUnitData, makes EndRunUnit throw.
            Assert.Throws<NullReferenceException>(() => Platform.EndRunUnit(new PlatformRunUnitBaseData(23), 23));
        }

        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int pipe(int[] fds);
        [DllImport("libc", CharSet = CharSet.Ansi)] static extern int open(string path, int flags, int mode);

        /// <summary>
        /// Points stdout (fd 1) at fd only for the check, keeping a dup of the real stdout to
        /// restore; fd is always closed here, so callers must not use it afterwards.
        /// </summary>
        static bool RedirectedTo(int fd)
        {
            // The dup must come before dup2, or the original stdout would be lost with nothing to
            // restore.
            int saved = dup(1);
            dup2(fd, 1);
            try
            {
                return Platform.IsConsoleOutputRedirected();
            }
            finally
            {
                // Restore before closing saved; closing saved first would leave fd 1 on the test's
                // descriptor for the rest of the run.
                dup2(saved, 1);
                close(saved);
                close(fd);
            }
        }

        [Fact]
        public void ConsoleOutputCountsAsRedirectedToAPipeOrAFileButNotACharacterDevice()
        {
            var fds = new int[2];
            pipe(fds);
            Assert.True(RedirectedTo(fds[1]));
            // RedirectedTo closed only the write end, so the read end is closed here.
            close(fds[0]);
            string file = Temp(".out");
            Assert.True(RedirectedTo(open(file, 0x41, 420))); // O_WRONLY | O_CREAT
            File.Delete(file);
            // /dev/null is a character device, so output sent there does not count as redirected.
            Assert.False(RedirectedTo(open("/dev/null", 1, 0)));
        }

        [Fact]
        public void TickCountIsTheTimeSinceBoot()
        {
            ulong first = Platform.GetTickCount64();
            // The first field of /proc/uptime is seconds since boot; multiplying by 1000 gives
            // milliseconds, and a 2000 ms margin allows for the gap between the two reads.
            double uptime = double.Parse(File.ReadAllText("/proc/uptime").Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture) * 1000;
            Assert.InRange((double)first, uptime - 2000, uptime + 2000);
            Thread.Sleep(50);
            // The 50 ms floor comes from the sleep; the 5000 ms ceiling tolerates a slow
            // scheduler.
            Assert.InRange(Platform.GetTickCount64() - first, 50UL, 5000UL);
        }

        [Fact]
        public void MessageBoxAnswersTheDefaultButton()
        {
            Assert.Equal(6, Platform.MessageBox(IntPtr.Zero, "text", "caption", 4)); // MB_YESNO: IDYES
        }

        [Fact]
        public void PermissionChecksPassUnderFullTrust()
        {
            Assert.True(Platform.HaveUnrestrictedEnvironment() && Platform.HaveUnrestrictedUI());
            Assert.True(Platform.CanInvokePrivateMethods() && Platform.CanUseReflectionEmit() && Platform.CanSkipVerification());
            Assert.True(Platform.CanControlThread() && Platform.CanUseUnmanagedCode() && Platform.CanUseEnvironmentExit());
            Assert.True(Platform.CanDoWindowUI() && Platform.CanDoPrinting());
        }

        struct Counter
        {
            public int Start;
            public int Add(int n) => Start + n;
        }

        static void Nothing() { }

        [Fact]
        public void DynamicMethodDelegatesCallStaticInstanceAndValueTypeMethods()
        {
            // The delegate takes the target first, then the arguments; static methods get a null
            // target.
            Assert.Equal(7, Platform.CreateDynamicMethod(typeof(Math).GetMethod("Max", new[] { typeof(int), typeof(int) }))(null, new object[] { 7, 3 }));
            Assert.Equal("bc", Platform.CreateDynamicMethod(typeof(string).GetMethod("Substring", new[] { typeof(int) }))("abc", new object[] { 1 }));
            // The boxed struct is the target: 2 + 3 = 5.
            Assert.Equal(5, Platform.CreateDynamicMethod(typeof(Counter).GetMethod("Add"))(new Counter { Start = 2 }, new object[] { 3 }));
            // A void method yields null.
            Assert.Null(Platform.CreateDynamicMethod(typeof(RuntimePlatformTests).GetMethod("Nothing", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))(null, new object[0]));
        }

        [Fact]
        public void SerialPortStreamOpensAPortWithTheConfiguredDefaults()
        {
            string[] ports = SerialPort.GetPortNames();
            Assert.Throws<FileNotFoundException>(() => new SerialPortStream("COM9:9600", FileMode.Open, FileAccess.ReadWrite, FileShare.None, 0));
            // With no serial port present, only the refusal of COM9 is checked.
            if (ports.Length == 0)
                return; // no serial port on this machine: the rest is followed through the code
            Assert.True(Platform.IsComPort(ports[0] + ":9600"));
            using (var port = new SerialPortStream(ports[0] + ":9600:8:N:1", FileMode.Open, FileAccess.ReadWrite, FileShare.None, 0))
            {
                // READTIMEOUT comes from the comtty section; a timeout reads as the end of the stream.
                Assert.Throws<EndOfStreamException>(() => port.Read(new byte[1], 0, 1));
            }
            Assert.Throws<ArgumentException>(() => new SerialPortStream(ports[0] + ":9600:8:X", FileMode.Open, FileAccess.ReadWrite, FileShare.None, 0));
            Assert.Throws<ArgumentException>(() => new SerialPortStream(ports[0] + " BAUD=9600 SPEED=1", FileMode.Open, FileAccess.ReadWrite, FileShare.None, 0));
            using (new SerialPortStream(ports[0] + " BAUD=19200 PARITY=EVEN STOPBITS=2 TIMEOUT=100", FileMode.Open, FileAccess.ReadWrite, FileShare.None, 0))
            {
                // a failed open closed the port again, so it opens here
            }
        }

        [Fact]
        public void CompiledCobolMovesAndComparesAlphanumericBytes()
        {
            byte[] item = Encoding.ASCII.GetBytes("xxxxxxxxxx");
            // Fills 5 bytes from offset 2: "ab" is padded with spaces to "ab   ", and "abcdefgh"
            // is cut to "abcde".
            Helper.MoveStringToAlpha(item, 2, 5, "ab", null);
            Assert.Equal("xxab   xxx", Encoding.ASCII.GetString(item));
            Helper.MoveStringToAlpha(item, 2, 5, "abcdefgh", null);
            Assert.Equal("xxabcdexxx", Encoding.ASCII.GetString(item));
            // 3 bytes from offset 3 of "xxabcdexxx" give "bcd".
            Assert.Equal("bcd", Helper.MoveAlphaToString(item, 3, 3, null));

            byte[] literal = Encoding.ASCII.GetBytes("-ab-");
            // The literal is bytes 1..2 of "-ab-", so "ab" repeated over 4 bytes is "abab": equal;
            // "abaa" is lower at its last byte, and "ac" is higher at its second.
            Assert.Equal(0, Alphanumeric.CompareAlphaToAllAlpha(Encoding.ASCII.GetBytes("abab"), 0, literal, 1, 4, 2));
            Assert.True(Alphanumeric.CompareAlphaToAllAlpha(Encoding.ASCII.GetBytes("abaa"), 0, literal, 1, 4, 2) < 0);
            Assert.True(Alphanumeric.CompareAlphaToAllAlpha(Encoding.ASCII.GetBytes("ac"), 0, literal, 1, 2, 2) > 0);

            // EXTFH hands the operation to the platform's file handler, which reports in the FCD.
            var handler = (MFFH)Control.Load(typeof(MFFH).TypeHandle, null);
            byte[] block = new byte[8];
            block[0] = 0xFA;
            block[1] = 0x80;
            handler.EXTFH(new Reference(block, 0, 2), new Reference(block, 2, 6));
            // The handler writes status "00" into the first two bytes of the second reference.
            Assert.Equal("00", Encoding.ASCII.GetString(block, 2, 2));
        }
    }
}
