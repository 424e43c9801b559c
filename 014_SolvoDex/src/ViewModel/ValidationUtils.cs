using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SolvoDex.ViewModel
{
    #region Utilities class
    /// <summary>
    /// Utilities class
    /// </summary>
    public static class ValidationUtils
    {
        /// <summary>
        /// Validate multiple addresses separated by the defined separator
        /// </summary>
        /// <param name="addresses">addresses separated by the specified separator</param>
        /// <param name="separator">chacter used to separated the addresses</param>
        /// <param name="invalids">output: addresses not valids</param>
        /// <returns>bool true if the addresses are valid, false otherwise</returns>
        public static bool validateAddressSet(string addresses, char separator, out List<string> invalids)
        {
            string[] bunch = addresses.Split(separator);
            var parts = from x in bunch
                        where x.Trim().Length > 0
                        select x.Trim();

            return validateAddressSet(out invalids, parts);
        }

        /// <summary>
        /// Validate multiple addresses separated by the defined separator
        /// </summary>
        /// <param name="addresses">addresses separated by the specified separator</param>
        /// <param name="separators">chacters used to separated the addresses</param>
        /// <param name="invalids">output: addresses not valids</param>
        /// <returns>bool true if the addresses are valid, false otherwise</returns>
        public static bool validateAddressSet(string addresses, char[] separators, out List<string> invalids)
        {
            var parts = from x in addresses.Split(separators)
                        where x.Trim().Length > 0
                        select x.Trim();

            return validateAddressSet(out invalids, parts);
        }

        private static bool validateAddressSet(out List<string> invalids, IEnumerable<string> parts)
        {
            invalids = new List<string>();

            // A set with no usable address counts as invalid, with an empty invalids list.
            if (parts.Count() == 0) return false;

            bool valid = true;

            // All entries are checked rather than stopping at the first failure, so invalids lists
            // every rejected address.
            foreach (var x in parts)
            {
                if (!isEmail(x))
                {
                    valid = false;
                    invalids.Add(x);
                }
            }

            return valid;
        }

        /// <summary>
        /// Check wether the input string is a valid email string
        /// </summary>
        /// <param name="inputEmail">input email string</param>
        /// <returns>bool true if the string is a valid email</returns>
        public static bool isEmail(string inputEmail)
        {
            inputEmail = inputEmail.Trim();
            string email = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

            Regex validation = new Regex(email);

            return (validation.IsMatch(inputEmail));
        }
    }
    #endregion
}
