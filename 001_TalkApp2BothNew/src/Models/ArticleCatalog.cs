/*
 * Article category record: ID, name, and the UpID, Lv and Sort values as received.
 */
namespace TalkApp2BothNew.Models
{
    public class ArticleCatalog
    {
        public int CatID { get; set; }
        public string CatName { get; set; }

        public int UpID { get; set; }
        public int Lv { get; set; }
        public int Sort { get; set; }
    }
}
