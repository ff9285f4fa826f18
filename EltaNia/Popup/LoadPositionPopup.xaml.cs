/*
 * Shows a popup of saved positions, each labelled with an address looked up from its coordinates.
 * The list constructor chains to the parameterless one, which builds the UI and an empty
 * ListPosition, then starts SetListPosition without waiting for it, so rows appear only after
 * every lookup has finished. Tapping a row hands its stored position to Session.LoadPosition, and
 * closing pops all popups.
 */
using EltaNia.Model;
using EltaNia.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadPositionPopup : PopupPage
	{
		/// <summary>
		/// Backing list for the ListView, filled only by SetListPosition.
		/// </summary>
		List<PositionBinding> ListPosition;

		public LoadPositionPopup()
		{
			InitializeComponent();

			imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");

			labelTitle.Text = "Posizioni salvate";

			ListPosition = new List<PositionBinding> { };

			if (Device.Idiom == TargetIdiom.Tablet)
			{
				frameParent.WidthRequest = 500;
			}
		}

		public LoadPositionPopup(List<PositionObject> listPosition) : this()
		{
			try
			{
				// SetListPosition is async void, so this catch only sees errors raised before its
				// first await; later ones are logged inside it.
				SetListPosition(listPosition);
			}
			catch (Exception ex)
			{
				Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoadPositionPopup", "LoadPositionPopup(List<PositionObject> listPosition)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
			}
		}

		private async void SetListPosition(List<PositionObject> listPosition)
		{
			try
			{
				foreach (var item in listPosition)
				{
					// Each lookup is awaited in turn, so rows are bound only after the last one
					// returns.
					IEnumerable<Placemark> placemarks = await Xamarin.Essentials.Geocoding.GetPlacemarksAsync(item.Latitude, item.Longitude);
					// With no result, this empty placemark yields a label of only commas and
					// spaces.
					Placemark placemark = new Placemark();

					if (placemarks != null)
					{
						placemark = placemarks.FirstOrDefault() ?? new Placemark();
					}

					ListPosition.Add(new PositionBinding(placemark.Thoroughfare + ", " + placemark.SubThoroughfare + ", " + placemark.PostalCode + ", " + placemark.Locality + ", " + placemark.CountryName, item, Session.GetHexFromColor(Session.GetColor(ColorStyle.TextColor, false)), item.Timestamp));
				}

				// Clearing first makes the ListView rebind, since ListPosition is a plain List
				// that raises no change events.
				listView.ItemsSource = null;

				listView.ItemsSource = ListPosition;

				// Adds five units of padding below the rows, so three rows at RowHeight 60 give
				// 185.
				listView.HeightRequest = ListPosition.Count == 0 ? 0 : listView.RowHeight * ListPosition.Count + 5;
			}
			catch (Exception ex)
			{
				Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoadPositionPopup", "SetListPosition", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
			}
		}

		async void OnOpenTapped(object sender, EventArgs e)
		{
			try
			{
				// The tap parameter must be a PositionBinding; anything else throws here and is
				// logged.
				PositionObject positionTapped = ((e as TappedEventArgs).Parameter as PositionBinding).Position;

				await Session.LoadPosition(positionTapped);
			}
			catch (Exception ex)
			{
				Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoadPositionPopup", "OnOpenTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
			}
		}

		private async void OnClosePopup(object sender, EventArgs e)
		{
			// Pops every open popup, not just this one.
			await Navigation.PopAllPopupAsync(true);
		}
	}
}
