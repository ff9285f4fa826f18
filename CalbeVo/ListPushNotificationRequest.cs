/*
 * Carries a numeric app id, which is 0 unless set.
 */
namespace CalbeVo
{
    public class ListPushNotificationRequest
    {
        public ListPushNotificationRequest()
        {
        }
        public long AppId { get; set; }
    }
}
