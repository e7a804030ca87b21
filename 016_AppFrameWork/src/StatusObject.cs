namespace AppFrameWork
{
    /// <summary>
    /// A status line sent through Host.UpdateStatusDelegate, with the progress value that goes with it.
    /// </summary>
    public class StatusObject
    {
        public string StatusMsg { get; private set; }
        public int Progress { get; private set; }

        public StatusObject(string statusMsg, int progress = 0)
        {
            StatusMsg = statusMsg;
            Progress = progress;
        }
    }
}
