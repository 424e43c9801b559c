namespace IXVEVO.Windows.Documents
{
    using System.IO;
    using System.Windows;
    using System.Windows.Documents;

    internal class TIFFDocumentFactory : DocumentFactory
    {
        /// <summary>
        /// Peeks at the first four bytes, then seeks back by the count actually read. This leaves
        /// the stream position unchanged for the next check or the decoder. Streams shorter than
        /// four bytes never match.
        /// </summary>
        public override bool Identify(Stream stream)
        {
            byte[] buffer = new byte[4];
            int count = stream.Read(buffer, 0, 4);
            stream.Seek(-count, SeekOrigin.Current);

            if (count == 4)
            {
                // "II" marks little-endian byte order, so 42 comes first. "MM" is big-endian, so
                // 42 comes second.
                if (buffer[0] == 'I' && buffer[1] == 'I' && buffer[2] == 42 && buffer[3] == '\0')
                {
                    return true;
                }

                if (buffer[0] == 'M' && buffer[1] == 'M' && buffer[2] == '\0' && buffer[3] == 42 )
                {
                    return true;
                }
            }

            return false;
        }

        public override IDocumentPaginatorSource OpenDocumentCore(Stream stream, int page, Size size, Stream preview, Rect crop)
        {
            return new BitmapDocument(stream, page, size, preview, crop);
        }
    }
}
