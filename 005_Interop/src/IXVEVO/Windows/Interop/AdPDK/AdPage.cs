/*
 * Represents one page of an AdDoc, identified by its index, with page boxes, units and a Render
 * call that takes a device context handle. It follows the same dispose pattern as AdDoc: Dispose
 * and the finalizer both lead to ReleaseHandle, and Dispose suppresses finalization.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;

namespace IXVEVO.Windows.Interop.AdPDK
{
    public class AdPage : IDisposable
    {
        //
        // Private Properties
        //
        #region Private Properties

        private AdDoc doc_;
        
        /// <summary>
        /// Page index as passed to the constructor; it is not checked against the document here.
        /// </summary>
        private uint page_;
        
        #endregion

        //
        // Public Properties
        //
        #region Public Properties

        public AdDoc Document
        {
            get { return doc_; }
        }
        
        public Rect MediaBox
        {
            get { return Rect.Empty; }
        }

        public Rect CropBox
        {
            get { return Rect.Empty; }
        }

        public Rect BoundBox
        {
            get { return Rect.Empty; }
        }

        public Size Units
        {
            get { return default(Size); }
        }
        
        #endregion

        //
        // Public Methods
        //
        #region Public Methods

        public void Render(IntPtr hdc, Rect source, Rect target)
        {
        }

        #endregion

        #region Private Methods

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            ReleaseHandle();
        }

        private void ReleaseHandle()
        {
        }

        #endregion

        //
        // Constructors
        //
        #region Constructors

        protected AdPage(AdDoc doc, uint page)
        {
            // The constructor is protected, so only this class or a derived one can create a page.
            doc_ = doc;
            page_ = page;
        }

        #endregion

        #region IDisposable Implementation

        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        ~AdPage()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit dispose the finalizer is suppressed, so the release does not run a
            // second time.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
