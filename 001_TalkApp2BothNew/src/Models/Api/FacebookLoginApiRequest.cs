/*
 * Sign-in request built from Facebook profile data. The constructor copies the profile fields and
 * creates a nine-digit random numeric password. TalkID and Device are computed on each read.
 */
using System.Security.Cryptography;
using System.Text;

namespace TalkApp2BothNew.Models.Api
{
    public class FacebookLoginApiRequest
    {
        public FacebookLoginApiRequest(string facebookID, string name, string sex, string eMail)
        {
            FacebookID = facebookID;
            Name = name;
            Sex = sex;
            EMail = eMail;

            // The password contains only the characters '0' to '9', nine of them.
            Password = CreateRandomDigits(9);
        }

        /// <summary>
        /// Fills a byte array from the cryptographic random generator, then maps each byte to one
        /// decimal digit, giving exactly length characters.
        /// </summary>
        private static string CreateRandomDigits(int length)
        {
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            var sb = new StringBuilder(length);
            foreach (var b in bytes)
            {
                // Each byte is reduced modulo 10 and offset from '0'; for example, byte 203 gives
                // 203 % 10 = 3, which is '3'.
                sb.Append((char)('0' + b % 10));
            }
            return sb.ToString();
        }

        public int TalkID { get => App.talkID; }

        public string FacebookID { get; set; }

        public string Name { get; set; }

        public string Sex { get; set; }

        public string EMail { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Each read returns a new Device, whose own properties query the device plugin.
        /// </summary>
        public Device Device { get => new Device(); }
    }
}
