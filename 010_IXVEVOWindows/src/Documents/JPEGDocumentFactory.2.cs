namespace IXVEVO.Windows.Documents
{
    using System.IO;
    using System.Windows;
    using System.Windows.Documents;

    internal class JPEGDocumentFactory : DocumentFactory
    {
        /// <summary>
        /// Peeks at four bytes and restores the position by the count actually read. Fewer than
        /// four bytes means no match.
        /// </summary>
        public override bool Identify(Stream stream)
        {
            byte[] buffer = new byte[4];
            int count = stream.Read(buffer, 0, 4);
            stream.Seek(-count, SeekOrigin.Current);

            if (count == 4)
            {
                // FF D8 is the JPEG start-of-image marker. Only files whose next marker is APP0 or
                // APP1 are accepted, so JPEGs that start with any other marker are not identified
                // here.
                if (buffer[0] == 0xFF && buffer[1] == 0xD8 && buffer[2] == 0xFF && buffer[3] == 0xE0)
                {
                    // JFIF
                    return true;
                }

                if (buffer[0] == 0xFF && buffer[1] == 0xD8 && buffer[2] == 0xFF && buffer[3] == 0xE1)
                {
                    // EXIF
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
