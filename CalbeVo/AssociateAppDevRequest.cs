/*
 * Carries a single app code string, settable and unchecked, nothing else.
 */
namespace CalbeVo
{
    public class AssociateAppDevRequest
    {
        public AssociateAppDevRequest()
        {
        }

        public string AppCode { get; set; }
    }
}
