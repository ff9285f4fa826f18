/*
 * Holds one key/value parameter row with a description and a timestamp.
 */
using System;

namespace CalbeVo
{
	public class ApplicationParameter
	{
		#region Constructors

		/// <summary>
		/// TimeStamp starts as default(DateTime) rather than null.
		/// </summary>
		public ApplicationParameter() 
		{
			TimeStamp = new DateTime();
		}

		#endregion

		#region [ Properties ]

		public long Id { get; set; }
		public String Guid { get; set; }		
		public DateTime? TimeStamp { get; set; }
		public String Description { get; set; }
		public String KeyDict { get; set; }
		public String ValueDict { get; set; }

		#endregion
	}
}
