/*
 * Checks every signed report under a folder tree and collects a summary. VerifySignatureReports
 * lists the candidate files and sends each one to a per-format Process method. That method
 * extracts the embedded signature, strips it to rebuild the same canonical content the signer
 * hashed, and calls VerifyAndGroupFile. Only files whose signature fails to match are added to the
 * shared fileGroups dictionary. Files with no signature, or whose processing throws, still count
 * as tampered but appear in no group. Results are returned in a VerifierResult, not thrown.
 */
using Brivatra.Report.SignLib.Interface;
using iText.Kernel.Pdf;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using iText.Kernel.XMP;
using Brivatra.Report.SignLib.FileVerificationModel;

namespace Brivatra.Report.SignLib.Context
{
    /// <summary>
    /// Provides functionality to verify HMAC signatures for various report files.
    /// </summary>
    public class HMACVerifier
    {
        /// <summary>
        /// The strategy must produce the same signatures as the one used for signing, or every
        /// signed file reports as tampered.
        /// </summary>
        private readonly ISignatureStrategy _signatureStrategy;

        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <param name="signatureStrategy">Signature Strategy</param>
        /// <exception cref="ArgumentNullException">signatureStrategy is Null</exception>
        public HMACVerifier(ISignatureStrategy signatureStrategy)
        {
            _signatureStrategy = signatureStrategy ?? throw new ArgumentNullException(nameof(signatureStrategy));
        }

        /// <summary>
        /// Verifies the signature of reports in a specified folder.
        /// </summary>
        /// <param name="folderLoc">The folder containing reports to verify.</param>
        /// <returns>A <see cref="VerifierResult"/> containing the verification results.</returns>
        public VerifierResult VerifySignatureReports(string folderLoc)
        {
            // The result starts with defaults, so an early return or an exception still yields an
            // empty, non-null result.
            VerifierResult results = new VerifierResult();
            int tamperedCount = 0;

            try
            {
                // Null or empty input is only logged here. Directory.Exists returns false for it,
                // so the next check returns "Directory does not exist.".
                if (string.IsNullOrEmpty(folderLoc))
                    LibraryLogger.LogErrorAction(new ArgumentNullException(nameof(folderLoc)).Message);

                if (!Directory.Exists(folderLoc))
                {
                    results.StatusMessage = "Directory does not exist.";
                    LibraryLogger.LogErrorAction("Directory does not exist.");
                    return results;
                }

                // Get all files recursively in the specified folder
                var files = Directory.GetFiles(folderLoc, "*.*", SearchOption.AllDirectories).ToList()
                .Where(f => f.EndsWith(".html", StringComparison.OrdinalIgnoreCase)
                         || f.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)
                         || f.EndsWith(".json", StringComparison.OrdinalIgnoreCase)
                         || (f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) && !f.Contains(Path.DirectorySeparatorChar + "VIF" + Path.DirectorySeparatorChar)))
                .ToList();

                // A group exists only for a type with at least one mismatch, so an all-valid run
                // returns an empty dictionary.
                var fileGroups = new Dictionary<FileType, FileGroup>();

                foreach (string filePath in files)
                {
                    // The extension is lowercased so that the comparisons below accept names like
                    // ".PDF" that passed the filter.
                    string fileExtension = Path.GetExtension(filePath).ToLower();
                    // Every file in the list matches one branch, so the false default is always
                    // replaced.
                    bool isTampered = false; // Track if the current file is tampered or not

                    if (fileExtension == ".html")
                    {
                        isTampered = ProcessHtmlFile(filePath, fileGroups);
                    }
                    else if (fileExtension == ".xml")
                    {
                        isTampered = ProcessXmlFile(filePath, fileGroups);
                    }
                    else if (fileExtension == ".pdf")
                    {
                        isTampered = ProcessPDFFile(filePath, fileGroups);
                    }
                    else if (fileExtension == ".json")
                    {
                        isTampered = ProcessJSONFile(filePath, fileGroups);
                    }

                    // Count only tampered files
                    if (isTampered)
                    {
                        tamperedCount++;
                        LibraryLogger.LogErrorAction("File tampered: " + filePath);
                    }
                    else
                    {
                        // Valid files are reported through the same error delegate as tampered
                        // ones, so handlers receive both kinds of message.
                        LibraryLogger.LogErrorAction("Signature is valid for file: " + filePath);
                    }
                }

                // Populate the result
                results.IsTampered = tamperedCount > 0;
                results.FileGroups = fileGroups;
                results.StatusMessage = results.IsTampered ? "Tampered files found" : "No Files tampered";
                results.TotalReportCount = files.Count();
                results.GeniuneReportCount = files.Count() - tamperedCount;
                results.TamperedReportCount = tamperedCount;
            }
            catch (Exception ex)
            {
                // An exception outside the per-file handlers leaves the counts at zero and
                // FileGroups empty. Only the message records the failure.
                results.StatusMessage = "Error occurred: " + ex.Message;
                LibraryLogger.LogErrorAction(ex.Message);
            }

            return results;
        }

        #region pdf

        /// <summary>
        /// Processes a PDF file to verify its signature and groups it on a mismatch.
        /// </summary>
        /// <param name="filePathPDF">The path to the PDF file.</param>
        /// <param name="fileGroups">The dictionary of file groups.</param>
        /// <returns>True if the file is tampered; otherwise, false.</returns>
        private bool ProcessPDFFile(string filePathPDF, Dictionary<FileType, FileGroup> fileGroups)
        {
            try
            {
                // The signature is looked up first. A PDF without one counts as tampered but is
                // not added to a group.
                string hmacSignaturepdf = ExtractHmacFromPdf(filePathPDF);
                if (hmacSignaturepdf == null)
                {
                    LibraryLogger.LogErrorAction("No signature found in file: " + filePathPDF);
                    return true;
                }

                // The hash covers only the page content streams, which the metadata holding the
                // signature does not touch. The byte walk must match ReadPDFbinContent in the
                // signer.
                byte[] pdfContent = GetPdfContentWithoutMetadata(filePathPDF);
                if (pdfContent != null)
                {
                    string content = Convert.ToBase64String(pdfContent);
                    // The bytes are Base64-encoded exactly as in signing, because the strategy
                    // hashes text, not bytes.
                    return VerifyAndGroupFile(content, hmacSignaturepdf, FileType.PDF, filePathPDF, fileGroups);
                }
                else
                {
                    LibraryLogger.LogErrorAction("NO PDF file content found");
                    return true;
                }
            }
            catch (Exception ex)
            {
                LibraryLogger.LogErrorAction(ex.Message);
                // Any failure, such as an unreadable or non-PDF file, makes the file count as
                // tampered.
                return true;
            }
        }

        /// <summary>
        /// Extracts the HMAC signature from the metadata of a PDF file.
        /// </summary>
        /// <param name="pdfPath">The path to the PDF file.</param>
        /// <returns>The HMAC signature if found; otherwise, null.</returns>
        private string ExtractHmacFromPdf(string pdfPath)
        {
            // The reader is only opened to read, so the file on disk is not changed.
            using (var pdfDoc = new PdfDocument(new PdfReader(pdfPath)))
            {
                // Get the document information dictionary
                var info = pdfDoc.GetDocumentInfo();

                // Check for the custom signature entry
                string hmacSignaturepdf = info.GetMoreInfo("Signature");
                if (!string.IsNullOrEmpty(hmacSignaturepdf))
                {
                    return hmacSignaturepdf;
                }

                // Otherwise, check the XMP metadata for the HMAC signature
                try
                {
                    // The XMP fallback catches only XMPException. Other exceptions pass up to
                    // ProcessPDFFile, which counts the file as tampered.
                    byte[] xmpMetadata = pdfDoc.GetXmpMetadata();
                    if (xmpMetadata != null)
                    {
                        var xmpMeta = XMPMetaFactory.ParseFromBuffer(xmpMetadata);
                        // This returns whatever the property holds, including null, which the
                        // caller treats as no signature.
                        hmacSignaturepdf = xmpMeta.GetPropertyString(XMPConst.NS_DC, "HMACSignature");
                        return hmacSignaturepdf;
                    }
                }
                catch (XMPException xe)
                {
                    LibraryLogger.LogErrorAction("Error reading XMP metadata: " + xe.Message);
                }
            }
            return null; // No HMAC signature found
        }

        /// <summary>
        /// Gets the content of the PDF file without metadata.
        /// </summary>
        /// <param name="pdfPath">The path to the PDF file.</param>
        /// <returns>The byte array of the PDF content without metadata.</returns>
        private byte[] GetPdfContentWithoutMetadata(string pdfPath)
        {
            try
            {
                using (var reader = new iText.Kernel.Pdf.PdfReader(pdfPath))
                using (var pdfDoc = new iText.Kernel.Pdf.PdfDocument(reader))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        // This must match the signer's page walk exactly: pages from 1 to the
                        // count, content streams only, null pages skipped.
                        for (int i = 1; i <= pdfDoc.GetNumberOfPages(); i++)
                        {
                            var page = pdfDoc.GetPage(i);
                            var bytes = page.GetContentBytes();
                            if (bytes != null)
                            {
                                memoryStream.Write(bytes, 0, bytes.Length);
                            }
                        }
                        return memoryStream.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                LibraryLogger.LogErrorAction("Error reading PDF content from " + pdfPath + ": " + ex.Message);
                return null;
            }
        }

        #endregion pdf
        /// <summary>
        /// Extracts the signature from an HTML meta tag.
        /// </summary>
        /// <param name="htmlContent">The HTML content.</param>
        /// <returns>The extracted signature if found; otherwise, null.</returns>
        private string ExtractSignatureHTML(string htmlContent)
        {
            try
            {
                // The lazy group stops at the first closing quote, which suits a Base64 value. The
                // attribute order and spacing must be exactly as the signer writes them; only
                // letter case may differ.
                var signatureRegex = new Regex("<meta name=\"signature\" content=\"(.*?)\"", RegexOptions.IgnoreCase);
                var match = signatureRegex.Match(htmlContent);
                // Only the first matching tag is read. A miss gives null, which the caller treats
                // as an unsigned file.
                return match.Success ? match.Groups[1].Value : null;
            }
            catch (Exception ex)
            {
                LibraryLogger.LogErrorAction(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Extracts the signature from an XML comment.
        /// </summary>
        /// <param name="xmlContent">The XML content.</param>
        /// <returns>The extracted signature if found; otherwise, null.</returns>
        private string ExtractSignatureXML(string xmlContent)
        {
            try
            {
                // Find the HMAC signature within comment
                string startTag = "<!-- HMAC Signature: ";
                // LastIndexOf picks the final marker, which is the comment the signer appended at
                // the end, even if the same text appears earlier in the file.
                int startIndex = xmlContent.LastIndexOf(startTag);
                if (startIndex == -1)
                {
                    return null; // No HMAC signature found
                }

                startIndex += startTag.Length;
                // The end is searched only after the start, so a " -->" earlier in the file cannot
                // end the signature.
                int endIndex = xmlContent.IndexOf(" -->", startIndex);
                if (endIndex == -1)
                {
                    return null; // Incomplete HMAC signature comment
                }

                // For example, "...<!-- HMAC Signature: abc= -->" gives "abc=".
                return xmlContent.Substring(startIndex, endIndex - startIndex);
            }
            catch (Exception ex)
            {
                LibraryLogger.LogErrorAction(ex.Message ?? "");
                return null;
            }
        }

        /// <summary>
        /// Removes the signature meta tag from HTML content.
        /// </summary>
        /// <param name="htmlContent">The HTML content.</param>
        /// <returns>The HTML content without the signature meta tag.</returns>
        private string RemoveSignatureMetaTag(string htmlContent)
        {
            try
            {
                // Unlike the extraction regex, this one also consumes optional whitespace and the
                // "/>" or ">" that closes the tag. The whole tag the signer inserted is removed,
                // so the text left is the content that was signed.
                var metaTagRegex = new Regex("<meta name=\"signature\" content=\"(.*?)\"\\s*/?>", RegexOptions.IgnoreCase);
                var match = metaTagRegex.Match(htmlContent);
                if (match.Success)
                {
                    int startIndex = match.Index;
                    int length = match.Length;
                    // Only the first match is removed, the same tag that ExtractSignatureHTML
                    // read.
                    return htmlContent.Remove(startIndex, length);
                }
                return htmlContent; // No match found, return original content
            }
            catch (Exception ex)
            {
                LibraryLogger.LogErrorAction(ex.Message ?? "");
                return null;
            }
        }

        /// <summary>
        /// Processes an HTML file to verify its signature and groups it on a mismatch.
        /// </summary>
        /// <param name="filePathHTML">The path to the HTML file.</param>
        /// <param name="fileGroups">The dictionary of file groups.</param>
        /// <returns>True if the file is tampered; otherwise, false.</returns>
        private bool ProcessHtmlFile(string filePathHTML, Dictionary<FileType, FileGroup> fileGroups)
        {
            try
            {
                // Read the contents of the file (assuming it's in HTML format)
                string fileContents = File.ReadAllText(filePathHTML);
                // Extract HMAC signature from file contents (assuming it's embedded in meta tag)
                string hmacSignature = ExtractSignatureHTML(fileContents);
                if (hmacSignature == null)
                {
                    LibraryLogger.LogErrorAction("No signature meta tag found in file: " + filePathHTML);
                    // A file without a signature counts toward the tampered total but is not added
                    // to a group.
                    return true; // Files without signatures count as tampered
                }
                // Remove the meta tag containing the HMAC signature
                string contentWithoutSignature = RemoveSignatureMetaTag(fileContents);
                // Verify the HMAC signature for the file
                return VerifyAndGroupFile(contentWithoutSignature, hmacSignature, FileType.HTML, filePathHTML, fileGroups);
            }
            catch (Exception ex)
            {
                // Log any exceptions that occur during file reading or processing
                Console.WriteLine("Error processing HTML file " + filePathHTML + ": " + ex.Message);
                return true;
            }
        }

        /// <summary>
        /// Processes an XML file to verify its signature and groups it on a mismatch.
        /// </summary>
        /// <param name="filePathXML">The path to the XML file.</param>
        /// <param name="fileGroups">The dictionary of file groups.</param>
        /// <returns>True if the file is tampered; otherwise, false.</returns>
        private bool ProcessXmlFile(string filePathXML, Dictionary<FileType, FileGroup> fileGroups)
        {
            try
            {
                // Read the contents of the XML file
                string xmlFileContents = File.ReadAllText(filePathXML);
                // Extract HMAC signature from the XML file (assuming it's embedded within comments)
                string hmacSignature = ExtractSignatureXML(xmlFileContents);
                if (hmacSignature == null)
                {
                    LibraryLogger.LogErrorAction("No HMAC signature found in the XML file.");
                    return true;
                }

                // Remove the comment containing the HMAC signature
                int signatureStartIndex = xmlFileContents.LastIndexOf("<!-- HMAC Signature: ");
                // TrimEnd removes the Environment.NewLine the signer put before the comment,
                // leaving the text that was read and hashed at signing time.
                string contentWithoutSignature = xmlFileContents.Substring(0, signatureStartIndex).TrimEnd();
                // Verify the HMAC signature for the XML file

                return VerifyAndGroupFile(contentWithoutSignature, hmacSignature, FileType.XML, filePathXML, fileGroups);
            }
            catch (Exception ex)
            {
                // Log any exceptions that occur during XML file reading or processing
                LibraryLogger.LogErrorAction(ex.Message ?? "");
                return true;
            }
        }

        /// <summary>
        /// Processes a JSON file to verify its signature and groups it on a mismatch.
        /// </summary>
        /// <param name="filePathJSON">The path to the JSON file.</param>
        /// <param name="fileGroups">The dictionary of file groups.</param>
        /// <returns>True if the file is tampered; otherwise, false.</returns>
        private bool ProcessJSONFile(string filePathJSON, Dictionary<FileType, FileGroup> fileGroups)
        {
            try
            {
                // Read the contents of the JSON file
                string jsonContents = File.ReadAllText(filePathJSON);

                // Remove the comment containing the HMAC signature
                int signatureStartIndex = jsonContents.LastIndexOf("/* SIGNATURE:", StringComparison.Ordinal);
                if (signatureStartIndex == -1)
                {
                    Console.WriteLine("No HMAC signature found in the JSON file.");
                    return true;
                }
                // Trim removes the "\n" the signer added before the marker.
                string contentWithoutSignature = jsonContents.Substring(0, signatureStartIndex).Trim();
                string hmacSignaturetext = jsonContents.Substring(signatureStartIndex);
                // Extract HMAC signature from the file (assuming it's embedded as the last comment)
                string hmacSignature = hmacSignaturetext.Replace("/* SIGNATURE:", "").Replace("*/", "").Trim();
                if (hmacSignature == null)
                {
                    Console.WriteLine("No HMAC signature found in the XML file.");
                    return false;
                }
                // Re-serializing the body reproduces the indented form the signer hashed, so
                // layout changes to the data are ignored.
                var contentOnly = JObject.Parse(contentWithoutSignature).ToString();

                return VerifyAndGroupFile(contentOnly, hmacSignature, FileType.JSON, filePathJSON, fileGroups);
            }
            catch (Exception ex)
            {
                // Log any exceptions that occur during file reading or processing
                LibraryLogger.LogErrorAction(ex.Message ?? "");
                return true;
            }
        }

        /// <summary>
        /// Verifies the signature of a file and groups it when the strategy reports a mismatch.
        /// </summary>
        /// <param name="content">The file content.</param>
        /// <param name="signature">The HMAC signature.</param>
        /// <param name="fileType">The type of the file.</param>
        /// <param name="filePath">The path to the file.</param>
        /// <param name="fileGroups">The dictionary of file groups.</param>
        /// <returns>True if the file is tampered; otherwise, false.</returns>
        private bool VerifyAndGroupFile(string content, string signature, FileType fileType, string filePath, Dictionary<FileType, FileGroup> fileGroups)
        {
            // The strategy recomputes the signature from the stripped content, so any change to
            // the canonical content shows up here as a mismatch.
            bool isValid = _signatureStrategy.VerifySignature(content, signature);
            if (!isValid)
            {
                // Check if the fileGroups dictionary already contains an entry for this file type
                if (!fileGroups.ContainsKey(fileType))
                {
                    fileGroups[fileType] = new FileGroup();
                }

                // Add the file to the correct group
                fileGroups[fileType].Files.Add(new FileItem(Path.GetFileName(filePath), filePath));
            }

            // The result is inverted because callers count tampered files: true means the
            // signature did not match.
            return !isValid;
        }
    }
}
