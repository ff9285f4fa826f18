/*
 * Records one user linked to an app, with user details and a validity flag.
 */
using System;

namespace CalbeVo
{
    public class AppUsers
    {
		#region Constructors

		public AppUsers() { }

		#endregion

		#region [ Proprieties ]

		public long Id { get; set; }
		public String Guid { get; set; }
		public long AppId { get; set; }
		public long UserId { get; set; }
		public string Username { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
		/// <summary>
		/// Joined with one space, and a null part counts as empty, so "Ada" and null give "Ada ".
		/// </summary>
		public string FullName { get { return Name + " " + Surname; } }
		public bool IsValid { get; set; }

		#endregion
	}
}
