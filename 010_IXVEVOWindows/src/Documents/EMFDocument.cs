/*
 * Builds a one-page fixed document from a metafile path. The page visual is created at once with
 * its thumbnail. The metafile is then opened on a thread-pool thread, which selects each page's
 * frame and hands the metafile to that page's Update.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace IXVEVO.Windows.Documents
{
    class EMFDocument : FixedDocument
    {
        public EMFDocument(string path, int page, Size size, Stream preview, Rect crop)
        {
            // The capacity is one because the constructor adds a single page.
            pages_ = new List<Controls.EMFDocumentPageVisual>(1);

            AddChild(Controls.EMFDocumentPageVisual.CreateEMFDocumentPageVisual((uint)page, size, preview, crop));
            // Queued after AddChild so pages_ already holds the page when the worker walks it.
            ThreadPool.QueueUserWorkItem(RenderThread, path);
        }

        void AddChild(Controls.EMFDocumentPageVisual page)
        {
            IAddChild addChild = this;
            // The page's content goes into the FixedDocument, and the visual is kept so the worker
            // can update it.
            addChild.AddChild(page.PageContent);
            pages_.Add(page);
        }

        private void RenderThread(object path)
        {
            try
            {
                using (System.Drawing.Imaging.Metafile metafile = new Metafile((string)path))
                {
                    foreach (Controls.EMFDocumentPageVisual page in pages_)
                    {
                        // The page number given to the constructor is used as the frame index.
                        metafile.SelectActiveFrame(FrameDimension.Page, (int)(page.Index));
                        page.Update(metafile);
                    }
                }
            }
            catch (Exception)
            {
                // A metafile that cannot be opened or read leaves the preview in place.
            }
        }
        
        List<Controls.EMFDocumentPageVisual> pages_;
    }
}
