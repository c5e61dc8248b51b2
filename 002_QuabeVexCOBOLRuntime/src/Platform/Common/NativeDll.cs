using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Permissions;
using QuabeVex.COBOL.Runtime.Common;
using Microsoft.Win32;
using System.Text;
using QuabeVex.COBOL.Runtime;

namespace QuabeVex.COBOL.Runtime.Platform.Common {
	/// <summary>
	/// A native library. Utilizes reference counting of the unmanaged
	/// library handle. The library will be loaded after ctor and unloaded
	/// when the object is garbage collected, so you don't have to call
	/// Unload
	/// </summary>
	public sealed class NativeDll : IDisposable, IUnmanagedLibrary {
		private SafeLibraryHandle m_hLibrary;
		private string m_fileName;
		StringBuilder maxFilename = null;

		private readonly Object syncObject = new Object();

		/// <summary>
		/// LoadLibrary given filename
		/// </summary>
		public NativeDll(string fileName) {
			m_fileName = fileName;

			using (SafeThreadLock threadLock = new SafeThreadLock(syncObject)) {
				// Suppresses the system error dialogs during the load and restores the old mode
				// after, so a missing or unreadable DLL fails quietly.
				uint previousErrorMode = NativeMethods.SetErrorMode(NativeMethods.SEM_NOOPENFILEERRORBOX | NativeMethods.SEM_FAILCRITICALERRORS);
				// Failure is not thrown here; callers check IsLoaded.
				m_hLibrary = LoadLibrary(m_fileName, false);
				NativeMethods.SetErrorMode(previousErrorMode);     // restore last error mode.
			}
		}

		/// <summary>
		/// Returns whether the unmanaged library has been successfully
		/// loaded or not.
		/// 
		/// You may want to check this if you want to attempt loading a
		/// library with a set of possible names and use the first one
		/// that is successfully loaded
		/// </summary>
		public bool IsLoaded {
			get {
				if (m_hLibrary.IsInvalid) {
					return false;
				} else if (m_hLibrary.IsClosed) {
					return false;
				}
				return true;
			}
		}

		public IntPtr HLibrary {
			get {
				return m_hLibrary.DangerousGetHandle();
			}
		}

		/// <summary>
		/// This method uses NativeMethods to load a library by path
		/// or by name, and then, if desired, throws an exception if the
		/// load is not successful
		/// </summary>
		private SafeLibraryHandle LoadLibrary(string fileName, bool throwException) {
			SafeLibraryHandle h = NativeMethods.LoadLibrary(fileName);

			if (h.IsInvalid) {
				// LOAD_LIBRARY_SEARCH_DEFAULT_DIRS | LOAD_LIBRARY_SEARCH_DLL_LOAD_DIR
				uint searchFlags = 0x1100;
				// Only when the plain load fails is the product's install folder tried.
				string bin = GetProductBaseBin();
				if (bin != null) {
					h = NativeMethods.LoadLibraryEx(Path.Combine(bin, fileName), IntPtr.Zero, searchFlags);
				}
			}

			if (h.IsInvalid && throwException)
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
			return h;
		}

		/// <summary>
		/// This method uses NativeMethods to determine the proc address
		/// of a given method (delegate), and return an IntPtr.
		/// </summary>
		public IntPtr GetProcAddress(string name) {
			return NativeMethods.GetProcAddress(m_hLibrary, name);
		}

		public string GetModuleFilename() {
			// The module path is looked up once and cached for the life of this object.
			if (maxFilename == null) {
				maxFilename = new StringBuilder(2048);
				NativeMethods.GetModuleFileName(m_hLibrary, maxFilename, 2048);
			}
			return maxFilename.ToString();
		}

		internal static string CheckLoadedModuleFilename(string filename) {
			// If the module is already loaded in the process, its full path is returned; otherwise
			// the name comes back unchanged.
			IntPtr hmod = NativeMethods.GetModuleHandle(filename);
			if (hmod != IntPtr.Zero) {
				StringBuilder maxFilename = new StringBuilder(2048);
				NativeMethods.GetModuleFileName(hmod, maxFilename, 2048);
				filename = maxFilename.ToString();
			}
			return filename;
		}

		internal static string GetProductBaseBin() {
			string bin = null;
			RegistryKey key = Registry.LocalMachine.OpenSubKey(RuntimePlatform.RegistryKey);
            if (key != null) {
                // With no DefaultVersion in the registry, the running product version selects the
                // subkey.
                string version = (string)key.GetValue("DefaultVersion");
				if (version == null) {
					version = RuntimePlatform.ProductVersion;
				}
                if (version != null) {
                    RegistryKey binRoot = key.OpenSubKey(version + "\\COBOL\\Install");
                    if (binRoot != null) {
                        bin = (string)binRoot.GetValue("BIN");
                        binRoot.Close();
                    }
                    if (bin == null) {
                        RegistryKey envRoot = key.OpenSubKey(version + "\\COBOL\\Environment");
                        if (envRoot != null) {
                            string sysPath = (string)envRoot.GetValue("PATH");
                            if (sysPath != null) {
                                // Without an Install BIN value, the first entry of the product
                                // PATH is used as the bin folder.
                                bin = sysPath.Split(';')[0];
                            }
                            envRoot.Close();
                        }
                    }
                }
                key.Close();
            }

			// Strips surrounding quotes so the value works with Path.Combine.
			if (bin != null && bin.StartsWith("\"")) {
				//trying to unquote the bin path
				bin = bin.Substring(1);
				if (bin[bin.Length - 1] == '"') {
					bin = bin.Substring(0, bin.Length - 1);
				}
			}
			return bin;
		}

		/// <summary>
		/// release handle
		/// </summary>
		public void Dispose() {
			if (!m_hLibrary.IsClosed) {
				m_hLibrary.Close();
			}
		}
	}
}
