/*
 * Exposes one article collection whose reference never changes; views follow its item
 * notifications.
 */
using System.Collections.ObjectModel;
using TalkApp2BothNew.Models;

namespace TalkApp2BothNew.ViewModels
{
    public class ArticlesViewModel : ViewModelBase
    {
        public ObservableCollection<Article> Articles { get; } = new ObservableCollection<Article>();
    }
}
