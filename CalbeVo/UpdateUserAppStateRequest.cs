/*
 * Carries two guid strings and a state object the constructor creates, so a new instance has a
 * non-null State.
 */
namespace CalbeVo
{
    public class UpdateUserAppStateRequest
    {
        public UpdateUserAppStateRequest()
        {
            State = new UserAppSaveState();
        }

        public string UserAppSaveGuid { get; set; }
        public UserAppSaveState State { get; set; }
        public string AppGuid { get; set; }
    }
}
