/*
 * Recognises metafile streams from their first header bytes and opens them as EMFDocument by file
 * name.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IXVEVO.Windows.Documents
{
    internal class EMFDocumentFactory : DocumentFactory
    {
        /// <summary>
        /// Reads from the current position and always seeks back to it in the finally block, even
        /// when a read throws.
        /// </summary>
        public override bool Identify(Stream stream)
        {
            long offset = stream.Position;
            try
            {
                BinaryReader reader = new BinaryReader(stream);
                // The first little-endian uint is the record type, where 1 is the EMF header
                // record.
                switch (reader.ReadUInt32())
                {
                    case 0x00000001:
                        // EMR_HEADER
                        if (reader.ReadUInt32() < 88) return false;
                        // Skips the bounds and frame rectangles, 16 bytes each, to reach the
                        // signature and then the version.
                        reader.ReadBytes(32);
                        switch (reader.ReadUInt32())
                        {
                            case 0x464D4520: // " EMF"
                                return reader.ReadUInt32() == 0x00010000;
                        }
                        break;
                    // This value is recognised but not accepted, so it falls through to false.
                    case 0x00010000:
                        break;
                    case 0x9AC6CDD7: return true; // WMF
                }
                return false;
            }
            finally
            {
                stream.Seek(offset, SeekOrigin.Begin);
            }
        }

        public override IDocumentPaginatorSource OpenDocumentCore(Stream stream, int page, Size size, Stream preview, Rect crop)
        {
            // The stream must be a FileStream, since its Name is passed on; any other stream type
            // throws on this cast.
            return new EMFDocument(((FileStream)stream).Name, page, size, preview, crop);
        }
    }
}
