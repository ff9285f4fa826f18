/*
 * Carries a user guid and an app guid as unchecked settable strings.
 */
namespace CalbeVo
{
    public class AssociateAppDevAdminRequest
    {
        public AssociateAppDevAdminRequest()
        {
        }

        public string UserGuid { get; set; }
        public string AppGuid { get; set; }
    }
}
