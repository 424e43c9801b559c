/*
 * WPF validation rule that accepts a dotted IPv4 address of four decimal parts, each from 0 to
 * 255. It returns a message for the first rule broken.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace SolvoDex.ViewModel
{
    public class IPValidation : ValidationRule
    {
        #region ValidationRule Members

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string ipAddress = value as string;
            if (ipAddress == null || ipAddress.Length == 0 || ipAddress.Contains(" "))
            {
                return new ValidationResult(false,
                                            "Please enter an IP Address.");
            }

            // Splitting on dots means "10.0.0" gives three parts and "10.0.0.1." gives five; both
            // are rejected.
            string[] ipBytes = ipAddress.Split('.');

            if (ipBytes.Length != 4)
            {
                return new ValidationResult(false,
                                            "IP Address should be four octets, seperated by decimals.");
            }

            int ipByte = 0;

            foreach (var ipB in ipBytes)
            {
                ipByte = 0;

                try
                {
                    // An empty part, as in "10..0.1", or a part that is not a number or is outside
                    // int range throws here and is reported as not a number.
                    ipByte = Convert.ToInt32(ipB);
                }
                catch
                {
                    return new ValidationResult(false,
                                            "Each octet of an IP Address should be a number.");

                }

                if (ipByte < 0 || ipByte > 255)
                {
                    return new ValidationResult(false,
                                             "Each octet of an IP Address should be between 0 and 255.");

                }

            }
            // Passed all validation
            return new ValidationResult(true, null);
        }

        #endregion
    }

}
