/*
 * Carries a numeric app id that defaults to 0 when unset.
 */
namespace CalbeVo
{
    public class GetAppCustomValuesRequest
    {
        public GetAppCustomValuesRequest()
        {
        }

        public long AppId { get; set; }
    }
}
