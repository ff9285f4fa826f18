/*
 * Carries a user's profile data: name, surname, phone, three address strings, a visibility value,
 * two newsletter flags and an external code. The full constructor copies each argument to its
 * matching property with no checks or defaults, while the empty constructor leaves every string
 * null and both flags false.
 */
namespace CalbeVo
{
    public class UpdateUserInfoRequest
    {
        public UpdateUserInfoRequest()
        {
        }

        public UpdateUserInfoRequest(string name, string surname, string phoneNumber, string addressHQ, string addressRegisteredOffice, string addressShipment, UserVisibility visibility,
            bool newsLetterChanged, bool newsLetterValue, string externalCode)
        {
            Name = name;
            Surname = surname;
            PhoneNumber = phoneNumber;
            AddressHQ = addressHQ;
            AddressRegisteredOffice = addressRegisteredOffice;
            AddressShipment = addressShipment;
            Visibility = visibility;
            NewsLetterChanged = newsLetterChanged;
            NewsLetterValue = newsLetterValue;
            ExternalCode = externalCode;
        }

        public string Name { get; set; }
        public string Surname { get; set; }
        public string PhoneNumber { get; set; }     //è il cell
        public string AddressHQ { get; set; }
        public string AddressRegisteredOffice { get; set; }
        public string AddressShipment { get; set; }
        public UserVisibility Visibility { get; set; }
        /// <summary>
        /// Kept apart from NewsLetterValue, so a false value on its own does not show whether the
        /// setting was changed.
        /// </summary>
        public bool NewsLetterChanged { get; set; }
        public bool NewsLetterValue { get; set; }
        public string ExternalCode { get; set; }

    }
}
