/*
 * Holds the fields of one notification; Message starts as an empty string and AdminOnly as false,
 * and the other properties stay null until set.
 */
namespace MelsaRia.Tools
{
    public class NotifyInfo
    {

        public long? ItemId { get; set; }
        public long? FileId { get; set; }
        public long? BatchId { get; set; }
        public string Filename { get; set; }
        public string Message { get; set; } = "";
        public string Subject { get; set; }
        public string Message2 { get; set; }
        public bool AdminOnly { get; set; }
        public string Attachment { get; set; }


        public NotifyInfo()
        {
            AdminOnly = false;
        }
    }
}
