/*
 * Holds the article subscriptions a view shows. The collection starts empty, and replacing it goes
 * through ViewModelBase.SetProperty, so bindings pick up the new instance.
 */
using System.Collections.ObjectModel;
using TalkApp2BothNew.Models;

namespace TalkApp2BothNew.ViewModels
{
    public class ArticleSubscriptionsViewModel : ViewModelBase
    {
        private ObservableCollection<ArticleSubscription> _articleSubscriptions = new ObservableCollection<ArticleSubscription>();

        public ObservableCollection<ArticleSubscription> ArticleSubscriptions
        {
            get { return _articleSubscriptions; }
            set { SetProperty(ref _articleSubscriptions, value); }
        }
    }
}
