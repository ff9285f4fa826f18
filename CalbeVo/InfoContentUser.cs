/*
 * Records one user's read state for one content item, with a read count, user details and two
 * dates.
 */
using System;

namespace CalbeVo
{
    public class InfoContentUser
    {
		#region Constructors

		/// <summary>
		/// Both dates start as default(DateTime) rather than null.
		/// </summary>
		public InfoContentUser() 
		{
			Timestamp = new DateTime();
			LastDateModified = new DateTime();
		}

		#endregion

		#region [ Proprieties ]

		public long Id { get; set; }
		public String Guid { get; set; }
		public long ContentId { get; set; }
		public long UserId { get; set; }
		public DateTime? Timestamp { get; set; }
		public bool Read { get; set; }
		public string Username { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
		/// <summary>
		/// Joined with one space, with null parts counted as empty.
		/// </summary>
		public string FullName { get { return Name + " " + Surname; } }
		public int CountRead { get; set; }
		public DateTime? LastDateModified { get; set; }

		#endregion
	}
}
