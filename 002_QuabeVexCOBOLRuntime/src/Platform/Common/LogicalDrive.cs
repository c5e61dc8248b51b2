/*
 * Queries a drive or path for its free and total space and turns any failure into a
 * FileSystemInfoStatus, all within the constructor. The properties only report what was captured
 * then. When the query fails on a mapped network drive letter, the mapping's remote name is looked
 * up and queried in turn, and its status and sizes replace the local ones.
 */
using System.Text;

using QuabeVex.COBOL.Runtime.Platform.Common;

namespace QuabeVex.COBOL.Runtime.Platform.Common {
	public class LogicalDrive : ILogicalDrive {
		string drive;

		// error codes for GetLastError()
		private const int ERROR_PATH_NOT_FOUND = 3;
		private const int ERROR_BAD_NETPATH = 53;
		private const int ERROR_BAD_NET_NAME = 67;
		private const int ERROR_INVALID_NAME = 123;
		private const int ERROR_NOT_READY = 21;
		private const int ERROR_INVALID_DRIVE = 15;
		private const int NO_ERROR = 0;

		// drive types from GetDriveType()
		private const int DRIVE_REMOTE = 4;
		private const int DRIVE_CDROM = 5;

		long bytesAvailable;
		long bytesOnDisk;
		long freeBytesOnDisk;
		FileSystemInfoStatus status;

		int driveType;

		public long BytesAvailable {
			get { return bytesAvailable; }
		}
		public long BytesOnDisk {
			get { return bytesOnDisk; }
		}
		public long FreeBytesOnDisk {
			get { return freeBytesOnDisk; }
		}
		public FileSystemInfoStatus Status {
			get { return status; }
		}

		public LogicalDrive(string drive) {
			status = FileSystemInfoStatus.OK;
			
			this.drive = drive;

			int lasterr = 0;
			// On failure the Win32 error is read straight away so later calls cannot overwrite it,
			// and on success lasterr stays 0 and status stays OK.
			if (false == SafeNativeMethods.GetDiskFreeSpaceEx(drive, out bytesAvailable, out bytesOnDisk, out freeBytesOnDisk)) {
				lasterr = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
			}
			// Errors 0 and 127 leave status OK, the network and not-ready codes get their own
			// status, and every other code maps to NotFound.
			switch (lasterr) {
				case NO_ERROR:
					break;
				case 127:
					break;
				default:
					switch (lasterr) {
						case ERROR_BAD_NETPATH:
							status = FileSystemInfoStatus.FileNetworkError;
							break;
						case ERROR_BAD_NET_NAME:
							status = FileSystemInfoStatus.FileNetworkNameError;
							break;
						case ERROR_NOT_READY:
							status = FileSystemInfoStatus.FileNotReady;
							break;
						case ERROR_PATH_NOT_FOUND:
						case ERROR_INVALID_DRIVE:
						case ERROR_INVALID_NAME:
							status = FileSystemInfoStatus.NotFound;
							break;
						default:
							status = FileSystemInfoStatus.NotFound;
							break;
					}
					break;
			}
			// The type is read on a failed query too, so that a mapped network drive is seen as remote.
			driveType = SafeNativeMethods.GetDriveType(drive);
			if (status != FileSystemInfoStatus.OK && IsRemote && drive.Length >= 2 && drive[1] == ':') {
				int nbyte = 0;
				// The first call, with a null buffer, only reports the needed length in nbyte, and
				// the buffer is then sized from it for the second call.
				SafeNativeMethods.WNetGetConnection(drive.Substring(0, 2), null, ref nbyte);
				StringBuilder subst = new StringBuilder(nbyte);
				if (SafeNativeMethods.WNetGetConnection(drive.Substring(0, 2), subst, ref nbyte) == NO_ERROR && subst != null) {
					// Recursion on the remote name. driveType is kept from the drive letter, so
					// IsRemote and CanWrite still describe the mapped drive.
					LogicalDrive s = new LogicalDrive(subst.ToString());
					status = s.Status;
					bytesAvailable = s.BytesAvailable;
					bytesOnDisk = s.BytesOnDisk;
					freeBytesOnDisk = s.FreeBytesOnDisk;
				}
			}
		}

		public bool CanWrite {
			get {
				// Only CD-ROM drives report as read-only.
				return driveType != DRIVE_CDROM;
			}
		}

		public bool IsRemote {
			get {
				return driveType == DRIVE_REMOTE;
			}
		}
	}
}
