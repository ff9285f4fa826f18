/*
 * Shows a small badge: a container, stackParent, that holds a text label, labelNumber. The badge
 * starts hidden with empty text, and the constructors and public methods then set its text, colors
 * and visibility. Each of those members catches any exception and sends it to Logger.INSTANCE
 * instead of throwing. The log names the session user, or the name from a new UserClient when no
 * one is logged in.
 */
using EltaNia.Services;
using System;

using CalbeVo;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Badge : ContentView
	{
        #region Controles
        /// <summary>
        /// Registers an int with a default of 0 under the name "GetCountNotification", which backs
        /// the GetCountNotification property below.
        /// </summary>
        public static readonly BindableProperty CountNotificationProperty = BindableProperty.Create("GetCountNotification", typeof(int), typeof(View), 0);
        #endregion Controles
        #region Atributos

        public int GetCountNotification { get { return (int)GetValue(CountNotificationProperty); } set { SetValue(CountNotificationProperty, value); } }

        #endregion Atributos
        public Badge()
		{
			InitializeComponent();

            // Blanking the text and hiding the container means a newly built badge shows nothing
            // until ShowComponent, or the two-argument constructor, makes it visible.
            labelNumber.Text = string.Empty;
            stackParent.IsVisible = false;
        }
        /// <summary>
        /// Construtor para Badge
        /// </summary>
        /// <param name="text">Texto mostrado na badge</param>
        /// <param name="isVisible">Se ela é visível ou não</param>
        public Badge(string text, bool isVisible) : this()
        {
            // The chained this() call runs InitializeComponent first, so labelNumber and
            // stackParent already exist here and these values replace the empty, hidden defaults.
            try
            {
                labelNumber.Text = text;
                stackParent.IsVisible = isVisible;
            }
            catch (Exception ex)
            {
                // When Session.User is null, the log falls back to the Username of a new
                // UserClient.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Badge", "Badge(string text, bool isVisible)", string.Empty, ex.ToString(), string.Empty, Session.User == null ? new UserClient().Username : Session.User.Username, Session.DeviceInfo, string.Empty));
            }



        }
        /// <summary>
        /// Método para colocar as cores da badge.
        /// </summary>
        public void SetColor(string backColor, string textColor)
        {
            try
            {
                // The background is set before the text color, so if the second hex string fails,
                // the new background stays and only the text color keeps its old value.
                stackParent.BackgroundColor = Color.FromHex(backColor);
                labelNumber.TextColor = Color.FromHex(textColor);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Badge", "SetColor", string.Empty, ex.ToString(), string.Empty, Session.User == null ? new UserClient().Username : Session.User.Username, Session.DeviceInfo, string.Empty));
            }


        }
        /// <summary>
        /// Método para esconder a badge
        /// </summary>
        public void HideComponent()
        {   
            try
            {
                // Hiding the container also hides the label inside it, and the label keeps its
                // text.
                stackParent.IsVisible = false;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Badge", "HideComponent", string.Empty, ex.ToString(), string.Empty, Session.User == null ? new UserClient().Username : Session.User.Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Método para mostrar a badge
        /// </summary>
        public void ShowComponent()
        {
            
            try
            {
                // The container becomes visible even if its text is empty.
                stackParent.IsVisible = true;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Badge", "ShowComponent", string.Empty, ex.ToString(), string.Empty, Session.User == null ? new UserClient().Username : Session.User.Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Método para colocar o texto da badge
        /// </summary>
        public void SetText(string text)
        {
            try
            {
                // Visibility is left unchanged, so setting text on a hidden badge does not show
                // it.
                labelNumber.Text = text;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "Badge", "SetText", string.Empty, ex.ToString(), string.Empty, Session.User == null ? new UserClient().Username : Session.User.Username, Session.DeviceInfo, string.Empty));
            }
        }

    }
}
