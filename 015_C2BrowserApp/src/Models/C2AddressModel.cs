namespace C2BrowserApp.Models
{
    /// <summary>
    /// IP Address Model
    /// </summary>
    public class C2AddressModel
    {
        /// <summary>
        /// IP Address
        /// </summary>
        public string IPAddress;

        /// <summary>
        /// IsActive
        /// </summary>
        public bool IsActive;

        /// <summary>
        /// Initializes a new instance of the <see cref="C2AddressModel"/> class
        /// </summary>
        /// <param name="ipAddress">IPAddress</param>
        /// <param name="isActive">IsActive</param>
        public C2AddressModel(string ipAddress, bool isActive)
        {
            // Values are stored exactly as given. No format check is made on the address.
            this.IPAddress = ipAddress;
            this.IsActive = isActive;
        }
    }
}
