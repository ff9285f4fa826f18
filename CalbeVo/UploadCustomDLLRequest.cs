/*
 * Holds an app guid plus an IsDev flag, false unless set.
 */
namespace CalbeVo
{
    public class UploadCustomDLLRequest
    {
        public UploadCustomDLLRequest()
        {
        }

        public string AppGuid { get; set; }
        public bool IsDev { get; set; }
    }
}
