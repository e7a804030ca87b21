/*
 * Plain request bodies for the decoder API: creating a session from an app type and id, loading a
 * FRAM byte image, decoding one raw sample on a channel, and decoding a batch of samples at once.
 */
using CalibLibrary.Common;
using CalibLibrary.Common.Interfaces;
using CalibLibrary.Services;

namespace CalibLibrary.API.Controllers
{
    public class CreateSessionRequest
    {
        public AppType AppType { get; set; }
        public string SessionId { get; set; }
    }
    public class LoadDataRequest
    {
        public byte[] FramData { get; set; }
    }
    public class DecodeRequest
    {
        public object Channel { get; set; }  // Can be enum or channel name string
        public int RawSample { get; set; }
    }
    public class BatchDecodeRequest
    {
        public SampleRequest[] Samples { get; set; }
    }
}
