// STAND-IN: the runtime's native components, which can't be had here: the native file handlers
// behind the EXTFH/EXTSM/CALLRB and ACU entry points, the native runtime library's environment,
// the Windows container execution agent and the print-redirection API. Each is a plain stand-in
// that lets the runtime's code run; none of them opens a file, a container or a printer.
using System;
using System.IO;

using QuabeVex.COBOL.Runtime.Common;
using QuabeVex.COBOL.Program;

namespace QuabeVex.COBOL.Runtime.Platform.Common
{
    /// <summary>
    /// Stand-in for the native file handler: it holds no files, so a close (opcode FA 80) finds
    /// nothing left open and reports status "00"; any other operation reports status 9 with
    /// error 0, not available.
    /// </summary>
    internal static class NativeEXTFH
    {
        internal static void Extfh(byte[] opBytes, int opIdx, byte[] fcdBytes, int fcdIdx)
        {
            bool close = opBytes[opIdx] == 0xFA && opBytes[opIdx + 1] == 0x80;
            fcdBytes[fcdIdx] = (byte)(close ? '0' : '9');
            fcdBytes[fcdIdx + 1] = (byte)(close ? '0' : 0);
        }

        internal static void Extsm(byte[] opBytes, int opIdx, byte[] fcdBytes, int fcdIdx)
        {
            Extfh(opBytes, opIdx, fcdBytes, fcdIdx);
        }

        /// <summary>
        /// The record-based handler isn't there: -1, not done.
        /// </summary>
        internal static int Callrb(byte[] cmdBytes, int cmdIdx, byte[] statusBytes, int statusIdx)
        {
            return -1;
        }
    }

    /// <summary>
    /// Stand-in for the native ACU file handler: it loads at once, answers each operation as
    /// NativeEXTFH does, and shares an EXTERNAL item by keeping it in the run unit's ACU external
    /// data (once for each storage area).
    /// </summary>
    internal static class NativeACUFH
    {
        internal static bool PreLoad()
        {
            return true;
        }

        internal static void Acufh(byte[] opBytes, int opIdx, byte[] fcdBytes, int fcdIdx)
        {
            NativeEXTFH.Extfh(opBytes, opIdx, fcdBytes, fcdIdx);
        }

        internal static void AcuSyncExternalData(PlatformRunUnitDataAbstraction runUnitData, string dataName, Reference dataItem)
        {
            Reference[] items = runUnitData.AcuExternalData ?? new Reference[0];
            if (Array.Exists(items, item => item.Bytes == dataItem.Bytes && item.Index == dataItem.Index))
                return;
            Array.Resize(ref items, items.Length + 1);
            items[items.Length - 1] = dataItem;
            runUnitData.AcuExternalData = items;
        }
    }

    /// <summary>
    /// Stand-in for the native runtime library: its environment is the process environment here,
    /// so setting "name=value" succeeds when the process environment holds that value.
    /// </summary>
    internal static class NativeRuntime
    {
        internal static bool SetEnvironmentVariable(string assignment)
        {
            int equals = assignment.IndexOf('=');
            return equals > 0 && Environment.GetEnvironmentVariable(assignment.Substring(0, equals)) == assignment.Substring(equals + 1);
        }
    }

    /// <summary>
    /// Stand-in for the Windows container execution agent: no Windows container runs here.
    /// </summary>
    internal static class WindowsContainerExecutionAgent
    {
        internal static bool IsRunning()
        {
            return false;
        }
    }
}

namespace QuabeVex.COBOL.Runtime.Printing
{
    /// <summary>
    /// The print-redirection API: opens a printer stream through the user's redirection procedure.
    /// </summary>
    public interface IPcPrinterGlobal
    {
        Stream OpenStream(int userProc, string filename, FileMode mode, FileAccess access, FileShare share);
        Stream OpenRawStream(int userProc, string filename, FileMode mode, FileAccess access, FileShare share);
    }

    /// <summary>
    /// Stand-in for the loader of the print-redirection API: the API isn't installed here, so
    /// there is no interface to hand out.
    /// </summary>
    internal static class PrinterAPILoader
    {
        internal static IPcPrinterGlobal GetPCPrinterInterface()
        {
            return null;
        }
    }
}
