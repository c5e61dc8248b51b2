using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

namespace QuabeVex.COBOL.Runtime.Common
{
    /// <summary>
    /// A run unit: the programs that run together on a thread, with the data that the platform
    /// keeps for them from StartRunUnit until EndRunUnit.
    /// </summary>
    public class RunUnit : IDisposable
    {
        private static long lastId;
        [ThreadStatic] private static RunUnit current;

        public readonly long Id;
        public readonly PlatformRunUnitDataAbstraction PlatformData;
        public bool PrinterRedirection;
        /// <summary>
        /// The user's print-redirection procedure handed to the print API.
        /// </summary>
        public IntPtr UserPrinterRedirProc;

        /// <summary>
        /// Starts a run unit on the platform and makes it the current thread's.
        /// </summary>
        public RunUnit()
        {
            Id = Interlocked.Increment(ref lastId);
            PlatformData = RuntimePlatform.Platform.StartRunUnit(Id);
            current = this;
        }

        /// <summary>
        /// The current thread's run unit, started when the thread has none.
        /// </summary>
        public static RunUnit GetCurrentRunUnit()
        {
            return current ?? new RunUnit();
        }

        public void Dispose()
        {
            RuntimePlatform.Platform.EndRunUnit(PlatformData, Id);
            if (current == this)
            {
                current = null;
            }
        }
    }

    /// <summary>
    /// The permission checks that the runtime makes before it calls native code or shows a window.
    /// </summary>
    public static class InquirePermission
    {
        /// <summary>
        /// Whether unmanaged code may be called, asked of the platform given (RuntimePlatform's
        /// when null).
        /// </summary>
        public static bool CanUseUnmanagedCode(PlatformCommon platform)
        {
            return (platform ?? RuntimePlatform.Platform).CanUseUnmanagedCode();
        }

        public static bool CanDoWindowUI()
        {
            return RuntimePlatform.Platform.CanDoWindowUI();
        }
    }

    /// <summary>
    /// Makes a delegate that calls a method through emitted code, without reflection at each call.
    /// </summary>
    public static class DynamicMethodDelegateFactory
    {
        public static Program.DynamicMethodDelegate Create(MethodInfo method)
        {
            ParameterInfo[] parameters = method.GetParameters();
            DynamicMethod dynamicMethod = new DynamicMethod("Call" + method.Name, typeof(object),
                new[] { typeof(object), typeof(object[]) }, method.Module, true);
            ILGenerator il = dynamicMethod.GetILGenerator();
            if (!method.IsStatic)
            {
                // The target is unboxed for a value type, cast for a class.
                il.Emit(OpCodes.Ldarg_0);
                if (method.DeclaringType.IsValueType)
                {
                    il.Emit(OpCodes.Unbox, method.DeclaringType);
                }
                else
                {
                    il.Emit(OpCodes.Castclass, method.DeclaringType);
                }
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                il.Emit(OpCodes.Ldarg_1);
                il.Emit(OpCodes.Ldc_I4, i);
                il.Emit(OpCodes.Ldelem_Ref);
                il.Emit(OpCodes.Unbox_Any, parameters[i].ParameterType);
            }
            il.Emit(method.IsStatic || method.DeclaringType.IsValueType ? OpCodes.Call : OpCodes.Callvirt, method);
            if (method.ReturnType == typeof(void))
            {
                il.Emit(OpCodes.Ldnull);
            }
            else if (method.ReturnType.IsValueType)
            {
                il.Emit(OpCodes.Box, method.ReturnType);
            }
            il.Emit(OpCodes.Ret);
            return (Program.DynamicMethodDelegate)dynamicMethod.CreateDelegate(typeof(Program.DynamicMethodDelegate));
        }
    }
}
