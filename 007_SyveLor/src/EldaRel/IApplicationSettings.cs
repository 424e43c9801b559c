/*
 * Exposes stored application settings; the nullable types let each setting report that it has no
 * value yet.
 */
using System;

namespace EldaRel
{
    public interface IApplicationSettings
    {
        bool? CheckForUpdates { get; set; }
        bool? CheckForUpdatesInOneWeek { get; set; }
        bool? DoNotUpload { get; set; }
        bool? DisableAlerts { get; set; }
        DateTime? LastTimeCheckForUpdates { get; set; }
        string UpdateInfoURL { get; set; }
    }
}
