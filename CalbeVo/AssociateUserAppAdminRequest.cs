/*
 * Holds two unchecked settable strings: a user guid and an app guid.
 */
namespace CalbeVo
{
    public class AssociateUserAppAdminRequest
    {
        public AssociateUserAppAdminRequest()
        {
        }

        public string UserGuid { get; set; }
        public string AppGuid { get; set; }
    }
}
