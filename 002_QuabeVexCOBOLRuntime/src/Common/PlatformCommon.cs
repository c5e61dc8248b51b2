using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;

using QuabeVex.COBOL.ConfigurationManagement;
using QuabeVex.COBOL.Locking;
using QuabeVex.COBOL.Runtime.Platform.Common;

namespace QuabeVex.COBOL.Runtime.Common
{
    /// <summary>
    /// The services that the runtime asks of the operating system; Win32.PlatformAbstraction
    /// implements them, and RuntimePlatform holds the instance that the runtime uses.
    /// </summary>
    public abstract class PlatformCommon : IPlatformDevice, IMonitorLock
    {
        /// <summary>
        /// The environment variable that names a tracing configuration file.
        /// </summary>
        public const string TracingConfigurationVariable = "MFTRACE_CONFIG";

        public abstract Assembly LoadFromGAC(RunUnit runUnit, string assembly);
        public abstract IntPtr LoadNativeLibrary(string nativeLibrary);
        public abstract uint GetOSInfoCapabilitiesSubPlatformMask();
        public abstract string[] GetNativeExports(string nativeLibrary);
        public abstract IntPtr GetHInstance();
        public abstract int MessageBox(IntPtr hWnd, string text, string caption, int type);
        public abstract PlatformRunUnitDataAbstraction StartRunUnit(long RunUnitId);
        public abstract object EndRunUnit(PlatformRunUnitDataAbstraction runUnitData, long ruID);
        public abstract NameValueCollection GetConfigurationSection(string section);
        public abstract string[] GetTracingConfiguration();
        public abstract bool SetEnvironmentVariable(string variable, string value);
        public abstract INativeProcedurePointer GetNativeProcedurePointer(PlatformRunUnitDataAbstraction runUnitData, string program);
        public abstract IntPtr RegisterUnmanagedLibrary(PlatformRunUnitDataAbstraction runUnitData, string dllName);
        public abstract void RegisterUnmanagedLibraryGlobal(string entryPoint, string dllName);
        public abstract void NativeCancel(PlatformRunUnitDataAbstraction runUnitData, string programName);
        public abstract ILogicalDrive GetDriveInfo(string drive);
        public abstract bool IsDrive64Enabled(string path);
        public abstract void MonitorEnter(object obj);
        public abstract void MonitorEnter(object obj, ref bool taken);
        public abstract void MonitorExit(object obj);
        public abstract bool IsConsoleOutputRedirected();
        public abstract void Acufh(byte[] opBytes, int opIdx, byte[] fcdBytes, int fcdIdx);
        public abstract void AcuSyncExternalData(PlatformRunUnitDataAbstraction runUnitData, string dataName, Program.Reference dataItem);
        public abstract void NativeFH(byte[] opBytes, int opIdx, byte[] fcdBytes, int fcdIdx);
        public abstract void NativeSM(byte[] opBytes, int opIdx, byte[] fcdBytes, int fcdIdx);
        public abstract int NativeRB(byte[] cmdBytes, int cmdIdx, byte[] statusBytes, int statusIdx);
        public abstract string SearchPath(string filename);
        public abstract bool HaveUnrestrictedEnvironment();
        public abstract bool HaveUnrestrictedUI();
        public abstract bool CanInvokePrivateMethods();
        public abstract bool CanUseReflectionEmit();
        public abstract bool CanSkipVerification();
        public abstract bool CanControlThread();
        public abstract bool CanUseUnmanagedCode();
        public abstract bool CanUseEnvironmentExit();
        public abstract bool CanDoWindowUI();
        public abstract Program.DynamicMethodDelegate CreateDynamicMethod(MethodInfo method);
        public abstract bool CanDoPrinting();
        public abstract UInt64 GetTickCount64();
        public abstract bool IsSerialPortDeviceHandler(Type class4name);
        public abstract bool IsComPort(String deviceName);
        public abstract StreamInfo OpenPrinterDevice(DeviceMap foundDevice, String filename, FileMode mode, FileAccess access, FileShare share, bool autoFlush);
        public abstract StreamInfo OpenNativeDevice(DeviceMap foundDevice, String filename, FileMode mode, FileAccess access, FileShare share, bool autoFlush);

        /// <summary>
        /// The tracing configuration from the environment: the lines of the file that
        /// MFTRACE_CONFIG names, or null when it is unset or names no file.
        /// </summary>
        protected static string[] GetTracingConfigurationEnv()
        {
            string file = Environment.GetEnvironmentVariable(TracingConfigurationVariable);
            return string.IsNullOrEmpty(file) || !File.Exists(file) ? null : File.ReadAllLines(file);
        }
    }

    /// <summary>
    /// The data that a platform keeps for one run unit.
    /// </summary>
    public abstract class PlatformRunUnitDataAbstraction
    {
        internal abstract Program.Reference[] AcuExternalData { get; set; }
    }

    /// <summary>
    /// An opened device: the stream, or none when the device could not be opened.
    /// </summary>
    public class StreamInfo
    {
        public Stream stream;
    }

    /// <summary>
    /// The calling convention of a native procedure.
    /// </summary>
    public enum CobolCallConvention
    {
        Winapi,
        Cdecl,
        StdCall,
    }

    /// <summary>
    /// An entry point in a native library that COBOL code can call.
    /// </summary>
    public interface INativeProcedurePointer
    {
        /// <summary>
        /// A static method that calls the entry point with arguments of the types of
        /// <paramref name="args"/> and returns its int result.
        /// </summary>
        MethodInfo GetMethodInfo(CobolCallConvention callConvention, object[] args);
    }

    /// <summary>
    /// The platform that the runtime runs on, created once for the process, and the settings
    /// that name the product.
    /// </summary>
    public static class RuntimePlatform
    {
        public const string RegistryKey = "SOFTWARE\\QuabeVex\\COBOL";
        public static readonly string ProductVersion = typeof(RuntimePlatform).Assembly.GetName().Version.ToString(2);

        /// <summary>
        /// The configuration section of each ConfigSectionId, by its value.
        /// </summary>
        private static readonly string[] sectionNames = { "QuabeVex.COBOL.Runtime/tuneables", "QuabeVex.COBOL.Runtime/comtty" };

        public static readonly PlatformCommon Platform = new Win32.PlatformAbstraction();

        public static NameValueCollection GetConfigurationSection(ConfigSectionId section)
        {
            return Platform.GetConfigurationSection(sectionNames[(int)section]);
        }

        public static INativeProcedurePointer GetNativeProcedurePointer(PlatformRunUnitDataAbstraction runUnitData, string program)
        {
            return Platform.GetNativeProcedurePointer(runUnitData, program);
        }
    }
}

namespace QuabeVex.COBOL.ConfigurationManagement
{
    /// <summary>
    /// What the device map asks of the platform when it matches a device name.
    /// </summary>
    public interface IPlatformDevice
    {
        bool IsSerialPortDeviceHandler(Type class4name);
        bool IsComPort(string deviceName);
    }
}

namespace QuabeVex.COBOL.Locking
{
    /// <summary>
    /// The platform's monitor, which the runtime's locks take.
    /// </summary>
    public interface IMonitorLock
    {
        void MonitorEnter(object obj);
        void MonitorEnter(object obj, ref bool taken);
        void MonitorExit(object obj);
    }
}
