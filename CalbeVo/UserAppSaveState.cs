/*
 * Holds one save state an app offers, with its code, description and the StateAction it triggers.
 */
using System;

namespace CalbeVo
{
	public class UserAppSaveState
	{
		#region Constructors

		public UserAppSaveState() { }

		public UserAppSaveState(string code, string description, StateAction action)
		{
			Code = code;
			Description = description;
			Action = action;
		}

		#endregion

		#region [ Properties ]

		public string Code { get; set; }
		public string Description { get; set; }
		public StateAction Action { get; set; }

		#endregion

	}
}
