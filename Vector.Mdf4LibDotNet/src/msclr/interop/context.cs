/*
 * Helpers that tie unmanaged allocations to managed objects so they can be freed through
 * IDisposable. A marshal_context keeps a list of objects and disposes each disposable one in list
 * order. MarshaledString copies a string into unmanaged memory as UTF-16 and hands the pointer
 * back through an out pointer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    // context_node_base -- base class for all context nodes
    internal class context_node_base
    {
        /// <summary>
        /// A static that is shared by every subclass and starts true.
        /// </summary>
        public static bool _Needs_Context = true;
    }

    // marshal_context -- Simple context to be initialized with marshalling state information used for cleanup
    internal class marshal_context : IDisposable
    {
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        private void CleanUp()
        {
            // Entries that are not IDisposable are skipped, and the entries are disposed in
            // insertion order.
            foreach (object o in _clean_up_list)
            {
                IDisposable d = o as IDisposable;
                if (d != null)
                {
                    d.Dispose();
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // A finalizer-path call, with disposing false, frees nothing.
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class UnmanagedBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void FreeBuffer()
        {
            NativeMethods.DeleteArray(_ptr);
        }

        protected virtual void Dispose(bool disposing)
        {
            FreeBuffer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class MarshaledString : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe MarshaledString(char** _to_object, string _from_object)
        {
            // A null string yields IntPtr.Zero, so the target pointer is set to null.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        private void FreeString()
        {
            // Zeroing _ip after freeing makes a second Dispose harmless.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
                _ip = IntPtr.Zero;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            FreeString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
