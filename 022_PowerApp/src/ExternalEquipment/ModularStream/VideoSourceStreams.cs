/*
 * Mutable holder pairing a WebEye stream with an optional numeric ID, without validating either.
 */
using System.Security.Cryptography.X509Certificates;
using WebEye;

namespace PowerApp.ExternalEquipment.ModularStream
{
    public class VideoSourceStreams
    {
        #region Properties

        private WebEye.Stream _stream;
        public WebEye.Stream Stream
        {
            get { return _stream; }
            set { _stream = value; }
        }
        /// <summary>
        /// Nullable, so null means no ID is assigned.
        /// </summary>
        public int? StreamID { get; set; }
        #endregion
    }
}
