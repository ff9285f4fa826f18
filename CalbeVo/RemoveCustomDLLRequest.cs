/*
 * Carries an app guid and an IsDev flag that defaults to false.
 */
namespace CalbeVo
{
    public class RemoveCustomDLLRequest
    {
        public RemoveCustomDLLRequest()
        {
        }

        public string AppGuid { get; set; }
        public bool IsDev { get; set; }
    }
}
