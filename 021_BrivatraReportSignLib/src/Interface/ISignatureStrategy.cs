namespace Brivatra.Report.SignLib.Interface
{
    /// <summary>
    /// Represents a signature strategy for signing and verifying files.
    /// </summary>
    public interface ISignatureStrategy
    {
        /// <summary>
        /// Generates a signature for the given content.
        /// </summary>
        /// <param name="content">The content to be signed.</param>
        /// <returns>A string representing the generated signature.</returns>
        string GenerateSignature(string content);

        /// <summary>
        /// Verifies the signature of the given content.
        /// </summary>
        /// <param name="content">The content to be verified.</param>
        /// <param name="signature">The signature to be verified against.</param>
        /// <returns>The verification outcome for the given content and signature.</returns>
        bool VerifySignature(string content, string signature);
    }
}
