/*
 * Holds one app's record as a flat set of settable properties: its identity (Id, Guid, Code), its
 * content in two strings, the owning company, switches for position, photo, audio, video, GPS and
 * address book, limits on modifying and viewing, and its style and labels. The empty constructor
 * leaves the properties at their type defaults except the two dates. The full constructor copies
 * each argument into one property by position. TableName is the only derived value, and it is
 * rebuilt from Guid on every read.
 */
using System;

namespace CalbeVo
{
    public class App
    {
        /// <summary>
        /// Both dates start as default(DateTime), which is midnight of 1 January 0001, not null.
        /// Code that tests HasValue sees a value on a freshly built App.
        /// </summary>
        public App()
        {
            CreationDate = new DateTime();
            LastDateModify = new DateTime();
        }

        /// <summary>
        /// Several parameters land in properties with other names: url goes to UrlLogo, style to
        /// AppStyleColor, audio to AudioEnabled, viewall to ViewAllSave, config to Configuration,
        /// demo to IsDemo, manual to ManualPosition and unitmeasure to UnitMeasureModify. A caller
        /// that matches by name rather than position must follow this mapping.
        /// </summary>
        public App(long id, string guid, string code, string appContent, string appContentDev, string description, long companyId,
            string url, string style, bool positionenabled, bool photoenabled, bool audio, AppViewSave viewall, string config,
            bool demo, DateTime creationdate, bool livemode, string name, string newslabel, bool manual, int maxdaysmodify, bool addressbookenabled,
            float currentBlobSize, DateTime? lastDateModify, bool isGPSVisible, String unitmeasure, int maxDaysVisible, bool openEditing, string unitMeasureVisible,
            bool isWizardActivate, string listCustomActions, bool videoEnabled)
        {
            Id = id;
            Guid = guid;
            Code = code;
            AppContent = appContent;
            AppContentDev = appContentDev;
            Description = description;
            CompanyId = companyId;
            UrlLogo = url;
            AppStyleColor = style;
            PositionEnabled = positionenabled;
            PhotoEnabled = photoenabled;
            AudioEnabled = audio;
            ViewAllSave = viewall;
            Configuration = config;
            IsDemo = demo;
            CreationDate = creationdate;
            LiveMode = livemode;
            Name = name;
            NewsLabel = newslabel;
            ManualPosition = manual;
            MaxDaysModify = maxdaysmodify;
            AddressBookEnabled = addressbookenabled;
            CurrentBlobSize = currentBlobSize;
            LastDateModify = lastDateModify;
            IsGPSVisible = isGPSVisible;
            UnitMeasureModify = unitmeasure;
            MaxDaysVisible = maxDaysVisible;
            OpenEditing = openEditing;
            UnitMeasureVisible = unitMeasureVisible;
            IsWizardActivate = isWizardActivate;
            ListCustomActions = listCustomActions;
            VideoEnabled = videoEnabled;
        }

        public long Id { get; set; }
        public String Guid { get; set; }
        public String Code { get; set; }
        public String AppContent { get; set; }
        public String AppContentDev { get; set; }
        public String Description { get; set; }
        public long CompanyId { get; set; }
        public String UrlLogo { get; set; }
        public String AppStyleColor { get; set; }
        public Boolean PositionEnabled { get; set; }
        public Boolean PhotoEnabled { get; set; }
        public Boolean AudioEnabled { get; set; }
        public AppViewSave ViewAllSave { get; set; }
        public String Configuration { get; set; }
        public Boolean IsDemo { get; set; }
        public DateTime? CreationDate { get; set; }
        public Boolean LiveMode { get; set; }
        public String Name { get; set; }
        public String NewsLabel { get; set; }
        public Boolean ManualPosition { get; set; }
        public Int32 MaxDaysModify { get; set; }
        /// <summary>
        /// Prefixes "__app_" and turns every hyphen in Guid into an underscore, so "ab12-cd34"
        /// gives "__app_ab12_cd34". A null Guid throws NullReferenceException on read.
        /// </summary>
        public String TableName { get { return "__app_" + Guid.Replace("-", "_"); } }
        public Boolean AddressBookEnabled { get; set; }
        public float CurrentBlobSize { get; set; }
        public DateTime? LastDateModify { get; set; }
        public bool IsGPSVisible { get; set; }
        public string UnitMeasureModify { get; set; }
        public int MaxDaysVisible { get; set; }
        public bool OpenEditing { get; set; }
        public string UnitMeasureVisible { get; set; }
        public bool IsWizardActivate { get; set; }
        public string ListCustomActions { get; set; }
        public bool VideoEnabled { get; set; }
    }
}
