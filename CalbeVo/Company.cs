/*
 * Holds one company's record: its identity, name, logo, settings string, VAT, default flag, GPDR
 * flag and IP, creation date, type, registered office and contact details.
 */
using System;

namespace CalbeVo
{
    public class Company
    {
		#region Constructors

		/// <summary>
		/// CreationDate starts as default(DateTime), not null.
		/// </summary>
		public Company()
		{
			CreationDate = new DateTime();
		}

		/// <summary>
		/// this() runs first, but creationDate then replaces its default, so passing null leaves
		/// CreationDate null. Each other argument goes to the property of the same name.
		/// </summary>
		public Company(long id, string guid, string companyName, string logo, string settings, string vAT, bool isDefault, bool gPDR,
			DateTime? creationDate, string gDPRIp, string type, string registeredOffice, string email, string website, string phone) : this()
		{
			Id = id;
			Guid = guid;
			CompanyName = companyName;
			Logo = logo;
			Settings = settings;
			VAT = vAT;
			IsDefault = isDefault;
			GPDR = gPDR;
			CreationDate = creationDate;
			GDPRIp = gDPRIp;
			Type = type;
			RegisteredOffice = registeredOffice;
			Email = email;
			Website = website;
			Phone = phone;
		}

		#endregion

		#region [ Proprieties ]

		public long Id { get; set; }
		public String Guid { get; set; }
		public String CompanyName { get; set; }
		public string Logo { get; set; }
		public string Settings { get; set; }
		public string VAT { get; set; }
		public bool IsDefault { get; set; }
		public bool GPDR { get; set; }
		public DateTime? CreationDate { get; set; }
		public string GDPRIp { get; set; }
		public string Type { get; set; }
		public string RegisteredOffice { get; set; }
		public string Email { get; set; }
		public string Website { get; set; }
		public string Phone { get; set; }

		#endregion
	}
}
