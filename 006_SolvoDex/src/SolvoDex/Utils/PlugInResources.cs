using System.Reflection;
using System.Resources;

namespace SolvoDex.Utils
{
    public static class PlugInResources
    {
        /// <summary>
        /// Get the value associated with the resource ID.
        /// 
        /// The resource file may have been translated in the user's langauge so
        /// the value associated with the resource ID may be different based on the user's
        /// lanauge at the time.
        /// </summary>
        /// <param name="id">Resource ID used to lookup the value.</param>
        /// <returns>Value associated with the resource ID.</returns>
        public static string GetString(string id)
        {
            // The resources are looked up in this executing assembly, so the base name must match
            // a resource embedded in it.
            ResourceManager rm = new ResourceManager("GalbeZo.Properties.Resources", Assembly.GetExecutingAssembly());
            string s = string.Empty;
            try
            {
                // A missing id returns null rather than throwing, so callers may get null as well
                // as the empty string.
                s = rm.GetString(id);
            }
            catch
            {
                // Do nothing as s is already equal to the empty string.
            }
            return s;
        }
    }
}
