using QuabeVex.COBOL.Runtime.Common;
using System;
using System.IO;

namespace QuabeVex.COBOL.Runtime.Platform.Common {
	/// <summary>
	/// Holds disk info beyond what the .NET library offers.
	/// </summary>
	internal class DiskInfo {

		private static readonly bool IsNT = Environment.OSVersion.Platform == PlatformID.Win32NT;

		private enum DriveType {
			Unknown = 0,     // The drive type cannot be determined.
			NoRootDir = 1,   // The root directory does not exist.
			Removable = 2,   // The drive can be removed from the drive. Otherwise, it is a fixed drive.
			Fixed = 3,       // The disk cannot be removed from the drive.
			Remote = 4,      // The drive is a remote (network) drive.
			CDROM = 5,       // The drive is a CD-ROM drive.
			RAMDisk = 6,     // The drive is a RAM disk.
		};

		/// <summary>
		/// In .NET it is not possible to detect remote DRIVE types other
		/// than general UNC. This provides the ability to interrogate
		/// drive mappings that can then used to offer Remote drive type
		/// specific sepcial handling.
		/// </summary>

		private static DriveType GetDriveTypeEx(string drive) {
            return (DriveType)SafeNativeMethods.GetDriveType(drive);
		}

		/// <summary>
		/// Returns true when 64-bit file access may be used on the volume: local drives on NT
		/// always qualify, remote ones by tuneable or file system.
		/// </summary>
		internal static bool Is64Enabled(string driveOrUNCPath) {
			if (IsNT) {
				string root = null;
				if (driveOrUNCPath == null || driveOrUNCPath.Length == 0) {
					// A null or empty argument means the drive of the current directory.
					root = Path.GetPathRoot(Environment.CurrentDirectory);
				}
				else if (driveOrUNCPath.StartsWith("\\\\")) {
					//if UNC use the given path as root.
					root = driveOrUNCPath+"\\";
				} else {
					root = driveOrUNCPath;
				}

				if (GetDriveTypeEx(root) == DriveType.Remote) {
					// The tuneable turns on 64-bit access for every remote drive without checking
					// its file system.
					if (RuntimePlatformTuneables.Remote_64bit_Access == true) {
						return true;
					}
					uint serial=0;
					uint max_path=0;
					uint flags=0;
					uint namebuffsize =80;
					System.Text.StringBuilder name = new System.Text.StringBuilder((int)namebuffsize);
                    SafeNativeMethods.GetVolumeInformation(root, null, 0, ref serial, ref max_path, ref flags, name, namebuffsize);
					
					//https://docs.microsoft.com/en-us/windows/desktop/FileIO/filesystem-functionality-comparison
					//File System	Maximum File Size	Maximum Volume Size
					//NTFS			16 exabytes − 1 KB	256 TB - 64 KB
					//ReFS			35 petabytes	35 petabytes
					//Resilient File System (ReFS) is Microsoft's newest file system, designed to maximize data availability,
					//efficiently scale to large data sets across diverse workloads, and provide data integrity with  resiliency
					//to corruption. ReFS introduces new features that can precisely accommodate todays and tomorrow's
					//extraordinary data storage scenarios.
					//9P protocol or RFC Plan 9 from Bell Labs protocol is a network protocol devised as part of the Plan 9 from
					//Bell Labs distributed operating system. WSL translates Linux filesystem calls to 9P, which in turn
					//translates to NTFS calls and vise versa


					//Path length 32768 bytes
					//File size 8TB
					string file_system = name.ToString();
					// Only NTFS, ReFS and 9P remote volumes qualify; if the volume query fails the
					// name stays empty and the result is false.
					if (file_system.CompareTo("NTFS") == 0 || file_system.CompareTo("ReFS") == 0 ||
						file_system.CompareTo("9P") == 0) {
						return true;
					}
					else {
						return false;
					}
				}
				return true;
			}
			// Platforms other than NT never get 64-bit access.
			return false;
		}
	}
}
