/*
 * Pairs a numeric id with an IsValid flag, false by default.
 */
namespace CalbeVo
{
    public class UpdateStateDevAppRequest
    {
        public UpdateStateDevAppRequest()
        {
        }

        public long AppDevId { get; set; }
        public bool IsValid { get; set; }
    }
}
