/*
 * Holds only an app guid string, null until a caller sets it.
 */
namespace CalbeVo
{
    public class GetAssociateUserAppRequest
    {
        public GetAssociateUserAppRequest()
        {
        }
        public string AppGuid { get; set; }
    }
}
