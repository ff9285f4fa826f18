/*
 * Manages the page's list of records saved on the phone: it sorts and rebuilds the cards, keeps
 * the date and text filter controls consistent, and uploads every saved record. RefreshList turns
 * each ObjectDetail into a RecordCardView and wires its calendar, delete and open taps to popups
 * or to OnOpenTapped. Deletion runs through ConfirmPopup, and DeleteRecord only animates the card
 * out before InitializeList reloads. UploadAll reads the SQLite rows for the current app and user,
 * rebuilds their media lists from JSON, hands each one to ConfirmPopup.SaveRecord and removes the
 * row once that succeeds. Each handler catches its own exceptions and logs them through Logger
 * instead of rethrowing.
 */
using EltaNia.Model;
using EltaNia.Popup;
using EltaNia.Services;
using EltaNia.UIControls;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EltaNia.Pages
{
    public partial class ListObjectSaved : ContentPage
    {
        /*****  START INITIALIZATION FILTER LIST  *****/
        private void OnFilterEvent(object sender, EventArgs e)
        {
            try
            {
                // OrderBy on !IsOffline puts offline records first, because false sorts before
                // true; each group is then ordered newest timestamp first. Two offline records at
                // 10:00 and 09:00 and one online record at 11:00 come out as 10:00, 09:00, 11:00.
                List = List.OrderBy(x => !x.IsOffline).ThenByDescending(x => x.Object.Timestamp).ToList();

                RefreshList(List);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "OnFilterEvent", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
        }
        /*****  END INITIALIZATION FILTER LIST  *****/

        /*****  START LIST MANAGEMENT  *****/
        public void RefreshList(List<ObjectDetail> List)
        {
            try
            {
                // Clearing first lets the method run again without duplicating cards.
                stackRecord.Children.Clear();

                foreach (var objectDetail in List)
                {
                    var record = new RecordCardView(objectDetail);
                    // Each handler closes over its own card and record, so a tap acts on the right
                    // element; stackRecord is disabled while the popup is being pushed so a second
                    // tap can't open another one meanwhile.
                    record.CalendarTapped += async delegate (ObjectDetail el)
                    {
                        stackRecord.IsEnabled = false;

                        await Navigation.PushPopupAsync(new NotificationPopup(el, this));

                        stackRecord.IsEnabled = true;

                    };

                    record.DeleteTapped += async delegate (ObjectDetail el)
                    {
                        stackRecord.IsEnabled = false;

                        // The popup receives the whole list, the element, this page, the no-result
                        // panel and the card itself, so it can act on all of them once the user
                        // confirms.
                        await Navigation.PushPopupAsync(new ConfirmPopup("DeleteSavedObject", "Attenzione!", "Sei sicuro di voler eliminare il record?", "Sì", "No", List, el, this, stackNoResult, record));

                        stackRecord.IsEnabled = true;
                    };

                    record.RecordTapped += delegate (ObjectDetail el)
                    {
                        stackRecord.IsEnabled = false;

                        // Opening takes an empty action list, and the handler runs synchronously,
                        // so the list is enabled again as soon as OnOpenTapped returns.
                        OnOpenTapped(el, new List<CalbeVo.Action>());

                        stackRecord.IsEnabled = true;
                    };

                    stackRecord.Children.Add(record);
                }

                // The counter shows the session's saved count, not the number of cards built
                // above.
                labelCounter.Text = Session.AppWithValues.CountSave.ToString();

                // With no records the refresh view gives way to the no-result panel and the flag
                // is set before StartTimerUI runs; with records the flag is cleared again.
                if (List.Count == 0)
                {
                    refreshView.IsVisible = false;
                    stackNoResult.IsVisible = true;
                    labelInfo.IsVisible = true;
                    imageInfo.IsVisible = true;
                    _isTimerStarted = true;
                    StartTimerUI();
                }
                else
                {
                    _isTimerStarted = false;

                    refreshView.IsVisible = true;
                    stackNoResult.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "RefreshList(List<ObjectDetail> List)", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
            finally
            {
                // In finally, so footer visibility is rechecked even when building the cards
                // fails.
                CheckFooterVisible();
            }
        }

        /// <summary>
        /// async void, so nothing can await the animation; any exception is caught and logged here.
        /// </summary>
        public async void DeleteRecord(RecordCardView record)
        {
            try
            {
                // TranslateTo sets an absolute translation: the card first nudges to its X plus 10
                // over 200 ms, then slides to -500 over 500 ms. The list is then reloaded rather
                // than the card being removed.
                await record.TranslateTo(record.X + 10.0, 0.0, 200);
                await record.TranslateTo(-500, 0, 500);

                InitializeList();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "DeleteRecord", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
        }

        private async void OnUploadAllTapped(object sender, EventArgs e)
        {
            try
            {
                // The true flag marks the upload as started by the user; the reload afterwards
                // drops the rows that were uploaded.
                await UploadAll(true);

                InitializeList();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "OnUploadAllTapped", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
        }
        /*****  END LIST MANAGEMENT  *****/

        /*****  START FROM TO DATE  *****/
        private void OnFromDateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                // Moves the other end so the range never inverts: picking 10 March as the start
                // while the end is 5 March moves the end to 10 March.
                if (dateFilterFrom.Date > dateFilterTo.Date)
                {
                    dateFilterTo.Date = dateFilterFrom.Date;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "OnFromDateSelected", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
        }

        private void OnToDateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                // Mirror of the start-date rule: an end before the start drags the start back to
                // it.
                if (dateFilterTo.Date < dateFilterFrom.Date)
                {
                    dateFilterFrom.Date = dateFilterTo.Date;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "OnToDateSelected", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
        }
        /*****  END FROM TO DATE  *****/

        /*****  START TEXT FILTER LIST  *****/
        private void OnCancelTextFilterTapped(object sender, EventArgs e)
        {
            try
            {
                // Clears the text, hides the cancel icon and the badge, then reruns the refresh
                // handler with null sender and arguments.
                entryFilter.Text = string.Empty;
                imageCancelTextFilter.IsVisible = false;

                badgeFilter.IsVisible = false;

                OnListViewRefreshing(null, null);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "OnCancelTextFilterTapped", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
        }

        private void OnTextrFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Only shows the cancel icon; it is hidden again by the cancel handler, not when
                // the text becomes empty.
                if (!string.IsNullOrWhiteSpace(entryFilter.Text))
                {
                    imageCancelTextFilter.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "OnTextrFilterTextChanged", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
        }
        /*****  END TEXT FILTER LIST  *****/

        /*****  START UPLOAD  *****/
        public async Task UploadAll(bool isManually = false)
        {
            try
            {
                // UI changes are posted to the main thread; the page is dimmed and disabled while
                // the upload runs, and finally restores it whether or not it failed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackParent.Opacity = 0.5;
                    stackParent.IsEnabled = false;
                    stackIndicator.IsVisible = true;
                    indicator.IsVisible = true;
                    indicator.IsRunning = true;
                });

                // Only rows for the current app and user guid are uploaded.
                var listSavedRecord = SqlLiteService.GetInstance.SelectRecords(Session.AppWithValues.App.Guid, Session.User.Guid);

                foreach (var item in listSavedRecord)
                {
                    // Only media not yet online are read in full from their local path into memory
                    // streams; the online entries are passed separately as references.
                    var listLocalMedia = JsonConvert.DeserializeObject<List<LocalMedia>>(item.ListPhoto);
                    var listPhotoToSend = new List<PhotoVideoToSend>();

                    foreach (var photo in listLocalMedia)
                    {
                        if (!photo.IsOnline)
                        {
                            var newStream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(photo.Path));
                            listPhotoToSend.Add(new PhotoVideoToSend(newStream, photo.Path, photo.Description));
                        }
                    }

                    // A null or empty column gives an empty update list instead of a
                    // deserialization call.
                    var listPhotoUpdate = string.IsNullOrEmpty(item.ListPhotoUpdate) ? new List<FileDescription>() : JsonConvert.DeserializeObject<List<FileDescription>>(item.ListPhotoUpdate);

                    var listVideoUpdate = string.IsNullOrEmpty(item.ListVideoUpdate) ? new List<FileDescription>() : JsonConvert.DeserializeObject<List<FileDescription>>(item.ListVideoUpdate);

                    var listLocalAudio = JsonConvert.DeserializeObject<List<LocalMedia>>(item.ListAudio);
                    List<UriObject> listAudioToSend = new List<UriObject>();

                    foreach (var audio in listLocalAudio)
                    {
                        // As for photos and videos, only audio not yet online is sent; the online
                        // entries are handed on as references below.
                        if (!audio.IsOnline)
                            listAudioToSend.Add(new UriObject(audio.Path, audio.Timestamp, "", audio.IsOnline));
                    }

                    var listLocalVideo = JsonConvert.DeserializeObject<List<LocalMedia>>(item.ListVideo);
                    var listVideoToSend = new List<PhotoVideoToSend>();

                    foreach (var video in listLocalVideo)
                    {
                        if (!video.IsOnline)
                        {
                            var newStream = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(video.Path));
                            listVideoToSend.Add(new PhotoVideoToSend(newStream, video.Path, video.Description));
                        }
                    }

                    // GDPR details and the three GDPR flags travel with the record unchanged.
                    var listGdpr = JsonConvert.DeserializeObject<List<GDPRDetailObject>>(item.ListGdpr);
                    // The media already online, and the record's state, go along as they are, so
                    // that a refused upload keeps them on the phone.
                    var result = await ConfirmPopup.SaveRecord(true, item.JsonContent, item.RowKey, listPhotoToSend, listLocalMedia.Where(x => x.IsOnline).Select(x => new PhotoVideo(x.Path, true, x.Description, true)).ToList(), listPhotoUpdate, listVideoUpdate, listAudioToSend, listLocalAudio.Where(x => x.IsOnline).Select(x => new UriObject(x.Path, x.Timestamp, "", true)).ToList(), listVideoToSend, listLocalVideo.Where(x => x.IsOnline).Select(x => new PhotoVideo(x.Path, true, x.Description, true)).ToList(), null, true, Navigation, true, item.GDPR1, item.GDPR2, item.GDPR3, listGdpr, item.StateId, item.StateDescription, isManually);

                    // The local row is deleted only when SaveRecord reports success; a failed
                    // record stays in SQLite for the next attempt.
                    if (result)
                        SqlLiteService.GetInstance.DeleteRecord(Convert.ToInt32(item.Id));
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "UploadAll", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
            finally
            {
                // Runs in finally so the page never stays disabled after an exception.
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackParent.Opacity = 1;
                    stackParent.IsEnabled = true;
                    stackIndicator.IsVisible = false;
                    indicator.IsVisible = false;
                    indicator.IsRunning = false;
                });
            }
        }
        /*****  END UPLOAD  *****/

        /*****  START PULL TO REFRESH  *****/
        private void OnScrollMoreTapped(object sender, EventArgs e)
        {
            try
            {
                // Loads the next page by increasing the page counter before fetching.
                pageNumber = pageNumber + 1;

                GetListSavedObject();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "OnScrollMoreTapped", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
        }
        /*****  END PULL TO REFRESH  *****/

        private void OnClearFilterTapped(object sender, EventArgs e)
        {
            try
            {
                // Resets paging to the first page, the dates to monthRange months back up to now,
                // and the text filter, then reloads.
                pageNumber = 1;
                dateFilterFrom.Date = DateTime.Now.AddMonths(-monthRange);
                dateFilterTo.Date = DateTime.Now;
                entryFilter.Text = string.Empty;

                InitializeList();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "OnClearFilterTapped", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
            }
        }
    }
}
