/*
 * Pairs a guid string with an IsValid flag, false by default.
 */
namespace CalbeVo
{
    public class UpdateStateUserAppRequest
    {
        public UpdateStateUserAppRequest()
        {
        }

        public string AppUsersGuid { get; set; }
        public bool IsValid { get; set; }
    }
}
