using Console = System.Console;
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.ServiceProcess;

using QuabeVex.COBOL.Runtime.Common;
using QuabeVex.COBOL.Runtime.Platform.Common;
using QuabeVex.COBOL.Runtime.Printing;

namespace QuabeVex.COBOL.Runtime.Win32
{
    [CLSCompliant(false)]
    public class PlatformRunUnitData : PlatformRunUnitBaseData
    {
        public NativeProcedurePointerStore HandleStore;
        public Program.Reference[] AcuExternalDataStore;
        public PlatformRunUnitData(long runUnitId)
            : base(runUnitId)
        {
            this.RunUnitId = runUnitId;
            this.HandleStore = new NativeProcedurePointerStore();
            this.AcuExternalDataStore = null; 
        }

        internal override Program.Reference[] AcuExternalData
        {
            get => AcuExternalDataStore;
            set => AcuExternalDataStore = value;
        }
    }

    [CLSCompliant(false)]
    public class PlatformAbstraction : PlatformCommon
    {
        bool acufh_loaded;
        private bool useNativeSearchMethod = true;

        /// <summary>
        /// cobcancel is a cached native method info.
        /// It is compared against null because it cannot be a cached
        /// INativeProcedurePointer as this object may be called across
        /// different threads.
        /// </summary>
        private MethodInfo nativeCobCancel = null;

        static PlatformAbstraction()
        {
            // -10, -11 and -12 are the standard input, output and error handle ids passed to
            // GetStdHandle.
            int stdinHandle = SafeNativeMethods.GetStdHandle(-10);
            int stdoutHandle = SafeNativeMethods.GetStdHandle(SafeNativeMethods.STD_OUTPUT_HANDLE);
            int stderrHandle = SafeNativeMethods.GetStdHandle(-12);
            SafeNativeMethods.FileType stdoutType = (SafeNativeMethods.FileType)SafeNativeMethods.GetFileType(stdoutHandle);
            SafeNativeMethods.FileType stderrType = (SafeNativeMethods.FileType)SafeNativeMethods.GetFileType(stderrHandle);
            SafeNativeMethods.FileType stdinType = (SafeNativeMethods.FileType)SafeNativeMethods.GetFileType(stdinHandle);

            // console devices map to a pipe or a file when redirected
            DeviceId stdoutId = GetStandardDeviceId(stdoutType, DeviceId.StdOut);
            DeviceId stderrId = GetStandardDeviceId(stderrType, DeviceId.StdErr);
            DeviceId stdinId = GetStandardDeviceId(stdinType, DeviceId.StdIn);

            DeviceMap.Add(new DeviceMap("stdin", DeviceType.consoleDevice, "stdin", true, stdinId));
            DeviceMap.Add(new DeviceMap(":CI", DeviceType.consoleDevice, "stdin", true, stdinId));
            DeviceMap.Add(new DeviceMap("stdout", DeviceType.consoleDevice, "stdout", true, stdoutId));
            DeviceMap.Add(new DeviceMap(":CO", DeviceType.consoleDevice, "stdout", true, stdoutId));
            DeviceMap.Add(new DeviceMap("stderr", DeviceType.consoleDevice, "stderr", true, stderrId));
            DeviceMap.Add(new DeviceMap(":CE", DeviceType.consoleDevice, "stderr", true, stderrId));
            DeviceMap.Add(new DeviceMap("ERR", DeviceType.consoleDevice, "stderr", true, stderrId));
            // Serial ports are mapped as a stream device; SetSerialPortCheck defers the port check
            // until the device is used.
            DeviceMap.Add(new DeviceMap("COM", typeof(SerialPortStream), false, DeviceId.Stream, true).SetSerialPortCheck());

            // The container check may throw on hosts without container support; isDocker then
            // keeps its default of false.
            try
            {
                isDocker = CheckDockerStatus();
            }
            catch (Exception)
            {//pass for non-container OSes
            }
        }

        private static DeviceId GetStandardDeviceId(SafeNativeMethods.FileType fileType, DeviceId consoleId)
        {
            switch (fileType)
            {
                // A redirected console, such as a pipe or a "> file" redirect, is treated as a
                // stream or file device so it is not driven as a console.
                case SafeNativeMethods.FileType.FILE_TYPE_PIPE:
                    return DeviceId.Stream;
                case SafeNativeMethods.FileType.FILE_TYPE_DISK:
                    return DeviceId.File;
                default:
                    return consoleId;
            }
        }

        public override Assembly LoadFromGAC(Runtime.Common.RunUnit runUnit, string assembly)
        {
            return AssemblyManager.LoadFromGAC(runUnit, assembly);
        }

        public override IntPtr LoadNativeLibrary(string nativeLibrary)
        {
            if (InquirePermission.CanUseUnmanagedCode(null))
            {
                // The search path is tried first, and the product bin folder is tried only when
                // that load fails.
                var modulePtr = UnsafeNativeMethods.LoadLibrary(nativeLibrary);
                if (modulePtr == IntPtr.Zero)
                {
                    return UnsafeNativeMethods.LoadLibrary(
                    Path.Combine(NativeDll.GetProductBaseBin() ?? "", nativeLibrary));
                }
                return modulePtr;
            }
            else
            {
                // Without unmanaged-code permission no load is attempted, and callers see the same
                // zero handle as for a failed load.
                return IntPtr.Zero;
            }
        }

        public override uint GetOSInfoCapabilitiesSubPlatformMask()
        {
            if (!isDocker)
            {
                // The mask is 0 on a normal host; 128 is the sub-platform bit reported when
                // running in a container.
                return 0;
            }
            else
            {
                return 128u;
            }
        }

        public override string[] GetNativeExports(string nativeLibrary)
        {
            return CheckerSupp.GetExports(nativeLibrary);
        }

        public override IntPtr GetHInstance()
        {
            if (InquirePermission.CanUseUnmanagedCode(null))
            {
                return NativeMethods.GetModuleHandle(null);
            }
            else
            {
                return IntPtr.Zero;
            }
        }

        public override int MessageBox(IntPtr hWnd, string text, string caption, int type)
        {
            if (InquirePermission.CanDoWindowUI())
            {
                return UnsafeNativeMethods.MessageBox(hWnd, text, caption, (uint)type);
            }
            else
            {
                return -1;
            }
        }

        public override PlatformRunUnitDataAbstraction StartRunUnit(long RunUnitId)
        {
            return new PlatformRunUnitData(RunUnitId);
        }

        /// <summary>
        /// Throws if runUnitData is not a PlatformRunUnitData, because the result of "as" is used
        /// without a null check.
        /// </summary>
        public override object EndRunUnit(PlatformRunUnitDataAbstraction runUnitData, long ruID)
        {
            (runUnitData as PlatformRunUnitData).HandleStore.Store.Clear();
            return null;
        }

        /// <summary>
        /// Returns null both for a missing section and when reading the configuration fails, so
        /// callers cannot tell the two apart.
        /// </summary>
        public override NameValueCollection GetConfigurationSection(string section)
        {
            try
            {
                return ConfigurationManager.GetSection(section) as NameValueCollection;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (SecurityException)
            {
                return null;
            }
            catch (ConfigurationException)
            {
                return null;
            }
        }

        public override string[] GetTracingConfiguration()
        {
            // Settings from the environment take precedence; the configuration file is read only
            // when they give nothing.
            string[] configuration = GetTracingConfigurationEnv();
            if (configuration == null)
            {
                try
                {
                    // Only this section name is read; the section must be declared with
                    // CdataSectionHandler as its type or the cast throws.
                    CdataSectionHandler tracingConfig = (CdataSectionHandler)ConfigurationManager.GetSection("QuabeVex.COBOL.Tracing/mftrace_config");
                    if (tracingConfig != null)
                    {
                        configuration = tracingConfig.GetLines();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    if (e.InnerException != null)
                    {
                        Console.WriteLine(e.InnerException.Message);
                    }
                    // Ignore because it doesn't make sense to try to load the config file twice
                    // if we couldn't do it the first time. If it's a permission problem then
                    // we don't want to try again and cause more exceptions. Just don't read the
                    // configuration section.
                }
            }
            return configuration;
        }

        public override bool SetEnvironmentVariable(string variable, string value)
        {
            bool result = false;
            try
            {
                Environment.SetEnvironmentVariable(variable, value);
                // The managed process environment is set first, then the native runtime's copy in
                // "name=value" form; only the native result is returned.
                result = NativeRuntime.SetEnvironmentVariable(variable + "=" + value);
            }
            catch (System.Security.SecurityException)
            {
            }
            return result;
        }

        public override INativeProcedurePointer GetNativeProcedurePointer(PlatformRunUnitDataAbstraction runUnitData, string program)
        {
            PlatformRunUnitData local = runUnitData as PlatformRunUnitData;
            return NativeProcedurePointer.GetNativeProcedurePointer(local == null ? null : local.HandleStore, program);
        }

        public override System.IntPtr RegisterUnmanagedLibrary(PlatformRunUnitDataAbstraction runUnitData, string dllName)
        {
            PlatformRunUnitData local = runUnitData as PlatformRunUnitData;
            return NativeProcedurePointerStore.RegisterUnmanagedLibrary(local == null ? null : local.HandleStore, dllName);
        }

        public override void RegisterUnmanagedLibraryGlobal(string entryPoint, string dllName)
        {
            NativeProcedurePointerStore.RegisterUnmanagedLibrary_Global(entryPoint, dllName);
        }

        /// <summary>
        /// The lock makes sure only one thread fills the nativeCobCancel cache.
        /// </summary>
        public override void NativeCancel(PlatformRunUnitDataAbstraction runUnitData, string programName)
        {
            lock (syncObject)
            {
                // The cancel is sent only to programs that resolve to a native procedure pointer.
                if (GetNativeProcedurePointer(runUnitData, programName) != null)
                {
                    if (nativeCobCancel == null)
                    {
                        RegisterUnmanagedLibraryGlobal("cobcancel", "cblrtsm.dll");
                        INativeProcedurePointer cobCancel = RuntimePlatform.GetNativeProcedurePointer(runUnitData, "cobcancel");
                        if (cobCancel != null)
                        {
                            // The method info is fetched with a single string argument to match
                            // the program name passed at Invoke.
                            nativeCobCancel = cobCancel.GetMethodInfo(default(CobolCallConvention), new object[] { "" });
                        }
                    }
                    if (nativeCobCancel != null)
                    {
                        nativeCobCancel.Invoke(null, new object[] { programName });
                    }
                }
            }
        }

        /// <summary>
        /// Returns a logical drive based on a file name
        /// </summary>
        /// <param name="drive">file name</param>
        /// <returns>drive info</returns>
        public override ILogicalDrive GetDriveInfo(String drive)
        {
            return new LogicalDrive(drive);
        }

        /// <summary>
        /// Calls DiskInfo.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public override bool IsDrive64Enabled(String path)
        {
            return DiskInfo.Is64Enabled(path);
        }

        /// <summary>
        ///  This sets up a lock around a listed object which you nominate. Uses the Monitor class.
        /// </summary>
        /// <param name="obj"></param>
        public override void MonitorEnter(object obj)
        {
            Monitor.Enter(obj);
        }

        /// <summary>
        ///  This sets up a lock around a listed object which you nominate. Uses the Monitor class.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="taken"></param>
        public override void MonitorEnter(object obj, ref bool taken)
        {
            Monitor.Enter(obj, ref taken);
        }

        /// <summary>
        /// This releases a lock around a listed object which you nominate. Uses the Monitor class.
        /// </summary>
        /// <param name="obj"></param>
        public override void MonitorExit(object obj)
        {
            Monitor.Exit(obj);
        }

        /// <summary>
        /// Return a boolean to indicate whether the DISPLAY UPON CONSOLE output has been redirected.
        /// This method calls the native method GetFileType which will return FILE_TYPE_PIPE if the
        /// output has been redirected.
        /// </summary>
        public override bool IsConsoleOutputRedirected()
        {
            // Reading the handle type on each call reflects redirection of the current process at
            // that moment.
            SafeNativeMethods.FileType fileType = (SafeNativeMethods.FileType)SafeNativeMethods.GetFileType(SafeNativeMethods.GetStdHandle(SafeNativeMethods.STD_OUTPUT_HANDLE));
            if (fileType == SafeNativeMethods.FileType.FILE_TYPE_PIPE || fileType == SafeNativeMethods.FileType.FILE_TYPE_DISK /* cobcmd %%FS% > output.txt*/)
                return true;
            else
                return false;
        }

        public override void Acufh(byte[] opBytes, int opIdx, byte[] fcdBytes, int fcdIdx)
        {
            NativeACUFH.Acufh(opBytes, opIdx, fcdBytes, fcdIdx);
            // Recording the load here lets AcuSyncExternalData skip the PreLoad call.
            acufh_loaded = true;
        }

        [CLSCompliant(false)]
        public override void AcuSyncExternalData(
            PlatformRunUnitDataAbstraction runUnitData,
            string dataName,
            Program.Reference dataItem)
        {
            // PreLoad is retried on every call until it succeeds, since a failure leaves
            // acufh_loaded false.
            if (!acufh_loaded)
            {
                acufh_loaded = NativeACUFH.PreLoad();
            }
            if (acufh_loaded)
            {
                NativeACUFH.AcuSyncExternalData(runUnitData, dataName, dataItem);
            }
        }

        [CLSCompliant(false)]
        public override void NativeFH(byte[] opBytes, int opIdx, byte[] fcdBytes, int fcdIdx)
        {
            NativeEXTFH.Extfh(opBytes, opIdx, fcdBytes, fcdIdx);
        }

        [CLSCompliant(false)]
        public override void NativeSM(byte[] opBytes, int opIdx, byte[] fcdBytes, int fcdIdx)
        {
            NativeEXTFH.Extsm(opBytes, opIdx, fcdBytes, fcdIdx);
        }

        [CLSCompliant(false)]
        public override int NativeRB(byte[] cmdBytes, int cmdIdx, byte[] statusBytes, int statusIdx)
        {
            return NativeEXTFH.Callrb(cmdBytes, cmdIdx, statusBytes, statusIdx);
        }

        #region run-unit configuration/environment

        /// <summary>
        /// This routine will get the path to an executable or a die from the 
        /// OS environment variables.
        /// </summary>
        /// <param name = "filename" > name of EXE or DLL we intend to search for.</param>
        public override string SearchPath(string filename)
        {
            if (useNativeSearchMethod)
            {
                // 260 characters matches the classic Windows MAX_PATH buffer; longer paths are not
                // returned.
                StringBuilder sb = new StringBuilder(260);
                try
                {
                    IntPtr ptr = new System.IntPtr();
                    // A zero return means not found or error, and both map to null.
                    if (UnsafeNativeMethods.SearchPath(null, filename, null, sb.Capacity, sb, out ptr) != 0)
                        return sb.ToString();
                    else
                        return null;
                }
                catch (SecurityException)
                {
                    // After one SecurityException the native search is never tried again for this
                    // instance, and later calls return null.
                    useNativeSearchMethod = false;
                }
            }

            return null;
        } // method: SearchPath

        #endregion


        #region Backword compatibility support for CBLRTS
        public override bool HaveUnrestrictedEnvironment()
        {
            try
            {
                new EnvironmentPermission(PermissionState.Unrestricted).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        public override bool HaveUnrestrictedUI()
        {
            try
            {
                new UIPermission(PermissionState.Unrestricted).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        public override bool CanInvokePrivateMethods()
        {
            try
            {
                new ReflectionPermission(ReflectionPermissionFlag.MemberAccess).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        public override bool CanUseReflectionEmit()
        {
            try
            {
                new ReflectionPermission(ReflectionPermissionFlag.ReflectionEmit).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        public override bool CanSkipVerification()
        {
            try
            {
                new SecurityPermission(SecurityPermissionFlag.SkipVerification).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        public override bool CanControlThread()
        {
            try
            {
                new SecurityPermission(SecurityPermissionFlag.ControlThread).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        public override bool CanUseUnmanagedCode()
        {
            try
            {
                new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This check demands the same UnmanagedCode permission as CanUseUnmanagedCode.
        /// </summary>
        public override bool CanUseEnvironmentExit()
        {
            try
            {
                new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        public override bool CanDoWindowUI()
        {
            try
            {
                new UIPermission(UIPermissionWindow.AllWindows).Demand();
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            return true;
        }

        public override Program.DynamicMethodDelegate CreateDynamicMethod(MethodInfo method)
        {
            return DynamicMethodDelegateFactory.Create(method);
        }
        #endregion

        public override bool CanDoPrinting() { 
            return true;
        }

        public override UInt64 GetTickCount64()
        {
            return SafeNativeMethods.GetTickCount64();
        }

        /// <summary>
        /// Need to determine whether this is an old-style com port
        /// This isn't done when a device is looked up because it
        /// involves finding out whether the device is connected or not
        /// and this may not exist when the program is compiled 
        /// </summary>
        /// <returns>true if this is a COM port</returns>
        public override bool IsSerialPortDeviceHandler(Type class4name)
        {
            return class4name == typeof(SerialPortStream);
        }

        public override bool IsComPort(String deviceName)
        {
            return SerialPortStream.IsComPort(deviceName);
        }
        
        /// <summary>
        /// Open the named printer using either the redirected printer infrastructure or by using
        /// the native printer device handling.
        /// </summary>
        /// <param name="foundDevice">properties of the printer device from the device map</param>
        /// <param name="filename">name passed to DISPLAY or READ statement</param>
        /// <param name="mode">file mode - create, create, open, open, append etc.</param>
        /// <param name="access">read, write or readwrite</param>
        /// <param name="share">share mode - not used</param>
        /// <param name="autoFlush">whether output is flushed after a write operation is completed</param>
        /// <returns>open stream or null if redirected printing cannot be opened</returns>
        public override StreamInfo OpenPrinterDevice(DeviceMap foundDevice, String filename, FileMode mode, FileAccess access, FileShare share, bool autoFlush)
        {
            StreamInfo streamInfo = new StreamInfo();
            // see if print redirection is set or required
            RunUnit ru = RunUnit.GetCurrentRunUnit();
            // Either the global tuneable or the run-unit setting turns on redirected printing.
            if (RuntimePlatformTuneables.Printer_Redirection || ru.PrinterRedirection)
            {
                // print redirection is switched on so get an instance of the print API
                IPcPrinterGlobal pcPrinter = PrinterAPILoader.GetPCPrinterInterface();
                // open an output stream
                if (pcPrinter == null)
                {
                    // A redirection API that cannot be loaded yields a StreamInfo with no stream
                    // instead of falling back to the native printer.
                    return streamInfo;
                }
                if (RuntimePlatformTuneables.Printer_Raw_Redirection)
                {
                    // backwards compatible output as raw ESC data
                    streamInfo.stream = pcPrinter.OpenRawStream((int)ru.UserPrinterRedirProc, filename, mode, access, share);
                }
                else
                {
                    // output as PDF or image data
                    streamInfo.stream = pcPrinter.OpenStream((int)ru.UserPrinterRedirProc, filename, mode, access, share);
                }
            }
            else
            {
                // print redirection is off so find name of matching native print device
                streamInfo.stream = GetNativeDeviceStream((string)foundDevice.prop, access, share, mode, false, true, false, false);
            }
            return streamInfo;
        }

        /// <summary>
        /// Open the specified native device handler, stripping off the :ND: prefix to get
        /// the name of the target device.
        /// </summary>
        /// <param name="foundDevice">properties of the native device</param>
        /// <param name="filename">name of the native device (always with :ND: prefix)</param>
        /// <param name="mode">file mode - create, create, open, open, append etc.</param>
        /// <param name="access">read, write or readwrite</param>
        /// <param name="share">share mode - not used</param>
        /// <param name="autoFlush">whether output is flushed after a write operation is completed</param>
        /// <returns>open stream</returns>
        public override StreamInfo OpenNativeDevice(DeviceMap foundDevice, String filename, FileMode mode, FileAccess access, FileShare share, bool autoFlush)
        {
            StreamInfo streamInfo = new StreamInfo();
            // open the native device, which will be a subclass of Stream, osing the access controls
            // passed in by the open statement handler or by the accept/display device handler and
            // set the operation flags to the values specified in the subclass of the call descriptor
            streamInfo.stream = GetNativeDeviceStream(filename, access, share, mode, true, true, true, true);
            return streamInfo;
        }
        /// <summary>
        /// Create an open stream for the named device
        /// The named device is of the form :ND:KEYxx which is a device which
        /// has properly been defined in the DeviceMap and the required configuration
        /// has been set either in the DeviceMap or in a separate configuration file 
        /// </summary>
        /// <param name="filename">name of the native device in the form :ND:KEYxx</param>
        /// <param name="access">file access required - fileaccess.read/fileaccess.write or both</param>
        /// <param name="share">should the file be shared - not used</param>
        /// <param name="mode">mode of opening file - create, create, open, open, append etc</param>
        /// <param name="canRead">can data be read with this file</param>
        /// <param name="canWrite">can data be written to this file</param>
        /// <param name="canSeek">can a data position in the file be sought (i.e. can it go more than 1 character per operation</param>
        /// <param name="canFlush">can an operation be done to force data to be written to storage</param>
        /// <returns>stream for use by file handler/accept/display device handler</returns>
        private System.IO.Stream GetNativeDeviceStream(String filename, FileAccess access, FileShare share, FileMode mode, bool canRead, bool canWrite, bool canSeek, bool canFlush)
        {
            return NativeDeviceHandler.OpenNativeDevice(filename, access, share, mode, canRead, canWrite, canSeek, canFlush);
        }

        private static bool CheckDockerStatus()
        {
            return WindowsContainerExecutionAgent.IsRunning();
        }

        /// <summary>
        /// Set once in the static constructor and left false if the container check throws.
        /// </summary>
        private static readonly bool isDocker;

        #region data members
        // This is the syncObject we use to protect multi-threaded access
        // to the Run-Unit.

        private static readonly object syncObject = new object();
        #endregion
    }
}
