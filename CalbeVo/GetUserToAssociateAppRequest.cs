/*
 * Holds a single app guid string, null until a caller sets it.
 */
namespace CalbeVo
{
    public class GetUserToAssociateAppRequest
    {
        public GetUserToAssociateAppRequest()
        {
        }
        public string AppGuid { get; set; }
    }
}
