using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace QuabeVex.COBOL.Runtime.Platform.Common {
	internal class NativeDeviceHandler {
		const int ERROR_FILE_NOT_FOUND = 2;
		
		static internal Stream OpenNativeDevice(string filename, FileAccess access, FileShare share, FileMode mode, bool canRead, bool canWrite, bool canSeek, bool canFlush) {
			IntPtr fd = UnsafeNativeMethods.CreateFile(filename, access, share, IntPtr.Zero, mode, 0, IntPtr.Zero);
			// CreateFile returns INVALID_HANDLE_VALUE (-1) on failure.
			if (fd.ToInt32() == -1) {
				int err = Marshal.GetLastWin32Error();
				if (err == ERROR_FILE_NOT_FOUND) {
					throw new FileNotFoundException("File not found", filename);
				}
				// A file-not-found error gets its own exception type; other Win32 codes go through
				// ThrowExceptionForHR as HRESULTs, and the IOException covers codes that do not map
				// to an exception.
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
				throw new IOException("Unable to open "+filename+" device");
			}
			return new DeviceStream(new FileStream(new SafeFileHandle(fd, true), access), canRead, canWrite, canSeek, canFlush);
		}
	}
}
