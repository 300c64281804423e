/*
 * Push notification contents: ID, title, message, an action number and JSON-encoded action
 * arguments.
 */
namespace TalkApp2BothNew.Models
{
    public class NotificationPayload
    {
        public int NotifyID { get; set; }
        
        public string Title { get; set; }
        
        public string Message { get; set; }
        
        public short ActionNo { get; set; }
        
        public string ArgsJsonString { get; set; }
    }
}
