namespace IXVEVO.Windows.Documents
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Documents;

    /// <summary>
    /// Opens a print job's file for the preview. Each format has a factory: Identify tells the
    /// format from the first bytes and leaves the stream where it was, and OpenDocumentCore builds
    /// the document.
    /// </summary>
    public abstract class DocumentFactory
    {
        private static readonly DocumentFactory[] Factories =
        {
            new JPEGDocumentFactory(),
            new PNGDocumentFactory(),
            new TIFFDocumentFactory(),
            new EMFDocumentFactory(),
            new HPGL2DocumentFactory()
        };

        public abstract bool Identify(Stream stream);

        public abstract IDocumentPaginatorSource OpenDocumentCore(Stream stream, int page, Size size, Stream preview, Rect crop);

        /// <summary>
        /// Opens page (0-based) of the file with the first factory that identifies it. size is the
        /// page size, preview a thumbnail shown until the page is rendered, and crop the part of
        /// the page shown (empty for all of it). Throws NotSupportedException when no factory
        /// knows the format.
        /// </summary>
        public static IDocumentPaginatorSource OpenDocument(Stream stream, ushort page, Size size, Stream preview, Rect crop)
        {
            foreach (DocumentFactory factory in Factories)
            {
                if (factory.Identify(stream))
                {
                    return factory.OpenDocumentCore(stream, page, size, preview, crop);
                }
            }

            throw new NotSupportedException("The file format cannot be previewed.");
        }
    }
}
