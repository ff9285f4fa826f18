/*
 * Carries one relation guid string; it stays null unless set.
 */
namespace CalbeVo
{
    public class DeleteUserAppRelationRequest
    {
        public DeleteUserAppRelationRequest()
        {
        }

        public string UserAppRelationGuid { get; set; }
    }
}
