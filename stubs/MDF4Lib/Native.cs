// Stand-in for the native MDF4 library (MDF4Lib): native memory for the interface structs, error
// codes, and calls into the wrapper's callback objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace MDF4Lib
{
    /// <summary>
    /// The library's error codes; the wrapper's ErrorCode has the same numbers.
    /// </summary>
    public enum Err
    {
        eSuccess = 0,
        eAlreadyClosed = 1,
        eNotImplemented = 2,
        eInvalidArgument = 3,
        eIndexOutOfRange = 4,
        eNotFound = 5,
        eFileNotFound = 6,
        eInvalidFileFormat = 7,
        eNoWriteAccess = 8,
        eNoMoreRecords = 9,
        eCanceled = 10,
        eFileExists = 11,
        eValidationFailed = 12
    }

    public static unsafe class Native
    {
        /// <summary>
        /// A new native reference to the model: a struct in native memory holding a handle to it.
        /// Null for no model.
        /// </summary>
        public static T* New<T>(object model) where T : unmanaged
        {
            if (model == null)
            {
                return null;
            }
            IntPtr* p = (IntPtr*)Marshal.AllocHGlobal(IntPtr.Size);
            *p = GCHandle.ToIntPtr(GCHandle.Alloc(model));
            (model as Counted)?.AddRef();
            return (T*)p;
        }

        public static IFileManager* CreateFileManager() => New<IFileManager>(new ManagerModel());

        /// <summary>
        /// Frees a native reference; the model learns when its last reference is gone.
        /// </summary>
        public static void Release(void* p)
        {
            if (p == null)
            {
                return;
            }
            GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)p);
            (handle.Target as Counted)?.Release();
            handle.Free();
            Marshal.FreeHGlobal((IntPtr)p);
        }

        internal static object Target(IntPtr handle) => GCHandle.FromIntPtr(handle).Target;

        internal static T Get<T>(void* p) where T : class => p == null ? null : (T)Target(*(IntPtr*)p);

        internal static T Fail<T, E>(ref E errorCode, Err code) where E : struct
        {
            errorCode = (E)(object)(int)code;
            return default(T);
        }

        internal static T At<T, E>(IList<T> list, ulong index, ref E errorCode) where E : struct =>
            index < (ulong)list.Count ? list[(int)index] : Fail<T, E>(ref errorCode, Err.eIndexOutOfRange);

        internal static int Ok(object ignored) => 0;

        /// <summary>
        /// Calls a method of a callback object of the wrapper (progress, validation, log sink),
        /// converting numbers to the enum types it takes.
        /// </summary>
        internal static object Call(object target, string method, params object[] args)
        {
            if (target == null)
            {
                return null;
            }
            var info = target.GetType().GetInterfaces().Concat(new[] { target.GetType() })
                .Select(t => t.GetMethod(method)).First(m => m != null);
            var parameters = info.GetParameters();
            object[] converted = args.Select((a, i) => parameters[i].ParameterType.IsEnum ? Enum.ToObject(parameters[i].ParameterType, a) : a).ToArray();
            return info.Invoke(target, converted);
        }
    }

    /// <summary>
    /// Reports progress to an IProgressCallback of the wrapper and asks it whether to cancel.
    /// </summary>
    internal class Progress
    {
        private readonly object callback;

        public Progress(object callback, string message)
        {
            this.callback = callback;
            Native.Call(callback, "OnInitialize", message);
        }

        /// <summary>
        /// False when the caller asks to cancel.
        /// </summary>
        public bool Step(int percentage)
        {
            Native.Call(callback, "OnProgress", (byte)percentage);
            return !(bool)(Native.Call(callback, "OnCheckCancel") ?? false);
        }

        public int Finish(Err result, string message)
        {
            Native.Call(callback, "OnFinish", (int)result, message);
            return (int)result;
        }
    }

    /// <summary>
    /// A model object that counts its native references.
    /// </summary>
    [Serializable]
    public abstract class Counted
    {
        [NonSerialized] private int references;

        internal void AddRef() => references++;

        internal void Release()
        {
            if (--references == 0)
            {
                LastReleased();
            }
        }

        protected virtual void LastReleased()
        {
        }
    }
}
