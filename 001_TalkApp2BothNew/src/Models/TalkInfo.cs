/*
 * Per-talk configuration: switches for the shopping, auction and calendar menus, a token for
 * anonymous users, and the lookup lists used for article filters and shopping navigation.
 */
using System;
using System.Collections.ObjectModel;
using TalkApp2BothNew.Interfaces;

namespace TalkApp2BothNew.Models
{
    public class TalkInfo : ICreateTime
    {

        /// <summary>
        /// 是否開啟購物功能
        /// </summary>
        public Boolean MenuHasShopping { get; set; }

        /// <summary>
        /// 是否開啟競標功能
        /// </summary>
        public Boolean MenuHasAuction { get; set; }

        /// <summary>
        /// 是否開啟行事曆功能
        /// </summary>
        public Boolean MenuHasCalendar { get; set; }

        /// <summary>
        /// 針對未登入的匿名使用者，傳送此Token.
        /// </summary>
        public string AppOnlyToken { get; set; }
        /// <summary>
        /// These collections supply the choices for ArticleSearchApiRequest's category, tag, year
        /// and editor filters, which take IDs or values of the same kinds.
        /// </summary>
        public ObservableCollection<ArticleCatalog> ArticleCats { get; set; }
        public ObservableCollection<ArticleTag> ArticleTags { get; set; }
        public ObservableCollection<int> ArticleYears { get; set; }
        public ObservableCollection<Editor> ArticleEditors { get; set; }
        public ObservableCollection<ShoppingCatalog> ShoppingCats { get; set; }
        public ObservableCollection<ShoppingMenu> ShoppingMenus { get; set; }
        /// <summary>
        /// Set from the server data; marks when this configuration was created.
        /// </summary>
        public DateTime CreateTime { get; set; }
    }

}
