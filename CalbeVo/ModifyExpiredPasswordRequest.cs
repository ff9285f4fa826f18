/*
 * Holds a username with old and new password strings; nothing here checks them.
 */
namespace CalbeVo
{
    public class ModifyExpiredPasswordRequest
    {
        public ModifyExpiredPasswordRequest()
        {
        }

        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string Username { get; set; }
    }
}
