/*
 * Carries one app guid string; it stays null until assigned.
 */
namespace CalbeVo
{
    public class GetAssociateDevAppRequest
    {
        public GetAssociateDevAppRequest()
        {
        }

        public string AppGuid { get; set; }
    }
}
