/*
 * Pairs a string code with a numeric user id defaulting to 0.
 */
namespace CalbeVo
{
    public class AssociateDeveloperToSWHRequest
    {
        public AssociateDeveloperToSWHRequest()
        {
        }

        public string SWHCode { get; set; }
        public long UserId { get; set; }
    }
}
