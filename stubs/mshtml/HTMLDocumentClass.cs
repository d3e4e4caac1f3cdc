// Stand-in for the mshtml COM interop assembly (Microsoft.mshtml), written for this project.
// It has only the member the project uses.

namespace mshtml
{
    /// <summary>
    /// An HTML document as a browser shows it.
    /// </summary>
    public class HTMLDocumentClass
    {
        /// <summary>
        /// The address of the document.
        /// </summary>
        public string url { get; set; }
    }
}
