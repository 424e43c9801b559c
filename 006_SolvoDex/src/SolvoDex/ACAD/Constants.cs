/*
 * Holds string constants for the plug-in: plotter configuration (.pc3) file names, their matching
 * driver names, and the plot style name that means no style.
 */
namespace SolvoDex.ACAD
{
    static class Constants
    {

        #region Constants
        public const string DWG_TO_PDF_PC3_NAME = "DWG To PDF.pc3";
        public const string ADOBE_PDF_PC3_NAME = "Adobe PDF.pc3";
        public const string ADOBE_PDF_DRIVER_NAME = "Adobe PDF";
        public const string PLT_PC3_NAME = "HP Designjet Go Web.pc3";
        public const string PLT_DRIVER_NAME = "HP Designjet Go Web";

        public const string None_Plot_Style = "None";
        #endregion Constants
    }

}
