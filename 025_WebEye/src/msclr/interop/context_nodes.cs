namespace msclr.interop
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    // Used to keep track of all the dependencies of the current marshaling
    // context: every IDisposable in the cleanup list is disposed together
    // with the context.
    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// Entries that are not IDisposable stay in the list but are skipped at disposal; the rest
        /// are disposed in list order, first added first.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        { }

        private void DisposeCleanUpList()
        {
            var enumer = _clean_up_list.GetEnumerator();

            // An empty list does nothing.
            if (enumer.MoveNext())
            {
                do
                {
                    var item = enumer.Current as IDisposable;

                    if (item != null)
                    {
                        item.Dispose();
                    }
                } while (enumer.MoveNext());
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the list. This class has no finalizer, so nodes
            // that are never disposed rely on their own finalizers.
            if (disposing)
            {
                DisposeCleanUpList();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

    // Used to warehouse unmanaged memory in the marshaling cleanup list.
    internal class UnmanagedBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        ~UnmanagedBuffer()
        {
            this.Dispose(false);
        }

        private unsafe void FreeBuffer()
        {
            Module1.unmanaged_CleanUp(_ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected unsafe virtual void Dispose(bool disposing)
        {
            // Both branches free the same buffer. The flag only records whether the call came from
            // Dispose or from the finalizer.
            if (disposing)
            {
                Module1.unmanaged_CleanUp(_ptr);
            }
            else
            {
                this.FreeBuffer();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

    }

    // Used to warehouse unmanaged memory from HGlobal();
    internal class UnmanagedUnicodeString : context_node_base, IDisposable
    {
        private IntPtr _ip;
        /// <summary>
        /// The caller's slot receives the address of the HGlobal copy as a pointer of the
        /// process's size. That pointer stays valid only until this node is disposed or finalized.
        /// </summary>
        public unsafe UnmanagedUnicodeString(char** _to_object, String _from_object)
        {
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)(_ip.ToPointer());
        }

        ~UnmanagedUnicodeString()
        {
            this.Dispose(false);
        }

        private void __cleanup_implementation()
        {
            // StringToHGlobalUni returns IntPtr.Zero for a null source string, so in that case
            // there is nothing to free.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.__cleanup_implementation();
            }
            else
            {
                this.__cleanup_implementation();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

}
