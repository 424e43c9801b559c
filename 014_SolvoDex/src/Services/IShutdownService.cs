namespace SolvoDex.Services
{
    /// <summary>
    /// Abstracted method for closing the application by button.
    /// </summary>
    /// <remarks>
    /// One important part of the program need to free up all the used resources
    /// so we abstract the shutdown method that can be accesible from any wheres
    /// within our module.
    /// </remarks>
    public interface IShutdownService
    {
        /// <summary>
        /// Closes all the windows, the broker and the service, whatever
        /// is used for internal control of SolvoDex. Force this closing.
        /// </summary>
        void Shutdown();
    }
}
