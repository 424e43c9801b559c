/*
 * Offers a fixed set of print-quality choices, each pairing a display label with a PrintQuality
 * built from an EQualityW level. The private constructor makes the five static instances the only
 * ones.
 */
using System;
using TorleTec.Utils;
using SolvoDex.Model;

namespace SolvoDex.ViewModel
{
    public class PrintQualityViewModel : ViewModelBase
    {
        /// <summary>
        /// Labels are looked up once, when the class is first used. Best and HighBest share
        /// eq_good, and Best and BestExtra share the litBest label, so neither label nor level
        /// alone identifies an instance.
        /// </summary>
        public static PrintQualityViewModel FastPrintQuality = new PrintQualityViewModel(Constants.getLiteralString("litDraft"), AppDataWrapperNS.EQualityW.eq_fast);
        public static PrintQualityViewModel NormalPrintQuality = new PrintQualityViewModel(Constants.getLiteralString("litNormal"), AppDataWrapperNS.EQualityW.eq_normal);
        public static PrintQualityViewModel BestPrintQuality = new PrintQualityViewModel(Constants.getLiteralString("litBest"), AppDataWrapperNS.EQualityW.eq_good);
        public static PrintQualityViewModel HighBestPrintQuality = new PrintQualityViewModel(Constants.getLiteralString("litHigh"), AppDataWrapperNS.EQualityW.eq_good);
        public static PrintQualityViewModel BestExtraPrintQuality = new PrintQualityViewModel(Constants.getLiteralString("litBest"), AppDataWrapperNS.EQualityW.eq_maximum);

        private String m_name;
        public String Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        private PrintQuality m_printQuality;
        public PrintQuality PrintQuality
        {
            get { return m_printQuality; }
        }
        
        private PrintQualityViewModel(String name, AppDataWrapperNS.EQualityW quality)
        {
            m_name = name;
            m_printQuality = new PrintQuality(quality);
        }
    }
}
