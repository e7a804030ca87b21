namespace C2BrowserApp.Models
{
#pragma warning disable CS1591

    using AppFrameWork;

    /// <summary>
    /// This model is generated to store the Host desktop app status
    /// </summary>
    public class StatusModel
    {
        public HostState AppState;

        public EthernetConnectionState ConnectionState;


        /// <summary>
        /// Initializes a new instance of the <see cref="StatusModel"/> class.
        /// </summary>
        public StatusModel(HostState appState, EthernetConnectionState connectionState)
        {
            // Holds the two states passed in. Later changes in the host are not reflected.
            AppState = appState;
            ConnectionState = connectionState;
        }

    }
#pragma warning restore CS1591
}
