using EldaRel;

namespace ViewModel
{
    /// <summary>
    /// Supplies the service address read from the configuration registry on every access, not
    /// cached.
    /// </summary>
    public class ServiceUri: IServiceUri
    {
        string IServiceUri.ServiceUri
        {
            get { return ConfigRegistry.GetServiceUri(); }
        }
    }
}
