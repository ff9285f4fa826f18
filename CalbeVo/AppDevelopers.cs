/*
 * Records one developer linked to an app, with user details and a validity flag. FullName is
 * computed on each read.
 */
using System;

namespace CalbeVo
{
    public class AppDevelopers
    {
		#region Constructors

		public AppDevelopers() { }

		#endregion

		#region [ Proprieties ]

		public long Id { get; set; }
		public String Guid { get; set; }
		public long AppId { get; set; }
		public long DeveloperId { get; set; }
		public long UserId { get; set; }
		public string Username { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
		public string CompanyName { get; set; }
		/// <summary>
		/// Joins with one space and treats a null part as empty, so Name "Ada" with a null Surname
		/// gives "Ada " with a trailing space.
		/// </summary>
		public string FullName { get { return Name + " " + Surname; } }
		public bool IsValid { get; set; }

        #endregion
    }
}
