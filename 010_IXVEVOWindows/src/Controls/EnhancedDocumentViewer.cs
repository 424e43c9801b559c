/*
 * Reports through Rendering whether any page of the current fixed document still has a render
 * pending. All pages are re-checked each time any single page's render state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IXVEVO.Windows.Controls
{
    /// <summary>
    /// A DocumentViewer that tells through Rendering, when its document is set and whenever a page
    /// starts or ends rendering, whether all the pages of its document are rendered.
    /// </summary>
    public class EnhancedDocumentViewer : DocumentViewer
    {
        public event EventHandler<RenderStatusEventArgs> Rendering;

        protected override void OnDocumentChanged()
        {
            base.OnDocumentChanged();

            // Handlers are first removed from the previous document's pages, so a replaced
            // document can no longer raise Rendering.
            foreach (var page in pages_)
            {
                page.RenderStateChanged -= OnPageRenderStateChanged;
            }
            pages_.Clear();

            // Only FixedDocument content is tracked. Any other document, or no document, leaves
            // the list empty and is reported as fully rendered, because Any over no pages is
            // false.
            var document = Document as FixedDocument;
            if (document != null)
            {
                foreach (PageContent content in document.Pages)
                {
                    // Pages whose content child is not yet available contribute nothing.
                    if (content.Child != null)
                    {
                        pages_.AddRange(content.Child.Children.OfType<DocumentPageVisual>());
                    }
                }
            }

            foreach (var page in pages_)
            {
                page.RenderStateChanged += OnPageRenderStateChanged;
            }
            // Reports the starting status once right away, even if no page ever changes state.
            OnPageRenderStateChanged(this, EventArgs.Empty);
        }

        void OnPageRenderStateChanged(object sender, EventArgs e)
        {
            if (Rendering != null)
            {
                Rendering(this, new RenderStatusEventArgs(!pages_.Any(page => page.IsRenderPending)));
            }
        }

        List<DocumentPageVisual> pages_ = new List<DocumentPageVisual>();
    }
}
