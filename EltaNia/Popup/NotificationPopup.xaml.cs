/*
 * Lets the user create a reminder for a saved record, either as an event in a device calendar or
 * as a scheduled local notification, from a title, optional text, a date and a time. The switch
 * handler fills the calendar picker and sets calendarFromPicker. The save handler reads that flag
 * to decide whether a picker choice is required and where the target calendar comes from. After
 * saving, the local-notification path also stores the schedule in SQLite; the owning list is then
 * refreshed and the popup closes. Exceptions in either handler are logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Services;
using Newtonsoft.Json;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.LocalNotifications;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationPopup : PopupPage
    {
        /// <summary>
        /// Set when the switch is on and the device reports at least one calendar. When true,
        /// saving requires a picker selection and takes the calendar from it; otherwise the save
        /// path falls back to the calendar stored in secure storage.
        /// </summary>
        private bool calendarFromPicker;

        /// <summary>
        /// Stays null with the parameterless constructor, so the notification branch of
        /// OnSaveClicked depends on the two-argument constructor.
        /// </summary>
        private CalbeVo.ObjectDetail _record;
        public ListObjectSaved ListObjectSaved { get; set; }

        public NotificationPopup()
        {
            InitializeComponent();

            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");
            labelTitle.Text = "Promemoria";
            entryTitle.Placeholder = "Titolo";
            editorText.Placeholder = "Testo";
            labelDate.Text = "Data";
            labelHour.Text = "Ora";
            labelSaveCalendar.Text = "Salva nel calendario?";
            pickerCalendar.Title = "Seleziona calendario";
            buttonSave.Text = "Salva";
            buttonSave.BackgroundColor = Session.GetColor(ColorStyle.ButtonBackground);
            buttonSave.TextColor = Session.GetColor(ColorStyle.ButtonTextColor);

            // Starts one minute ahead, so saving without touching the time picker schedules the
            // reminder for the next minute rather than the current one.
            timePicker.Time = DateTime.Now.AddMinutes(1).TimeOfDay;

            if(Device.Idiom == TargetIdiom.Tablet)
            {
                frameParent.WidthRequest = 500;
            }
        }

        /// <summary>
        /// Runs the parameterless constructor first for the shared UI setup. record must not be
        /// null, because its description is read at once.
        /// </summary>
        public NotificationPopup(CalbeVo.ObjectDetail record, ListObjectSaved listObjectSaved) : this()
        {
            _record = record;
            ListObjectSaved = listObjectSaved;
            labelRecord.Text = record.Object.Description;
        }

        /// <summary>
        /// Closing asks for confirmation. This handler only pushes the ConfirmPopup and does not
        /// pop this page itself.
        /// </summary>
        private async void OnClosePopup(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new ConfirmPopup("ConfirmCloseNotification", "Attenzione!", "Sei sicuro di voler chiudere senza salvare?", "Sì", "No"));
        }

        private async void OnSaveCalendarToggled(object sender, ToggledEventArgs e)
        {
            try
            {
                if (switchSaveCalendar.IsToggled)
                {
                    var calendars = await Session.GetListCalendar();
                    if (calendars.Count > 0)
                    {
                        // Removes read-only calendars in place. The i-- re-checks the element that
                        // shifts into the freed index. For example, with [A editable, B not, C
                        // not], removing B at index 1 moves C there, and stepping back makes the
                        // next pass test C.
                        for (var i = 0; i < calendars.Count; i++)
                        {
                            if (!calendars.ElementAt(i).CanEditEvents)
                            {
                                calendars.RemoveAt(i);
                                i--;
                            }
                        }

                        var listPicker = new List<PickerBinding>();

                        foreach (var x in calendars)
                            listPicker.Add(new PickerBinding(x.ExternalID, x.Name));

                        pickerCalendar.ItemsSource = listPicker;
                        pickerCalendar.ItemDisplayBinding = new Binding(nameof(PickerBinding.Value));

                        frameCalendar.IsVisible = true;
                        // The flag is set even if the filtering above left the picker empty.
                        calendarFromPicker = true;

                        // The stored value is a JSON-serialized PickerBinding. It is preselected
                        // only if its key is still among the editable calendars.
                        var storageCalendarString = await SecureStorage.GetAsync(NotificationHelper.CALENDAR);
                        if (!string.IsNullOrEmpty(storageCalendarString))
                        {
                            var storageCalendar = JsonConvert.DeserializeObject<PickerBinding>(storageCalendarString);
                            if (listPicker.Any(x => x.Key.Equals(storageCalendar.Key)))
                                pickerCalendar.SelectedItem = listPicker.Where(x => x.Key.Equals(storageCalendar.Key))
                                       .FirstOrDefault() ?? new PickerBinding();
                        }
                    }
                    else
                    {
                        // With no calendars the switch is turned back off. That change raises
                        // Toggled again and reaches the else branch below.
                        frameCalendar.IsVisible = false;
                        calendarFromPicker = false;
                        switchSaveCalendar.IsToggled = false;
                    }
                }
                else
                {
                    frameCalendar.IsVisible = false;
                    calendarFromPicker = false;
                }
            }
            catch (Exception ex)
            {
                // When no user is logged in, an empty UserClient supplies the username, so logging
                // itself does not throw.
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ListObjectSaved", "OnSaveCalendarToggled", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new CalbeVo.UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private async void OnSaveClicked(object sender, EventArgs e)
        {
            try
            {
                // The title is always required. A calendar selection is required only when the
                // picker was shown. The body text is optional.
                if (string.IsNullOrWhiteSpace(entryTitle.Text) || (calendarFromPicker && pickerCalendar.SelectedItem == null))
                {
                    DependencyService.Get<IGetToast>().GetToast("Compilare tutti i campi", "", false);
                    return;
                }

                // Builds the moment from whole minutes after midnight of the chosen day. For
                // example, 14:30 adds 30 + 14 * 60 = 870 minutes, and any seconds in the picker
                // time are dropped.
                var dt = datePicker.Date.Date.AddMinutes(timePicker.Time.Minutes + timePicker.Time.Hours * 60);

                if (switchSaveCalendar.IsToggled)
                {
                    // A default Calendar has no ExternalID, so it stays a marker for "not found"
                    // unless a match replaces it below.
                    var cal = new Calendar();
                    if (calendarFromPicker)
                    {
                        var selectedCalendar = pickerCalendar.SelectedItem as PickerBinding;

                        // The picker item holds only the key and name, so the full Calendar is
                        // looked up again by ExternalID in a fresh list.
                        var calendars = await Session.GetListCalendar();
                        if (calendars.Any(x => x.ExternalID.Equals(selectedCalendar.Key)))
                            cal = calendars.Where(x => x.ExternalID.Equals(selectedCalendar.Key)).FirstOrDefault() ??
                                  new Calendar();
                    }
                    else
                    {
                        // The switch is on but the picker was not used, so the calendar saved in
                        // secure storage is tried instead.
                        var storageCalendarString = await SecureStorage.GetAsync(NotificationHelper.CALENDAR);
                        if (!string.IsNullOrEmpty(storageCalendarString))
                        {
                            var calendars = await Session.GetListCalendar();

                            var storageCalendar = JsonConvert.DeserializeObject<PickerBinding>(storageCalendarString);
                            if (calendars.Any(x => x.ExternalID.Equals(storageCalendar.Key)))
                                cal = calendars.Where(x => x.ExternalID.Equals(storageCalendar.Key)).FirstOrDefault() ??
                                      new Calendar();
                        }
                    }

                    // No matching calendar shows an error toast, but the popup still refreshes the
                    // list and closes below.
                    if (!string.IsNullOrEmpty(cal.ExternalID))
                    {
                        // Start and End are equal, giving a zero-length event with one default
                        // reminder.
                        var calendarEvent = new CalendarEvent
                        {
                            Name = entryTitle.Text.Trim(),
                            Start = dt,
                            End = dt,
                            Description = (editorText.Text ?? string.Empty).Trim(),
                            Reminders = new List<CalendarEventReminder>() {new CalendarEventReminder()}
                        };

                        await CrossCalendars.Current.AddOrUpdateEventAsync(cal, calendarEvent);
                        DependencyService.Get<IGetToast>().GetToast("Evento salvato nel calendario", "", false);
                    }
                    else
                    {
                        DependencyService.Get<IGetToast>().GetToast("Errore durante il salvataggio dell'evento nel calendario", "", false);
                    }

                    await Session.DelayForIOS();
                }
                else
                {
                    var r = new Random();
                    // The notification id is random, between 0 and int.MaxValue - 2, since Next
                    // excludes its upper bound.
                    CrossLocalNotifications.Current.Show(entryTitle.Text.Trim(), (editorText.Text ?? string.Empty).Trim(), r.Next(int.MaxValue - 1), dt);

                    var notification = new Services.Notification();
                    notification.AppGuid = Session.AppWithValues.App.Guid;
                    notification.UserGuid = Session.User.Guid;
                    // The stored row ties the scheduled notification to this record, the current
                    // app and the current user. That means Session.User and _record must be set here,
                    // so this path needs the two-argument constructor.
                    notification.RowKey = _record.RowKey;
                    notification.TimeStamp = dt;

                    // Upserts the schedule into the local database, so the owning list can show it
                    // when refreshed.
                    SqlLiteService.GetInstance.UpsertNotification(notification);
                }

                // Null when opened through the parameterless constructor. In that case no list is
                // refreshed.
                if (ListObjectSaved != null)
                    ListObjectSaved.InitializeList();

                // Reached on both save paths, including a failed calendar lookup. An exception
                // skips this, leaving the popup open.
                await Navigation.PopPopupAsync();

            }
            catch (Exception ex)
            {
                // Same logging as the toggle handler. The user sees no message when saving fails.
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ListObjectSaved", "OnSaveClicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new CalbeVo.UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
