/*
 * Declares the managed COM view of a VISA resource manager component, and the plumbing that turns
 * its outgoing calls into .NET delegate calls. _IVisaRMCallbacksEvents_EventProvider wraps a
 * connection point container. Its first add_ call runs Init, which finds one connection point by a
 * GUID and starts a list of sinks. Each add_ makes a new _IVisaRMCallbacksEvents_SinkHelper,
 * advises it, keeps its cookie and stores the handler in one delegate field, so incoming calls
 * reach that delegate. Each remove_ unadvises one matching helper; when the last one goes, it
 * releases the connection point so a later add_ starts over.
 */
namespace VisaRM
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is produced, so COM sees a helper only
    /// through the interfaces it implements. That is how the connection point, which receives it in
    /// Advise, calls it as an _IVisaRMCallbacksEvents sink.
    /// </summary>
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IVisaRMCallbacksEvents_SinkHelper : _IVisaRMCallbacksEvents
    {
        /// <summary>
        /// A helper built by the provider below gets exactly one of these five delegates set,
        /// because each add_ method creates its own helper and assigns only the field for its
        /// event. The other four stay null and their calls are ignored.
        /// </summary>
        public _IVisaRMCallbacksEvents_DetectSerialPortProcEventHandler m_DetectSerialPortProcDelegate;
        public _IVisaRMCallbacksEvents_ExecuteCommandProcEventHandler m_ExecuteCommandProcDelegate;
        public _IVisaRMCallbacksEvents_LogEventProcEventHandler m_LogEventProcDelegate;
        public _IVisaRMCallbacksEvents_InstrumentFoundProcEventHandler m_InstrumentFoundProcDelegate;
        public _IVisaRMCallbacksEvents_StatusProcEventHandler m_StatusProcDelegate;
        /// <summary>
        /// Cookie returned by Advise when this helper was subscribed. It stays 0 until then, and
        /// the provider's remove_ methods pass it to Unadvise to end exactly this helper's
        /// subscription.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Invoked by the event source through the connection point. The string is forwarded
        /// unchanged to the stored delegate. When the helper was subscribed for some other event
        /// the field is null and the call returns without effect.
        /// </summary>
        public void DetectSerialPortProc(string a)
        {
            if (m_DetectSerialPortProcDelegate != null)
            {
                m_DetectSerialPortProcDelegate(a);
                return;
            }
        }
        
        /// <summary>
        /// Same forwarding rule as DetectSerialPortProc: the call reaches a handler only on the
        /// helper made by add_ExecuteCommandProc, and every other helper drops it.
        /// </summary>
        public void ExecuteCommandProc(string a)
        {
            if (m_ExecuteCommandProcDelegate != null)
            {
                m_ExecuteCommandProcDelegate(a);
                return;
            }
        }
        
        /// <summary>
        /// Forwards to the handler stored by add_LogEventProc. On a helper subscribed for any other
        /// event the delegate is null and nothing happens.
        /// </summary>
        public void LogEventProc(string a)
        {
            if (m_LogEventProcDelegate != null)
            {
                m_LogEventProcDelegate(a);
                return;
            }
        }
        
        /// <summary>
        /// The only event here with two arguments. Both a and b are passed through in the same
        /// order and without change, and the call is dropped when no InstrumentFoundProc handler
        /// was stored on this helper.
        /// </summary>
        public void InstrumentFoundProc(string a, int b)
        {
            if (m_InstrumentFoundProcDelegate != null)
            {
                m_InstrumentFoundProcDelegate(a, b);
                return;
            }
        }
        
        /// <summary>
        /// Forwards to the handler stored by add_StatusProc, or does nothing when this helper
        /// carries a different event's delegate.
        /// </summary>
        public void StatusProc(string a)
        {
            if (m_StatusProcDelegate != null)
            {
                m_StatusProcDelegate(a);
                return;
            }
        }
        
        /// <summary>
        /// Only this assembly can build helpers. The constructor sets a zero cookie and five null
        /// delegates, which is the starting state the add_ methods expect before they store a
        /// cookie and exactly one handler.
        /// </summary>
        internal _IVisaRMCallbacksEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_DetectSerialPortProcDelegate = null;
            m_ExecuteCommandProcDelegate = null;
            m_LogEventProcDelegate = null;
            m_InstrumentFoundProcDelegate = null;
            m_StatusProcDelegate = null;
        }
    }
    
    /// <summary>
    /// Puts the event add/remove pairs on top of COM connection points. The provider keeps one
    /// connection point and a list of helpers, with one helper per subscribed handler. Dispose does
    /// no work here; subscriptions end only through the remove_ methods.
    /// </summary>
    internal sealed class _IVisaRMCallbacksEvents_EventProvider : _IVisaRMCallbacksEvents_Event, global::System.IDisposable
    {
        /// <summary>
        /// Set once by the constructor and read only in Init, where the connection point is looked
        /// up from it, so re-initialising after a release uses the same container.
        /// </summary>
        private global::System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Every helper currently advised on m_ConnectionPoint, in subscription order. It is null
        /// before the first add_ and again after the last remove_ releases the connection point,
        /// and the remove_ methods read a null list as a count of 0.
        /// </summary>
        private global::System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// A null value means not initialised. Each add_ tests it to decide whether to run Init,
        /// and a remove_ sets it back to null once the last helper is gone.
        /// </summary>
        private global::System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Called under the provider's lock, and only when m_ConnectionPoint is null. It looks up
        /// the connection point for the event interface and replaces the helper list with a new
        /// empty one.
        /// </summary>
        private void Init()
        {
            global::System.Runtime.InteropServices.UCOMIConnectionPoint a_ConnectionPoint = null;
            global::System.Guid tmp_guid;
            // The Guid(byte[]) constructor needs an array of exactly 16 bytes. Changing any byte
            // below changes the interface id passed to FindConnectionPoint, so a different
            // connection point would be requested.
            byte[] tmp_byteArray = new byte[16];
            tmp_byteArray[0] = (byte)234;
            tmp_byteArray[1] = (byte)224;
            tmp_byteArray[2] = (byte)182;
            tmp_byteArray[3] = (byte)216;
            tmp_byteArray[4] = (byte)7;
            tmp_byteArray[5] = (byte)173;
            tmp_byteArray[6] = (byte)49;
            tmp_byteArray[7] = (byte)69;
            tmp_byteArray[8] = (byte)167;
            tmp_byteArray[9] = (byte)164;
            tmp_byteArray[10] = (byte)35;
            tmp_byteArray[11] = (byte)189;
            tmp_byteArray[12] = (byte)219;
            tmp_byteArray[13] = (byte)199;
            tmp_byteArray[14] = (byte)220;
            tmp_byteArray[15] = (byte)157;
            tmp_guid = new global::System.Guid(tmp_byteArray);
            // The interop signature takes the interface id by reference and returns the connection
            // point through the out parameter.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmp_guid, out a_ConnectionPoint);
            // From here on m_ConnectionPoint is non-null, which tells later add_ calls to skip
            // Init.
            m_ConnectionPoint = (global::System.Runtime.InteropServices.UCOMIConnectionPoint) a_ConnectionPoint;
            // A fresh list is made on every Init, so after a release and re-init the list holds
            // only helpers advised since then.
            m_aEventSinkHelpers = new global::System.Collections.ArrayList();
        }
        /// <summary>
        /// The lock on the provider makes add and remove run one at a time, so the list and the
        /// connection point always change together. Adding the same handler twice makes two helpers
        /// with two cookies, and each needs its own remove_ call.
        /// </summary>
        public void add_DetectSerialPortProc(_IVisaRMCallbacksEvents_DetectSerialPortProcEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                // A new helper for every handler, even when an equal handler is already
                // subscribed.
                _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = new _IVisaRMCallbacksEvents_SinkHelper();
                int tmp_dwCookie = 0;
                // Advise comes before the delegate is stored. An event arriving in between finds
                // every delegate null and is dropped by the helper's null check.
                m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_dwCookie);
                // The cookie is kept on the helper itself, so remove_ can Unadvise this
                // subscription without any separate lookup.
                tmp_EventSinkHelper.m_dwCookie = tmp_dwCookie;
                tmp_EventSinkHelper.m_DetectSerialPortProcDelegate = handler;
                // Only listed helpers can be found and unadvised by remove_DetectSerialPortProc.
                m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
            }
        }
        /// <summary>
        /// Scans from index 0 and removes only the first helper whose DetectSerialPort delegate
        /// equals handler. Delegate.Equals compares method and target, so a new delegate built over
        /// the same method and object also matches. Example: three helpers with the second matching
        /// gives tmp_cnt 3; index 1 is removed and unadvised, and since 3 &gt; 1 the connection
        /// point stays open. A handler that is not found, or an empty or null list, leaves
        /// everything unchanged.
        /// </summary>
        public void remove_DetectSerialPortProc(_IVisaRMCallbacksEvents_DetectSerialPortProcEventHandler handler)
        {
            lock (this)
            {
                // The count is read once before the loop. A null list, whether never initialised
                // or already released, counts as 0, so the loop and every use of m_ConnectionPoint
                // are skipped.
                int tmp_cnt = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                int tmp_Index = 0;
                // A do-while runs its body before testing, so this guard keeps index 0 from being
                // read from an empty list.
                if (0 < tmp_cnt)
                {
                    do 
                    {
                        _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = (_IVisaRMCallbacksEvents_SinkHelper) m_aEventSinkHelpers[tmp_Index];
                        // Helpers subscribed for other events hold null here and are passed over,
                        // so one remove_ method never unsubscribes another event's handler.
                        if (tmp_EventSinkHelper.m_DetectSerialPortProcDelegate != null && tmp_EventSinkHelper.m_DetectSerialPortProcDelegate.Equals(handler) == true)
                        {
                            m_aEventSinkHelpers.RemoveAt(tmp_Index);
                            m_ConnectionPoint.Unadvise(tmp_EventSinkHelper.m_dwCookie);
                            // tmp_cnt is the count taken before RemoveAt, so a value of 1 means
                            // the helper just removed was the last one. Example: one helper,
                            // tmp_cnt 1, so the connection point is released and both fields are
                            // nulled, and the next add_ runs Init again.
                            if (tmp_cnt <= 1)
                            {
                                // Releases the runtime callable wrapper's reference to the
                                // connection point before the field is cleared.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            // At most one subscription is removed per call, even when several
                            // helpers hold equal handlers.
                            break;
                        }
                        tmp_Index++;
                    }
                    while (tmp_Index < tmp_cnt);
                }
                return ;
            }
        }
        /// <summary>
        /// Same steps as add_DetectSerialPortProc, but the handler goes into
        /// m_ExecuteCommandProcDelegate, so this helper forwards only ExecuteCommandProc calls.
        /// </summary>
        public void add_ExecuteCommandProc(_IVisaRMCallbacksEvents_ExecuteCommandProcEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = new _IVisaRMCallbacksEvents_SinkHelper();
                int tmp_dwCookie = 0;
                m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_dwCookie);
                tmp_EventSinkHelper.m_dwCookie = tmp_dwCookie;
                tmp_EventSinkHelper.m_ExecuteCommandProcDelegate = handler;
                m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
            }
            return ;
        }
        /// <summary>
        /// Same first-match scan as remove_DetectSerialPortProc, comparing only the
        /// ExecuteCommandProc field. If the list held one helper when the scan began, the
        /// connection point is released.
        /// </summary>
        public void remove_ExecuteCommandProc(_IVisaRMCallbacksEvents_ExecuteCommandProcEventHandler handler)
        {
            lock (this)
            {
                int tmp_cnt = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                int tmp_Index = 0;
                if (0 < tmp_cnt)
                {
                    do 
                    {
                        _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = (_IVisaRMCallbacksEvents_SinkHelper) m_aEventSinkHelpers[tmp_Index];
                        // The null test comes first so that helpers subscribed to other events are
                        // skipped before Equals is reached.
                        if (tmp_EventSinkHelper.m_ExecuteCommandProcDelegate != null && tmp_EventSinkHelper.m_ExecuteCommandProcDelegate.Equals(handler) == true)
                        {
                            m_aEventSinkHelpers.RemoveAt(tmp_Index);
                            m_ConnectionPoint.Unadvise(tmp_EventSinkHelper.m_dwCookie);
                            if (tmp_cnt <= 1)
                            {
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        tmp_Index++;
                    }
                    while (tmp_Index < tmp_cnt);
                }
                return ;
            }
        }
        /// <summary>
        /// Creates and advises a new helper that carries only the LogEventProc handler, and runs
        /// Init first if the provider is not initialised.
        /// </summary>
        public void add_LogEventProc(_IVisaRMCallbacksEvents_LogEventProcEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = new _IVisaRMCallbacksEvents_SinkHelper();
                int tmp_dwCookie = 0;
                m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_dwCookie);
                tmp_EventSinkHelper.m_dwCookie = tmp_dwCookie;
                tmp_EventSinkHelper.m_LogEventProcDelegate = handler;
                m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
            }
            return ;
        }
        /// <summary>
        /// Unsubscribes the first helper whose LogEventProc delegate equals handler. It releases
        /// the connection point when that helper was the only one listed.
        /// </summary>
        public void remove_LogEventProc(_IVisaRMCallbacksEvents_LogEventProcEventHandler handler)
        {
            lock (this)
            {
                int tmp_cnt = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                int tmp_Index = 0;
                if (0 < tmp_cnt)
                {
                    do 
                    {
                        _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = (_IVisaRMCallbacksEvents_SinkHelper) m_aEventSinkHelpers[tmp_Index];
                        if (tmp_EventSinkHelper.m_LogEventProcDelegate != null && tmp_EventSinkHelper.m_LogEventProcDelegate.Equals(handler) == true)
                        {
                            m_aEventSinkHelpers.RemoveAt(tmp_Index);
                            m_ConnectionPoint.Unadvise(tmp_EventSinkHelper.m_dwCookie);
                            if (tmp_cnt <= 1)
                            {
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        tmp_Index++;
                    }
                    while (tmp_Index < tmp_cnt);
                }
                return ;
            }
        }
        /// <summary>
        /// Subscribes a handler for the two-argument event. The helper passes both the string and
        /// the int to it.
        /// </summary>
        public void add_InstrumentFoundProc(_IVisaRMCallbacksEvents_InstrumentFoundProcEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = new _IVisaRMCallbacksEvents_SinkHelper();
                int tmp_dwCookie = 0;
                m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_dwCookie);
                tmp_EventSinkHelper.m_dwCookie = tmp_dwCookie;
                tmp_EventSinkHelper.m_InstrumentFoundProcDelegate = handler;
                m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
            }
            return ;
        }
        /// <summary>
        /// First-match removal over the InstrumentFoundProc field. The break stops after one helper
        /// even if later ones hold equal delegates.
        /// </summary>
        public void remove_InstrumentFoundProc(_IVisaRMCallbacksEvents_InstrumentFoundProcEventHandler handler)
        {
            lock (this)
            {
                int tmp_cnt = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                int tmp_Index = 0;
                if (0 < tmp_cnt)
                {
                    do 
                    {
                        _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = (_IVisaRMCallbacksEvents_SinkHelper) m_aEventSinkHelpers[tmp_Index];
                        if (tmp_EventSinkHelper.m_InstrumentFoundProcDelegate != null && tmp_EventSinkHelper.m_InstrumentFoundProcDelegate.Equals(handler) == true)
                        {
                            m_aEventSinkHelpers.RemoveAt(tmp_Index);
                            m_ConnectionPoint.Unadvise(tmp_EventSinkHelper.m_dwCookie);
                            if (tmp_cnt <= 1)
                            {
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        tmp_Index++;
                    }
                    while (tmp_Index < tmp_cnt);
                }
                return ;
            }
        }
        /// <summary>
        /// Last of the five add_ methods, using the same lazy Init, Advise, cookie and list steps
        /// with the StatusProc field.
        /// </summary>
        public void add_StatusProc(_IVisaRMCallbacksEvents_StatusProcEventHandler handler)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = new _IVisaRMCallbacksEvents_SinkHelper();
                int tmp_dwCookie = 0;
                m_ConnectionPoint.Advise(tmp_EventSinkHelper, out tmp_dwCookie);
                tmp_EventSinkHelper.m_dwCookie = tmp_dwCookie;
                tmp_EventSinkHelper.m_StatusProcDelegate = handler;
                m_aEventSinkHelpers.Add(tmp_EventSinkHelper);
            }
            return ;
        }
        /// <summary>
        /// Removes one StatusProc subscription. Like every remove_ here, it does nothing when the
        /// list is null or has no matching helper.
        /// </summary>
        public void remove_StatusProc(_IVisaRMCallbacksEvents_StatusProcEventHandler handler)
        {
            lock (this)
            {
                int tmp_cnt = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                int tmp_Index = 0;
                if (0 < tmp_cnt)
                {
                    do 
                    {
                        _IVisaRMCallbacksEvents_SinkHelper tmp_EventSinkHelper = (_IVisaRMCallbacksEvents_SinkHelper) m_aEventSinkHelpers[tmp_Index];
                        if (tmp_EventSinkHelper.m_StatusProcDelegate != null && tmp_EventSinkHelper.m_StatusProcDelegate.Equals(handler) == true)
                        {
                            m_aEventSinkHelpers.RemoveAt(tmp_Index);
                            m_ConnectionPoint.Unadvise(tmp_EventSinkHelper.m_dwCookie);
                            if (tmp_cnt <= 1)
                            {
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                        tmp_Index++;
                    }
                    while (tmp_Index < tmp_cnt);
                }
                return ;
            }
        }
        /// <summary>
        /// Only casts and stores the container; no connection point is looked up until the first
        /// add_. The cast throws InvalidCastException when the object does not implement
        /// UCOMIConnectionPointContainer.
        /// </summary>
        public _IVisaRMCallbacksEvents_EventProvider(object Container)
        {
            m_ConnectionPointContainer = (global::System.Runtime.InteropServices.UCOMIConnectionPointContainer) Container;
        }
        /// <summary>
        /// Empty body: disposing the provider neither unadvises the remaining helpers nor releases
        /// the connection point.
        /// </summary>
        public void Dispose()
        {
        }
    }
    /// <summary>Interface IVisaRM</summary>
    [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [global::System.Runtime.InteropServices.GuidAttribute(@"82D571F4-9B6A-489F-8071-DDD5ACC67558")]
    [global::System.Runtime.InteropServices.ComImport()]
    public interface IVisaRM
    {
        #region Methods

        /// <summary>
        /// IVisaRM is a pure dispatch interface, so each call is bound through IDispatch by the
        /// DispId number, not by its position in this declaration. Ids run 1 to 24 here, and each
        /// must match the number the component uses.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Cleanup();

        /// <summary>
        /// The result comes back as a BSTR and is turned into a managed string. count is passed by
        /// reference, so the component can write a value back into it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        string GetResList(ref short count);
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        string QueryResc(short resFlags, ref short count);

        /// <summary>
        /// resDesc goes in as a BSTR. phShmem and retRescDesc are by reference and can be changed
        /// by the call, and the short return value comes straight from the component.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        short RmOpenSesn([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string resDesc, ref int phShmem, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] ref string retRescDesc);

        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        short RmCloseSesn([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string resDesc);

        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool RmParse([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string name, ref short intftype, ref short intnum);

        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void MaximizeDialog();

        /// <summary>
        /// regex goes in as a BSTR and findlist is an in/out BSTR. The int result is returned as
        /// the component produces it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(8)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int RmFindSesn([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string regex, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] ref string findlist);

        [global::System.Runtime.InteropServices.DispIdAttribute(9)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int RmDebugInfo(ref int phShmem);

        /// <summary>
        /// One input name and five by-reference outputs: two ints and three BSTR strings, each of
        /// which the component can overwrite.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(10)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int RmParseRsrcEx([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string rsrcName, ref int intftype, ref int intfNum, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] ref string rsrcClass, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] ref string unaliasedName, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] ref string aliasName);

        [global::System.Runtime.InteropServices.DispIdAttribute(11)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int StartRmUpdate([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string rsrcName);

        /// <summary>
        /// The callbacks object travels as a COM interface pointer. Here it is by reference, so the
        /// component can hand back an instance; SetCallbackInstance passes one in.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(12)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetCallbackInstance([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)] ref VisaRM.VisaRMCallbacks pCallbackInstance);

        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetCallbackInstance([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)] VisaRM.VisaRMCallbacks pCallbackInstance);

        [global::System.Runtime.InteropServices.DispIdAttribute(14)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SendCommand([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string command);

        /// <summary>
        /// The flag is declared as int, so callers pass a number rather than a bool.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(15)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void CallMonitorCapture(int bCapture);

        [global::System.Runtime.InteropServices.DispIdAttribute(16)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool GetCallMonitorCaptureState();

        /// <summary>
        /// property is declared with no MarshalAs, so it is sent as the enum's underlying int,
        /// which means the values of VISA_RESOURCE_PROPERTY must match what the component expects.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(17)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int GetResourceProperty([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ResourceName, VisaRM.VISA_RESOURCE_PROPERTY property, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] ref string value);

        [global::System.Runtime.InteropServices.DispIdAttribute(18)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int HostSearch([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string hostName);

        [global::System.Runtime.InteropServices.DispIdAttribute(19)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int InitiateSerialSearch();

        [global::System.Runtime.InteropServices.DispIdAttribute(20)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int DetectSerialPortSetting([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ResourceName);

        [global::System.Runtime.InteropServices.DispIdAttribute(21)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AbortSerialSettingDetection();

        [global::System.Runtime.InteropServices.DispIdAttribute(22)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int ForceUnlock([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ResourceName);

        [global::System.Runtime.InteropServices.DispIdAttribute(23)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool IsRmUpdateActive();

        /// <summary>
        /// Both the resource name and the alias are sent as BSTRs, and the int result is returned
        /// unchanged.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(24)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int SetAlias([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ResourceName, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string alias);

        #endregion

    }
    /// <summary>Interface IVisaRMCallbacks</summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FDual | global::System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible | global::System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [global::System.Runtime.InteropServices.GuidAttribute(@"147F9E63-F02D-4E12-A325-AAF11CCFE1D2")]
    [global::System.Runtime.InteropServices.ComImport()]
    public interface IVisaRMCallbacks
    {
        #region Methods

        /// <summary>
        /// IVisaRMCallbacks has no InterfaceType attribute, so it is dual by default and calls can
        /// go through its vtable. That makes the order of these five declarations significant,
        /// unlike IVisaRM. There is no PreserveSig, so a failing HRESULT surfaces as an exception.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RefreshList([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ResourceName);

        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Status([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrStatus);

        /// <summary>
        /// Takes a BSTR and an int, the same shape as the two arguments of the InstrumentFoundProc
        /// event.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void InstrumentName([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrInstrumentName, int intftype);

        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SendCommand([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string command);

        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SendSerialSetting([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string setting);

        #endregion

    }
    /// <summary>Enum VISA_RESOURCE_PROPERTY</summary>
    public enum VISA_RESOURCE_PROPERTY
    {
        /// <summary>
        /// Each value is set explicitly from 0 to 5. These numbers are what GetResourceProperty
        /// receives, so reordering the members does not change the calls but changing the numbers
        /// does.
        /// </summary>
        VISA_RESOURCE_PROPERTY_WEBPAGE = 0,
        VISA_RESOURCE_PROPERTY_LOCATIONINFO = 1,
        VISA_RESOURCE_PROPERTY_ALIAS = 2,
        VISA_RESOURCE_PROPERTY_LOCKSTATUS = 3,
        VISA_RESOURCE_PROPERTY_SHARELOCKSTATUS = 4,
        VISA_RESOURCE_PROPERTY_RESOURCENAME = 5,
    }
    /// <summary>CoClass VisaRMCallbacksClass</summary>
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.ComSourceInterfacesAttribute("VisaRM._IVisaRMCallbacksEvents\0\0")]
    [global::System.Runtime.InteropServices.GuidAttribute("E8C7E381-2307-4494-8C12-388AAB5A34EF")]
    [global::System.Runtime.InteropServices.ComImport()]
    public class VisaRMCallbacksClass : VisaRM.IVisaRMCallbacks, VisaRM.VisaRMCallbacks, VisaRM._IVisaRMCallbacksEvents_Event
    {
        #region Methods

        /// <summary>
        /// The extern members have no managed body; calls go through the COM object that the
        /// runtime creates from the class GUID when this ComImport class is built with new. The
        /// ComSourceInterfaces string ends with two null characters, ending its list of source
        /// interfaces after _IVisaRMCallbacksEvents.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void RefreshList([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ResourceName);
        /// <summary>
        /// Like every member of this class, it is bound by DispId, here 2, and its parameters match
        /// the IVisaRMCallbacks declaration.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Status([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrStatus);
        /// <summary>
        /// The int is passed by value and the name as a BSTR, the same as in
        /// IVisaRMCallbacks.InstrumentName.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void InstrumentName([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrInstrumentName, int intftype);
        /// <summary>
        /// This is the callbacks class's own SendCommand with DispId 4; it is separate from
        /// IVisaRM.SendCommand, which has DispId 14.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SendCommand([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string command);
        /// <summary>
        /// The last declared member, DispId 5, matching the final slot of IVisaRMCallbacks.
        /// </summary>
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SendSerialSetting([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string setting);

        #endregion

    }
}
