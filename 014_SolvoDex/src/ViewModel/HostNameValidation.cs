/*
 * Accepts any text that Uri.CheckHostName recognises as a DNS name or an IPv4 or IPv6 address.
 * Everything else is rejected with a prompt message.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace SolvoDex.ViewModel
{
    public class HostNameValidation : ValidationRule
    {
        #region ValidationRule Members

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string hostName = value as string;

            // Null or empty input also comes back as Unknown, so it is rejected here.
            UriHostNameType hostNameType = Uri.CheckHostName(hostName);
            if (hostNameType == UriHostNameType.Unknown)
                return new ValidationResult(false,
                                            "Please enter a Host Name.");

            // Passed all validation
            return new ValidationResult(true, null);
        }

        #endregion
    }
}
