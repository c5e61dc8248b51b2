using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Text;

using QuabeVex.COBOL.Runtime.Common;

namespace QuabeVex.COBOL.Runtime.Platform.Common {
	/// <summary>
	/// The native libraries that a run unit has registered, in which its native procedure names
	/// are looked up; a null store stands for the process-wide one.
	/// </summary>
	public class NativeProcedurePointerStore {
		/// <summary>
		/// The loaded libraries, by the name they were registered under.
		/// </summary>
		public readonly Dictionary<string, NativeDll> Store = new Dictionary<string, NativeDll>(StringComparer.OrdinalIgnoreCase);

		private static readonly NativeProcedurePointerStore global = new NativeProcedurePointerStore();
		/// <summary>
		/// Entry points that are always taken from one library: entry point to library name.
		/// </summary>
		private static readonly Dictionary<string, string> globalEntryPoints = new Dictionary<string, string>();

		/// <summary>
		/// Loads the library into the store and returns its handle; IntPtr.Zero when it can't be
		/// loaded.
		/// </summary>
		public static IntPtr RegisterUnmanagedLibrary(NativeProcedurePointerStore store, string dllName) {
			NativeDll dll = (store ?? global).Register(dllName);
			return dll == null ? IntPtr.Zero : dll.HLibrary;
		}

		public static void RegisterUnmanagedLibrary_Global(string entryPoint, string dllName) {
			lock (globalEntryPoints) {
				globalEntryPoints[entryPoint] = dllName;
			}
		}

		private NativeDll Register(string dllName) {
			lock (Store) {
				if (!Store.TryGetValue(dllName, out NativeDll dll)) {
					dll = new NativeDll(dllName);
					if (!dll.IsLoaded) {
						dll.Dispose();
						return null;
					}
					Store.Add(dllName, dll);
				}
				return dll;
			}
		}

		/// <summary>
		/// The entry point from its global library if it has one, else from the store's libraries,
		/// then the process-wide ones; null when none exports it.
		/// </summary>
		internal static INativeProcedurePointer Find(NativeProcedurePointerStore store, string entryPoint) {
			string dllName;
			lock (globalEntryPoints) {
				globalEntryPoints.TryGetValue(entryPoint, out dllName);
			}
			if (dllName != null) {
				NativeDll dll = global.Register(dllName);
				return dll == null ? null : NativeProcedurePointer.Create(dll, entryPoint);
			}
			return (store == null ? null : store.Find(entryPoint)) ?? global.Find(entryPoint);
		}

		private INativeProcedurePointer Find(string entryPoint) {
			lock (Store) {
				foreach (NativeDll dll in Store.Values) {
					INativeProcedurePointer pointer = NativeProcedurePointer.Create(dll, entryPoint);
					if (pointer != null)
						return pointer;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// An entry point of a loaded native library, called through a P/Invoke method made for the
	/// argument types of the call.
	/// </summary>
	internal sealed class NativeProcedurePointer : INativeProcedurePointer {
		private static ModuleBuilder module;
		private static int methodCount;

		private readonly IUnmanagedLibrary library;
		private readonly string entryPoint;

		private NativeProcedurePointer(IUnmanagedLibrary library, string entryPoint) {
			this.library = library;
			this.entryPoint = entryPoint;
		}

		internal static INativeProcedurePointer Create(IUnmanagedLibrary library, string entryPoint) {
			return library.GetProcAddress(entryPoint) == IntPtr.Zero ? null : new NativeProcedurePointer(library, entryPoint);
		}

		internal static INativeProcedurePointer GetNativeProcedurePointer(NativeProcedurePointerStore store, string program) {
			return NativeProcedurePointerStore.Find(store, program);
		}

		public MethodInfo GetMethodInfo(CobolCallConvention callConvention, object[] args) {
			Type[] types = Array.ConvertAll(args, arg => arg == null ? typeof(IntPtr) : arg.GetType());
			lock (typeof(NativeProcedurePointer)) {
				if (module == null) {
					module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("NativeProcedurePointers"),
						AssemblyBuilderAccess.Run).DefineDynamicModule("NativeProcedurePointers");
				}
				TypeBuilder type = module.DefineType("Procedure" + (++methodCount), TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
				MethodBuilder method = type.DefinePInvokeMethod(entryPoint, library.GetModuleFilename(),
					MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.PinvokeImpl, CallingConventions.Standard,
					typeof(int), types, (CallingConvention)((int)callConvention + 1), CharSet.Ansi);
				method.SetImplementationFlags(MethodImplAttributes.PreserveSig);
				return type.CreateType().GetMethod(entryPoint);
			}
		}
	}

	/// <summary>
	/// Reads the names that a native library (a PE image) exports.
	/// </summary>
	internal static class CheckerSupp {
		/// <summary>
		/// The exported names; null when the file can't be read or is no PE image.
		/// </summary>
		internal static string[] GetExports(string nativeLibrary) {
			byte[] image;
			try {
				image = File.ReadAllBytes(nativeLibrary);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) {
				return null;
			}
			if (image.Length < 64 || image[0] != 'M' || image[1] != 'Z')
				return null;
			int pe = BitConverter.ToInt32(image, 0x3C);
			if (pe < 0 || pe + 24 > image.Length || BitConverter.ToInt32(image, pe) != 0x4550)
				return null;
			int sectionCount = BitConverter.ToUInt16(image, pe + 6);
			int optionalHeader = pe + 24;
			int sections = optionalHeader + BitConverter.ToUInt16(image, pe + 20);
			// The export directory is the first data directory: 96 bytes into a PE32 optional
			// header, 112 into a PE32+ one.
			int exportRva = BitConverter.ToInt32(image, optionalHeader + (BitConverter.ToUInt16(image, optionalHeader) == 0x20B ? 112 : 96));
			if (exportRva == 0)
				return new string[0];
			Func<int, int> fileOffset = rva => {
				for (int i = 0; i < sectionCount; i++) {
					int section = sections + 40 * i;
					int address = BitConverter.ToInt32(image, section + 12);
					if (rva >= address && rva < address + Math.Max(BitConverter.ToInt32(image, section + 8), BitConverter.ToInt32(image, section + 16)))
						return rva - address + BitConverter.ToInt32(image, section + 20);
				}
				throw new BadImageFormatException(nativeLibrary);
			};
			int directory = fileOffset(exportRva);
			string[] names = new string[BitConverter.ToInt32(image, directory + 24)];
			int nameTable = names.Length == 0 ? 0 : fileOffset(BitConverter.ToInt32(image, directory + 32));
			for (int i = 0; i < names.Length; i++) {
				int name = fileOffset(BitConverter.ToInt32(image, nameTable + 4 * i));
				names[i] = Encoding.ASCII.GetString(image, name, Array.IndexOf(image, (byte)0, name) - name);
			}
			return names;
		}
	}
}
