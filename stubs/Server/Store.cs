// Stand-in for the back end's database: the data held in memory, loaded from the JSON data file,
// and what the server did that a mail server or a log table would keep.
using CalbeVo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Server
{
    /// <summary>
    /// An app as the data file holds it: its definition, configuration, style and custom actions
    /// as JSON objects, which the app receives as JSON strings inside App.
    /// </summary>
    public class AppData
    {
        public App App { get; set; }
        public JToken Content { get; set; }
        public JToken Configuration { get; set; }
        public JToken Style { get; set; }
        public JToken CustomActions { get; set; }
        public List<AppCustomValuesReturn> CustomValues { get; set; } = new List<AppCustomValuesReturn>();
    }

    public class Store
    {
        /// <summary>
        /// The API tokens of the app's builds: a call with any other is refused.
        /// </summary>
        public List<string> ApiTokens { get; set; } = new List<string>();
        public string SupportEmail { get; set; }
        public List<ApplicationParameter> Parameters { get; set; } = new List<ApplicationParameter>();
        public List<Company> Companies { get; set; } = new List<Company>();

        /// <summary>
        /// User.RecoveryPassword set means the password must be changed at the next login.
        /// </summary>
        public List<User> Users { get; set; } = new List<User>();

        public List<AppData> Apps { get; set; } = new List<AppData>();

        /// <summary>
        /// User-app associations; IsValid is an approved one, the others wait for the admin.
        /// </summary>
        public List<AppUsers> AppUsers { get; set; } = new List<AppUsers>();

        public List<RecordData> Records { get; set; } = new List<RecordData>();

        /// <summary>
        /// The media files by their relative URI, "Media/<guid>/<file name>".
        /// </summary>
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

        public List<NewsData> News { get; set; } = new List<NewsData>();
        public List<InfoContentUser> NewsReads { get; set; } = new List<InfoContentUser>();

        /// <summary>
        /// Media files of the data file, by relative URI: a text file's content, or for a ".wav"
        /// its length in seconds (of silence).
        /// </summary>
        public Dictionary<string, string> DataFiles { get; set; } = new Dictionary<string, string>();

        public List<UpdateLogRequest> Logs { get; } = new List<UpdateLogRequest>();
        public List<string> Mails { get; } = new List<string>();

        /// <summary>
        /// What the users did that the app reports (LOGOUT), one line each.
        /// </summary>
        public List<string> UserLogs { get; } = new List<string>();

        /// <summary>
        /// Access token -> user id, one per login.
        /// </summary>
        public Dictionary<string, long> Sessions { get; } = new Dictionary<string, long>();

        public static Store Load(string dataFile)
        {
            Store store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(dataFile));
            foreach (AppData app in store.Apps)
            {
                app.App.AppContent = app.Content.ToString(Formatting.None);
                app.App.AppContentDev = app.App.AppContent;
                app.App.Configuration = app.Configuration.ToString(Formatting.None);
                app.App.AppStyleColor = app.Style?.ToString(Formatting.None) ?? string.Empty;
                app.App.ListCustomActions = app.CustomActions?.ToString(Formatting.None);
            }
            foreach (RecordData record in store.Records.Where(x => x.Saved != null))
            {
                record.Saved["JsonApp"] = record.Saved["JsonApp"].ToString(Formatting.None);
                record.AppContent = record.Saved.ToString(Formatting.None);
                record.Description = (string)record.Saved["Description"];
                record.Username = store.Users.First(x => x.Id == record.UserId).Username;
                record.Saved = null;
                record.CreationDate = DateTime.UtcNow.Date.AddHours(9).AddDays(-record.DaysAgo);
            }
            foreach (NewsData news in store.News)
            {
                news.Timestamp = DateTime.UtcNow.Date.AddHours(8).AddDays(-news.DaysAgo);
            }
            foreach (KeyValuePair<string, string> file in store.DataFiles)
            {
                store.Files[file.Key] = file.Key.EndsWith(".wav") ? Wav(int.Parse(file.Value)) : System.Text.Encoding.UTF8.GetBytes(file.Value);
            }
            return store;
        }

        /// <summary>
        /// A WAV file of that many seconds of silence: 8 kHz, 8 bit, mono.
        /// </summary>
        public static byte[] Wav(int seconds)
        {
            int samples = 8000 * seconds;
            MemoryStream wav = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(wav);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + samples);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(8000);
            writer.Write(8000);
            writer.Write((short)1);
            writer.Write((short)8);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
            writer.Write(samples);
            writer.Write(Enumerable.Repeat((byte)128, samples).ToArray());
            return wav.ToArray();
        }

        public AppData AppByGuid(string guid)
        {
            return Apps.FirstOrDefault(x => x.App.Guid == guid);
        }

        public User UserOfToken(string token)
        {
            return Sessions.TryGetValue(token, out long id) ? Users.FirstOrDefault(x => x.Id == id) : null;
        }

        /// <summary>
        /// Whether the user's association with the app is approved.
        /// </summary>
        public bool IsAssociated(AppData app, User user)
        {
            return AppUsers.Any(x => x.AppId == app.App.Id && x.UserId == user.Id && x.IsValid);
        }

        /// <summary>
        /// The app's records the user sees: the user's own, or all of them when the app shows
        /// every user's records.
        /// </summary>
        public IEnumerable<RecordData> VisibleRecords(AppData app, User user)
        {
            return Records.Where(x => x.AppGuid == app.App.Guid && (app.App.ViewAllSave != AppViewSave.Owner || x.UserId == user.Id));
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
