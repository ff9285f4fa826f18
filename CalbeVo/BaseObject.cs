/*
 * Identifies one UI element by id, name and TypeUI kind.
 */
using System;
using Xamarin.Forms;

namespace CalbeVo
{
	public class BaseObject
	{
		#region Constructors

		public BaseObject()
		{

		}

		public BaseObject(long id, string name, TypeUI type)
		{
			Id = id;
			Name = name;
			Type = type;
		}

		#endregion

		#region [ Propietties ]

		public long Id { get; set; }
		public String Name { get; set; }
		public TypeUI Type { get; set; }

		#endregion

	}
}
