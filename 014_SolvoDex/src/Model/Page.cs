/*
 * Wraps one page of a job as the data wrapper gives it. Size, title, image paths and resolutions
 * are read from the wrapped page on each access. Margins, page settings and the two removal flags
 * are held here: the margins and the clip flag come from the wrapper at construction, and the
 * flags start false. The page also keeps the job that owns it, and PageAnalyzedEvent tells
 * listeners that the page has been analysed.
 */
using AppDataWrapperNS;
using System;

namespace SolvoDex.Model
{
    public class Page : IDisposable
    {
        private PageWrapper          m_pageWrapper;
        private PageSettings         m_pageSettings;
        private Job                  m_owningJob;
        private PrinterMargins       m_margins;
        private bool                 m_removeMarginBetweenPages;
        private bool                 m_removeTopBottomBlankAreas;

        public event EventHandler PageAnalyzed;

        /// <summary>
        /// Only the margins and the clip flag are taken from the wrapper here. Replacing
        /// PageSettings or Margins later swaps the reference held by this page and leaves the
        /// wrapper as it was.
        /// </summary>
        public Page(Job owningJob, PageWrapper wpage)
        {
            m_owningJob = owningJob;
            m_pageWrapper = wpage;
            m_pageSettings = new PageSettings();
            m_margins = new PrinterMargins(m_pageWrapper.Margins);
            m_pageSettings.ClipContentsByMargins = wpage.ClipContentsByMargins;
        }

        #region Dispose Pattern

        public virtual void Dispose()
        {
        }

        #endregion //Dispose Pattern

        public PageSettings PageSettings
        {
            set { m_pageSettings = value; }
            get { return m_pageSettings; }
        }

        public PageWrapper PageWrapper { get {return m_pageWrapper;}}

        /// <summary>
        /// These getters go to the wrapper on every read. They are virtual, so a subclass can
        /// supply its own values.
        /// </summary>
        public virtual CSize Size { get { return m_pageWrapper.Size; } }

        public virtual string Title { get { return m_pageWrapper.Title; } }

        public virtual string ThumbPath{ get { return m_pageWrapper.ThumbPath; } }

        public virtual string PreviewPath{ get { return m_pageWrapper.PrevPath; } }

        public virtual int DPIX { get { return m_pageWrapper.DPIX; } }

        public virtual int DPIY { get { return m_pageWrapper.DPIY; } }

        public PrinterMargins Margins { get { return m_margins; }
                set{ if(value != m_margins)
                      m_margins = value;
                    }
        }
        
        public bool RemoveMarginBetweenPages
        {
            set { if(m_removeMarginBetweenPages != value)
                    m_removeMarginBetweenPages = value; }
            get { return m_removeMarginBetweenPages; }
        }

        public bool RemoveTopBottomBlankAreas
        {
            set
            {
                if (m_removeTopBottomBlankAreas != value)
                    m_removeTopBottomBlankAreas = value;
            }
            get { return m_removeTopBottomBlankAreas; }
        }

        public Job Job { get{ return m_owningJob; } }

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber that leaves
        /// between the check and the call cannot cause a null call. Listeners get this page as
        /// sender and empty event args.
        /// </summary>
        public void PageAnalyzedEvent()
        {
            EventHandler handler = PageAnalyzed;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
