/*
 * Postal zip entry with its ID, code, city and area name.
 */
namespace TalkApp2BothNew.Models
{
    public class Zip
    {
        public Zip(int zipID, string zipCode, string areaName, string city)
        {
            ZipID = zipID;
            ZipCode = zipCode;
            // The constructor takes areaName before city, so callers must pass the arguments in
            // that order even though City is declared first.
            City = city;
            AreaName = areaName;
        }

        public int ZipID { get; set; }

        public string ZipCode { get; set; }

        public string City { get; set; }

        public string AreaName { get; set; }

    }
}
