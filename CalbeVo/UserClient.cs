/*
 * Client-side copy of a user account: identity, company, contact and address data, activation and
 * visibility, privacy and newsletter consent with their IPs, developer link, role and extension
 * text. It can be filled from a User object field by field or from a long positional argument
 * list. Both paths chain to the parameterless constructor first. Newtonsoft attributes drop the
 * developer fields from serialized JSON when they are null.
 */
using Newtonsoft.Json;
using System;

namespace CalbeVo
{
    /// <summary>
    /// Classe usata lato client
    /// </summary>
    public class UserClient
    {
        /// <summary>
        /// Sets both nullable dates to DateTime.MinValue, so an instance made this way reports a
        /// date value rather than null until one is assigned.
        /// </summary>
        public UserClient()
        {
            NewsletterAcceptDate = new DateTime();
            CreationDate = new DateTime();
        }

        /// <summary>
        /// Reads every property of user after this() has run, so the dates taken from user replace
        /// the MinValue defaults. A null user throws NullReferenceException at the first read.
        /// </summary>
        public UserClient(User user) : this()
        {
            Id = user.Id;
            Guid = user.Guid;
            Username = user.Username;
            CompanyId = user.CompanyId;
            CompanyName = user.CompanyName;
            CompanyVAT = user.CompanyVAT;
            Name = user.Name;
            Surname = user.Surname;
            Email = user.Email;
            IsActive = user.IsActive;
            DataTransmissionType = user.DataTransmissionType;
            IsPrivate = user.IsPrivate;
            PhoneNumber = user.PhoneNumber;
            AddressHQ = user.AddressHQ;
            AddressRegisteredOffice = user.AddressRegisteredOffice;
            AddressShipment = user.AddressShipment;
            Visibility = user.Visibility;
            InformationPrivacy = user.InformationPrivacy;
            InformationIP = user.InformationIP;
            NewsletterPrivacy = user.NewsletterPrivacy;
            NewsletterIP = user.NewsletterIP;
            NewsletterAcceptDate = user.NewsletterAcceptDate;
            UserType = user.UserType;
            DeveloperId = user.DeveloperId;
            DeveloperObj = user.DeveloperObj;
            CreationDate = user.CreationDate;
            ExternalCode = user.ExternalCode;
            UserExtensions = user.UserExtensions;
            RoleId = user.RoleId;
        }

        /// <summary>
        /// Arguments map one-to-one onto properties in the same order. The renamed ones are
        /// newsletterDateAccept to NewsletterAcceptDate, dev to DeveloperObj and userextensions to
        /// UserExtensions. Passing null for either nullable date overwrites the MinValue set by
        /// this() with null. Several neighbouring string parameters share a type, so a swapped pair
        /// still compiles.
        /// </summary>
        public UserClient(long id, string guid, string username, long companyId, string companyName, string companyVAT, string name, string surname, string email, bool isActive, string userType, int dataTransmissionType, bool isPrivate, string phoneNumber, string addressHQ, string addressRegisteredOffice, string addressShipment, UserVisibility visibility, bool informationPrivacy, string informationIP, bool newsletterPrivacy, string newsletterIP, DateTime? newsletterDateAccept, long? developerId, Developer dev, DateTime? creationDate, string externalCode, string userextensions, long roleId) : this()
        {
            Id = id;
            Guid = guid;
            Username = username;
            CompanyId = companyId;
            CompanyName = companyName;
            CompanyVAT = companyVAT;
            Name = name;
            Surname = surname;
            Email = email;
            IsActive = isActive;
            UserType = userType;
            DataTransmissionType = dataTransmissionType;
            IsPrivate = isPrivate;
            PhoneNumber = phoneNumber;
            AddressHQ = addressHQ;
            AddressRegisteredOffice = addressRegisteredOffice;
            AddressShipment = addressShipment;
            Visibility = visibility;
            InformationPrivacy = informationPrivacy;
            InformationIP = informationIP;
            NewsletterPrivacy = newsletterPrivacy;
            NewsletterIP = newsletterIP;
            NewsletterAcceptDate = newsletterDateAccept;
            DeveloperId = developerId;
            DeveloperObj = dev;
            CreationDate = creationDate;
            ExternalCode = externalCode;
            UserExtensions = userextensions;
            RoleId = roleId;
        }

        public long Id { get; set; }

        public string Guid { get; set; }

        public string Username { get; set; }

        public long CompanyId { get; set; }

        public string CompanyName { get; set; }

        public string CompanyVAT { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string Email { get; set; }

        public bool IsActive { get; set; }

        public string UserType { get; set; }

        /// <summary>
        /// Stored as a plain int; nothing in this class checks it against any set of allowed
        /// values.
        /// </summary>
        public int DataTransmissionType { get; set; }

        public bool IsPrivate { get; set; }

        public string PhoneNumber { get; set; }

        public string AddressHQ { get; set; }

        public string AddressRegisteredOffice { get; set; }

        public string AddressShipment { get; set; }

        /// <summary>
        /// UserVisibility.PUBLIC and PRIVATE are aliases of Public and Private with the same
        /// underlying values, so either spelling assigns an equal value.
        /// </summary>
        public UserVisibility Visibility { get; set; }

        public bool InformationPrivacy { get; set; }

        public string InformationIP { get; set; }

        public bool NewsletterPrivacy { get; set; }

        public string NewsletterIP { get; set; }

        public DateTime? NewsletterAcceptDate { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null DeveloperId is left out of Newtonsoft output
        /// entirely rather than written as null. On reading, a missing key leaves the property
        /// null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public long? DeveloperId { get; set; }

        /// <summary>
        /// Follows the same rule as DeveloperId: it is omitted from JSON when null, and nothing
        /// here keeps it consistent with DeveloperId.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Developer DeveloperObj { get; set; }

        public DateTime? CreationDate { get; set; }

        public string ExternalCode { get; set; }

        public string UserExtensions { get; set; }

        public long RoleId { get; set; }
    }
}
