namespace AppFrameWork
{
    /// <summary>
    /// An error report handed to Host.HandleError: its level decides how it is shown.
    /// </summary>
    public class ErrorHandler
    {
        public ErrorLevel ErrorLevel { get; set; }
        public string ErrorString { get; set; }
    }
}
