/*
 * Looks up localized literal strings by resource key from the running WPF application. The
 * constructor merges LiteralStringsLocalization.xaml into Application.Current.Resources, so
 * GetStringNames can find those keys only after an instance has been built.
 */
using SolvoDex.Services;
using SolvoDex.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GalbeLix
{
    public class LiteralStringLocator : ILiteralStringLocator
    {
        public LiteralStringLocator()
        {
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = new Uri("LiteralStringsLocalization.xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(dict);
        }

        public string GetStringNames(string idString)
        {
            string str = "";
            try
            {
                // FindResource throws on a missing key, and a non-string resource fails the cast.
                // Both handlers log to Trace and leave str empty, so callers get "" instead of an
                // exception.
                str = (string)Application.Current.FindResource(idString);
            }
            catch (ResourceReferenceKeyNotFoundException)
            {
                string msg = "Key <" + idString + "> not found!!! Return empty string";
                System.Diagnostics.Trace.WriteLine(msg);
            }
            catch (Exception e)
            {
                string msg = "Key <" + idString + "> not found!!! Return empty string. Exception: " + e;
                System.Diagnostics.Trace.WriteLine(msg);
            }

            return str;
        }
    }
}
