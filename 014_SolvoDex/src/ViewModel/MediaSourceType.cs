
namespace SolvoDex.ViewModel
{
    /// <summary>
    /// This type enumerates the different input bins
    /// at print settings.
    /// </summary>
    public enum MediaSourceType
    {
        /// <summary>
        /// Error is -1, so None is 0 and becomes the default value of a field of this type. Default
        /// is 1, ManualFeed 2, Roll 3 and so on.
        /// </summary>
        Error = -1,

        /// <summary>
        /// The tray is not set.
        /// </summary>
        None,

        /// <summary>
        /// The media type specified at driver settings is used
        /// unless it is not supported by the devices. It which case,
        /// it seeks an appropiate type.
        /// </summary>
        Default,

        /// <summary>
        /// Specifies manual feeding to the extent that the device supports it.
        /// </summary>
        ManualFeed,

        /// <summary>
        /// Roll, Roll1, Roll2 and Roll3 are separate values with implicit numbers. Inserting a
        /// member before Tray1 shifts the numbers of every member after it.
        /// </summary>
        Roll,

        Roll1,

        Roll2,

        Roll3,
        
        /// <summary>
        /// The media source is selected automatically
        /// </summary>
        Auto,
        
        /// <summary>
        /// Upper bin
        /// </summary>
        Tray1,
    }
}
