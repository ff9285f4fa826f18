/*
 * Carries a content guid and an app guid as plain settable strings.
 */
namespace CalbeVo
{
    public class DeleteInfoContentRequest
    {
        public DeleteInfoContentRequest()
        {
        }

        public string ContentGuid { get; set; }
       
        public string AppGuid { get; set; }
    }
}
