/*
 * Carries a content guid and an app guid, both settable strings.
 */
namespace CalbeVo
{
    public class GetReadInfoContentRequest
    {
        public GetReadInfoContentRequest()
        {
        }

        public string ContentGuid { get; set; }
        public string AppGuid { get; set; }
    }
}
