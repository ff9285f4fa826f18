// Stand-in for the back end's database: the data held in memory, loaded from the JSON data file,
// and what the server did that a mail server or a log table would keep.
using CalbeVo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Server
{
    public class Store
    {
        /// <summary>
        /// The API tokens of the app's builds: a call with any other is refused.
        /// </summary>
        public List<string> ApiTokens { get; set; } = new List<string>();
        public List<ApplicationParameter> Parameters { get; set; } = new List<ApplicationParameter>();
        public List<Company> Companies { get; set; } = new List<Company>();

        /// <summary>
        /// User.RecoveryPassword set means the password must be changed at the next login.
        /// </summary>
        public List<User> Users { get; set; } = new List<User>();

        public List<UpdateLogRequest> Logs { get; } = new List<UpdateLogRequest>();
        public List<string> Mails { get; } = new List<string>();

        /// <summary>
        /// Access token -> user id, one per login.
        /// </summary>
        public Dictionary<string, long> Sessions { get; } = new Dictionary<string, long>();

        public static Store Load(string dataFile)
        {
            return JsonConvert.DeserializeObject<Store>(File.ReadAllText(dataFile));
        }

        public User UserOfToken(string token)
        {
            return Sessions.TryGetValue(token, out long id) ? Users.FirstOrDefault(x => x.Id == id) : null;
        }

        public User UserByName(string username)
        {
            return Users.FirstOrDefault(x => string.Equals(x.Username, (username ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The company with this VAT, spaces and case aside; none for an empty VAT.
        /// </summary>
        public Company CompanyByVat(string vat)
        {
            string key = (vat ?? string.Empty).Replace(" ", "");
            return key.Length == 0 ? null : Companies.FirstOrDefault(x => string.Equals((x.VAT ?? string.Empty).Replace(" ", ""), key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Prints the mail that the back end would send, and keeps it.
        /// </summary>
        public void SendMail(string to, string subject, string body)
        {
            string mail = $"To: {to}\nSubject: {subject}\n\n{body}";
            Mails.Add(mail);
            Console.WriteLine("Mail " + mail.Replace("\n", "\n  "));
        }
    }
}
