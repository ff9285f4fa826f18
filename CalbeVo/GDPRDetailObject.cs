/*
 * Records one consent item: its name, the text shown, the chosen value, the IP and a timestamp.
 */
using System;

namespace CalbeVo
{
	public class GDPRDetailObject 
	{
		#region Constructors

		/// <summary>
		/// Timestamp starts as default(DateTime) rather than null.
		/// </summary>
		public GDPRDetailObject() 
		{
			Timestamp = new DateTime();
		}

		/// <summary>
		/// The timestamp argument overrides the default from this(), so passing null leaves
		/// Timestamp null.
		/// </summary>
		public GDPRDetailObject(string name, string text, bool value, string ip, DateTime? timestamp) : this()
		{
			Name = name;
			Text = text;
			Value = value;
			Ip = ip;
			Timestamp = timestamp;
		}

		#endregion

		#region [ Properties ]

		public String Name { get; set; }
		public String Text { get; set; }
		public Boolean Value { get; set; }
		public String Ip { get; set; }
		public DateTime? Timestamp { get; set; }

		#endregion
	}
}
