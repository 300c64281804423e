/*
 * Shopping menu entry pairing a name with a link URL.
 */
namespace TalkApp2BothNew.Models
{
    public class ShoppingMenu
    {
        public string MenuName { get; set; }
        
        public string LinkUrl { get; set; }
    }
}
