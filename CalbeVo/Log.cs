/*
 * Holds one log entry; the parameterless constructor leaves every string null, and the full
 * constructor stores each argument unchanged.
 */
using System;

namespace CalbeVo
{
	/// <summary>
	/// One log entry, holding the message, level, user and device information.
	/// </summary>
	public class Log
	{
		#region Constructors

		public Log() 
		{
			// Parameterless form uses DateTime.MinValue as its timestamp.
			TimeStamp = new DateTime();
		}

		public Log(DateTime timeStamp, string nameFunction, string message, string section, string messageException, string level, string username,
			string deviceInfo, string debugError = "") 
		{
			// The timestamp is kept as given, with no conversion to UTC or local time.
			TimeStamp = timeStamp;
			NameFunction = nameFunction;
			Message = message;
			Section = section;
			MessageException = messageException;
			Level = level;
			Username = username;
			DeviceInfo = deviceInfo;
			// When the argument is left out, DebugError is an empty string, whereas the
			// parameterless constructor leaves it null.
			DebugError = debugError;
		}

		#endregion

		#region [ Properties ]

		public DateTime TimeStamp { get; set; }
		public string NameFunction { get; set; }
		public string Message { get; set; }
		public string Section { get; set; }
		public string MessageException { get; set; }
		public string Level { get; set; }
		public string Username { get; set; }
		public string DeviceInfo { get; set; }
		public string DebugError { get; set; }

		#endregion
	}
}
