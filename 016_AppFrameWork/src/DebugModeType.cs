namespace AppFrameWork
{
    /// <summary>
    /// DEBUG is zero, so default(DebugModeType) is DEBUG.
    /// </summary>
    public enum DebugModeType
    {
        DEBUG,
        STATUS
    }
}
