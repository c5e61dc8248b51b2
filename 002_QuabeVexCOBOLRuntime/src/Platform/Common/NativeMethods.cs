using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Microsoft.Win32.SafeHandles;

using QuabeVex.COBOL.Runtime.Common;

namespace QuabeVex.COBOL.Runtime.Platform.Common {
	/// <summary>
	/// Windows API calls without side effects that need guarding.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	internal static class SafeNativeMethods {
		internal const int STD_OUTPUT_HANDLE = -11;

		internal enum FileType {
			FILE_TYPE_UNKNOWN = 0,
			FILE_TYPE_DISK = 1,
			FILE_TYPE_CHAR = 2,
			FILE_TYPE_PIPE = 3,
			FILE_TYPE_REMOTE = 0x8000,
		}

		[DllImport("kernel32.dll")]
		internal static extern int GetStdHandle(int nStdHandle);

		[DllImport("kernel32.dll")]
		internal static extern int GetFileType(int hFile);

		[DllImport("kernel32.dll")]
		internal static extern UInt64 GetTickCount64();

		/// <summary>
		/// Under disk quotas freeBytesAvailable, what the calling user may use, can be less than
		/// totalNumberOfFreeBytes.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool GetDiskFreeSpaceEx(string directoryName, out long freeBytesAvailable, out long totalNumberOfBytes, out long totalNumberOfFreeBytes);

		[DllImport("kernel32.dll")]
		internal static extern int GetDriveType(string rootPathName);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, uint volumeNameSize, ref uint volumeSerialNumber, ref uint maximumComponentLength, ref uint fileSystemFlags, StringBuilder fileSystemNameBuffer, uint fileSystemNameSize);

		[DllImport("mpr.dll")]
		internal static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);
	}

	/// <summary>
	/// Windows API calls that load code, show windows or open devices.
	/// </summary>
	internal static class UnsafeNativeMethods {
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern IntPtr LoadLibrary(string fileName);

		[DllImport("user32.dll")]
		internal static extern int MessageBox(IntPtr hWnd, string text, string caption, uint type);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int SearchPath(string path, string fileName, string extension, int bufferLength, StringBuilder buffer, out IntPtr filePart);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern IntPtr CreateFile(string fileName, FileAccess desiredAccess, FileShare shareMode, IntPtr securityAttributes, FileMode creationDisposition, int flagsAndAttributes, IntPtr templateFile);

		[DllImport("fusion.dll")]
		internal static extern int CreateAssemblyNameObject(out IAssemblyName assemblyName, [MarshalAs(UnmanagedType.LPWStr)] string displayName, CreateAssemblyNameObjectFlags flags, IntPtr reserved);

		[DllImport("fusion.dll")]
		internal static extern int CreateAssemblyEnum(out IAssemblyEnum assemblyEnum, IntPtr appContext, IAssemblyName assemblyName, AssemblyCacheFlags flags, IntPtr reserved);
	}

	/// <summary>
	/// Windows API calls for native libraries.
	/// </summary>
	internal static class NativeMethods {
		/// <summary>
		/// Passed to SetErrorMode so that a failed load returns an error instead of showing a
		/// system dialog.
		/// </summary>
		internal const uint SEM_FAILCRITICALERRORS = 0x0001;
		internal const uint SEM_NOOPENFILEERRORBOX = 0x8000;

		[DllImport("kernel32.dll")]
		internal static extern uint SetErrorMode(uint mode);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern SafeLibraryHandle LoadLibrary(string fileName);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern SafeLibraryHandle LoadLibraryEx(string fileName, IntPtr file, uint flags);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool FreeLibrary(IntPtr module);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern IntPtr GetProcAddress(SafeLibraryHandle module, string procName);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int GetModuleFileName(SafeLibraryHandle module, StringBuilder fileName, int size);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern int GetModuleFileName(IntPtr module, StringBuilder fileName, int size);

		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern IntPtr GetModuleHandle(string moduleName);
	}

	/// <summary>
	/// A loaded native library, freed when the handle is closed.
	/// </summary>
	internal sealed class SafeLibraryHandle : SafeHandleZeroOrMinusOneIsInvalid {
		/// <summary>
		/// P/Invoke needs a parameterless constructor to create the handle it returns. ownsHandle
		/// true makes ReleaseHandle run.
		/// </summary>
		private SafeLibraryHandle() : base(true) { }

		protected override bool ReleaseHandle() {
			// Never called for 0 or -1, so a failed load is never freed.
			return NativeMethods.FreeLibrary(handle);
		}
	}

	/// <summary>
	/// Holds the platform's monitor on an object until disposed.
	/// </summary>
	internal sealed class SafeThreadLock : IDisposable {
		private readonly object obj;
		private bool taken;

		public SafeThreadLock(object obj) {
			this.obj = obj;
			// Passed by ref so that Dispose knows whether the monitor was actually taken.
			RuntimePlatform.Platform.MonitorEnter(obj, ref taken);
		}

		public void Dispose() {
			if (taken) {
				// Cleared before the exit, so a second Dispose does not exit again.
				taken = false;
				RuntimePlatform.Platform.MonitorExit(obj);
			}
		}
	}

	public interface IUnmanagedLibrary {
		bool IsLoaded { get; }
		IntPtr GetProcAddress(string name);
		string GetModuleFilename();
	}

	/// <summary>
	/// The fusion interfaces of the Windows global assembly cache, to the members used.
	/// </summary>
	[ComImport, Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IAssemblyName {
		/// <summary>
		/// COM calls these through the interface's vtable, so the members must stay in this order.
		/// Earlier ones cannot be dropped even when unused.
		/// </summary>
		[PreserveSig] int SetProperty(int propertyId, IntPtr property, int propertySize);
		[PreserveSig] int GetProperty(int propertyId, IntPtr property, ref int propertySize);
		[PreserveSig] int Finalize();
		[PreserveSig] int GetDisplayName([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder displayName, ref int displayNameSize, int displayFlags);
	}

	[ComImport, Guid("21B8916C-F28E-11D2-A473-00C04F8EF448"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IAssemblyEnum {
		/// <summary>
		/// PreserveSig returns the HRESULT instead of throwing on a failure code.
		/// </summary>
		[PreserveSig] int GetNextAssembly(IntPtr appContext, out IAssemblyName assemblyName, int flags);
	}

	internal static class AssemblyManager {
		/// <summary>
		/// Loads the first assembly of the global assembly cache that the name matches; null when
		/// none does.
		/// </summary>
		internal static Assembly LoadFromGAC(RunUnit runUnit, string assembly) {
			string fullName = new AssemblyCacheEnum(assembly).GetNextAssembly();
			// Loaded by the full display name from the cache.
			return fullName == null ? null : Assembly.Load(fullName);
		}
	}
}
