/*
 * Looks up a localized string by ID in a named resource set of the running assembly, creating a
 * new ResourceManager on each call.
 */
using System.Reflection;
using System.Resources;

namespace GalriRix.Utils
{
    public static class ProxyResources
    {
        public static string GetString(string id)
        {
	        ResourceManager rm = new ResourceManager("CyriZo.Properties.Resources", Assembly.GetExecutingAssembly());
        	return rm.GetString(id);
        }
    }
}
