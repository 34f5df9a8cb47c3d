/*
 * Checks contact details typed for recipients: an email address, and a mobile number of digits
 * with an optional leading '+' and blanks or dashes between groups. Null or blank input is invalid.
 */
using System.Text.RegularExpressions;

namespace Dalveno.EcoConnect.EcoConnectFoundation
{
    public static class ContactExtensions
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex MobilePattern = new Regex(@"^\+?\d(?:[ -]?\d){7,14}$");

        public static bool IsValidEmail(this string email)
        {
            return !string.IsNullOrWhiteSpace(email) && EmailPattern.IsMatch(email.Trim());
        }

        public static bool IsValidMobile(this string mobile)
        {
            return !string.IsNullOrWhiteSpace(mobile) && MobilePattern.IsMatch(mobile.Trim());
        }
    }
}
