/*
 * Walks the global assembly cache through the Windows fusion COM interfaces and returns each
 * matching assembly's full display name as a string. The constructor builds the native enumerator
 * once, optionally narrowed by a parsed display name. GetNextAssembly is then called repeatedly
 * until it returns null, and after that the done flag keeps it returning null without calling the
 * native enumerator again. Any failing HRESULT is raised as a managed exception.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace QuabeVex.COBOL.Runtime.Platform.Common {
    /// <summary>
    /// The parse flag makes CreateAssemblyNameObject read the given string as an assembly display
    /// name rather than build an empty name object.
    /// </summary>
    internal enum CreateAssemblyNameObjectFlags {
        CANOF_DEFAULT = 0,
        CANOF_PARSE_DISPLAY_NAME = 1
    }

    internal enum AssemblyCacheUninstallDisposition {
        Unknown = 0,
        Uninstalled = 1,
        StillInUse = 2,
        AlreadyUninstalled = 3,
        DeletePending = 4,
        HasInstallReference = 5,
        ReferenceNotFound = 6
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct AssemblyInfo {
        internal int cbAssemblyInfo;
        internal int assemblyFlags;
        internal long assemblySizeInKB;
        [MarshalAs(UnmanagedType.LPWStr)]
        internal string currentAssemblyPath;
        internal int cchBuf;
    }

    internal enum AssemblyCommitFlags {
        Default = 0x1,
        Force = 0x2
    }

    [Flags]
    internal enum AssemblyNameDisplayFlags {
        VERSION = 0x01,
        CULTURE = 0x02,
        PUBLIC_KEY_TOKEN = 0x04,
        PROCESSORARCHITECTURE = 0x20,
        RETARGETABLE = 0x80,
        /// <summary>
        /// ALL combines every display part, and GetFullName passes it so the returned name carries
        /// version, culture, key token, architecture and retargetable parts where the assembly has
        /// them.
        /// </summary>
        ALL = VERSION | CULTURE | PUBLIC_KEY_TOKEN | PROCESSORARCHITECTURE | RETARGETABLE
    }

    [Flags]
    internal enum AssemblyCacheFlags {
        GAC = 2
    }

    internal class AssemblyCacheEnum {
        private IAssemblyEnum m_AssemblyEnum = null;

        /// <summary>
        /// Construct an enumerator over the assembly cache GAC
        /// </summary>
        internal AssemblyCacheEnum(string assemblyName) {
            int hr = 0;
            IAssemblyName fusionAssemblyName = null;
            // A null name leaves fusionAssemblyName null, which lets CreateAssemblyEnum list every
            // assembly in the cache instead of only matching ones.
            if (assemblyName != null) {
                hr = UnsafeNativeMethods.CreateAssemblyNameObject(out fusionAssemblyName, assemblyName, CreateAssemblyNameObjectFlags.CANOF_PARSE_DISPLAY_NAME, IntPtr.Zero);
            }
            // hr starts at zero, so with no name the enumerator is still created, while a failed
            // parse skips creation and falls through to the throw.
            if (hr >= 0) {
                hr = UnsafeNativeMethods.CreateAssemblyEnum(out m_AssemblyEnum, IntPtr.Zero, fusionAssemblyName, AssemblyCacheFlags.GAC, IntPtr.Zero);
            }
            if (hr < 0) {
                Marshal.ThrowExceptionForHR(hr);
            }
        }

        /// <summary>
        /// Get the next fusion assembly
        /// </summary>
        internal string GetNextAssembly() {
            int hr = 0;
            IAssemblyName fusionAssemblyName = null;
            if (done) {
                return null;
            }

            // A success code with a null name marks the end of the cache, and negative codes
            // throw.
            hr = m_AssemblyEnum.GetNextAssembly(IntPtr.Zero, out fusionAssemblyName, 0);
            if (hr < 0) {
                Marshal.ThrowExceptionForHR(hr);
            }
            if (fusionAssemblyName != null) {
                return GetFullName(fusionAssemblyName);
            }
            done = true;
            return null;
        }
        bool done = false;

        string GetFullName(IAssemblyName fusionAsmName) {
            // Fixed 1024-character buffer, with iBuflen passed by reference holding that capacity
            // in characters.
            StringBuilder Buf = new StringBuilder(1024);
            int iBuflen = 1024;
            int hr = fusionAsmName.GetDisplayName(Buf, ref iBuflen, (int)AssemblyNameDisplayFlags.ALL);
            if (hr < 0) {
                Marshal.ThrowExceptionForHR(hr);
            }
            return Buf.ToString();
        }
    }
}
