/*
 * Creates a native paper-source repository for a printer model and copies each entry it reports
 * into a managed WPaperSource list while the object is being constructed. GetPaperSourceList hands
 * out that list. Dispose(true) releases the native repository through init, while the managed
 * copies stay readable after disposal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace AppDataWrapperNS
{
    /// <summary>
    /// PaperSourceRepositoryWrapper
    /// </summary>
    public class PaperSourceRepositoryWrapper: IDisposable
    {
        /// <summary>
        /// The native repository is owned by this object. It is non-null from construction until
        /// init releases it.
        /// </summary>
        private unsafe IPaperSourceRepository* m_paperSourceRepository;
        private List<WPaperSource> m_paperList;
        private static List<WCustomSize> supportedIsoOrJisRollList;
        private static List<int> supportedAnsiInInchesRollList;
        private static List<int> supportedAnsiInMmRollList;

        /// <summary>
        /// The paper sources the engine knows for a printer model; "" gives the standard rolls.
        /// </summary>
        public unsafe PaperSourceRepositoryWrapper(string printerModel)
        {
            m_paperSourceRepository = NativeMethods.CreatePaperSourceRepository(printerModel);
            m_paperList = new List<WPaperSource>();
            // Every field is copied here, so the list no longer depends on native memory once the
            // repository is released.
            foreach (PaperSourceInfo source in m_paperSourceRepository->getPaperSources())
            {
                WPaperSource paperSource = new WPaperSource();
                paperSource.MediaSourceType = source.mediaSourceType;
                paperSource.StandardName = source.standardName;
                paperSource.SizeName = source.sizeName;
                paperSource.PaperType = source.paperType;
                paperSource.MediaSourceNumber = source.mediaSourceNumber;
                paperSource.IsWidthNotSupported = source.isWidthNotSupported;
                paperSource.Width = source.width;
                paperSource.Height = source.height;
                // A plain numeric cast, so the native and managed unit enums must share the same
                // values.
                paperSource.Units = (WPaperLengthUnits)source.units;
                m_paperList.Add(paperSource);
            }
        }

        unsafe void init()
        {
            // Releasing the repository and then nulling the pointer makes a second Dispose(true)
            // do nothing.
            if (m_paperSourceRepository != null)
            {
                NativeMethods.ReleasePaperSourceRepository(m_paperSourceRepository);
                m_paperSourceRepository = null;
            }
        }
        unsafe void final()
        {
            NativeMethods.ReleasePaperSourceRepository(m_paperSourceRepository);
        }
        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool p)
        {
            if (p)
            {
                init();
                return;
            }

            final();
        }

        /// <summary>
        /// GetPaperSourceList
        /// </summary>
        public List<WPaperSource> GetPaperSourceList()
        {
            // The same list instance is returned on every call, not a copy, so a caller that edits
            // it changes what later callers receive.
            return m_paperList;
        }
        
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

      
    }

}
