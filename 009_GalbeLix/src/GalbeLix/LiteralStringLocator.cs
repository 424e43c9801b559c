/*
 * Looks up localized text by key from the LiteralStringsLocalization.xaml resource dictionary,
 * which it merges into the application resources before each FindResource call.
 */
using System.Windows;
using SolvoDex.Services;
using System.Diagnostics;

namespace GalbeLix
{
    public class LiteralStringLocator : ILiteralStringLocator
    {
        public string GetStringNames( string idString)
        {
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new System.Uri("LiteralStringsLocalization.xaml", System.UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(dict);
            
            // A missing key makes FindResource throw, which is caught below, so the empty string
            // is returned; a key whose resource is not a string yields null through the as cast.
            string retVal = "";
            try
            {
                retVal = Application.Current.FindResource(idString) as string;
            }
            catch (ResourceReferenceKeyNotFoundException  )
            {
                string msg = "Key <" + idString + "> not found!!! Return empty string";
                Trace.WriteLine(msg);
            }

            return retVal;
        }
    }   
}
