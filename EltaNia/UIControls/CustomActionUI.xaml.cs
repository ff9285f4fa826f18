/*
 * Renders one CustomAction as a tappable view. The data constructor first chains to the
 * parameterless one, which attaches a tap recognizer. It then copies the action's text and up to
 * three optional hex colours onto panParent, panChild and labelText. A tap passes the stored
 * action to whoever subscribed to OnItemTapped. Each step's exceptions are sent to Logger with the
 * session's username, using an empty UserClient when no user is set, so the view is still built if
 * setup fails.
 */
using CalbeVo;
using EltaNia.Services;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomActionUI : ContentView
    {

        /// <summary>
        /// Subscribers receive the same CustomAction instance that was given to the constructor.
        /// </summary>
        public delegate void ItemTappedDelegate(CustomAction customAction);
        public event ItemTappedDelegate OnItemTapped;


        /// <summary>
        /// Stays null when only the parameterless constructor runs, so a tap then raises the event
        /// with null.
        /// </summary>
        private CustomAction _customAction;

        public CustomActionUI()
        {
            InitializeComponent();

            try
            {
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += Tapped_Tapped;
                GestureRecognizers.Add(tapGestureRecognizer);
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "CustomActionUI", "CustomActionUI", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Chained to this() so the tap recognizer is attached before the action is stored.
        /// </summary>
        public CustomActionUI(CustomAction action)
            : this()
        {
            try
            {
                _customAction = action;
                labelText.Text = _customAction.Text;

                if (!string.IsNullOrEmpty(action.PrimaryColor))
                {
                    // A leading '#' is removed so the parse below sees only hex digits; for
                    // example "#1A2B3C" becomes "1A2B3C".
                    var color = action.PrimaryColor.Replace("#", "");
                    try
                    {
                        // Used only as a check: a non-hex string such as "red", or one longer than
                        // eight digits, throws here. The empty catch swallows it and the XAML
                        // default colour is kept.
                        int.Parse(color, NumberStyles.HexNumber);
                        panParent.BackgroundColor = Color.FromHex(color);
                    }
                    catch (Exception) { }
                }

                if (!string.IsNullOrEmpty(action.SecondaryColor))
                {
                    var color = action.SecondaryColor.Replace("#", "");
                    try
                    {
                        int.Parse(color, NumberStyles.HexNumber);
                        panChild.BorderColor = Color.FromHex(color);
                    }
                    catch (Exception) { }
                }

                if (!string.IsNullOrEmpty(action.TernaryColor))
                {
                    var color = action.TernaryColor.Replace("#", "");
                    try
                    {
                        int.Parse(color, NumberStyles.HexNumber);
                        labelText.TextColor = Color.FromHex(color);
                    }
                    catch (Exception) { }
                }

            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "CustomActionUI", "CustomActionUI(CustomAction action)", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private void Tapped_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Invoked without a null check; with no subscriber the exception is caught and
                // logged below.
                OnItemTapped(_customAction);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "CustomActionUI", "Tapped_Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
