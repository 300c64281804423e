using System.Collections.ObjectModel;

namespace TalkApp2BothNew.Models
{
    /// <summary>
    /// One page of messages plus whether further pages remain.
    /// </summary>
    public class MessageSearchResult
    {
        public ObservableCollection<MessageViewModel> Messages { get; set; }
        public bool HasMore { get; set; }
    }
}
