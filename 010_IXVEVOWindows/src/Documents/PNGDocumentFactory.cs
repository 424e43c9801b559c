/*
 * Recognizes PNG streams by their eight-byte file signature and opens them as a single-page
 * BitmapDocument.
 */
namespace IXVEVO.Windows.Documents
{
    using System.IO;
    using System.Windows;
    using System.Windows.Documents;

    internal class PNGDocumentFactory : DocumentFactory
    {
        public override bool Identify(Stream stream)
        {
            byte[] buffer = new byte[8];
            int count = stream.Read(buffer, 0, 8);
            // Rewinds by the count read, leaving the stream where it was for the next reader.
            stream.Seek(-count, SeekOrigin.Current);

            // All eight signature bytes must match; a stream shorter than eight bytes fails the
            // count test.
            if (count == 8 && buffer[0] == 0x89 && buffer[1] == 0x50 && buffer[2] == 0x4E && buffer[3] == 0x47 &&
                buffer[4] == 0x0D && buffer[5] == 0x0A && buffer[6] == 0x1A && buffer[7] == 0x0A)
            {
                return true;
            }

            return false;
        }

        public override IDocumentPaginatorSource OpenDocumentCore(Stream stream, int page, Size size, Stream preview, Rect crop)
        {
            // The int page overload of BitmapDocument is chosen here.
            return new BitmapDocument(stream, page, size, preview, crop);
        }
    }
}
