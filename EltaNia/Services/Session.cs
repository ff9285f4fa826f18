/*
 * Holds the app's process-wide session state in static members and provides helpers that read it.
 * The server address and token, the signed-in user, the loaded app definition and the style all
 * live in static properties. The list and content properties are created empty on first read, so
 * they never return null. The helpers cover colors from the server style, logout, maps and
 * geolocation, calendars, the decision to save a record online, downloads, and building form
 * controls from server-sent descriptions through ObjectCreater. Every method catches its own
 * exceptions, logs them through Logger with the username and DeviceInfo, and returns a neutral
 * fallback instead of throwing.
 */
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.DeviceInfo;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.ComTypes;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Button=Xamarin.Forms.Button;
using Device = Xamarin.Forms.Device;
using Location = Xamarin.Essentials.Location;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using View = Xamarin.Forms.View;

namespace EltaNia.Services
{
    /// <summary>
    /// Static, so every member below is a single copy shared across the whole process. Values
    /// persist until they are reassigned or, for the user fields, until LogoutAsync resets them.
    /// </summary>
    public static class Session
    {
        /// <summary>
        /// BASE_URL and API_TOKEN below default to the PROD constants of these pairs. Changing only
        /// one of the two properties would mix the base address of one pair with the token of the
        /// other.
        /// </summary>
        public const string BASE_URL_TESTING = "https://app-testing.example/api/";
        public const string BASE_URL_PROD = "https://app-production.example/api/";

        public const string API_TOKEN_TESTING = "<API_TOKEN_TESTING>";
        public const string API_TOKEN_PROD = "<API_TOKEN_PROD>";

        /// <summary>
        /// Backing fields for the lazily created properties below. Each stays null until its getter
        /// first runs. Where a setter exists, assigning null makes the next read create a fresh
        /// empty instance.
        /// </summary>
        private static AppContent _appContent;
        private static PageList pages;
        private static List<RegexChecker> matches;
        private static List<RegularExpression> expressions;
        private static List<ApplicationParameter> applicationParameters;
        private static List<PositionObject> _listPosition;

        public const string OBJECT_NAME = "APP";
        public const string STATE_CONDITION = "Stato record";
        public static string BASE_URL { get; set; } = BASE_URL_PROD;
        public static string API_TOKEN { get; set; } = API_TOKEN_PROD;
        /// <summary>
        /// Never returns null: the first read, and the first read after null is assigned, create an
        /// empty AppContent. CreateComponent reads its ListConditions and GetControlFromId scans
        /// its ListControls.
        /// </summary>
        public static AppContent AppContent
        {
            get
            {
                if (_appContent == null)
                {
                    _appContent = new AppContent();
                }

                return _appContent;
            }
            set
            {
                _appContent = value;
            }

        }
        public static PageList Pages
        {
            get
            {
                if (pages == null)
                {
                    pages = new PageList();
                }

                return pages;
            }
            set
            {
                pages = value;
            }
        }

        /// <summary>
        /// Has no setter, so the same list instance lives for the whole process and can only be
        /// changed in place.
        /// </summary>
        public static List<RegexChecker> RegexMatches
        {
            get
            {
                if (matches == null)
                {
                    matches = new List<RegexChecker>();
                }

                return matches;
            }
        }
        /// <summary>
        /// Like RegexMatches, it has no setter, so one list instance is kept and can only be
        /// modified in place.
        /// </summary>
        public static List<RegularExpression> RegularExpressions
        {
            get
            {
                if (expressions == null)
                {
                    expressions = new List<RegularExpression>();
                }

                return expressions;
            }

        }
        public static string BasicJson { get; set; }
        /// <summary>
        /// Catch blocks in this class read the log username through (User ?? new UserClient()), so
        /// logging still works with no user. LogoutAsync replaces User with an empty UserClient,
        /// not null.
        /// </summary>
        public static UserClient User { get; set; }
        /// <summary>
        /// LogoutAsync resets both tokens to empty strings, not null.
        /// </summary>
        public static string AccessJWT { get; set; }
        public static string RefreshJWT { get; set; }
        /// <summary>
        /// Not lazily created. GetCurrentPosition, CheckSaveRecordOnline and the ListView branch of
        /// CreateComponent dereference it, so while it is null those calls fall into their catch
        /// blocks.
        /// </summary>
        public static AppPlusCustomValues AppWithValues { get; set; }
        /// <summary>
        /// GetColor assigns an empty AppStyleColor here on first use when null. From then on every
        /// style lookup falls back to the built-in defaults until real hex values are set.
        /// </summary>
        public static AppStyleColor Style { get; set; }
        public const int MAJOR_VERSION = 1;
        public const int MINOR_VERSION = 8;
        public static List<ApplicationParameter> ApplicationParameters
        {
            get
            {
                if (applicationParameters == null)
                {
                    applicationParameters = new List<ApplicationParameter>();
                }

                return applicationParameters;
            }
            set
            {
                applicationParameters = value;
            }

        }
        public static object LoggedUser { get; internal set; }
        public static bool HasConnectivityEvent { get; set; }
        public static bool ContemporaryLogin { get; set; }
        /// <summary>
        /// Lazily created like the others. GetCurrentPosition does not write here by itself; it
        /// appends only to the list it is given.
        /// </summary>
        public static List<PositionObject> ListPosition
        {
            get
            {
                if (_listPosition == null)
                {
                    _listPosition = new List<PositionObject>();
                }

                return _listPosition;
            }
            set
            {
                _listPosition = value;
            }
        }

        /// <summary>
        /// Maps a style slot to a color from the hex strings in Style, with a fixed default when a
        /// string is null or empty: White for Background and ButtonTextColor, Black for TextColor
        /// and ButtonBackground. colorWhiteDefault matters only for None, unlisted values and the
        /// exception path, where it picks White over Black. Example: Background with "#FF0000"
        /// gives red; with "" it gives White.
        /// </summary>
        public static Color GetColor(ColorStyle colorStyle, bool colorWhiteDefault = false)
        {
            try
            {
                if (Style == null)
                {
                    Style = new AppStyleColor();
                }
                switch (colorStyle)
                {
                    case ColorStyle.None:
                        return colorWhiteDefault ? Color.White : Color.Black;
                    case ColorStyle.Background:
                        return string.IsNullOrEmpty(Style.BackgroundColor) ? Color.White : Color.FromHex(Style.BackgroundColor);
                    case ColorStyle.TextColor:
                        return string.IsNullOrEmpty(Style.TextColor) ? Color.Black : Color.FromHex(Style.TextColor);
                    case ColorStyle.ButtonBackground:
                        return string.IsNullOrEmpty(Style.ButtonBackgroundColor) ? Color.Black : Color.FromHex(Style.ButtonBackgroundColor);
                    case ColorStyle.ButtonTextColor:
                        return string.IsNullOrEmpty(Style.ButtonTextColor) ? Color.White : Color.FromHex(Style.ButtonTextColor);
                    default:
                        return colorWhiteDefault ? Color.White : Color.Black;
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the current username, or an empty UserClient's username
                // when no user is set, plus the DeviceInfo string. The other catch blocks in this
                // class follow the same pattern.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "GetColor(ColorStyle text, bool colorWhiteDefault = false)", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
                return colorWhiteDefault ? Color.White : Color.Black;
            }
        }
        /// <summary>
        /// Scales each 0..1 channel to 0..255 by truncation, not rounding, and formats a six-digit
        /// #RRGGBB string without alpha. Example: R=1, G=0.5, B=0 gives 255, 127 and 0, so the
        /// result is "#FF7F00".
        /// </summary>
        public static string GetHexFromColor(Color color)
        {
            try
            {
                int red = (int)(color.R * 255);
                int green = (int)(color.G * 255);
                int blue = (int)(color.B * 255);

                return $"#{red:X2}{green:X2}{blue:X2}";
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "GetHexFromColor(Color color)", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
                return "#000000";
            }
        }

        /// <summary>
        /// Reports the logout to the server first, because the request needs User.Id before User is
        /// replaced. It then resets the session in memory and overwrites the stored username,
        /// password, code, logo URL and style with empty strings instead of removing them. Finally
        /// it broadcasts STOP_TIMER_UPLOAD with a throwaway Button as sender. Any exception,
        /// including one from a null User or the request, skips every later step.
        /// </summary>
        public static async Task LogoutAsync(INavigation Navigation)
        {
            try
            {
                SendUserLogRequest userLogRequest = new SendUserLogRequest(User.Id, "LOGOUT");
                // The result is discarded; only a thrown exception changes the flow.
                _ = await ServiceClient.SendData("SharedWS/SendUserLog", userLogRequest, Navigation, false);

                User = new UserClient();
                AppWithValues = new AppPlusCustomValues();
                AccessJWT = string.Empty;
                RefreshJWT = string.Empty;
                await SecureStorage.SetAsync(NotificationHelper.USERNAME, string.Empty);
                await SecureStorage.SetAsync(NotificationHelper.PASSWORD, string.Empty);
                await SecureStorage.SetAsync(NotificationHelper.CODE, string.Empty);
                await SecureStorage.SetAsync(NotificationHelper.URL_LOGO, string.Empty);
                await SecureStorage.SetAsync(NotificationHelper.STYLE, string.Empty);
                MessagingCenter.Send<object>(new Button(), NotificationHelper.STOP_TIMER_UPLOAD);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "Logout", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Opens one stored point outside the app and returns nothing. Failures are only logged, so
        /// callers get no sign that no map was shown.
        /// </summary>
        public static async Task LoadPosition(PositionObject position)
        {
            try
            {
                // The comgooglemaps scheme is tried first and gets no coordinate check. The
                // platform map is used only when both latitude and longitude are set (not zero),
                // in any hemisphere; an unset position goes to the toast instead.
                if (await Launcher.CanOpenAsync("comgooglemaps://"))
                {
                    await Launcher.OpenAsync($"comgooglemaps://?q={position.Latitude},{position.Longitude} (Pin)");
                }
                else if (position.Longitude != 0 && position.Latitude != 0)
                {
                    await Map.OpenAsync(position.Latitude, position.Longitude, new MapLaunchOptions { Name = "Pin" });
                }
                else
                {
                    // The toast comes from a platform implementation of IGetToast registered with
                    // DependencyService. If none is registered, Get returns null and this call
                    // throws into the catch.
                    DependencyService.Get<IGetToast>().GetToast("Non è stato possibile caricare la posizione", "", false);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "LoadPosition", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Reads one location from the device. When one comes back, appends it with the current
        /// local time to the caller's listPosition and returns true. A null location or any
        /// exception gives false. The point is added before AppWithValues is read, so if that read
        /// throws, the list keeps the new point even though false is returned.
        /// </summary>
        public async static Task<bool> GetCurrentPosition(List<PositionObject> listPosition)
        {
            try
            {

                Location loc = await Geolocation.GetLocationAsync();

                if (loc != null)
                {
                    listPosition.Add(new PositionObject(loc.Latitude, loc.Longitude, DateTime.Now));
                    if (AppWithValues.App.ManualPosition == true)
                    {
                        // The toast is marshalled to the UI thread because the method may resume
                        // on another thread after the await.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DependencyService.Get<IGetToast>().GetToast("Posizione salvata correttamente", "", false);
                        });
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "GetCurrentPosition", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
                return false;
            }
        }

        /// <summary>
        /// Requests calendar permission on every call. When granted, returns all device calendars.
        /// Any other status shows a toast pointing to the settings and returns an empty list, and
        /// so does an exception. An empty result therefore doesn't tell a refusal apart from a
        /// device with no calendars.
        /// </summary>
        public async static Task<List<Calendar>> GetListCalendar()
        {
            try
            {
                var permissionStatus = await CrossPermissions.Current.RequestPermissionAsync<CalendarPermission>();

                if (permissionStatus == PermissionStatus.Granted)
                {
                    return (await CrossCalendars.Current.GetCalendarsAsync()).ToList();
                }
                else
                {
                    DependencyService.Get<IGetToast>().GetToast("Vai in impostazioni ed autorizza l'accesso al calendario", "", false);
                    return new List<Calendar>();
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "GetListCalendar", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
                return new List<Calendar>();
            }
        }

        /// <summary>
        /// Decides whether a record is sent now. LiveMode forces true whatever the network state.
        /// Otherwise internet access is required: DataTransmissionType 0 accepts any connection, 1
        /// needs a WiFi profile among the active ones, and any other value gives false. Example:
        /// type 1 on cellular only has Internet access but no WiFi profile, so false. A null
        /// AppWithValues, or a null User without LiveMode, throws and also yields false.
        /// </summary>
        public static bool CheckSaveRecordOnline()
        {
            try
            {
                var profiles = Connectivity.ConnectionProfiles;
                var current = Connectivity.NetworkAccess;
                if (AppWithValues.App.LiveMode ||
                    (current == NetworkAccess.Internet && (User.DataTransmissionType == 0 || (User.DataTransmissionType == 1 && profiles.Any(x => x == ConnectionProfile.WiFi)))))
                {
                    return true;
                }

                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "CheckSaveRecordOnline", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
                return false;
            }
        }


        /// <summary>
        /// Downloads the whole body at url into memory on a thread-pool thread, because
        /// WebClient.DownloadData blocks. It then wraps the bytes in a MemoryStream positioned at
        /// the start. An invalid url or a failed download returns an empty stream, so the stream
        /// alone doesn't tell failure from an empty body.
        /// </summary>
        public async static Task<Stream> GetStream(string url)
        {
            try
            {
                byte[] imageData = null;
                await Task.Run(() =>
                {
                    using (WebClient webClient = new WebClient())
                    {
                        imageData = webClient.DownloadData(new Uri(url));
                    }
                });
                return new MemoryStream(imageData);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "GetStreamAudio", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
                return new MemoryStream();
            }
        }

        /// <summary>
        /// Scans AppContent.ListControls in order and returns the first control whose Object.Id
        /// equals id. A control with a null Object is compared through a new BaseObject's Id
        /// instead of throwing. No match gives a new BaseUIObject, never null, so a miss has to be
        /// detected some other way.
        /// </summary>
        public static BaseUIObject GetControlFromId(long id)
        {
            try
            {
                foreach (BaseUIObject control in AppContent.ListControls)
                {
                    if ((control.Object ?? new BaseObject()).Id.Equals(id))
                    {
                        return control;
                    }
                }
                return new BaseUIObject();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "GetControlFromId", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
                return new BaseUIObject();
            }
        }

        /// <summary>
        /// Waits one second on iOS and completes at once on every other platform.
        /// </summary>
        public async static Task DelayForIOS()
        {
            try
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Task.Delay(1000);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "DelayForIOS", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Builds one control from its server-sent type and places it in rowLayout at
        /// (objectUI.Column, countRow). Most types are also registered in ListComponents by name.
        /// Slider fills mainstacklayout itself; the code here registers neither Switch nor Slider,
        /// so only whatever their creators do registers them. An unknown type adds nothing. Any
        /// failure is logged and the row is left partly built.
        /// </summary>
        public static void CreateComponent(BaseUIObject objectUI, List<ComponentObject> ListComponents, Grid rowLayout, int countRow, List<RegexChecker> ListRegexChecker, PrimaryObject primaryObject, MainPage mainPage = null, bool readOnly = false, bool IsEditing = false, INavigation Navigation = null, List<View> ListInvertVisible = null, ScrollView scrollParentContent=null)
        {
            try
            {

                // Every branch puts its control into this container and then places the container
                // in rowLayout. countRow selects the grid row and objectUI.Column the column.
                StackLayout mainstacklayout = ObjectCreater.Instance.CreateContainerComponent(objectUI, ListComponents, primaryObject);
                if (objectUI.Object.Type == TypeUI.Entry)
                {
                    // Entry and SecureEntry differ only in the true flag passed to CreateEntry.
                    // Both are wrapped by CreateFrameContainer, which gets readOnly and the width
                    // request.
                    StackLayout stackFrame = ObjectCreater.Instance.CreateFrameContainer(ObjectCreater.Instance.CreateEntry(objectUI, ListRegexChecker, ListComponents, false, mainPage), readOnly, objectUI.WidthRequest);
                    // Registered under the frame wrapper rather than the inner Entry, together
                    // with the shared AppContent.ListConditions.
                    ListComponents.Add(new ComponentObject(objectUI.Object.Name, stackFrame, AppContent.ListConditions));
                    mainstacklayout.Children.Add(stackFrame);
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }
                else if (objectUI.Object.Type == TypeUI.SecureEntry)
                {
                    StackLayout stackFrame = ObjectCreater.Instance.CreateFrameContainer(ObjectCreater.Instance.CreateEntry(objectUI, ListRegexChecker, ListComponents, true, mainPage), readOnly, objectUI.WidthRequest);
                    ListComponents.Add(new ComponentObject(objectUI.Object.Name, stackFrame, AppContent.ListConditions));
                    mainstacklayout.Children.Add(stackFrame);
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }

                else if (objectUI.Object.Type == TypeUI.DatePicker)
                {
                    // Unlike the Entry creators, the date picker creator also receives IsEditing.
                    StackLayout stackFrame = ObjectCreater.Instance.CreateFrameContainer(ObjectCreater.Instance.CreateDatePicker(objectUI, ListComponents, IsEditing, mainPage), readOnly, objectUI.WidthRequest);
                    ListComponents.Add(new ComponentObject(objectUI.Object.Name, stackFrame, AppContent.ListConditions));
                    mainstacklayout.Children.Add(stackFrame);

                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }

                else if (objectUI.Object.Type == TypeUI.Picker)
                {
                    StackLayout stackFrame;
                    // The Picker, CustomPicker and Scanner creators return their own StackLayout
                    // and take readOnly directly, so they are not wrapped by CreateFrameContainer.
                    stackFrame = ObjectCreater.Instance.CreatePicker(objectUI, ListComponents, Navigation, mainPage, null, false, readOnly);
                    ListComponents.Add(new ComponentObject(objectUI.Object.Name, stackFrame, AppContent.ListConditions));

                    mainstacklayout.Children.Add(stackFrame);
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }

                else if (objectUI.Object.Type == TypeUI.Switch)
                {
                    Switch switchUI = ObjectCreater.Instance.CreateSwitch(objectUI, ListComponents, readOnly, mainPage);
                    mainstacklayout.Children.Add(switchUI);
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }

                else if (objectUI.Object.Type == TypeUI.Slider)
                {
                    ObjectCreater.Instance.CreateSlider(objectUI, ListComponents, mainstacklayout, readOnly, mainPage);
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }

                else if (objectUI.Object.Type == TypeUI.ListView)
                {
                    // Items come from one of three places: custom values keyed by this control's
                    // name, entries filtered by another control's value, or the control's
                    // Placeholder.
                    List<CheckListObjectUI> listobj = new List<CheckListObjectUI>();
                    if (AppWithValues.ListCustomValues.Any(x => x.ElementKey.Equals(objectUI.Object.Name)))
                    {
                        AppCustomValuesReturn appCustomValuesReturn = AppWithValues.ListCustomValues.Where(x => x.ElementKey.Equals(objectUI.Object.Name)).FirstOrDefault() ?? new AppCustomValuesReturn();
                        // Without a ReferencedKey, every dictionary entry becomes an unchecked
                        // item whose Key is converted with Convert.ToInt32. Example: Key "12" with
                        // Value "Red" gives item 12 labelled "Red". A non-numeric Key throws into
                        // the outer catch and no ListView is added.
                        if (string.IsNullOrEmpty(appCustomValuesReturn.ReferencedKey))
                        {
                            foreach (DictionaryAppCustomValues obj in appCustomValuesReturn.DictionaryValues)
                            {
                                listobj.Add(new CheckListObjectUI(Convert.ToInt32(obj.Key), obj.Value, false));
                            }
                        }
                        else
                        {
                            //Testo voce sorgente:

                            string valueObjSource = ObjectCreater.Instance.GetValueOfComponent(appCustomValuesReturn.ReferencedKey, Pages.Objects);
                            // The referenced control's current value selects which entries apply.
                            // An empty value leaves the list empty.
                            if (!string.IsNullOrEmpty(valueObjSource))
                            {
                                bool parsedAsList = false;
                                //String List
                                try
                                {
                                    // First reads the source value as a JSON array of items and
                                    // keeps entries whose ReferencedKey equals any item's Id as a
                                    // string. Example: a source of [{"Id":3}] keeps entries with
                                    // ReferencedKey "3".
                                    List<CheckListObjectUI> valueObj = JsonConvert.DeserializeObject<List<CheckListObjectUI>>(valueObjSource);
                                    foreach (DictionaryAppCustomValues item in appCustomValuesReturn.DictionaryValues.Where(x => valueObj.Select(y => y.Id.ToString()).Contains(x.ReferencedKey)).ToList())
                                    {
                                        listobj.Add(new CheckListObjectUI(Convert.ToInt32(item.Key), item.Value, false));
                                    }
                                    parsedAsList = true;
                                }
                                catch (Exception)
                                {
                                    // A JSON object or plain text fails the array parse and is
                                    // retried below as a single value.
                                    parsedAsList = false;
                                }
                                if (!parsedAsList)
                                {
                                    //Single value
                                    try
                                    {
                                        // Single-value form: one object whose Key selects the
                                        // entries. If this parse also fails, the error is
                                        // swallowed and the list stays as it is.
                                        DictionaryAppCustomValues valueObj = JsonConvert.DeserializeObject<DictionaryAppCustomValues>(valueObjSource);
                                        // An entry with a null ReferencedKey refers to no key, so
                                        // it is left out.
                                        foreach (DictionaryAppCustomValues item in appCustomValuesReturn.DictionaryValues.Where(x => Equals(x.ReferencedKey, valueObj.Key)).ToList())
                                        {
                                            listobj.Add(new CheckListObjectUI(Convert.ToInt32(item.Key), item.Value, false));
                                        }
                                    }
                                    catch (Exception)
                                    {

                                    }
                                }
                            }
                            else
                            {
                                listobj = new List<CheckListObjectUI>();
                            }
                        }
                    }
                    else
                    {
                        // With no custom values, a null Placeholder passes a null list to
                        // CreateListView.
                        if (objectUI.Placeholder == null)
                        {
                            listobj = null;
                        }
                        else if (objectUI.Placeholder.GetType().Equals(typeof(List<CheckListObjectUI>)))
                        {
                            // The exact-type check uses only a List<CheckListObjectUI> as it is;
                            // any other object is parsed from its ToString text as JSON.
                            listobj = (List<CheckListObjectUI>)objectUI.Placeholder;
                        }
                        else
                        {
                            // Text that doesn't parse as this list throws into the outer catch, so
                            // the control is not built.
                            listobj = JsonConvert.DeserializeObject<List<CheckListObjectUI>>(objectUI.Placeholder.ToString());
                        }
                    }

                    {
                        // Reached by every ListView path, including one with a null or empty
                        // listobj.
                        StackLayout stackFrame = ObjectCreater.Instance.CreateListView(objectUI, ListComponents, listobj, mainPage, readOnly);
                        ListComponents.Add(new ComponentObject(objectUI.Object.Name, stackFrame, AppContent.ListConditions));
                        mainstacklayout.Children.Add(stackFrame);
                        rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                    }
                }

                else if (objectUI.Object.Type == TypeUI.Image)
                {
                    mainstacklayout.Children.Add(ObjectCreater.Instance.CreateImage(objectUI, ListComponents));
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }
                else if (objectUI.Object.Type == TypeUI.Editor)
                {
                    // The editor creator also receives the scroll parent and ListInvertVisible,
                    // which may be null.
                    StackLayout stackFrame = ObjectCreater.Instance.CreateFrameContainer(ObjectCreater.Instance.CreateEditor(objectUI, ListRegexChecker, ListComponents, mainPage, scrollParentContent, ListInvertVisible,IsEditing), readOnly, objectUI.WidthRequest);

                    // Editing a read-only record: the editor's frames are hidden and a scrollable
                    // label showing objectUI.Value is added instead. The hidden frames and the new
                    // frame are both collected in ListInvertVisible when one is given. A null
                    // objectUI.Value throws into the outer catch.
                    if (IsEditing && readOnly)
                    {
                        //Mock edit page
                        stackFrame.Margin = new Thickness(0, 0, 0, 10);
                        foreach (View view in stackFrame.Children)
                        {
                            if (view is Frame)
                            {
                                view.IsVisible = false;
                                if (ListInvertVisible != null)
                                {
                                    ListInvertVisible.Add(view);
                                }
                            }
                        }

                        Frame frame = new Frame
                        {
                            IsClippedToBounds = true,
                            BorderColor = Color.Black,
                            CornerRadius = 10,
                            Padding = new Thickness(6, 3),
                        };

                        ScrollView scrollView = new ScrollView {
                            BackgroundColor = Color.White,
                            VerticalOptions=LayoutOptions.Start,
                            Padding = 5,
                        };
                        Label label = new Label
                        {
                            Text = objectUI.Value.ToString(),
                            TextColor = Color.Black,
                            FontSize = 16,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            BackgroundColor = Color.White,
                        };

                        scrollView.Content = label;
                        frame.Content = scrollView;
                        if (ListInvertVisible != null)
                        {
                            ListInvertVisible.Add(frame);
                        }
                        stackFrame.Children.Add(frame);
                        // HeightRequest is a string. A non-numeric value throws here, so the
                        // editor is never registered or placed.
                        if (!string.IsNullOrEmpty(objectUI.HeightRequest))
                        {
                            frame.HeightRequest = Convert.ToDouble(objectUI.HeightRequest);
                            stackFrame.HeightRequest = Convert.ToDouble(objectUI.HeightRequest);
                        }
                        // Set to enabled whatever readOnly was passed to CreateFrameContainer
                        // above.
                        stackFrame.IsEnabled = true;
                    }


                    // Registered whether or not the read-only display was added, so the name maps
                    // to the stackFrame that holds both.
                    ListComponents.Add(new ComponentObject(objectUI.Object.Name, stackFrame, AppContent.ListConditions));
                    mainstacklayout.Children.Add(stackFrame);

                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }
                else if (objectUI.Object.Type == TypeUI.Label || objectUI.Object.Type == TypeUI.HtmlLabel)
                {
                    // Label and HtmlLabel share one creator, told apart by the flag. Like Image,
                    // Button and Shortcut, labels get no ListComponents entry here.
                    mainstacklayout.Children.Add(ObjectCreater.Instance.CreateLabel(objectUI, ListComponents, objectUI.Object.Type == TypeUI.HtmlLabel));
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }
                else if (objectUI.Object.Type == TypeUI.TimePicker)
                {

                    StackLayout stackFrame = ObjectCreater.Instance.CreateFrameContainer(ObjectCreater.Instance.CreateTimePicker(objectUI, ListComponents, mainPage), readOnly, objectUI.WidthRequest);
                    ListComponents.Add(new ComponentObject(objectUI.Object.Name, stackFrame, AppContent.ListConditions));
                    mainstacklayout.Children.Add(stackFrame);

                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }
                else if (objectUI.Object.Type == TypeUI.Button)
                {
                    mainstacklayout.Children.Add(ObjectCreater.Instance.CreateButton(objectUI, ListComponents, mainPage, Navigation, readOnly));
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }
                else if (objectUI.Object.Type == TypeUI.CustomPicker)
                {
                    StackLayout stackFrame;
                    stackFrame = ObjectCreater.Instance.CreateCustomPicker(objectUI, ListComponents, Navigation, mainPage, null, false, readOnly);
                    ListComponents.Add(new ComponentObject(objectUI.Object.Name, stackFrame, AppContent.ListConditions));

                    mainstacklayout.Children.Add(stackFrame);
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }
                else if (objectUI.Object.Type == TypeUI.Scanner)
                {
                    StackLayout stackFrame;
                    stackFrame = ObjectCreater.Instance.CreateScanner(objectUI, ListComponents, Navigation, mainPage, null, false, readOnly);
                    ListComponents.Add(new ComponentObject(objectUI.Object.Name, stackFrame, AppContent.ListConditions));

                    mainstacklayout.Children.Add(stackFrame);
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }
                else if (objectUI.Object.Type == TypeUI.Shortcut)
                {
                    mainstacklayout.Children.Add(ObjectCreater.Instance.CreateShortcut(objectUI, ListComponents, mainPage, Navigation, readOnly));
                    rowLayout.Children.Add(mainstacklayout, objectUI.Column, countRow);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Session", "CreateComponent", string.Empty, ex.ToString(), string.Empty, (User ?? new UserClient()).Username, DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Built once from the device plugin when the class is initialized, then reused by every
        /// log call. It is a mutable public field, so reassigning it changes what later logs
        /// report.
        /// </summary>
        public static string DeviceInfo = $"{CrossDeviceInfo.Current.Platform}, {CrossDeviceInfo.Current.Manufacturer}, {CrossDeviceInfo.Current.Model}, {CrossDeviceInfo.Current.Version}, {CrossDeviceInfo.Current.Idiom}, {CrossDeviceInfo.Current.AppVersion}, {CrossDeviceInfo.Current.AppBuild}";
    }
}
