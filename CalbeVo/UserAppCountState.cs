/*
 * Pairs a description with a count, for example how many saves are in one state.
 */
namespace CalbeVo
{
    public class UserAppCountState
    {
        #region Constructors

        public UserAppCountState() { }

        public UserAppCountState(string description, int count)
        {
            Description = description;
            Count = count;
        }

        #endregion

        #region [ Properties ]

        public string Description { get; set; }
        public int Count { get; set; }

        #endregion
    }
}
