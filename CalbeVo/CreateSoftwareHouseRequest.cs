/*
 * Gathers six settable strings describing a company (name, VAT, office, phone, email, website),
 * all null until set and never format-checked here.
 */
namespace CalbeVo
{
    public class CreateSoftwareHouseRequest
    {
        public CreateSoftwareHouseRequest()
        {
        }

        public string Name { get; set; }
        public string VAT { get; set; }
        public string RegisteredOffice { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Website { get; set; }
    }
}
