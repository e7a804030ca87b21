namespace b
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.Serialization;
    using System.Security;
    using System.Threading;

    /// <summary>
    /// Calls the registered handlers when the application domain unloads or the process exits.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Guards access to the registered handlers.
        /// </summary>
        private static object @lock = new object();

        /// <summary>
        /// Static constructor that creates the single instance.
        /// </summary>
        [SecurityCritical]
        static ModuleUninitializer()
        {
            // Touching the type creates the single instance, and its constructor subscribes the
            // unload handler.
            _ModuleUninitializer = new ModuleUninitializer();
        }

        /// <summary>
        /// Assigns the unload handler to DomainUnload and ProcessExit.
        /// </summary>
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate serves both events, so handlers run on domain unload or on process
            // exit. Nothing empties the stack after a run, so if both events are raised in a
            // domain the handlers run again.
            EventHandler tempEventHandler = new EventHandler(this.SingletonDomainUnload);

            AppDomain.CurrentDomain.DomainUnload += tempEventHandler;
            AppDomain.CurrentDomain.ProcessExit += tempEventHandler;
        }

        /// <summary>
        /// Register a task to dispose on unload.
        /// </summary>
        /// <param name="handler">The handler to call on unload</param>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            // This marks the following try as a constrained execution region. The finally block is
            // prepared ahead, so it releases the lock even under out-of-memory or thread abort.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // The ref overload sets lockTaken only once the lock is actually held, so the
                // finally never exits a lock this thread did not take.
                Monitor.Enter(@lock, ref lockTaken);
                // The handler's code is prepared now, so calling it during unload does not depend
                // on JIT compilation succeeding at that point.
                RuntimeHelpers.PrepareDelegate(handler);
                // Because this is a stack, handlers run with the last registered first.
                this.Push(handler);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }

        internal static ModuleUninitializer _ModuleUninitializer;

        /// <summary>
        /// Calls all the handlers
        /// </summary>
        [SecurityCritical]
        [PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);

                // Handlers run while the lock is held. A handler that calls AddHandler re-enters
                // the lock on the same thread and changes the stack, so the next MoveNext throws
                // InvalidOperationException.
                IEnumerator enumerator = this.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        EventHandler item = (EventHandler)enumerator.Current;
                        // If a handler throws, the remaining handlers are skipped. The enumerator
                        // is still disposed and the lock is still released.
                        item(source, arguments);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }
    }

    /// <summary>
    /// An exception type for when a C++/CLI module fails to load
    /// </summary>
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        /// <summary>
        /// used to de-serialize ModuleLoadException
        /// </summary>
        /// <param name="info">The object holding all the relevant data.</param>
        protected ModuleLoadException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructs a new ModuleLoadException with its message set to
        /// msg, inner exception set to innerException as well as the stack trace.
        /// </summary>
        /// <param name="message">The error message that explains the reason for this exception.</param>
        /// <param name="innerException">The exception that caused this exceptin to be thrown.</param>
        public ModuleLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructs a new ModuleLoadException with its message set to
        /// msg.
        /// </summary>
        /// <param name="message">The error message that explains the reason for this exception.</param>
        public ModuleLoadException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// An exception type for when an exception is thrown during module lock load or module load phases.
    /// </summary>
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        private const string formatString = "\n{0}: {1}\n" +
                                            "--- Start of primary exception ---\n" +
                                            "{2}\n" +
                                            "--- End of primary exception ---\n\n" +
                                            "--- Start of nested exception ---\n" +
                                            "{3}\n" +
                                            "--- End of nested exception ---\n";

        /// <summary>
        /// The exception that was thrown if an exception is thrown while calling the unload handler.  May be null
        /// </summary>
        private Exception nestedException;

        /// <summary>
        /// used to de-serialize ModuleLoadHanlderException
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        protected ModuleLoadExceptionHandlerException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
            // This key must match the one written in GetObjectData, or deserialization fails.
            NestedException = (Exception)(info.GetValue("NestedException", typeof(Exception)));
        }

        /// <summary>
        /// Constructs a new exception with its message set to message as well as the innerException and nestedException
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that caused this exception to be thrown, must not be null</param>
        /// <param name="nestedException">The exception thrown while calling the load handler.  May be null.</param>
        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) :
            base(message, innerException)
        {
            NestedException = nestedException;
        }

        /// <summary>
        /// Nested exceptions handled from within the module load handler.  May be null.
        /// </summary>
        public Exception NestedException
        {
            get { return nestedException; }
            set { nestedException = value; }
        }

        /// <summary>
        /// The string rep of a object of this type.  Handles co-term situations.
        /// </summary>
        public override string ToString()
        {
            // Either exception may be null, and its section is then left blank. For message "m",
            // inner text "i" and no nested exception, the result is
            // "\nb.ModuleLoadExceptionHandlerException: m\n--- Start of primary exception
            // ---\ni\n--- End of primary exception ---\n\n--- Start of nested exception ---\n\n---
            // End of nested exception ---\n".
            string innerStr, nestedStr;

            if (InnerException != null) {
                innerStr = InnerException.ToString();
            } else {
                innerStr = string.Empty;
            }

            if (NestedException != null)
            {
                nestedStr = NestedException.ToString();
            }
            else
            {
                nestedStr = string.Empty;
            }

            object[] formatArgs = new object[] {
                GetType(),
                Message == null ? string.Empty : Message,
                innerStr == null ? string.Empty : innerStr,
                nestedStr == null ? string.Empty : nestedStr};
            return string.Format(formatString, formatArgs);
        }

        /// <summary>
        /// Serialize this type.
        /// </summary>
        /// <param name="info">The serialized info.</param>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // This is stored under the key the deserialization constructor reads. Renaming either
            // side breaks the round trip.
            info.AddValue("NestedException", NestedException, typeof(Exception));
        }
    }
}
