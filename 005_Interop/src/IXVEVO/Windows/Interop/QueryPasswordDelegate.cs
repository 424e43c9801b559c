/*
 * Callback that returns a password when a document needs one.
 */
namespace IXVEVO.Windows.Interop
{
    public delegate string QueryPasswordDelegate();
}
