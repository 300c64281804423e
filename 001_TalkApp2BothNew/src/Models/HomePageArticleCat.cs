/*
 * One category on the home page, with its ID, name and article list.
 */
using System.Collections.ObjectModel;

namespace TalkApp2BothNew.Models
{
    public class HomePageArticleCat
    {
        public int CatID { get; set; }
        public string CatName { get; set; }
        public ObservableCollection<Article> Articles { get; set; }
    }
}
