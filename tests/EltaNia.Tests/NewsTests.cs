/*
 * Checks the news page reached from the Manutenzioni record list. The tests cover reading an item,
 * which lowers the unread badge; media inside items, namely a photo carousel, audio with its
 * slider, and a document link; paging with a more button; and filtering by read state, text and
 * dates. OpenNews starts the app, waits for the badge to show 3 and opens the page. Items waits
 * until the page's stack holds the expected number of item frames. Items are told apart by their
 * title label, and their controls are tapped through gesture recognizers whose CommandParameter
 * has a given type.
 */
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.UIControls;
using FFImageLoading.Forms;
using Plugin.SimpleAudioPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace EltaNia.Tests
{
    public class NewsTests : AppTest
    {
        private static Badge NewsBadge(ListObjectSaved page) => Ui.Named<Badge>(page, "badgeNews");

        /// <summary>
        /// A hidden badge frame reads as empty text, so a badge with nothing unread never yields a
        /// stale number.
        /// </summary>
        private static string BadgeText(Badge badge) => Ui.Named<Frame>(badge, "stackParent").IsVisible ? Ui.Named<Label>(badge, "labelNumber").Text : string.Empty;

        private async Task<NewsPage> OpenNews()
        {
            StartApp();
            await OpenApp("Manutenzioni");
            ListObjectSaved records = await Wait.ForPage<ListObjectSaved>();
            Assert.True(await Wait.For(() => BadgeText(NewsBadge(records)) == "3"));
            Ui.Tap(Ui.Named<Image>(records, "imageNews"));
            return await Wait.ForPage<NewsPage>();
        }

        private static async Task<List<Frame>> Items(NewsPage page, int count)
        {
            StackLayout news = Ui.Field<StackLayout>(page, "stackNews");
            await Wait.For(() => news.Children.Count == count);
            return news.Children.Cast<Frame>().ToList();
        }

        /// <summary>
        /// The title is the first Label with FontSize 20; any earlier label of that size in the
        /// frame would be taken instead.
        /// </summary>
        private static string Title(Frame item) => Ui.Descendants(item).OfType<Label>().First(x => x.FontSize == 20).Text;

        private static T Tappable<T>(Frame item, Func<object, bool> parameter) where T : View
        {
            // Returns the first view of type T carrying a tap gesture whose parameter passes the
            // test, such as x is AudioStream for an audio icon.
            return Ui.Descendants(item).OfType<T>().First(x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => parameter(t.CommandParameter)));
        }

        [Fact]
        public async Task ReadingANewsItemLowersTheBadge()
        {
            NewsPage page = await OpenNews();
            List<Frame> items = await Items(page, 10);
            Assert.Equal("Nuovo manuale caldaie", Title(items[0]));

            Ui.Tap(items[0]);
            // Tapping the item records a read by user 1 of content 1 in the Store and expands it,
            // which shows a Chiudi label.
            Assert.True(await Wait.For(() => BackEnd.Store.NewsReads.Any(x => x.ContentId == 1 && x.UserId == 1)));
            Assert.Contains(Ui.Descendants(items[0]).OfType<Label>(), x => x.Text == "Chiudi");

            Ui.Tap(Ui.Field<Image>(page, "imageBack"));
            ListObjectSaved records = await Wait.ForPage<ListObjectSaved>();
            // Back on the list, the badge drops from 3 to 2.
            Assert.True(await Wait.For(() => BadgeText(NewsBadge(records)) == "2"));
        }

        [Fact]
        public async Task NewsShowTheirImagesAudioAndDocumentsAndPageWithMore()
        {
            NewsPage page = await OpenNews();
            // The first page holds 10 items. The more button loads the rest, 12 in all, and then
            // hides because no further page remains.
            Assert.True(await Wait.For(() => Ui.Field<StackLayout>(page, "stackScrollMore").IsVisible));
            Ui.Tap(Ui.Field<StackLayout>(page, "stackScrollMore"));
            List<Frame> items = await Items(page, 12);
            Assert.False(Ui.Field<StackLayout>(page, "stackScrollMore").IsVisible);

            Carousel carousel = Ui.Descendants(items[2]).OfType<Carousel>().Single();
            Assert.True(await Wait.For(() => (Ui.Named<CachedImage>(carousel, "imagePhoto").Source as UriImageSource)?.Uri.ToString().EndsWith("ingresso.jpg") == true));
            Ui.Tap(Ui.Named<Image>(carousel, "imageArrowRight"));
            Assert.True(await Wait.For(() => (Ui.Named<CachedImage>(carousel, "imagePhoto").Source as UriImageSource)?.Uri.ToString().EndsWith("scaffali.jpg") == true));
            Assert.Equal("Ingresso", carousel.ListPhoto[0].Description);

            // Clearing the recorded calls lets the asserts below see only this test's Play and
            // Stop calls.
            CrossSimpleAudioPlayer.Calls.Clear();
            Ui.Tap(Tappable<Image>(items[1], x => x is AudioStream));
            Assert.True(await Wait.For(() => CrossSimpleAudioPlayer.IsPlaying));
            Assert.Equal(16044, CrossSimpleAudioPlayer.LoadedAudio.Length);
            Slider slider = Ui.Descendants(items[1]).OfType<Slider>().Single();
            Assert.Equal(2, slider.Maximum);
            // The slider must move past 0 while the clip plays.
            Assert.True(await Wait.For(() => slider.Value > 0));
            // The last Image with an AudioStream parameter stops playback.
            Ui.Tap(Ui.Descendants(items[1]).OfType<Image>().Where(x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.CommandParameter is AudioStream)).Last());
            Assert.False(CrossSimpleAudioPlayer.IsPlaying);
            // Played again to its end, the clip resets the page once.
            Ui.Tap(Tappable<Image>(items[1], x => x is AudioStream));
            Assert.True(await Wait.For(() => CrossSimpleAudioPlayer.IsPlaying));
            // Only calls after the latest Play count. Once the clip ends, exactly one Stop must
            // follow, and the 500 ms delay gives a second Stop time to appear.
            int played = CrossSimpleAudioPlayer.Calls.LastIndexOf("Play");
            Assert.True(await Wait.For(() => CrossSimpleAudioPlayer.Calls.Skip(played).Contains("Stop")));
            await Task.Delay(500);
            Assert.Single(CrossSimpleAudioPlayer.Calls.Skip(played), x => x == "Stop");

            // The document link is the StackLayout whose tap parameter is a UriObject; tapping it
            // has Launcher open a URL ending in /manuale.pdf.
            Ui.Tap(Tappable<StackLayout>(items[0], x => x is CalbeVo.UriObject));
            Assert.True(await Wait.For(() => Launcher.Opened.Any(x => x.EndsWith("/manuale.pdf"))));
        }

        [Fact]
        public async Task NewsAreFilteredByReadStateDatesAndText()
        {
            NewsPage page = await OpenNews();
            await Items(page, 10);
            Ui.Tap(Ui.Field<Image>(page, "imageFilter"));
            Button search = Ui.Field<Button>(page, "buttonFilter");

            Ui.Tap(Ui.Field<Frame>(page, "frameReadNotReaded"));
            search.SendClicked();
            // The unread filter leaves these 3 items, in this order.
            Assert.Equal(new[] { "Nuovo manuale caldaie", "Messaggio dal responsabile", "Foto del nuovo magazzino" }, (await Items(page, 3)).Select(Title));

            Ui.Tap(Ui.Field<Image>(page, "imageFilter"));
            // Read-all undoes the read filter, so only the text filter narrows the list, down to
            // one item.
            Ui.Tap(Ui.Field<Frame>(page, "frameReadAll"));
            Ui.Field<Entry>(page, "entryFilterText").Text = "furgoni";
            search.SendClicked();
            Assert.Equal("Nuovi furgoni", Title((await Items(page, 1)).Single()));

            Ui.Tap(Ui.Field<Image>(page, "imageFilter"));
            // A To date 30 days before the From date is rejected with a toast.
            Ui.Field<DatePicker>(page, "dateTo").Date = DateTime.Today.AddDays(-30);
            Ui.Field<DatePicker>(page, "dateFrom").Date = DateTime.Today;
            search.SendClicked();
            Assert.True(await Wait.ForToast("Intervallo di date non corretto"));

            // Reset brings back the unfiltered 10 items.
            Ui.Field<Button>(page, "buttonReset").SendClicked();
            await Items(page, 10);
        }
    }
}
