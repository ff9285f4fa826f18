// Stand-in for the back end: the records of the apps (DataWS), with their photos, videos and
// voice notes, which are served back at Media/<guid>/<file name> to anyone who has the link.
using CalbeVo;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Server
{
    /// <summary>
    /// A record as the back end keeps it. In the data file, Saved holds the SavedObject with its
    /// JsonApp (the form) as an object; media URIs are kept relative ("Media/<guid>/<name>").
    /// </summary>
    public class RecordData : AppContentPlusImages
    {
        public string AppGuid { get; set; }
        public Newtonsoft.Json.Linq.JToken Saved { get; set; }
        public int DaysAgo { get; set; }
    }

    public partial class BackEnd
    {
        private AppData AssociatedApp(Call call, string appGuid)
        {
            AppData app = Store.AppByGuid(appGuid);
            return app != null && Store.IsAssociated(app, call.User) ? app : null;
        }

        /// <summary>
        /// The owner may change a record, anyone when the app lets all its users write, and only
        /// within the app's days for changes, when it sets them.
        /// </summary>
        private static bool AllowModify(AppData app, RecordData record, User user)
        {
            return (record.UserId == user.Id || app.App.ViewAllSave == AppViewSave.ReadAndWrite)
                && (app.App.MaxDaysModify <= 0 || DateTime.UtcNow - record.CreationDate <= TimeSpan.FromDays(app.App.MaxDaysModify));
        }

        private static List<UriObject> Absolute(Call call, List<UriObject> media)
        {
            string root = $"{call.Context.Request.Scheme}://{call.Context.Request.Host}/api/";
            return media.Select(x => new UriObject(root + x.Uri, x.Timestamp, x.Description, true)).ToList();
        }

        private void AddMedia(RecordData record, List<UriObject> media, IFormFile file, string description)
        {
            // An upload that is sent again after a lost answer does not add the file twice.
            if (media.Any(x => Path.GetFileName(x.Uri) == file.FileName && Store.Files.TryGetValue(x.Uri, out byte[] kept) && kept.Length == file.Length))
            {
                return;
            }
            MemoryStream bytes = new MemoryStream();
            file.CopyTo(bytes);
            string uri = $"Media/{Guid.NewGuid():N}/{file.FileName}";
            Store.Files[uri] = bytes.ToArray();
            media.Add(new UriObject(uri, DateTime.UtcNow, description ?? string.Empty, true));
        }

        private void MapData()
        {
            endpoints["DataWS/GetAllUserAppContent"] = call =>
            {
                GetAllUserAppContentRequest request = call.Read<GetAllUserAppContentRequest>();
                AppData app = AssociatedApp(call, request.AppGuid);
                if (app == null)
                {
                    return Refuse("App non associata");
                }

                List<RecordData> found = Store.VisibleRecords(app, call.User)
                    .Where(x => !request.FilterDate || (x.CreationDate.Date >= request.DateFrom.Date && x.CreationDate.Date <= request.DateTo.Date))
                    .Where(x => string.IsNullOrWhiteSpace(request.SearchText) || (x.Description ?? string.Empty).IndexOf(request.SearchText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    .OrderByDescending(x => x.CreationDate).ToList();
                List<AppContentPlusImages> page = Page(found, request.PageNumber, request.PageSize).Select(x =>
                {
                    AppContentPlusImages item = JsonConvert.DeserializeObject<AppContentPlusImages>(JsonConvert.SerializeObject(x));
                    item.ListURI = Absolute(call, x.ListURI);
                    item.ListAudio = Absolute(call, x.ListAudio);
                    item.ListVideo = Absolute(call, x.ListVideo);
                    item.AllowModify = AllowModify(app, x, call.User);
                    item.User = new UserClient(Store.Users.First(y => y.Id == x.UserId));
                    return item;
                }).ToList();
                return Ok(new AppContentPlusImagesAndCount(page, page.Count, found.Count));
            };

            // The methods are code that the app's developers upload to the back end, which does
            // not run here.
            endpoints["DataWS/ExecuteMethod"] = call => Refuse("L'esecuzione dei metodi personalizzati non è disponibile");

            endpoints["DataWS/DeleteUserAppSave"] = call =>
            {
                DeleteUserAppSaveRequest request = call.Read<DeleteUserAppSaveRequest>();
                AppData app = AssociatedApp(call, request.AppGuid);
                RecordData record = Store.Records.FirstOrDefault(x => x.AppGuid == request.AppGuid && x.RowKey == request.RowKey);
                if (app == null || record == null)
                {
                    return Refuse("Record non trovato");
                }
                if (!AllowModify(app, record, call.User))
                {
                    return Refuse("Non è possibile eliminare il record");
                }

                Store.Records.Remove(record);
                foreach (UriObject media in record.ListURI.Concat(record.ListAudio).Concat(record.ListVideo))
                {
                    Store.Files.Remove(media.Uri);
                }
                return Ok();
            };

            // Creates the record, or updates the one with that RowKey, and adds the files sent
            // with it; the files the record already has stay.
            endpoints["DataWS/SaveOrUpdateContent"] = call =>
            {
                SaveContentRequest request = call.Read<SaveContentRequest>();
                AppData app = AssociatedApp(call, request.AppGuid);
                if (app == null)
                {
                    return Refuse("App non associata");
                }
                SavedObject saved;
                try
                {
                    saved = JsonConvert.DeserializeObject<SavedObject>(request.AppContent);
                }
                catch (JsonException)
                {
                    return Refuse("Contenuto non valido");
                }

                RecordData record = Store.Records.FirstOrDefault(x => x.AppGuid == app.App.Guid && x.RowKey == request.RowKey);
                bool isNew = record == null;
                if (isNew)
                {
                    AppConfiguration configuration = JsonConvert.DeserializeObject<AppConfiguration>(app.App.Configuration);
                    record = new RecordData { AppGuid = app.App.Guid, RowKey = request.RowKey, UserId = call.User.Id, Username = call.User.Username, CreationDate = DateTime.UtcNow, StateId = configuration.ListState.FirstOrDefault()?.Code, StateDescription = configuration.ListState.FirstOrDefault()?.Description };
                }
                else if (!AllowModify(app, record, call.User))
                {
                    return Refuse("Il record non è più modificabile");
                }

                record.AppContent = request.AppContent;
                record.Description = saved.Description;
                record.Position = saved.Position ?? new List<PositionObject>();
                // An update without consents keeps the ones given at the first save.
                if (request.ListGDPRDetail.Count > 0)
                {
                    record.GDPR1 = request.GDPR1;
                    record.GDPR2 = request.GDPR2;
                    record.GDPR3 = request.GDPR3;
                    record.ListGDPRDetail = request.ListGDPRDetail;
                }
                foreach (IFormFile file in call.Form?.Files ?? (IReadOnlyList<IFormFile>)new List<IFormFile>())
                {
                    List<UriObject> media = file.Name == "photos" ? record.ListURI : file.Name == "videos" ? record.ListVideo : record.ListAudio;
                    AddMedia(record, media, file, file.Name == "photos" ? request.ListFileDesc.FirstOrDefault(x => x.Filename == file.FileName)?.Description : null);
                }
                foreach (FileDescription description in request.ListFileDescUpdate)
                {
                    UriObject photo = record.ListURI.FirstOrDefault(x => description.Filename.EndsWith(x.Uri));
                    if (photo != null)
                    {
                        photo.Description = description.Description;
                    }
                }
                // A new record is listed once it is whole.
                if (isNew)
                {
                    Store.Records.Add(record);
                }
                return Ok(record.RowKey);
            };
        }
    }
}
