/*
 * Base for paged search criteria. Pages default to number 1 and size 20.
 */
namespace TalkApp2BothNew.Models
{
    public abstract class SearchViewModelBase
    {
        /// <summary>
        /// The setters accept any value; nothing here validates zero or negative page numbers or
        /// sizes.
        /// </summary>
        private int _pageNumber = 1;
        public int PageNumber
        {
            get { return _pageNumber; }
            set { _pageNumber = value; }
        }

        private int _pageSize = 20;
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }
    }
}
