/*
 * Stores and queries saved records and notifications in a local SQLite database. A single lazily
 * created service instance shares one static connection, which is opened through a
 * platform-specific connection provider and has both tables created on first use; each public
 * method also reinitializes it if the connection field is still null. Records and notifications
 * are scoped by an app identifier and a user identifier. Every method catches exceptions, and
 * those that return values give back zero, an empty list or a blank record instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SQLite;
using EltaNia.Helpers;

namespace EltaNia.Services
{
   
    public class SqlLiteService
    {
        /// <summary>
        /// Lazily created shared instance handed out by GetInstance.
        /// </summary>
        static SqlLiteService instance;
        /// <summary>
        /// Static connection shared by all methods, so every caller works against the same database
        /// handle.
        /// </summary>
        static SQLiteConnection db;
        /// <summary>
        /// Gets the user get instance.
        /// </summary>
        /// <value>The settings get instance.</value>
        public static SqlLiteService GetInstance
        {
            get
            {
                // The instance and the connection are set up together on first access, and later
                // calls reuse both.
                if (instance == null)
                {
                    instance = new SqlLiteService();
                    Initialize();
                }
                return instance;
            }
        }

        public SqlLiteService() { }
        static void Initialize()
        {
            // DependencyService resolves the platform's IDatabaseConnection implementation, which
            // supplies the actual connection.
            db = DependencyService.Get<IDatabaseConnection>().DbConnection();
            // CreateTable creates the table only if it is missing, so calling Initialize again
            // leaves existing rows in place.
            db.CreateTable<SavedRecord>();
            db.CreateTable<Notification>();
        }

        public int UpsertRecord(SavedRecord record)
        {
            try
            {
                
                if (db == null)
                {
                    Initialize();
                }
                // A record whose Id matches an existing row replaces that row, while a record with
                // a null Id is inserted with a new key; the result is the number of rows affected,
                // or 0 on failure.
                return db.InsertOrReplace(record);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return 0;
            }
        }

        public List<SavedRecord> SelectRecords(string appGuid, string userGuid)
        {
            try
            {
                
                if (db == null)
                {
                    Initialize();
                }
                // string.Equals in the predicate is translated to SQL equality, so only rows
                // matching both identifiers exactly are returned.
                return db.Table<SavedRecord>().Where(s => s.AppGuid.Equals(appGuid) && s.UserGuid.Equals(userGuid)).ToList();
            }
            catch (Exception ex)
            {
                ex.ToString();
                return new List<SavedRecord>();
            }
        }

        public SavedRecord SelectRecord(string appGuid, string userGuid, string rowKey)
        {
            try
            {

                if (db == null)
                {
                    Initialize();
                }
                var dbEntries = db.Table<SavedRecord>().Where(s => s.AppGuid.Equals(appGuid) && s.UserGuid.Equals(userGuid) && s.RowKey.Equals(rowKey)).FirstOrDefault();


                // When no row matches, a new record with a null Id is returned instead of null, so
                // callers can check Id to tell whether anything was found.
                return dbEntries ?? new SavedRecord();
            }
            catch (Exception ex)
            {
                ex.ToString();
                return new SavedRecord();
            }
        }

        public int CountRecords(string appGuid, string userGuid)
        {
            try
            {
                
                if (db == null)
                {
                    Initialize();
                }
                // The matching rows are loaded into a list and counted in memory.
                var dbEntries = db.Table<SavedRecord>().Where(s => s.AppGuid.Equals(appGuid) && s.UserGuid.Equals(userGuid)).ToList();
                return dbEntries.Count;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return 0;
            }
        }




        public void DeleteRecord(int id)
        {
            try
            {
                
                if (db == null)
                {
                    Initialize();
                }
                // The delete runs inside a transaction so it is committed as one step, and the
                // catch block rolls it back on failure.
                db.BeginTransaction();
                // Deletes by primary key; if no row has that Id, nothing is removed.
                db.Delete<SavedRecord>(id);
                db.Commit();
            }
            catch (Exception ex)
            {
                db.Rollback();
                ex.ToString();
            }
        }

        public int UpsertNotification(Notification notification)
        {
            try
            {

                if (db == null)
                {
                    Initialize();
                }
                return db.InsertOrReplace(notification);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return 0;
            }
        }

        public int CountNotification(string appGuid, string userGuid, string rowKey)
        {
            try
            {

                if (db == null)
                {
                    Initialize();
                }
                // Only notifications whose timestamp lies after the current local time are
                // counted; for example, one stamped an hour ahead counts until that hour has
                // passed.
                var dbEntries = db.Table<Notification>().Where(s => s.AppGuid.Equals(appGuid) && s.UserGuid.Equals(userGuid) && s.RowKey.Equals(rowKey) && s.TimeStamp > DateTime.Now).ToList();
                return dbEntries.Count;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return 0;
            }
        }

    }

    /// <summary>
    /// Row type for the SavedRecord table, identified by app, user and row key.
    /// </summary>
    public class SavedRecord
    {
        /// <summary>
        /// The nullable auto-increment key lets sqlite-net assign an Id when a record is inserted
        /// with a null Id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [NotNull]
        public string AppGuid { get; set; }
        [NotNull]
        public string UserGuid { get; set; }
        [NotNull]
        public string JsonContent { get; set; }
        [NotNull]
        public string RowKey { get; set; }
        public string ListPhoto { get; set; }
        public string ListAudio { get; set; }
        public string ListVideo { get; set; }
        public string ListPhotoUpdate { get; set; }
        public string ListVideoUpdate { get; set; }
        public bool GDPR1 { get; set; }
        public bool GDPR2 { get; set; }
        public bool GDPR3 { get; set; }
        public string ListGdpr { get; set; }
        public string StateId { get; set; }
        public string StateDescription { get; set; }
        /// <summary>
        /// Sets every column except Id, which stays null, so passing the result to UpsertRecord
        /// inserts a new row.
        /// </summary>
        public SavedRecord(string appGuid, string userGuid, string jsonContent, string rowKey, string listPhoto, string listAudio, string listVideo, 
            string listPhotoUpdate, string listVideoUpdate, bool gDPR1, bool gDPR2, bool gDPR3, string listGdpr, string stateId, string stateDescription) : this()
        {
            AppGuid = appGuid;
            UserGuid = userGuid;
            JsonContent = jsonContent;
            RowKey = rowKey;
            ListPhoto = listPhoto;
            ListAudio = listAudio;
            ListVideo = listVideo;
            ListPhotoUpdate = listPhotoUpdate;
            ListVideoUpdate = listVideoUpdate;
            GDPR1 = gDPR1;
            GDPR2 = gDPR2;
            GDPR3 = gDPR3;
            ListGdpr = listGdpr;
            StateId = stateId;
            StateDescription = stateDescription;
        }
        public SavedRecord()
        {
        }
    }

    /// <summary>
    /// Row type for the Notification table; its TimeStamp is compared against the current time in
    /// CountNotification.
    /// </summary>
    public class Notification
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [NotNull]
        public string AppGuid { get; set; }
        [NotNull]
        public string UserGuid { get; set; }
        [NotNull]
        public string RowKey { get; set; }
        [NotNull]
        public DateTime TimeStamp { get; set; }

        public Notification()
        {
        }
    }
}
