/*
 * Shows the user's saved records for the current app. Records still stored only on the device (in
 * SQLite) are merged with records fetched page by page from the "DataWS/GetAllUserAppContent" web
 * service. InitializeList rebuilds the shared List field from SQLite, sorts it, resets pageNumber
 * to 1 and starts GetListSavedObject, which appends server records whose RowKey is not already
 * present and then calls OnFilterEvent and GetNewsCounter. The other handlers manage the filter
 * panel, navigation to other pages, upload of device-only records, and closing the current app
 * context. Several handlers dim stackParent and show the indicator while working, then restore
 * them in finally. Exceptions are logged through Logger rather than rethrown.
 */
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Popup;
using EltaNia.Services;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using CalbeVo;
using Action = CalbeVo.Action;

namespace EltaNia.Pages
{
    public partial class ListObjectSaved : ContentPage
    {
        /// <summary>
        /// Rebuilds List from local records and then starts the server fetch. GetListSavedObject is
        /// async void, so this method returns as soon as that fetch reaches its first await, not
        /// when server data has arrived.
        /// </summary>
        public void InitializeList()
        {
            try
            {
                // With an invalid filter, List keeps its previous contents and no server request
                // is made.
                if (!ValidateFilter())
                {
                    badgeFilter.IsVisible = false;
                    return;
                }

                // A fresh list replaces the old one, so server records loaded earlier (including
                // other pages) are dropped and reloaded from page 1.
                List = new List<ObjectDetail>();

                // Reads every locally saved row for this app Guid and user Guid. The upload-all
                // icon and the counter below reflect this full set, not a filtered subset.
                var listSavedRecordOriginal = SqlLiteService.GetInstance.SelectRecords(Session.AppWithValues.App.Guid, Session.User.Guid);

                if (listSavedRecordOriginal.Count > 0)
                {
                    imageUploadAll.IsVisible = true;
                }
                else
                {
                    imageUploadAll.IsVisible = false;
                }

                labelCounterOffline.Text = listSavedRecordOriginal.Count.ToString();

                foreach (var item in listSavedRecordOriginal)
                {
                    // Each stored row keeps the object and its media lists as JSON strings. Photos
                    // get DateTime.Now as their timestamp, while audio and video keep the
                    // Timestamp that was stored with them.
                    var properties = JsonConvert.DeserializeObject<SavedObject>(item.JsonContent);
                    var photos = JsonConvert.DeserializeObject<List<LocalMedia>>(item.ListPhoto);
                    var listPhoto = new List<UriObject>();
                    foreach (var photo in photos)
                    {
                        listPhoto.Add(new UriObject(photo.Path, DateTime.Now, photo.Description, photo.IsOnline));
                    }
                    var audio = JsonConvert.DeserializeObject<List<LocalMedia>>(item.ListAudio);
                    var video = JsonConvert.DeserializeObject<List<LocalMedia>>(item.ListVideo);

                    var listAudio = new List<UriObject>();
                    foreach (var itemAudio in audio)
                    {
                        listAudio.Add(new UriObject(itemAudio.Path, itemAudio.Timestamp, string.Empty, itemAudio.IsOnline));
                    }

                    var listVideo = new List<UriObject>();
                    foreach (var itemVideo in video)
                    {
                        listVideo.Add(new UriObject(itemVideo.Path, itemVideo.Timestamp, string.Empty, itemVideo.IsOnline));
                    }

                    var notificationCounter = SqlLiteService.GetInstance.CountNotification(Session.AppWithValues.App.Guid, Session.User.Guid, item.RowKey);

                    // These three columns may be null or empty in stored rows, so they fall back
                    // to empty lists. ListPhoto, ListAudio and ListVideo above are deserialized
                    // without such a check.
                    var listPhotoUpdate = string.IsNullOrEmpty(item.ListPhotoUpdate) ? new List<FileDescription>() : JsonConvert.DeserializeObject<List<FileDescription>>(item.ListPhotoUpdate);
                    var listVideoUpdate = string.IsNullOrEmpty(item.ListVideoUpdate) ? new List<FileDescription>() : JsonConvert.DeserializeObject<List<FileDescription>>(item.ListVideoUpdate);
                    var listGDPR = string.IsNullOrEmpty(item.ListGdpr) ? new List<GDPRDetailObject>() : JsonConvert.DeserializeObject<List<GDPRDetailObject>>(item.ListGdpr);
                    // Local records pass true and the SQLite row Id in the positions where server
                    // records below pass false and -1. They also pass true where server records
                    // pass AllowModify.
                    List.Add(new ObjectDetail(item.RowKey, properties, listPhoto, Session.GetHexFromColor(Session.GetColor(ColorStyle.TextColor)), true, Convert.ToInt32(item.Id), listAudio, listVideo, true, notificationCounter, properties.Timestamp, listPhotoUpdate, listVideoUpdate, item.GDPR1, item.GDPR2, item.GDPR3, listGDPR, item.StateId, item.StateDescription));
                }

                // The bool key sorts false before true, then the newest Object.Timestamp comes
                // first. For example, timestamps 10:00 and 12:00 end up with 12:00 at the top.
                // Server records appended later by GetListSavedObject are added after this sort
                // and are not re-sorted here.
                List = List.OrderBy(x => x.IsOffline).ThenByDescending(x => x.Object.Timestamp).ToList();
                // Restarts paging, so after any rebuild the server request asks for the first
                // page.
                pageNumber = 1;
                GetListSavedObject();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "InitializeList", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Fetches one page of server records for the current filter and appends them to List.
        /// Session.AppWithValues.CountSave is set to the server total on success and to 0 on every
        /// failure path except the no-internet return. The finally block runs on all paths: it
        /// reapplies the filter, hides the indicator and refreshes the news counter.
        /// </summary>
        public async void GetListSavedObject()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackParent.Opacity = 0.5;
                    stackParent.IsEnabled = false;
                    stackIndicator.IsVisible = true;
                    indicator.IsVisible = true;
                    indicator.IsRunning = true;
                });

                // With no internet access, only a toast is shown. The finally block still
                // re-enables the page, and the local records already in List are still passed
                // through OnFilterEvent.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    DependencyService.Get<IGetToast>().GetToast(NotificationHelper.NO_INTERNET_CONNECTION, string.Empty, false);
                    return;
                }

                // SpecifyKind relabels each picked date as UTC without shifting its clock value,
                // so a picked day's midnight is sent as that same midnight marked UTC. Null filter
                // text becomes an empty string, and the text is trimmed.
                var request = new GetAllUserAppContentRequest(Session.AppWithValues.App.Guid, pageNumber, pageSize, true, DateTime.SpecifyKind(dateFilterFrom.Date, DateTimeKind.Utc), DateTime.SpecifyKind(dateFilterTo.Date, DateTimeKind.Utc), (entryFilter.Text ?? string.Empty).Trim());
                var response = await ServiceClient.SendData("DataWS/GetAllUserAppContent", request, Navigation, false);

                if (!string.IsNullOrEmpty(response))
                {
                    var responseObject = JsonConvert.DeserializeObject<WSResponse>(response);

                    if (responseObject.IsValid)
                    {
                        // Only the first ListData element is used. It is turned back into a JSON
                        // string with ToString and then deserialized into the typed result.
                        if (responseObject.RequestAcceptedInfo.ListData.Count > 0 && !string.IsNullOrEmpty(responseObject.RequestAcceptedInfo.ListData.FirstOrDefault().ToString()))
                        {
                            var appContentPlusImagesAndCount = JsonConvert.DeserializeObject<AppContentPlusImagesAndCount>(responseObject.RequestAcceptedInfo.ListData.FirstOrDefault().ToString());

                            // CountAllSave is the total reported by the server, not the number of
                            // records appended on this page.
                            Session.AppWithValues.CountSave = appContentPlusImagesAndCount.CountAllSave;

                            foreach (var item in appContentPlusImagesAndCount.ListAppContentPlusImages)
                            {
                                // Skips any server record whose RowKey is already in List. A
                                // record that also exists locally therefore shows its local copy,
                                // and a record repeated across pages is not added twice.
                                if (!List.Any(x => x.RowKey.Equals(item.RowKey)))
                                {
                                    var notificationCounter = SqlLiteService.GetInstance.CountNotification(Session.AppWithValues.App.Guid, Session.User.Guid, item.RowKey);

                                    // Marks the server's photo and audio entries as online before
                                    // they are wrapped in ObjectDetail.
                                    item.ListURI.ForEach(x => x.IsOnline = true);
                                    item.ListAudio.ForEach(x => x.IsOnline = true);

                                    // Server records get empty update lists because pending photo
                                    // and video updates exist only for locally stored rows.
                                    List.Add(new ObjectDetail(item.RowKey, JsonConvert.DeserializeObject<SavedObject>(item.AppContent), item.ListURI, Session.GetHexFromColor(Session.GetColor(ColorStyle.TextColor)), false, -1, item.ListAudio, item.ListVideo, item.AllowModify, notificationCounter, item.CreationDate, new List<FileDescription>(), new List<FileDescription>(), item.GDPR1, item.GDPR2, item.GDPR3, item.ListGDPRDetail, item.StateId, item.StateDescription));
                                }
                            }
                        }
                        else
                        {
                            Session.AppWithValues.CountSave = 0;
                        }
                    }
                    else
                    {
                        // The server refused the request: its message is shown as a toast and the
                        // counter is reset.
                        DependencyService.Get<IGetToast>().GetToast(responseObject.RequestRefusedInfo.Message, string.Empty, false);
                        Session.AppWithValues.CountSave = 0;
                    }
                }
                else
                {
                    // An empty response is treated as a failure with a generic retry message.
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", string.Empty, false);
                    Session.AppWithValues.CountSave = 0;
                }
            }
            catch (Exception ex)
            {
                Session.AppWithValues.CountSave = 0;
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "GetListSavedObject", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // OnFilterEvent is called with null sender and args, so it must not rely on them.
                // It runs even after an exception or the no-internet return.
                OnFilterEvent(null, null);
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackParent.Opacity = 1;
                    stackParent.IsEnabled = true;
                    stackIndicator.IsVisible = false;
                    indicator.IsVisible = false;
                    indicator.IsRunning = false;
                });
                GetNewsCounter();
            }
        }

        /// <summary>
        /// Leaves the current app. The three SecureStorage keys are overwritten with empty strings,
        /// Session.AppWithValues is reset, uploads are stopped and the modal page is popped. The
        /// page stays disabled while this runs, so repeated taps are ignored.
        /// </summary>
        private async void OnCloseAppTapped(object sender, EventArgs e)
        {
            try
            {
                IsEnabled = false;

                await SecureStorage.SetAsync(NotificationHelper.CODE, string.Empty);
                await SecureStorage.SetAsync(NotificationHelper.URL_LOGO, string.Empty);
                await SecureStorage.SetAsync(NotificationHelper.STYLE, string.Empty);

                Session.AppWithValues = new AppPlusCustomValues();

                // The upload flag is cleared before STOP_TIMER_UPLOAD is sent to whoever
                // subscribes to that message.
                _uploadRecord = false;

                MessagingCenter.Send<object>(this, NotificationHelper.STOP_TIMER_UPLOAD);
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "OnCloseAppTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Task.Run here only queues the indicator update onto the main thread. The modal push is
        /// awaited, so the finally block restores the page once the push completes.
        /// </summary>
        private async void OnContactsTapped(object sender, EventArgs e)
        {
            try
            {
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        stackParent.Opacity = 0.5;
                        stackParent.IsEnabled = false;
                        stackIndicator.IsVisible = true;
                        indicator.IsVisible = true;
                        indicator.IsRunning = true;
                    });
                });

                await Navigation.PushModalAsync(new ContactsPage());
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "OnContactsTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackIndicator.IsVisible = false;
                    indicator.IsVisible = false;
                    indicator.IsRunning = false;
                    stackParent.Opacity = 1;
                    stackParent.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Opens the news page and passes this page to it. The indicator handling is the same as in
        /// OnContactsTapped.
        /// </summary>
        private async void OnNewsTapped(object sender, EventArgs e)
        {
            try
            {
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        stackParent.Opacity = 0.5;
                        stackParent.IsEnabled = false;
                        stackIndicator.IsVisible = true;
                        indicator.IsVisible = true;
                        indicator.IsRunning = true;
                    });
                });

                await Navigation.PushModalAsync(new NewsPage(this));
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "OnNewsTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackIndicator.IsVisible = false;
                    indicator.IsVisible = false;
                    indicator.IsRunning = false;
                    stackParent.Opacity = 1;
                    stackParent.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// The push itself is queued onto the main thread inside Task.Run. The outer await
        /// completes once the push is queued, not when it finishes, so the finally block may
        /// restore the page before the modal appears. An exception from the queued PushModalAsync
        /// is not caught by the catch below.
        /// </summary>
        private async void OnAddedTapped(object sender, EventArgs e)
        {
            try
            {
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        stackParent.Opacity = 0.5;
                        stackParent.IsEnabled = false;
                        stackIndicator.IsVisible = true;
                        indicator.IsVisible = true;
                        indicator.IsRunning = true;
                    });
                });

                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushModalAsync(new MainPage(Session.AppWithValues.App.AppContent, this));
                    });
                });
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "OnAddedClicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackIndicator.IsVisible = false;
                    indicator.IsVisible = false;
                    indicator.IsRunning = false;
                    stackParent.Opacity = 1;
                    stackParent.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Toggles the filter panel. Opening fades it in over 500 ms, starting from opacity 0.
        /// Closing fades it out over 300 ms, unless the filter has changed.
        /// </summary>
        private async void OnFilterTapped(object sender, EventArgs e)
        {
            try
            {
                isFilterVisible = !isFilterVisible;

                if (isFilterVisible)
                {
                    frameFilter.Opacity = 0;
                    frameFilter.IsVisible = true;

                    await frameFilter.FadeTo(1, 500);
                }
                else
                {
                    // A change means either date differs from its initial value, or the text is
                    // non-blank and differs from _filterTextInitial. For example, text "abc"
                    // against an initial empty string counts as a change, but blank or
                    // whitespace-only text never does. In that case a ConfirmPopup tagged
                    // "CloseFilter" receives this page, and the panel is left as it is;
                    // isFilterVisible has already been flipped to false at this point.
                    if (dateFromInitial != dateFilterFrom.Date || dateToInitial != dateFilterTo.Date || (!string.IsNullOrWhiteSpace(entryFilter.Text) && !(entryFilter.Text ?? string.Empty).Equals(_filterTextInitial)))
                    {
                        await Navigation.PushPopupAsync(new ConfirmPopup("CloseFilter", "Attenzione!", "Vuoi mantenere i filtri impostati?", "Sì", "No", this));
                        return;
                    }

                    await frameFilter.FadeTo(0, 300);
                    frameFilter.IsVisible = false;
                    imageCancelTextFilter.IsVisible = false;
                    badgeFilter.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "OnFilterTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Hides the panel and, when the filter validates, reloads the list. InitializeList checks
        /// ValidateFilter again on its own.
        /// </summary>
        public async void ApplyFilter()
        {
            try
            {
                await frameFilter.FadeTo(0, 300);
                frameFilter.IsVisible = false;

                if (ValidateFilter())
                {
                    // InitializeList returns before server data arrives, so the badge is shown
                    // while the fetch is still running.
                    InitializeList();
                    badgeFilter.IsVisible = true;
                }
                else
                {
                    badgeFilter.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "ApplyFilter", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Restores both dates to their initial values, clears the text and hides the badge and
        /// panel. It then reloads the list, which now passes the default filter values.
        /// </summary>
        public async void ResetFilter()
        {
            try
            {
                dateFilterFrom.Date = dateFromInitial;
                dateFilterTo.Date = dateToInitial;

                entryFilter.Text = string.Empty;
                imageCancelTextFilter.IsVisible = false;
                badgeFilter.IsVisible = false;

                await frameFilter.FadeTo(0, 300);
                frameFilter.IsVisible = false;

                InitializeList();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "ResetFilter", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Uploads a record that exists only on the device. For any other record only the indicator
        /// is shown and then hidden again.
        /// </summary>
        private async void OnUploadTapped(object sender, EventArgs e)
        {
            try
            {
                // If e is not TappedEventArgs, the cast yields null and the Parameter access
                // throws. That exception is logged below.
                var item = (e as TappedEventArgs).Parameter as ObjectDetail;

                Device.BeginInvokeOnMainThread(() =>
                {
                    stackParent.Opacity = 0.5;
                    stackParent.IsEnabled = false;
                    stackIndicator.IsVisible = true;
                    indicator.IsVisible = true;
                    indicator.IsRunning = true;
                });

                if (item.IsOffline)
                {
                    var listPhoto = new List<PhotoVideoToSend>();
                    foreach (var itemImage in item.ListImages)
                    {
                        // Each image and video file is read fully into memory. A path that no
                        // longer exists throws, the exception is logged, and the local row is
                        // kept.
                        Stream stream = new MemoryStream(System.IO.File.ReadAllBytes(itemImage.Uri));
                        listPhoto.Add(new PhotoVideoToSend(stream, itemImage.Uri, itemImage.Description));
                    }

                    var listVideo = new List<PhotoVideoToSend>();
                    foreach (var itemVideo in item.ListVideo)
                    {
                        Stream stream = new MemoryStream(System.IO.File.ReadAllBytes(itemVideo.Uri));
                        listVideo.Add(new PhotoVideoToSend(stream, itemVideo.Uri, itemVideo.Description));
                    }

                    // The record, its photo and video streams, pending updates, audio and GDPR
                    // data go to ConfirmPopup.SaveRecord, which reports success as a bool.
                    var result = await ConfirmPopup.SaveRecord(true, JsonConvert.SerializeObject(item.Object), item.RowKey, listPhoto, new List<PhotoVideo>(), item.ListPhotoToUpdate, item.ListVideoToUpdate, item.ListAudio, new List<UriObject>(), listVideo, new List<PhotoVideo>(), null, true, Navigation, false, item.GDPR1, item.GDPR2, item.GDPR3, item.ListGDPRDetail, item.StateId, item.StateDescription, false);

                    if (result)
                    {
                        // The SQLite row is deleted only after SaveRecord succeeds, so a failed
                        // upload keeps the local copy. The list is then rebuilt so the record
                        // reappears from the server, if the server returns it.
                        SqlLiteService.GetInstance.DeleteRecord(item.IdRecordOffline);

                        InitializeList();
                    }

                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "OnUploadTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackIndicator.IsVisible = false;
                    indicator.IsVisible = false;
                    indicator.IsRunning = false;
                    stackParent.Opacity = 1;
                    stackParent.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Opens the selected record in MainPage with its actions; a null actions list becomes an
        /// empty one. The push is queued onto the main thread in the same way as in OnAddedTapped,
        /// so the finally block may run before the page appears.
        /// </summary>
        private async void OnOpenTapped(ObjectDetail item, List<Action> listActions)
        {
            try
            {
                listActions = listActions ?? new List<Action>();
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        stackParent.Opacity = 0.5;
                        stackParent.IsEnabled = false;
                        stackIndicator.IsVisible = true;
                        indicator.IsVisible = true;
                        indicator.IsRunning = true;
                    });
                });

                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.PushModalAsync(new MainPage(item, this, listActions));
                    });
                });
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "OnOpenTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackIndicator.IsVisible = false;
                    indicator.IsVisible = false;
                    indicator.IsRunning = false;
                    stackParent.Opacity = 1;
                    stackParent.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Returns false without calling the base implementation, so the page does not mark the
        /// hardware back press as handled.
        /// </summary>
        protected override bool OnBackButtonPressed() => false;

        /// <summary>
        /// Pull-to-refresh handler. IsRefreshing is cleared as soon as InitializeList returns,
        /// while the server fetch is still running. From that point GetListSavedObject's own
        /// indicator shows progress.
        /// </summary>
        private void OnListViewRefreshing(object sender, EventArgs e)
        {
            try
            {
                InitializeList();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "OnListViewRefreshing", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// The page is disabled only while UserPopup is being pushed. It is re-enabled when the
        /// push completes, not when the popup closes.
        /// </summary>
        private async void OnUserTapped(Object sender, EventArgs e)
        {
            try
            {
                IsEnabled = false;

                await Navigation.PushPopupAsync(new UserPopup());
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, GetType().Name, "OnUserClicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                IsEnabled = true;
            }
        }
    }
}
