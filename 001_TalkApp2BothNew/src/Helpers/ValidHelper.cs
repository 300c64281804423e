/*
 * Static format checks for sign-in input; null or empty input fails both checks.
 */
using System.Text.RegularExpressions;

namespace TalkApp2BothNew.Helpers
{
    public class ValidHelper
    {
        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// 小寫英文、數字組合，6 ~ 15 碼
        /// </summary>
        public static bool IsValidPassword(string password)
        {
            // abc123 passes; Abc123 (capital letter) and abc12 (too short) fail.
            return !string.IsNullOrEmpty(password) && Regex.IsMatch(password, "^[a-z0-9]{6,15}$");
        }
    }
}
