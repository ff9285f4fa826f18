/*
 * Shows a passed image in a popup page and removes the popup when the close handler runs.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageZoomPopup : Rg.Plugins.Popup.Pages.PopupPage
	{
		public ImageZoomPopup()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to the parameterless constructor so ProductImg exists before its source is set.
		/// </summary>
		public ImageZoomPopup(ImageSource source) : this()
		{
			try
			{
				ProductImg.Source = source;
			}
			catch (Exception ex)
			{
				// Logs under a new empty user when no one is signed in; the popup still opens.
				Services.Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ImageZoomPopup", "ImageZoomPopup(string obj)", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new CalbeVo.UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
			}
		}

		/// <summary>
		/// Pops the topmost popup from this page's navigation.
		/// </summary>
		async void OnClosePopup(object sender, EventArgs e)
		{
			await Navigation.PopPopupAsync();
		}
	}
}
