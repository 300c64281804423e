/*
 * Passes email checks straight to ValidHelper.IsValidEmail and returns its answer.
 */
using TalkApp2BothNew.Helpers;

namespace TalkApp2BothNew.Utilities
{
    public class RegexUtilities
    {
        public static bool IsValidEmail(string email)
        {
            return ValidHelper.IsValidEmail(email);
        }
    }
}
