using System;

namespace CalbeVo
{
    /// <summary>
    /// Full user record, including company, privacy consents and developer link.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Nullable dates start at DateTime.MinValue instead of null.
        /// </summary>
        public User()
        {
            // se fossero null almeno in c# li setta a DateTime.MinDate cosa che su C++ non succede,
            // lì li setta a null
            this.LastDateChangePassword = new DateTime();
            this.NewsletterAcceptDate = new DateTime();
            this.CreationDate = new DateTime();
        }

        /// <summary>
        /// Copies every value as given. Nullable date arguments overwrite the MinValue defaults,
        /// null ones included.
        /// </summary>
        public User(long id, string guid, string username, string password, long companyId, string companyName, string companyVAT,
            string name, string surname, string email, bool demoAccount, bool isActive, long roleId, bool recoveryPassword, DateTime? lastDateChangePassword,
            int dataTransmissionType, bool isPrivate, string phoneNumber, string addressHQ, string addressRegisteredOffice, string addressShipment, UserVisibility visibility,
            bool informationPrivacy, string informationIP, bool newsletterPrivacy, string newsletterIP, DateTime? newsletterDateAccept, string userType, long? developerId,
            Developer dev, DateTime? creationDate, string externalCode, string userextensions)
            : this()
        {
            this.Id = id;
            this.Guid = guid;
            this.Username = username;
            this.Password = password;
            this.CompanyId = companyId;
            this.CompanyName = companyName;
            this.CompanyVAT = companyVAT;
            this.Name = name;
            this.Surname = surname;
            this.Email = email;
            this.DemoAccount = demoAccount;
            this.IsActive = isActive;
            this.RoleId = roleId;
            this.RecoveryPassword = recoveryPassword;
            this.LastDateChangePassword = lastDateChangePassword;
            // Stored as int, not as the UserDataTransmissionType enum that requests use; the two
            // must be converted.
            this.DataTransmissionType = dataTransmissionType;
            this.IsPrivate = isPrivate;
            this.PhoneNumber = phoneNumber;
            this.AddressHQ = addressHQ;
            this.AddressRegisteredOffice = addressRegisteredOffice;
            this.AddressShipment = addressShipment;
            this.Visibility = visibility;
            this.InformationPrivacy = informationPrivacy;
            this.InformationIP = informationIP;
            this.NewsletterPrivacy = newsletterPrivacy;
            this.NewsletterIP = newsletterIP;
            this.NewsletterAcceptDate = newsletterDateAccept;
            this.UserType = userType;
            // Null when the user is not a developer.
            this.DeveloperId = developerId;
            // Stored as passed, with no check that it matches DeveloperId.
            this.DeveloperObj = dev;
            this.CreationDate = creationDate;
            this.ExternalCode = externalCode;
            this.UserExtensions = userextensions;
        }

        public long Id { get; set; }

        public string Guid { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public long CompanyId { get; set; }

        /// <summary>
        /// Serve per istruire un NewUser con questa proprietà
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Serve per istruire un NewUser con questa proprietà
        /// </summary>
        public string CompanyVAT { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string Email { get; set; }

        public bool DemoAccount { get; set; }

        /// <summary>
        /// Se vero nonostante sia demo account, deve inserire username e password, perché non può riciclarle.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// It represents the enabled of all the functions in TorvaVioFramework system
        /// </summary>
        public long RoleId { get; set; }

        /// <summary>
        /// Se vero permette all'utente di settare newPassword senza dover immettere la oldPassword
        /// </summary>
        public bool RecoveryPassword { get; set; }

        public DateTime? LastDateChangePassword { get; set; }

        /// <summary>
        /// Le diverse opzioni sono in TorvaVioEntityUtil.cs
        /// </summary>
        public int DataTransmissionType { get; set; }

        public bool IsPrivate { get; set; }

        /// <summary>
        /// è il cellulare
        /// </summary>
        public string PhoneNumber { get; set; }

        public string AddressHQ { get; set; }

        public string AddressRegisteredOffice { get; set; }

        public string AddressShipment { get; set; }

        public UserVisibility Visibility { get; set; }

        public bool InformationPrivacy { get; set; }
        public string InformationIP { get; set; }

        public bool NewsletterPrivacy { get; set; }
        public string NewsletterIP { get; set; }
        public DateTime? NewsletterAcceptDate { get; set; }

        public string UserType { get; set; }

        public long? DeveloperId { get; set; }

        public Developer DeveloperObj { get; set; }

        public DateTime? CreationDate { get; set; }

        /// <summary>
        /// Codice associato all'utente
        /// </summary>
        public string ExternalCode { get; set; }

        /// <summary>
        /// Il client in aggiunta a externalCode popola altre proprietà. Il codiceInventario dovrebbe essere un id del dispositivo in uso. La lettura dovrebbe
        /// essere actual timestamp.
        /// </summary>
        public string UserExtensions { get; set; }
    }
}
