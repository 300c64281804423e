/*
 * Article tag with a string ID and a display name.
 */
namespace TalkApp2BothNew.Models
{
    public class ArticleTag
    {
        public string TagID { get; set; }
        public string TagName { get; set; }
    }
}
