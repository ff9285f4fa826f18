/*
 * Xamarin.Forms card that shows an app's name, description, optional last-save time and icon, and
 * raises CardTapped with its item when tapped. The parameterless constructor puts a tap recognizer
 * on the whole view. The item constructor chains to it, then fills the labels and picks the icon
 * from the app's JSON configuration, using an embedded image when no icon URL is set. Exceptions
 * during setup or tap handling are logged rather than rethrown.
 */
using System;
using EltaNia.Services;
using CalbeVo;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppCardView : ContentView
    {
        /// <summary>
        /// Set only by the item constructor, so a card built without one passes null on tap.
        /// </summary>
        AppPlusCustomValues _appPlusCustomValues;

        public delegate void OnCardTappedDelegate(AppPlusCustomValues item);

        public event OnCardTappedDelegate CardTapped;

        public AppCardView()
        {
            InitializeComponent();
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += CardTapped_Tapped;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Chaining to this() runs InitializeComponent and adds the tap recognizer before the
        /// labels are touched.
        /// </summary>
        public AppCardView(AppPlusCustomValues appPlusCustomValues) : this()
        {
            try
            {
                _appPlusCustomValues = appPlusCustomValues;
                labelName.Text = appPlusCustomValues.App.Name;
                labelDescription.Text = appPlusCustomValues.App.Description;
                if (appPlusCustomValues.LastDateSave.HasValue)
                {
                    // Day-first date with 24-hour, zero-padded time.
                    labelLastModify.Text = ((DateTime)appPlusCustomValues.LastDateSave).ToString("dd/MM/yyyy HH:mm");
                    labelLastModify.IsVisible = true;
                }else
                    labelLastModify.IsVisible = false;

                // If parsing fails or the icon URL is not a valid URI, the catch below logs it,
                // leaving the labels filled but the image unset.
                var configApp = JsonConvert.DeserializeObject<AppConfiguration>(appPlusCustomValues.App.Configuration);
                if (!string.IsNullOrEmpty(configApp.UrlIconApp))
                    imageLogo.Source = ImageSource.FromUri(new Uri(configApp.UrlIconApp));
                else
                    imageLogo.Source = ImageSource.FromResource("EltaNia.Images.smartphone.png");
            }
            catch (Exception exception)
            {
                // An empty UserClient supplies the username when no user is signed in.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(AppCardView), "AppCardView(AppPlusCustomValues appPlusCustomValues)", string.Empty, exception.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private void CardTapped_Tapped(object sender, EventArgs e)
        {
            try
            {
                CardTapped(_appPlusCustomValues);
            }
            catch (Exception exception)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(AppCardView), nameof(CardTapped_Tapped), string.Empty, exception.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
