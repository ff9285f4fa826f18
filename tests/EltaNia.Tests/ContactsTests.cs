/*
 * Drives the contacts page, opened from the Manutenzioni record list as the logged-in user. It
 * checks the listed colleagues, the search filter with its no-result panel, and what a row tap
 * does with and without a phone number.
 */
using CalbeVo;
using EltaNia.Pages;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace EltaNia.Tests
{
    public class ContactsTests : AppTest
    {
        /// <summary>
        /// A null or non-UserClient items source gives an empty list, so the polling in Wait.For
        /// never throws.
        /// </summary>
        private static List<UserClient> Shown(ContactsPage page) => (Ui.Named<ListView>(page, "listView").ItemsSource as IEnumerable<UserClient>)?.ToList() ?? new List<UserClient>();

        [Fact]
        public async Task TheCompanysPublicColleaguesAreFoundAndCalled()
        {
            StartApp();
            await OpenApp("Manutenzioni");
            ListObjectSaved records = await Wait.ForPage<ListObjectSaved>();
            Ui.Tap(Ui.Named<Image>(records, "imageContacts"));
            ContactsPage page = await Wait.ForPage<ContactsPage>();
            // The list fills after the page shows, so the test waits for the three rows.
            await Wait.For(() => Shown(page).Count == 3);
            Assert.Equal(new[] { "Bianchi", "Neri", "Verdi" }, Shown(page).Select(x => x.Surname));

            StackLayout noResult = Ui.Named<StackLayout>(page, "stackNoResult");
            Assert.False(noResult.IsVisible);
            Ui.Named<Entry>(page, "entrySearch").Text = "nessuno";
            Assert.True(noResult.IsVisible);
            Ui.Named<Entry>(page, "entrySearch").Text = "";
            Assert.Equal(3, Shown(page).Count);
            Assert.False(noResult.IsVisible);

            // Lowercase "ann" still finds "Anna", so the search ignores case.
            Ui.Named<Entry>(page, "entrySearch").Text = "ann";
            Assert.Equal("Anna", Shown(page).Single().Name);
            Ui.Named<ListView>(page, "listView").NotifyRowTapped(0, null);
            Assert.Contains("+39 333 7654321", PhoneDialer.Dialed);

            // Upper case plus a trailing space still leaves only Neri. That contact has no number,
            // so a toast appears instead of a dial.
            Ui.Named<Entry>(page, "entrySearch").Text = "NERI ";
            Ui.Named<ListView>(page, "listView").NotifyRowTapped(0, null);
            Assert.True(await Wait.ForToast("Non è presente alcun numero di telefono per il contatto selezionato"));

            Ui.Tap(Ui.Named<Image>(page, "imageBack"));
            Assert.NotNull(await Wait.ForPage<ListObjectSaved>());
        }
    }
}
