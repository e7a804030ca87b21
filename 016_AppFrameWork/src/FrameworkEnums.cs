/*
 * Declares the host-side state enums for error level, Ethernet link, host, execution and app
 * state, and host events. It also declares the delegate types that framework callbacks must match.
 * Some delegates take a bool flag named for invoke-required checks.
 */
using System;

namespace AppFrameWork
{
    /// <summary>
    /// INFORMATION 0 to NO_ERROR 4 by order, so the default value 0 is INFORMATION, not NO_ERROR.
    /// </summary>
    public enum ErrorLevel
    {
        INFORMATION = 0,
        WARNING,
        FATAL_ERROR,
        QUESTION,
        NO_ERROR
    }

    public enum EthernetConnectionState
    {
        CONNECTED = 0,
        DISCONNECTED,
    }

    /// <summary>
    /// READY, BUSY and ERROR are 0 to 2 by order, and the rest are pinned from 3 to 26. Busy, Error
    /// and Ready alias the uppercase members, while WAIT (25) and Idle (14) are values of their
    /// own.
    /// </summary>
    public enum HostState
    {
        READY = 0,
        BUSY,
        ERROR,
        AbortingTest = 3,
        Busy = BUSY,
        C2SnifferMode = 4,
        CABLE_READ = 5,
        CommandInProgress = 6,
        CONFIGURATION = 7,
        DataLoading = 8,
        Done = 9,
        Error = ERROR,
        Executing = 10,
        HOST_GET_CAPABILITY = 11,
        HOST_NORMALUSECASE = 12,
        HOST_ONLINE_MODE = 13,
        Idle = 14,
        IdleAfterTestExecution = 15,
        Loaded = 16,
        LoadingProgress = 17,
        Normal = 18,
        NotImplemented = 19,
        Ready = READY,
        Running = 20,
        Testing = 21,
        Test_Running = 22,
        UnInitialized = 23,
        UnLoaded = 24,
        WAIT = 25,
        WaitingforCommand = 26,
    }

    public enum BRIVATRAExecState
    {
        ONLINE = 0,
        OFFLINE,
        Offline = OFFLINE,
    }

    public enum BRIVATRAAppState
    {
        REMOTE = 0,
        LOCAL
    }

    /// <summary>
    /// COUNT follows the last event and equals the number of events before it, 1 here. An event
    /// added before COUNT keeps that true; one added after it does not.
    /// </summary>
    public enum HostEvents
    {
        RUN_WITHOUT_AUQ = 0,
        COUNT
    }

    public delegate void DelegateHostEvents(HostEvents iEventIndex, bool enable);

    public delegate void DelegateUpdateFrmFromImage(int iMsgIndex);

    public delegate void DelegateOnRunButtonClick();

    public delegate void DelegateStatusMessage(bool IsInvokeRequired);

    public delegate void DelegateStatusLogger(bool IsInvokeRequired, string status);

    public delegate void DelegateResetFWReadAPI();

    public delegate void DelegateForceStopEvents(bool IsInvokeRer);

    /// <summary>
    /// The only delegate here that returns a value, a bool.
    /// </summary>
    public delegate bool DelegateAbortDataReadThread(bool IsInvokeRer, bool updateTstResult);

    public delegate void DelegateResultLogger(string strResultInfo);

    public delegate void DelegateThumbNailViewer(bool IsInvokeRequired, String location, TestResult testResult, String testInformation, String thumbNailDescription);

    public delegate void DelegateLinkFrame(int streamIndex, int frameIndex);

    /// <summary>
    /// signalEvent has a default, so a caller invoking the delegate may leave it out and
    /// SignalActivity.NONE is passed. The two indices are doubles, while BusOffset is an Int32.
    /// </summary>
    public delegate void DelegateLinkSignal(double startIndex, double endIndex, Int32 BusOffset, SignalActivity signalEvent = SignalActivity.NONE);
}
