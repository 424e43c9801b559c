/*
 * Exposes one read-only service address string for implementers to supply.
 */
namespace ViewModel
{
    public interface IServiceUri
    {
        string ServiceUri { get; }
    }
}
