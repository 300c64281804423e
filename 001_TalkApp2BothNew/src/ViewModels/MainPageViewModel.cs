/*
 * Backs the main page's article carousel with the article list and the index of the article
 * showing. Both are set through SetProperty so that bound views update. The list starts null and
 * the position starts at 0.
 */
using System.Collections.Generic;
using TalkApp2BothNew.Models;

namespace TalkApp2BothNew.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        private List<Article> _carouselArticles;
        private int _carouselArticlePosition;

        public List<Article> CarouselArticles
        {
            get { return _carouselArticles; }
            set { SetProperty(ref _carouselArticles, value); }
        }

        public int CarouselArticlePosition
        {
            get { return _carouselArticlePosition; }
            set { SetProperty(ref _carouselArticlePosition, value); }
        }
    }
}
