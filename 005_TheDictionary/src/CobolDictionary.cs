/*
 * Holds the dictionary's working storage in one static byte block and provides the helpers that
 * fill it and drive the file handler with it. PrepareEnvironment resolves seven dictionary data
 * file names through a Configuration and writes each path into its own 255-byte slot of the block.
 * Ten file-handler wrappers each write a two-byte code into a 216-byte parameter area of the same
 * block and pass both to EXTFH; all but FHSETCRED then copy that area's first two bytes to a
 * shared slot at offset 5920. Each CloseFiles overload takes one local-data struct by ref and runs
 * six of those wrappers in a fixed order. AddStringToCollection trims trailing bytes before adding
 * text to a StringCollection, and the IFTEST helpers each test a single byte.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using QuabeVex.COBOL.Program;
using Ixnovel;
using Ixnovel.Dictionary;
using QuabeVex.COBOL.Info;

namespace TheDictionary
{
    [CLSCompliant(true), 
     DebugIDYFileAttribute("C:\\Users\\DevUser\\Projects\\Dictionary\\NewCobolDictionary\\C" +
        "obolDictionary\\CobolDictionary\\.\\bin\\Debug\\Ixnovel.CobolDictionary.CobolDictionary.idy"),
     SettingsAttribute(0, 4, 0), 
     CharsetAttribute("ASCII")]
    public partial class CobolDictionary : IObjectControl
    {
        /// <summary>
        /// Exposes the object-control reference. The get and set accessors pass straight through to
        /// _MF_control with no checks. Because the property is virtual, a derived type can replace
        /// both accessors.
        /// </summary>
        public virtual ObjectControl _MF_CONTROL
        {
            get { return _MF_control; }
            set { _MF_control = value; }
        }
        
        /// <summary>
        /// Backing field for the _MF_CONTROL property.
        /// </summary>
        private ObjectControl _MF_control;
        
        /// <summary>
        /// Ten interface-typed slots, _MF_CIPTR_1 through _MF_CIPTR_10, held per instance rather
        /// than statically.
        /// </summary>
        private IObjectControl _MF_CIPTR_1;
        
        private IObjectControl _MF_CIPTR_2;
        
        private IObjectControl _MF_CIPTR_3;
        
        private IObjectControl _MF_CIPTR_4;
        
        private IObjectControl _MF_CIPTR_5;
        
        private IObjectControl _MF_CIPTR_6;
        
        private IObjectControl _MF_CIPTR_7;
        
        private IObjectControl _MF_CIPTR_8;
        
        private IObjectControl _MF_CIPTR_9;
        
        private IObjectControl _MF_CIPTR_10;
        
        /// <summary>
        /// Static, so one value is shared by every instance. Most of the local-data structs below
        /// carry their own field with the same name, which is separate from this one.
        /// </summary>
        private static String AxisDictionaryVersion;
        
        /// <summary>
        /// The parameterless PrepareEnvironment sets this to a freshly restored Configuration. The
        /// overload that takes a Configuration leaves it untouched. It is static, so a later
        /// parameterless call replaces it for every instance.
        /// </summary>
        private static Configuration ConfigClass;

        #region MF_Preserialized_Fields

        /// <summary>
        /// The single static working-storage block that every method here reads and writes. The
        /// offsets used are: seven 255-byte path slots from 3624 through 5408, a two-byte shared
        /// slot at 5920, and ten 216-byte parameter areas between 6208 and 8999. One array backs
        /// all instances, so a write by any caller is visible to all.
        /// </summary>
        private static byte[] _MF_WSBLOCK;
        
        /// <summary>
        /// Literal bytes. readonly fixes the array reference, not its contents.
        /// AddStringToCollection compares against the single bytes at offsets 4 and 5.
        /// </summary>
        private static readonly byte[] _MF_LITBLOCK;

        #endregion
        #pragma warning disable 105, 108, 626
        
        /// <summary>
        /// Loads the file handler, writes 250 and the low byte of the parameter as a two-byte code
        /// at 6276, then calls EXTFH with that code and the 216-byte area at 6208 (bytes 6208 to
        /// 6423). The code sits 68 bytes into its own area (6276 - 6208), the same offset every
        /// wrapper uses. This is the one wrapper that copies nothing to offset 5920 afterwards.
        /// </summary>
        private static void FHSETCRED(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_0_;
            // The handler is requested from Control.Load on every call; no instance is kept
            // between calls.
            MFFHCR_0_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[6276] = 250;
            // unchecked keeps only the low eight bits: 128 is stored as 128, 300 would be stored
            // as 44 and -1 as 255.
            _MF_WSBLOCK[6277] = unchecked((byte)_MF_FHPARAM);
            // The first reference covers the two code bytes just written. The second covers the
            // whole 216-byte area that EXTFH works on.
            MFFHCR_0_.EXTFH(new Reference(_MF_WSBLOCK, 6276, 2), new Reference(_MF_WSBLOCK, 6208, 216));
        }
        
        /// <summary>
        /// Same pattern as FHSETCRED, using the area at 6424 (through 6639) with its code at 6492.
        /// Afterwards it publishes the area's leading two bytes to the shared slot.
        /// </summary>
        private static void EXTFH_PARMS(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_1_;
            MFFHCR_1_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[6492] = 250;
            _MF_WSBLOCK[6493] = unchecked((byte)_MF_FHPARAM);
            MFFHCR_1_.EXTFH(new Reference(_MF_WSBLOCK, 6492, 2), new Reference(_MF_WSBLOCK, 6424, 216));
            // Copies the first two bytes of the area, as EXTFH left them, to offset 5920. Nine
            // wrappers write this same slot, so it only ever holds the bytes from the most recent
            // of those calls.
            Buffer.BlockCopy(_MF_WSBLOCK, 6424, _MF_WSBLOCK, 5920, 2);
        }
        
        /// <summary>
        /// Same pattern, using the area at 6728 (through 6943) with its code at 6796. It copies the
        /// area's first two bytes to 5920 afterwards.
        /// </summary>
        private static void FHUSERCODE(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_2_;
            MFFHCR_2_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[6796] = 250;
            _MF_WSBLOCK[6797] = unchecked((byte)_MF_FHPARAM);
            MFFHCR_2_.EXTFH(new Reference(_MF_WSBLOCK, 6796, 2), new Reference(_MF_WSBLOCK, 6728, 216));
            Buffer.BlockCopy(_MF_WSBLOCK, 6728, _MF_WSBLOCK, 5920, 2);
        }
        
        /// <summary>
        /// Same pattern, using the area at 6944 (through 7159) with its code at 7012. It is the
        /// first of the six calls made by every CloseFiles overload.
        /// </summary>
        private static void FHREDEF(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_3_;
            MFFHCR_3_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[7012] = 250;
            _MF_WSBLOCK[7013] = unchecked((byte)_MF_FHPARAM);
            MFFHCR_3_.EXTFH(new Reference(_MF_WSBLOCK, 7012, 2), new Reference(_MF_WSBLOCK, 6944, 216));
            Buffer.BlockCopy(_MF_WSBLOCK, 6944, _MF_WSBLOCK, 5920, 2);
        }
        
        /// <summary>
        /// Same pattern, using the area at 7232 (through 7447) with its code at 7300. It is the
        /// second call in CloseFiles.
        /// </summary>
        private static void FHSETINFO(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_4_;
            MFFHCR_4_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[7300] = 250;
            _MF_WSBLOCK[7301] = unchecked((byte)_MF_FHPARAM);
            MFFHCR_4_.EXTFH(new Reference(_MF_WSBLOCK, 7300, 2), new Reference(_MF_WSBLOCK, 7232, 216));
            Buffer.BlockCopy(_MF_WSBLOCK, 7232, _MF_WSBLOCK, 5920, 2);
        }
        
        /// <summary>
        /// Same pattern, using the area at 7544 (through 7759) with its code at 7612. It is the
        /// third call in CloseFiles.
        /// </summary>
        private static void FHUSERDEF(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_5_;
            MFFHCR_5_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[7612] = 250;
            _MF_WSBLOCK[7613] = unchecked((byte)_MF_FHPARAM);
            MFFHCR_5_.EXTFH(new Reference(_MF_WSBLOCK, 7612, 2), new Reference(_MF_WSBLOCK, 7544, 216));
            Buffer.BlockCopy(_MF_WSBLOCK, 7544, _MF_WSBLOCK, 5920, 2);
        }
        
        /// <summary>
        /// Same pattern, using the area at 7856 (through 8071) with its code at 7924. CloseFiles
        /// calls it fifth, after FHUPDFIL.
        /// </summary>
        private static void FHUPD_KEY(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_6_;
            MFFHCR_6_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[7924] = 250;
            _MF_WSBLOCK[7925] = unchecked((byte)_MF_FHPARAM);
            MFFHCR_6_.EXTFH(new Reference(_MF_WSBLOCK, 7924, 2), new Reference(_MF_WSBLOCK, 7856, 216));
            Buffer.BlockCopy(_MF_WSBLOCK, 7856, _MF_WSBLOCK, 5920, 2);
        }
        
        /// <summary>
        /// Same pattern, using the area at 8152 (through 8367) with its code at 8220. CloseFiles
        /// calls it fourth, before FHUPD_KEY.
        /// </summary>
        private static void FHUPDFIL(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_7_;
            MFFHCR_7_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[8220] = 250;
            _MF_WSBLOCK[8221] = unchecked((byte)_MF_FHPARAM);
            MFFHCR_7_.EXTFH(new Reference(_MF_WSBLOCK, 8220, 2), new Reference(_MF_WSBLOCK, 8152, 216));
            Buffer.BlockCopy(_MF_WSBLOCK, 8152, _MF_WSBLOCK, 5920, 2);
        }
        
        /// <summary>
        /// Same pattern, using the area at 8480 (through 8695) with its code at 8548. It is the
        /// last call in CloseFiles, so its two bytes are what remains at 5920 when CloseFiles
        /// returns.
        /// </summary>
        private static void FHINSERT(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_8_;
            MFFHCR_8_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[8548] = 250;
            _MF_WSBLOCK[8549] = unchecked((byte)_MF_FHPARAM);
            MFFHCR_8_.EXTFH(new Reference(_MF_WSBLOCK, 8548, 2), new Reference(_MF_WSBLOCK, 8480, 216));
            Buffer.BlockCopy(_MF_WSBLOCK, 8480, _MF_WSBLOCK, 5920, 2);
        }
        
        /// <summary>
        /// Same pattern, using the area at 8784 (through 8999) with its code at 8852. It is not
        /// among the six calls CloseFiles makes.
        /// </summary>
        private static void FHREWRITE(
                    int _MF_FHPARAM)
        {
            QuabeVex.COBOL.FileHandler.MFFH MFFHCR_9_;
            MFFHCR_9_ = (QuabeVex.COBOL.FileHandler.MFFH)Control.Load(typeof(QuabeVex.COBOL.FileHandler.MFFH).TypeHandle, null);
            _MF_WSBLOCK[8852] = 250;
            _MF_WSBLOCK[8853] = unchecked((byte)_MF_FHPARAM);
            MFFHCR_9_.EXTFH(new Reference(_MF_WSBLOCK, 8852, 2), new Reference(_MF_WSBLOCK, 8784, 216));
            Buffer.BlockCopy(_MF_WSBLOCK, 8784, _MF_WSBLOCK, 5920, 2);
        }
        
        /// <summary>
        /// Creates and restores a new Configuration and stores it in the static ConfigClass. It
        /// then resolves each of seven dictionary file names to a path and writes the path into the
        /// working block. The slots start at 3624 and advance by 255, so each path gets exactly 255
        /// bytes and the seven slots end at 5408 without overlapping.
        /// </summary>
        [DebugNameIDAttribute("000106C3")]
        [EntryPointAttribute]
        private static void PrepareEnvironment()
        {
            CobolDictionary.ConfigClass = new Configuration();
            // Restore runs before any path is resolved, so every lookup below sees the restored
            // settings.
            CobolDictionary.ConfigClass.Restore();
            // FileString is reused: each bare file name is replaced by its resolved path before
            // the move.
            string FileString;
            FileString = "CSALIAS.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, CobolDictionary.ConfigClass);
            // The target is a fixed 255-byte field at 3624. A longer path cannot fit whole there,
            // because the next slot begins at 3879.
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 3624, 255, FileString, null);
            FileString = "CSBOOKM.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, CobolDictionary.ConfigClass);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 3879, 255, FileString, null);
            FileString = "CSPROGM.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, CobolDictionary.ConfigClass);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 4134, 255, FileString, null);
            FileString = "CSFIELDM.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, CobolDictionary.ConfigClass);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 4389, 255, FileString, null);
            FileString = "CSPTB.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, CobolDictionary.ConfigClass);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 4644, 255, FileString, null);
            FileString = "CSPTP.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, CobolDictionary.ConfigClass);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 4899, 255, FileString, null);
            FileString = "CSPTF.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, CobolDictionary.ConfigClass);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 5154, 255, FileString, null);
        }
        
        /// <summary>
        /// Performs the same seven resolutions into the same offsets as the parameterless overload,
        /// but with the caller's Configuration. It neither restores that Configuration nor stores
        /// it in ConfigClass. The ref parameter is never reassigned here.
        /// </summary>
        [EntryPointAttribute]
        [DebugNameIDAttribute("00010D0A")]
        private static void PrepareEnvironment(ref Configuration configuration)
        {
            string FileString;
            FileString = "CSALIAS.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, configuration);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 3624, 255, FileString, null);
            FileString = "CSBOOKM.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, configuration);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 3879, 255, FileString, null);
            FileString = "CSPROGM.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, configuration);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 4134, 255, FileString, null);
            FileString = "CSFIELDM.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, configuration);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 4389, 255, FileString, null);
            FileString = "CSPTB.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, configuration);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 4644, 255, FileString, null);
            FileString = "CSPTP.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, configuration);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 4899, 255, FileString, null);
            FileString = "CSPTF.DAT";
            FileString = Configuration.GetDictionaryFilePath(FileString, configuration);
            Helper.MoveStringToAlpha(_MF_WSBLOCK, 5154, 255, FileString, null);
        }
        
        /// <summary>
        /// Returns whether the byte at _MF_ADDO equals 83. Only that one byte is read, and an
        /// offset outside the array throws IndexOutOfRangeException.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 83)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 69. IFTEST_11 and IFTEST_19 make the same test, so
        /// changing one does not change the others.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_1(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 69)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 66. No other helper here tests this value.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_2(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 66)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 78. IFTEST_6, 8, 10, 18 and 26 repeat this exact test.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_3(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 78)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 77. IFTEST_7, 9, 17 and 25 repeat this exact test.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_4(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 77)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// The one helper here that accepts two values: true when the byte equals 32 or 78. Both
        /// branches return true, so the order of the checks does not change the result.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_5(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 32)
            {
                return true;
            }
            else
            {
                if (_MF_ADDR[_MF_ADDO] == 78)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        
        /// <summary>
        /// True only when the byte equals 78, the same test as IFTEST_3.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_6(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 78)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Walks backward through the first length bytes of source and drops each trailing byte
        /// that equals either the literal byte at _MF_LITBLOCK offset 4 or the one at offset 5. It
        /// then adds the remaining bytes to collection as one string. Because length is ref, the
        /// caller gets the trimmed length back. Example: with length 6, where bytes 6 and 5 match
        /// and byte 4 does not, length ends at 4 and a four-character string is added.
        /// </summary>
        [EntryPointAttribute]
        [DebugNameIDAttribute("00011E37")]
        public static void AddStringToCollection(ref 
                    int length,
                    Reference source,
                    ref 
                    System.Collections.Specialized.StringCollection collection)
        {
            Reference RefModRef0_2_;
            Reference RefModRef0_1_;
            
            Reference RefModRef0_0_;
            // length > 0 is tested first, so the byte at source.Index + length - 1 is never read
            // once length reaches 0. If every byte matches, the loop stops at 0 and an empty
            // string is added. A length passed in as 0 or less skips the loop entirely.
            while (length > 0
                        && (Alphanumeric.CompareAlphaToAllAlpha(
                                    (RefModRef0_0_ = source).Bytes, (RefModRef0_0_.Index + 
                                        (length - 1)), _MF_LITBLOCK, 4, 1, 1) == 0 
                        || Alphanumeric.CompareAlphaToAllAlpha(
                                    (RefModRef0_1_ = source).Bytes, (RefModRef0_1_.Index + 
                                        (length - 1)), _MF_LITBLOCK, 5, 1, 1) == 0))
            {
                // Each pass removes exactly one trailing byte, so the loop runs at most length
                // times.
                length = (length - 1);
            }
            // Converts exactly the trimmed length starting at source.Index. If collection is null,
            // the Add call throws NullReferenceException.
            collection.Add(Helper.MoveAlphaToString((RefModRef0_2_ = source).Bytes, RefModRef0_2_.Index, length, null));
            return;
        }
        
        /// <summary>
        /// True only when the byte equals 77, the same test as IFTEST_4.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_7(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 77)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 78, the same test as IFTEST_3.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_8(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 78)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Local-data record passed by ref to its own CloseFiles overload. LayoutKind.Auto lets the
        /// runtime order the fields, so nothing may depend on field positions. Besides its own byte
        /// block and run-unit thread, it carries a field column key and a field allocation flag
        /// list.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct _MF_LCTYPE_7
        {
            
            public string AxisDictionaryVersion;
            
            public Configuration ConfigClass;
            
            /// <summary>
            /// A short table number. Every local-data struct in this class has this field.
            /// </summary>
            public short WSVariables_Fields_TableNumber;
            
            /// <summary>
            /// An int key for the field collection, separate from the book and program keys in the
            /// sibling structs.
            /// </summary>
            public int WSData_FieldColKey;
            
            /// <summary>
            /// A StringCollection, the type AddStringToCollection appends to.
            /// </summary>
            public StringCollection FieldAllocationFlagList;
            
            /// <summary>
            /// An array of strings, also present in _MF_LCTYPE_8 and _MF_LCTYPE_9.
            /// </summary>
            public string[] Values;
            /// <summary>
            /// Each struct carries its own byte block, distinct from the shared static _MF_WSBLOCK.
            /// </summary>
            public byte[] _MF_LCBLOCK;
            /// <summary>
            /// The run-unit thread this local data belongs to.
            /// </summary>
            public QuabeVex.COBOL.Program.RunUnitThread _MF_THREAD_ID;
        }

        /// <summary>
        /// Runs six file-handler wrappers, each with parameter 128, in the order FHREDEF,
        /// FHSETINFO, FHUSERDEF, FHUPDFIL, FHUPD_KEY, FHINSERT. The struct is taken by ref, but
        /// none of its fields are read. Each call overwrites offset 5920, so on return that slot
        /// holds FHINSERT's leading two bytes.
        /// </summary>
        [DebugNameIDAttribute("00012588")]
        [DebugProcedureNameAttribute("U800-Close-Files")]
        private static void CloseFiles(ref 
                    _MF_LCTYPE_7 _MF_LCDATA)
        {
            FHREDEF(128);
            FHSETINFO(128);
            FHUSERDEF(128);
            FHUPDFIL(128);
            FHUPD_KEY(128);
            FHINSERT(128);
        }
        
        /// <summary>
        /// True only when the byte equals 77, the same test as IFTEST_4.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_9(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 77)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 78, the same test as IFTEST_3.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_10(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 78)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Same shape as _MF_LCTYPE_7 but for books: a book column key and a book allocation flag
        /// list take the place of the field ones.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct _MF_LCTYPE_8
        {
            
            public string AxisDictionaryVersion;
            
            public Configuration ConfigClass;
            
            public short WSVariables_Fields_TableNumber;
            
            /// <summary>
            /// An int key for the book collection.
            /// </summary>
            public int WSData_BookColKey;
            
            public StringCollection BookAllocationFlagList;
            
            public string[] Values;
            public byte[] _MF_LCBLOCK;
            public QuabeVex.COBOL.Program.RunUnitThread _MF_THREAD_ID;
        }

        /// <summary>
        /// Makes the same six calls in the same order as the _MF_LCTYPE_7 overload. Only the
        /// parameter type differs, and overload resolution picks this body from the struct passed.
        /// </summary>
        [DebugProcedureNameAttribute("U800-Close-Files")]
        [DebugNameIDAttribute("0001307A")]
        private static void CloseFiles(ref 
                    _MF_LCTYPE_8 _MF_LCDATA)
        {
            FHREDEF(128);
            FHSETINFO(128);
            FHUSERDEF(128);
            FHUPDFIL(128);
            FHUPD_KEY(128);
            FHINSERT(128);
        }
        
        /// <summary>
        /// True only when the byte equals 69, the same test as IFTEST_1.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_11(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 69)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 76. IFTEST_20 makes the same test.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_12(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 76)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 71. IFTEST_21 makes the same test.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_13(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 71)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 80. IFTEST_22 makes the same test.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_14(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 80)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 85. IFTEST_23 makes the same test.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_15(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 85)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 32. Unlike IFTEST_5, it does not also accept 78.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_16(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 32)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 77, the same test as IFTEST_4.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_17(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 77)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 78, the same test as IFTEST_3.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_18(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 78)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Program-level local data. Besides a program column key and a program allocation flag
        /// list, it tracks a current program index and separate book and field indexes.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct _MF_LCTYPE_9
        {
            
            public string AxisDictionaryVersion;
            
            /// <summary>
            /// A single string, despite the array-like name.
            /// </summary>
            public string MyVariables_MyWords_arrWords;
            
            public Configuration ConfigClass;
            
            public short WSVariables_Fields_TableNumber;
            
            public int WSData_ProgramColKey;
            
            /// <summary>
            /// A uint, so the index cannot go below 0.
            /// </summary>
            public uint WS_Current_Program_Index;
            
            /// <summary>
            /// A ushort, so the value stays within 0 to 65535.
            /// </summary>
            public ushort WSVariables_Books_Indicators_indxBooks;
            
            /// <summary>
            /// Also a ushort with range 0 to 65535. It is kept separately from the book index so
            /// that each can advance on its own.
            /// </summary>
            public ushort WSVariables_Fields_Indicators_indxFields;
            
            public StringCollection ProgramAllocationFlagList;
            
            public string[] Values;
            public byte[] _MF_LCBLOCK;
            public QuabeVex.COBOL.Program.RunUnitThread _MF_THREAD_ID;
        }

        /// <summary>
        /// The same six calls in the same order as the other CloseFiles overloads. The struct is
        /// not read.
        /// </summary>
        [DebugNameIDAttribute("00013B75")]
        [DebugProcedureNameAttribute("U800-Close-Files")]
        private static void CloseFiles(ref 
                    _MF_LCTYPE_9 _MF_LCDATA)
        {
            FHREDEF(128);
            FHSETINFO(128);
            FHUSERDEF(128);
            FHUPDFIL(128);
            FHUPD_KEY(128);
            FHINSERT(128);
        }
        
        /// <summary>
        /// True only when the byte equals 69, the same test as IFTEST_1.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_19(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 69)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 76, the same test as IFTEST_12.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_20(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 76)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 71, the same test as IFTEST_13.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_21(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 71)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 80, the same test as IFTEST_14.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_22(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 80)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 85, the same test as IFTEST_15.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_23(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 85)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 32, the same test as IFTEST_16.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_24(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 32)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 77, the same test as IFTEST_4.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_25(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 77)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// True only when the byte equals 78, the same test as IFTEST_3.
        /// </summary>
        [DebuggerHidden]
        private static bool IFTEST_26(
                    byte[] _MF_ADDR,
                    int _MF_ADDO)
        {
            if (_MF_ADDR[_MF_ADDO] == 78)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Carries the same program fields as _MF_LCTYPE_9 plus a field key, field record, field
        /// name and field list. It has no Values array and no allocation flag list.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct _MF_LCTYPE_10
        {
            
            public string AxisDictionaryVersion;
            
            public string MyVariables_MyWords_arrWords;
            
            public Configuration ConfigClass;
            
            public short WSVariables_Fields_TableNumber;
            
            public int WSData_ProgramColKey;
            
            public uint WS_Current_Program_Index;
            
            public ushort WSVariables_Books_Indicators_indxBooks;
            
            public ushort WSVariables_Fields_Indicators_indxFields;
            
            /// <summary>
            /// A field key, separate from WSData_ProgramColKey, which keys the program.
            /// </summary>
            public int FieldColKey;
            
            public Field FieldRecord;
            
            public string FieldName;
            
            public FieldCollection FieldList;
            public byte[] _MF_LCBLOCK;
            public QuabeVex.COBOL.Program.RunUnitThread _MF_THREAD_ID;
        }

        /// <summary>
        /// The same six calls in the same order as the other CloseFiles overloads. The struct is
        /// not read.
        /// </summary>
        [DebugNameIDAttribute("00014B23")]
        [DebugProcedureNameAttribute("U800-Close-Files")]
        private static void CloseFiles(ref 
                    _MF_LCTYPE_10 _MF_LCDATA)
        {
            FHREDEF(128);
            FHSETINFO(128);
            FHUSERDEF(128);
            FHUPDFIL(128);
            FHUPD_KEY(128);
            FHINSERT(128);
        }
        
        /// <summary>
        /// Local data for the programs a given program calls. It holds a record, its collection, an
        /// index into it, and the calling program's name and key.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct _MF_LCTYPE_11
        {
            
            public string AxisDictionaryVersion;
            
            public Configuration ConfigClass;
            
            public short WSVariables_Fields_TableNumber;
            
            public ProgramsCalledByThisProgram ProgramsCalledByThisProgramRecord;
            
            public string AskName;
            
            public string ProgramCallingName;
            
            public int ProgramCallingColKey;
            
            /// <summary>
            /// An int index into ProgramsCalledByThisProgramList, kept apart from the record that
            /// is read.
            /// </summary>
            public int ProgramsCalledByThisProgramIndex;
            
            public ProgramsCalledByThisProgramCollection ProgramsCalledByThisProgramList;
            public byte[] _MF_LCBLOCK;
            public QuabeVex.COBOL.Program.RunUnitThread _MF_THREAD_ID;
        }

        /// <summary>
        /// The same six calls in the same order as the other CloseFiles overloads. The struct is
        /// not read.
        /// </summary>
        [DebugProcedureNameAttribute("U800-Close-Files")]
        [DebugNameIDAttribute("00015E20")]
        private static void CloseFiles(ref 
                    _MF_LCTYPE_11 _MF_LCDATA)
        {
            FHREDEF(128);
            FHSETINFO(128);
            FHUSERDEF(128);
            FHUPDFIL(128);
            FHUPD_KEY(128);
            FHINSERT(128);
        }
        
        /// <summary>
        /// Local data for a copybook lookup: the copybook name plus a record and a collection of
        /// the programs that use it.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct _MF_LCTYPE_12
        {
            
            public string AxisDictionaryVersion;
            
            public Configuration ConfigClass;
            
            public short WSVariables_Fields_TableNumber;
            
            public string CopybookName;
            
            public ProgramsUsingThisCopybook ProgramsUsingThisCopybookRecord;
            
            public ProgramsUsingThisCopybookCollection ProgramsUsingThisCopybookList;
            public byte[] _MF_LCBLOCK;
            public QuabeVex.COBOL.Program.RunUnitThread _MF_THREAD_ID;
        }

        /// <summary>
        /// The same six calls in the same order as the other CloseFiles overloads. The struct is
        /// not read.
        /// </summary>
        [DebugProcedureNameAttribute("U800-Close-Files")]
        [DebugNameIDAttribute("000168CC")]
        private static void CloseFiles(ref 
                    _MF_LCTYPE_12 _MF_LCDATA)
        {
            FHREDEF(128);
            FHSETINFO(128);
            FHUSERDEF(128);
            FHUPDFIL(128);
            FHUPD_KEY(128);
            FHINSERT(128);
        }
        
        /// <summary>
        /// Local data for program-and-field lookups. It keeps two field lists and two records side
        /// by side: one set is filled directly and the other set carries the _RetreivedByMethod
        /// suffix.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct _MF_LCTYPE_13
        {
            
            public string AxisDictionaryVersion;
            
            public Configuration ConfigClass;
            
            public short WSVariables_Fields_TableNumber;
            
            public string Ws_Program_Field;
            
            public string Ws_Field;
            
            public string Ws_Program_Name;
            
            public Field FieldRecord;
            
            public int FieldColKey;
            
            /// <summary>
            /// An int index into FieldList; FieldColKey is a separate key.
            /// </summary>
            public int FieldIndex;
            
            public FieldCollection FieldList;
            
            public ProgramsUsingThisFieldCollection ProgramsUsingThisFieldList;
            
            public ProgramsUsingThisField ProgramsUsingThisField_RetreivedByMethod;
            
            public FieldCollection FieldList_RetreivedByMethod;
            public byte[] _MF_LCBLOCK;
            public QuabeVex.COBOL.Program.RunUnitThread _MF_THREAD_ID;
        }

        /// <summary>
        /// The same six calls in the same order as the other CloseFiles overloads. The struct is
        /// not read.
        /// </summary>
        [DebugNameIDAttribute("00017222")]
        [DebugProcedureNameAttribute("U800-Close-Files")]
        private static void CloseFiles(ref 
                    _MF_LCTYPE_13 _MF_LCDATA)
        {
            FHREDEF(128);
            FHSETINFO(128);
            FHUSERDEF(128);
            FHUPDFIL(128);
            FHUPD_KEY(128);
            FHINSERT(128);
        }
        
        /// <summary>
        /// The one local-data struct here without an AxisDictionaryVersion field. It holds a
        /// definition count, the program and field names to find, the program name found, and the
        /// records retrieved.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct _MF_LCTYPE_14
        {
            
            /// <summary>
            /// An int count, so it can hold at most int.MaxValue definitions.
            /// </summary>
            public int Definition_Count;
            
            public Configuration ConfigClass;
            
            public short WSVariables_Fields_TableNumber;
            
            public string Program_Name_To_Find;
            
            public string Field_Name_To_Find;
            
            public string Program_Name_Found;
            /// <summary>
            /// A record looked up by key, unlike the _RetreivedByMethod records in _MF_LCTYPE_13.
            /// </summary>
            public ProgramsUsingThisField ProgramsUsingThisField_Retrieved_ByKey;
            
            public Field RetreivedField;
            public byte[] _MF_LCBLOCK;
            public QuabeVex.COBOL.Program.RunUnitThread _MF_THREAD_ID;
        }
        
        /// <summary>
        /// Local data for finding the programs that call a given program. It holds the name to
        /// find, the calling name, a record looked up by key, and the resulting collection.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct _MF_LCTYPE_15
        {
            
            public string AxisDictionaryVersion;
            public Configuration ConfigClass;
            
            /// <summary>
            /// An int record total that sits alongside the collection it describes.
            /// </summary>
            public int TotalNumberOfRecords;
            
            public short WSVariables_Fields_TableNumber;
            
            public int WSData_ProgramColKey;
            
            public string ProgramNameToFind;
            
            public string ProgramCallingName;
            
            public ProgramsCallingThisProgram ProgramsCallingThisProgram_ByKeyPro;
            
            public ProgramsCallingThisProgramCollection ProgramsCallingThisProgramList;
            public byte[] _MF_LCBLOCK;
            public QuabeVex.COBOL.Program.RunUnitThread _MF_THREAD_ID;
        }

        /// <summary>
        /// The same six calls in the same order as the other CloseFiles overloads. The struct is
        /// not read.
        /// </summary>
        [DebugNameIDAttribute("00018807")]
        [DebugProcedureNameAttribute("U800-Close-Files")]
        private static void CloseFiles(ref 
                    _MF_LCTYPE_15 _MF_LCDATA)
        {
            FHREDEF(128);
            FHSETINFO(128);
            FHUSERDEF(128);
            FHUPDFIL(128);
            FHUPD_KEY(128);
            FHINSERT(128);
        }
    }
}
