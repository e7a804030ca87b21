/*
 * Signs a report in place. SignReport first builds a canonical text form of the report for its
 * FileType and passes it to the injected strategy. It then hands the resulting signature to
 * AppendSignature, which embeds it in a format-specific spot. For HTML the spot is a meta tag in
 * the in-memory Content; for PDF, CSV, XML and JSON the file at FilePath is rewritten. Each step
 * catches its own exceptions and reports them only through LibraryLogger, so a failed signing
 * returns normally and leaves no signal for the caller. The canonical forms built here must match
 * what the verifier rebuilds after stripping the signature.
 */
using Brivatra.Report.SignLib.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using iText.Kernel.Pdf;
using System.IO;
using System;

namespace Brivatra.Report.SignLib.Context
{
    /// <summary>
    /// Provides methods to sign reports with HMAC.
    /// </summary>
    public class HMACSignIn
    {
        /// <summary>
        /// The strategy is only used for GenerateSignature here. The verifier must be given a
        /// strategy that produces the same signatures, or every file fails verification.
        /// </summary>
        private readonly ISignatureStrategy _signatureStrategy;

        /// <summary>
        /// Initializes a new instance of the <see cref="HMACSignIn"/> class.
        /// </summary>
        /// <param name="signatureStrategy">The signature strategy to use.</param>
        /// <exception cref="ArgumentNullException">Thrown when the signature strategy is null.</exception>
        public HMACSignIn(ISignatureStrategy signatureStrategy)
        {
            // Rejecting null up front means later calls never need to check the strategy.
            _signatureStrategy = signatureStrategy ?? throw new ArgumentNullException(nameof(signatureStrategy));
        }

        /// <summary>
        /// Signs the report based on the FileType of ReportSignParam.
        /// </summary>
        /// <param name="signParam">The report parameters.</param>
        /// <remarks>The signature will be write inside the file itself and returns nothing.</remarks>
        public void SignReport(ReportSignParam signParam)
        {
            // A failure in reading, hashing or appending is logged and swallowed, so the caller
            // cannot tell a signed report from an unsigned one.
            try
            {
                // Content stays empty for FileType.NONE, because no case matches it, and the empty
                // check below then skips signing entirely.
                string content = string.Empty;
                switch (signParam.FileType)
                {
                    case FileType.HTML:
                        // Generate HMAC signature for the HTML content
                        content = signParam.Content.ToString();
                        break;
                    case FileType.PDF:
                        // Generate HMAC signature for the PDF file
                        byte[] pdfContent = ReadPDFbinContent(signParam.FilePath);
                        // If ReadPDFbinContent failed it returns null. Convert.ToBase64String then
                        // throws ArgumentNullException, which the outer catch logs.
                        content = Convert.ToBase64String(pdfContent);
                        break;
                    case FileType.XML:
                        // Generate HMAC signature for the XML file
                        content = File.ReadAllText(signParam.FilePath);
                        break;
                    case FileType.JSON:
                        // Generate HMAC signature for the JSON file
                        content = File.ReadAllText(signParam.FilePath);
                        // Parsing and re-serializing the JSON normalizes it to Json.NET's indented
                        // layout, so the hash depends on the data rather than the original
                        // whitespace. JObject.Parse throws when the root is not an object, such as
                        // an array, and no signature is then written.
                        content = JObject.Parse(content).ToString();
                        break;

                    // FileType.TXT_FILE has the same value as CSV, so text reports also take this
                    // branch.
                    case FileType.CSV:
                        // Generate HMAC signature for the CSV file
                        byte[] csvContent = File.ReadAllBytes(signParam.FilePath);
                        // CSV is hashed as Base64 of its raw bytes, so any byte change, even in
                        // line endings, changes the signature.
                        content = Convert.ToBase64String(csvContent);
                        break;
                }
                // An empty file or an unsupported type yields empty content here, and nothing is
                // appended to it.
                if (!string.IsNullOrEmpty(content))
                {
                    string signature = _signatureStrategy.GenerateSignature(content);
                    AppendSignature(signParam, signature);
                }
            }
            catch (Exception ex)
            {
                LibraryLogger.LogErrorAction(ex.Message);
            }
        }

        /// <summary>
        /// Appends the signature to the specified file.
        /// </summary>
        /// <param name="signParam">The report parameters.</param>
        /// <param name="signature">The signature to append.</param>
        private void AppendSignature(ReportSignParam signParam, string signature)
        {
            try
            {
                // A null signature is only logged. Execution continues, and each writer then
                // embeds an empty value.
                if (signature == null)
                {
                    LibraryLogger.LogErrorAction("Signature cannot be null.");
                }

                // The dispatch must mirror the one in SignReport, so a type signed there also
                // needs a writer here.
                switch (signParam.FileType)
                {
                    case FileType.HTML:
                        // Add signature as a meta tag in the HTML file

                        AppendSignatureToHTML(signParam, signature);

                        break;
                    case FileType.PDF:
                        AppendSignatureToPdf(signParam.FilePath, signature);
                        break;

                    case FileType.CSV:
                        AppendSignatureToCSV(signParam.FilePath, signature);
                        break;

                    case FileType.XML:
                        AppendSignatureToXML(signParam.FilePath, signature);
                        break;

                    case FileType.JSON:
                        AppendSignatureToJSON(signParam.FilePath, signature);
                        break;

                    case FileType.NONE:
                        break;
                }
            }
            catch (Exception ex)
            {
                LibraryLogger.LogErrorAction(ex.Message);
            }
        }

        /// <summary>
        /// Appends the signature to an XML file.
        /// </summary>
        /// <param name="filePath">The file path of the XML file.</param>
        /// <param name="signature">The signature to append.</param>
        private void AppendSignatureToXML(string filePath, string signature)
        {
            try
            {
                // The file is read again from disk here, so the signature applies to the text as
                // it was read in SignReport.
                string xmlContent = File.ReadAllText(filePath);
                // The original text stays untouched and the comment follows one
                // Environment.NewLine. The verifier finds it with LastIndexOf on the same prefix
                // and reads up to " -->".
                string trimmedContent = xmlContent + Environment.NewLine + "<!-- HMAC Signature: " + signature + " -->";
                File.WriteAllText(filePath, trimmedContent);
            }
            catch (Exception ex)
            {
                LibraryLogger.LogErrorAction(ex.Message);
            }
        }

        /// <summary>
        /// Appends the signature to a JSON file.
        /// </summary>
        /// <param name="filePath">The file path of the JSON file.</param>
        /// <param name="signature">The signature to append.</param>
        private void AppendSignatureToJSON(string filePath, string signature)
        {
            // This method has no catch of its own, so read and parse errors are logged by the
            // catch in AppendSignature.
            var jsonContent = File.ReadAllText(filePath);
            var jsonObj = JObject.Parse(jsonContent);
            // Indented serialization gives the same text as JObject.ToString in SignReport, so the
            // file body matches the form that was hashed.
            var formattedJsonString = JsonConvert.SerializeObject(jsonObj, Formatting.Indented);
            // The leading "\n" separates the marker from the closing brace. The verifier trims it
            // away before it re-parses the body.
            var commentString = "\n/* SIGNATURE:" + signature + " */";
            File.WriteAllText(filePath, formattedJsonString + commentString);
        }

        /// <summary>
        /// Appends the signature to a CSV file.
        /// </summary>
        /// <param name="filePath">The file path of the CSV file.</param>
        /// <param name="signature">The signature to append.</param>
        private void AppendSignatureToCSV(string filePath, string signature)
        {
            // For example, "report.csv" is written through "report.csv.temp.csv" and then swapped
            // back.
            string tempFilePath = filePath + ".temp.csv";

            try
            {
                // Both streams are disposed at the end of the using block, before the delete and
                // move. A handle still open on either file would make those calls fail.
                using (var reader = new StreamReader(filePath))
                using (var writer = new StreamWriter(tempFilePath))
                {
                    string line;
                    // Only the first line gets the extra header column. Every other line receives
                    // either an empty field or the signature.
                    bool isFirstLine = true;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (isFirstLine)
                        {
                            // Append the Signature column to the header
                            writer.WriteLine(line + ",Signature");
                            isFirstLine = false;
                        }
                        else
                        {
                            // For the last line, append the HMAC signature
                            writer.WriteLine(line + "," + (reader.Peek() == -1 ? signature : string.Empty));
                        }
                    }
                }

                // Replace the original file with the modified one
                File.Delete(filePath);
                // Between the delete and the move the original path briefly holds no file. If the
                // move fails, the catch deletes the temp copy.
                File.Move(tempFilePath, filePath);
            }
            catch (Exception ex)
            {
                // The temp file is removed so that a failed run leaves no stray ".temp.csv" next
                // to the report.
                LibraryLogger.LogErrorAction(ex.Message);
                // Clean up temp file in case of error
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// Appends the signature to an HTML file.
        /// </summary>
        /// <param name="signParam">The report parameters.</param>
        /// <param name="signature">The signature to append.</param>
        private void AppendSignatureToHTML(ReportSignParam signParam, string signature)
        {
            // HTML is signed from Content alone, so without it there is nothing to update.
            // FilePath is never used for HTML.
            if (signParam.Content == null)
            {
                LibraryLogger.LogErrorAction("Report content cannot be null.");
                return;
            }

            try
            {
                // Find the </head> tag to inject the meta tag
                int headEndIndex = signParam.Content.ToString().IndexOf("</head>", StringComparison.OrdinalIgnoreCase);
                if (headEndIndex > -1)
                {
                    // Insert the meta tag before the </head> tag
                    string metaTag = $"<meta name=\"signature\" content=\"{signature}\" />";
                    // StringBuilder.Insert changes the caller's Content in place, and no file is
                    // written. For example, with "<head></head>" the index is 6, and the tag lands
                    // between the two head tags.
                    signParam.Content.Insert(headEndIndex, metaTag);
                }
                else
                {
                    LibraryLogger.LogErrorAction("No </head> tag found in the report content.");
                }
            }
            catch (Exception ex)
            {
                LibraryLogger.LogErrorAction(ex.Message);
            }
        }

        /// <summary>
        /// Appends the signature to a PDF file.
        /// </summary>
        /// <param name="filePath">The file path of the PDF file.</param>
        /// <param name="signature">The signature to append.</param>
        private void AppendSignatureToPdf(string filePath, string signature)
        {
            // The stamped copy goes to "<path>.temp.pdf", because the PDF cannot be written while
            // it is open for reading.
            string tempFilePath = filePath + ".temp.pdf";

            try
            {
                // Opening with both a reader and a writer puts iText in stamping mode. Disposing
                // pdfDoc at the end of the using block writes the finished temp file, which must
                // happen before the swap below.
                using (var reader = new iText.Kernel.Pdf.PdfReader(filePath))
                using (var writer = new iText.Kernel.Pdf.PdfWriter(tempFilePath))
                using (var pdfDoc = new iText.Kernel.Pdf.PdfDocument(reader, writer, new iText.Kernel.Pdf.StampingProperties()))
                {
                    // Get the document information dictionary and append the signature
                    PdfDocumentInfo info = pdfDoc.GetDocumentInfo();
                    // The signature is stored as a custom "Signature" entry in the info
                    // dictionary. This is the first place the verifier looks.
                    info.SetMoreInfo("Signature", signature);
                }

                // Replace the original file with the modified file
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                File.Move(tempFilePath, filePath);
            }
            catch (Exception ex)
            {
                // On failure the original PDF is left as it was, and only the partial temp copy is
                // deleted.
                LibraryLogger.LogErrorAction($"{ex.Message}");
                // Clean up temp file in case of error
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// Reads the binary content of the PDF file.
        /// </summary>
        /// <param name="pdfPath">The file path of the PDF file.</param>
        /// <returns>The binary content of the PDF file.</returns>
        private byte[] ReadPDFbinContent(string pdfPath)
        {
            try
            {
                // This walk must stay identical to GetPdfContentWithoutMetadata in the verifier,
                // because both sides hash the output.
                using (var reader = new iText.Kernel.Pdf.PdfReader(pdfPath))
                using (var pdfDoc = new iText.Kernel.Pdf.PdfDocument(reader))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        // iText numbers pages from 1, so the loop runs from 1 to the page count
                        // inclusive.
                        for (int i = 1; i <= pdfDoc.GetNumberOfPages(); i++)
                        {
                            var page = pdfDoc.GetPage(i);
                            var bytes = page.GetContentBytes();
                            // Pages whose content is null are skipped, so they add nothing to the
                            // hashed bytes.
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
                // Returning null lets the caller fail on the conversion, and that failure is
                // logged there as well.
                return null;
            }
        }
    }
}
