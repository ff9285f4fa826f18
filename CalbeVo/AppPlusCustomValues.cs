/*
 * Bundles an App with its parsed custom values, the save count and last save date, per-state
 * counts and whether a custom DLL was uploaded. LastSaveExist, LastDateSaveLocal and HeightImage
 * are derived from LastDateSave on each read.
 */
using System;
using System.Collections.Generic;

namespace CalbeVo
{
    public class AppPlusCustomValues
    {
        #region Constructors

        /// <summary>
        /// No save is recorded, so LastSaveExist is false. DateUploadCustomDLL gets
        /// default(DateTime) here, while the full constructor's default is null.
        /// </summary>
        public AppPlusCustomValues()
        {
            App = new App();
            ListCustomValues = new List<AppCustomValuesReturn>();
            LastDateSave = null;
            ListCountState = new List<UserAppCountState>();
            DateUploadCustomDLL = new DateTime();
        }

        /// <summary>
        /// Does not call this(), so null arguments stay null rather than becoming empty objects or
        /// lists.
        /// </summary>
        public AppPlusCustomValues(App app, List<AppCustomValuesReturn> listCustomValues, int countSave, DateTime? lastDateSave, List<UserAppCountState> listCountState,
            bool existDLL = false, DateTime? dateUploadDLL = null)
        {
            App = app;
            ListCustomValues = listCustomValues;
            CountSave = countSave;
            LastDateSave = lastDateSave;
            ListCountState = listCountState;
            ExistCustomDLL = existDLL;
            DateUploadCustomDLL = dateUploadDLL;
        }

        #endregion

        #region [ Proprieties ]

        public App App { get; set; }
        public List<AppCustomValuesReturn> ListCustomValues { get; set; }
        public int CountSave { get; set; }
        public DateTime? LastDateSave { get; set; }
        public bool LastSaveExist { get { return LastDateSave.HasValue; } }
        /// <summary>
        /// Converts the stored value to local time. With no save it returns default(DateTime)
        /// instead of throwing.
        /// </summary>
        public DateTime LastDateSaveLocal => LastDateSave.HasValue ? LastDateSave.Value.ToLocalTime() : new DateTime();
        public List<UserAppCountState> ListCountState { get; set; }
        public bool ExistCustomDLL { get; set; }
        public DateTime? DateUploadCustomDLL { get; set; }
        /// <summary>
        /// A row with a last save gets 30, and one without gets 60.
        /// </summary>
        public double HeightImage { get { return LastSaveExist ? 30 : 60; } }

		#endregion
	}
}
