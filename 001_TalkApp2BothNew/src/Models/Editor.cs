/*
 * Editor record pairing a numeric ID with a pseudonym.
 */
namespace TalkApp2BothNew.Models
{
    public class Editor
    {
        public int EditorID { get; set; }
        public string Pseudonym { get; set; }
    }
}
