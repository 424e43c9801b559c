/*
 * Defines four setting states, usable only within this assembly.
 */
namespace SolvoDex.ViewModel
{
    internal enum SettingStatus
    {
        /// <summary>
        /// Value zero, so an unassigned field of this type reads as Default.
        /// </summary>
        Default,
        Empty,
        Valid,
        Different
    }
}
