namespace CalbeVo
{
    /// <summary>
    /// Request to change the current user's password.
    /// </summary>
    public class ModifyPasswordUserRequest
    {
        public ModifyPasswordUserRequest()
        {
        }

        /// <summary>
        /// OldPassword may be left empty when the user has RecoveryPassword set.
        /// </summary>
        public string NewPassword { get; set; }
        /// <summary>
        /// Se lato BE ha il flag RecoveryPassword è TRUE non deve passare la old password
        /// </summary>
        public string OldPassword { get; set; }
    }
}
