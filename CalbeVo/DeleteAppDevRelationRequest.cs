/*
 * Carries one numeric id, which stays 0 if never set.
 */
namespace CalbeVo
{
    public class DeleteAppDevRelationRequest
    {
        public DeleteAppDevRelationRequest()
        {
        }

        public long AppDevId { get; set; }
    }
}
