/*
 * Article subscription that binds to the UI. The constructor starts the four criteria collections
 * empty, so they are never null after construction. Only CheckBgTime and FindArticleCnt go through
 * SetProperty and raise change notifications. All other properties are plain auto-properties.
 */
using System;
using System.Collections.ObjectModel;

namespace TalkApp2BothNew.Models
{
    public class ArticleSubscription : ViewModels.ViewModelBase
    {
        /// <summary>
        /// FindArticles is not initialised here and stays null until it is assigned.
        /// </summary>
        public ArticleSubscription()
        {
            ArticleCats = new ObservableCollection<ArticleCatalog>();
            ArticleTags = new ObservableCollection<ArticleTag>();
            ArticleEditors = new ObservableCollection<Editor>();
            ArticleKeywords = new ObservableCollection<string>();
        }

        public int SubscribeID { get; set; }
        public string SubscribeTitle { get; set; }
        public string SubscribeDesc { get; set; }

        public ObservableCollection<ArticleCatalog> ArticleCats { get; set; }
        public ObservableCollection<ArticleTag> ArticleTags { get; set; }
        public ObservableCollection<Editor> ArticleEditors { get; set; }
        public ObservableCollection<string> ArticleKeywords { get; set; }


        private DateTime _checkBgTime;
        public DateTime CheckBgTime
        {
            get { return _checkBgTime; }
            // SetProperty from ViewModelBase stores the value and handles change notification, so
            // bound views see the update.
            set { SetProperty(ref _checkBgTime, value); }
        }

        private int _findArticleCnt;
        public int FindArticleCnt
        {
            get { return _findArticleCnt; }
            // The found-article count is observable, unlike FindArticles and FindArticleTime.
            set { SetProperty(ref _findArticleCnt, value); }
        }
        public DateTime FindArticleTime { get; set; }
        public ObservableCollection<Article> FindArticles { get; set; }


        public DateTime CreateTime { get; set; }
    }
}
