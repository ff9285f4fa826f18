/*
 * Shows an address book fetched from a web service, lets the user filter it by name or surname,
 * and opens the phone dialer for a tapped contact. The constructor sets texts and images, then
 * starts the fetch, which fills listContact and binds it to the list view. The search handler
 * always filters listContact, not the list view's current items, so each change of the search text
 * searches the whole fetched list. Exceptions in each handler are sent to the logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalbeVo;
using Newtonsoft.Json;
using EltaNia.Model;
using Xamarin.Essentials;
using EltaNia.Helpers;
using EltaNia.Services;

namespace EltaNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsPage : ContentPage
    {
        #region Private Fields
        /// <summary>
        /// Holds the full result of the last valid fetch. It starts empty, so a search before the
        /// fetch finishes gives an empty result instead of failing.
        /// </summary>
        private List<UserClient> listContact;
        #endregion
        #region Constructors
        public ContactsPage()
        {
            InitializeComponent();

            labelTitle.Text = "Contatti";
            imageBack.Source = ImageSource.FromResource("EltaNia.Images.arrow-left.png");
            imageRefresh.Source = ImageSource.FromResource("EltaNia.Images.refresh.png");
            imageNoResult.Source = ImageSource.FromResource("EltaNia.Images.no-result.png");

            entrySearch.Placeholder = "Cerca...";
            labelNoResult.Text = "Nessun risultato!";
            labelNoResult.TextColor = Session.GetColor(ColorStyle.TextColor);

            listContact = new List<UserClient>();
            // Not awaited, so the constructor returns while the request runs and the loading
            // indicator is shown.
            GetListContacts();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Because this is async void, callers can't await it or see its exceptions. The finally
        /// block restores the list and hides the indicator on every path, including the early
        /// return and a logged failure.
        /// </summary>
        private async void GetListContacts()
        {
            try
            {
                listView.IsVisible = false;
                listView.ItemsSource = null;

                stackIndicator.IsVisible = true;
                indicator.IsRunning = true;

                var result = await ServiceClient.GetData("AuthWS/GetAddresBookUser", Navigation, false);
                if (!string.IsNullOrEmpty(result))
                {
                    var responseWs = JsonConvert.DeserializeObject<WSResponse>(result);
                    if (responseWs.IsValid)
                    {
                        // The contacts arrive as JSON in the first ListData element. An empty
                        // ListData gives null here, and ToString then throws into the catch below,
                        // which logs it.
                        listContact = JsonConvert.DeserializeObject<List<UserClient>>(responseWs.RequestAcceptedInfo.ListData.FirstOrDefault().ToString());

                        listView.ItemsSource = null;
                        listView.ItemsSource = listContact;
                        stackNoResult.IsVisible = listContact.Count == 0;
                        // Sizes the list to its rows plus 10: for example, 5 contacts with a
                        // RowHeight of 60 give 310.
                        listView.HeightRequest = (listContact.Count * listView.RowHeight) + 10;
                    }
                    else
                        DependencyService.Get<IGetToast>().GetToast(responseWs.RequestRefusedInfo.Message, "", false);

                    // Skips the generic error toast below. The finally block still runs.
                    return;
                }
                // Reached only when the service returned a null or empty string.
                DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", "", false);

            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ContactsPage", "GetListContacts", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
            finally
            {
                listView.IsVisible = true;
                stackIndicator.IsVisible = false;
                indicator.IsRunning = false;
            }
        }
        private async void OnBackTapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
        private void OnRefreshTapped(object sender, EventArgs e)
        {
            try
            {
                // GetListContacts logs its own failures. Since it is async void, this catch only
                // sees exceptions raised before its first await.
                GetListContacts();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ContactsPage", "OnRefreshTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }
        private void OnContactTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // If the item is not a UserClient, this gives null, and the next line throws into
                // the outer catch.
                var contact = e.Item as UserClient;

                if (string.IsNullOrWhiteSpace(contact.PhoneNumber))
                {
                    DependencyService.Get<IGetToast>().GetToast("Non è presente alcun numero di telefono per il contatto selezionato", "", false);
                    return;
                }

                try
                {
                    // Argument and unsupported-feature errors become toasts. Any other exception
                    // reaches the outer logger.
                    PhoneDialer.Open(contact.PhoneNumber);
                }
                catch (ArgumentNullException)
                {
                    DependencyService.Get<IGetToast>().GetToast("Numero non valido", "", false);
                }
                catch (FeatureNotSupportedException)
                {
                    DependencyService.Get<IGetToast>().GetToast("Non è disponibile la funzione di chiamata", "", false);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ContactsPage", "OnContactTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }
        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // An empty or whitespace query matches every contact, because Contains with an
                // empty string is true, so clearing the box restores the full list.
                var searchQuery = entrySearch.Text.Trim().ToLower();
                // Null names and surnames count as empty so they don't throw.
                var result = listContact.Where(x => (x.Name ?? string.Empty).ToLower().Contains(searchQuery) || (x.Surname ?? string.Empty).ToLower().Contains(searchQuery)).ToList();

                listView.ItemsSource = null;
                listView.ItemsSource = result;
                stackNoResult.IsVisible = result.Count == 0;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ContactsPage", "OnSearchTextChanged", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }
        #endregion
    }
}
