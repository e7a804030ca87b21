/*
 * Data carriers for session-based decoding: an internal per-session record, a public counterpart
 * with the same seven properties, and request and result shapes for single and batch decodes. No
 * type here has behavior; every value is a plain auto-property set by its users.
 */
using System;

namespace CalibLibrary.Services
{
    /// <summary>
    /// Internal session data holder
    /// </summary>
    internal class SessionData
    {
        public string SessionId { get; set; }
        public AppType AppType { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime LastAccessedAt { get; set; }
        public bool IsDataLoaded { get; set; }
        public int DataSize { get; set; }
        public int DecodeCount { get; set; }
    }

    /// <summary>
    /// Session information with statistics
    /// </summary>
    public class SessionInfo
    {
        public string SessionId { get; set; }
        public AppType AppType { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime LastAccessedAt { get; set; }
        public bool IsDataLoaded { get; set; }
        public int DataSize { get; set; }
        public int DecodeCount { get; set; }
    }

    /// <summary>
    /// Request object for batch decoding operations
    /// </summary>
    public class SampleRequest
    {
        /// <summary>
        /// Typed as object to match the channel parameter of IADCDecoder.DecodeADC, so a value of
        /// any channel enum can be carried.
        /// </summary>
        public object Channel { get; set; }
        public int RawSample { get; set; }
    }

    /// <summary>
    /// Result of load data operation
    /// </summary>
    public class LoadDataResult
    {
        public bool Success { get; set; }
        public string SessionId { get; set; }
        public int DataSize { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Result of decode operation
    /// </summary>
    public class DecodeResult
    {
        public bool Success { get; set; }
        public string SessionId { get; set; }
        /// <summary>
        /// Repeats the input sample next to DecodedValue and Channel, so a single result can be
        /// matched to its request.
        /// </summary>
        public int RawSample { get; set; }
        public double DecodedValue { get; set; }
        public object Channel { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// Result of batch decode operation
    /// </summary>
    public class BatchDecodeResult
    {
        public bool Success { get; set; }
        public string SessionId { get; set; }
        public DecodeResult[] Results { get; set; }
        /// <summary>
        /// Stored separately from Results; nothing here keeps TotalSamples or SuccessfulSamples in
        /// step with the array's length or its Success flags.
        /// </summary>
        public int TotalSamples { get; set; }
        public int SuccessfulSamples { get; set; }
        public string ErrorMessage { get; set; }
    }
}
