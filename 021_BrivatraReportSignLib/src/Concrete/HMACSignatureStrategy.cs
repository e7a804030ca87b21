/*
 * Computes and checks HMAC-SHA256 signatures over text content. The key is derived from the
 * content itself, so signing and verifying need nothing but the content. Verification recomputes
 * the signature and compares it with the one supplied.
 */
using Brivatra.Report.SignLib.Interface;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Brivatra.Report.SignLib.Concrete
{
    /// <summary>
    /// Represents the HMAC signature strategy.
    /// </summary>
    public class HMACSignatureStrategy : ISignatureStrategy
    {
        /// <summary>
        /// Generates a key based on the content.
        /// </summary>
        /// <param name="content">The content of the file.</param>
        /// <returns>The generated key.</returns>
        private string GenerateKey(string content)
        {
            // The key is the content's character count written as decimal text. For example, "abc"
            // gives the key "3" and an empty string gives "0".
            return content.Length.ToString();
        }

        /// <summary>
        /// Generates the signature for the content.
        /// </summary>
        /// <param name="content">The content to be signed.</param>
        /// <returns>The generated signature.</returns>
        public string GenerateSignature(string content)
        {
            // The key depends only on the length, so two contents of equal length share a key, and
            // only the message bytes tell them apart.
            string key = GenerateKey(content);
            // The key and the message are both encoded as UTF-8. The using block disposes the HMAC
            // instance once the single hash is taken.
            using (var hmacsha256 = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                byte[] hashValue = hmacsha256.ComputeHash(Encoding.UTF8.GetBytes(content));
                // SHA-256 gives 32 bytes, so the Base64 result is always 44 characters, ending in
                // one '='.
                return Convert.ToBase64String(hashValue);
            }
        }

        /// <summary>
        /// Verifies the signature of the content.
        /// </summary>
        /// <param name="content">The content to be verified.</param>
        /// <param name="signature">The signature to be verified against.</param>
        /// <returns>True if the signature matches the content; otherwise, false.</returns>
        public bool VerifySignature(string content, string signature)
        {
            // Verification re-signs the content, so GenerateSignature is the only definition of a
            // valid signature.
            string key = GenerateSignature(content);
            // The comparison is ordinal and case-sensitive. A null signature makes Equals return
            // false rather than throw.
            return key.Equals(signature, StringComparison.Ordinal);
        }
    }
}
