/*
 * Handles the news page's events and helpers: it picks an icon for an attachment from its file
 * extension, resets the audio controls, downloads an audio clip into memory, and drives the filter
 * panel. The filter handlers share page state with the rest of the partial class: isFilterOpen,
 * typeSelected, customFilter, filter, pageNumber, ListNews and stackNews. Reset, search and
 * refresh copy the pickers and text box into filter, clear stackNews and ListNews, set pageNumber
 * to 1 and call GetListNews. The scroll-more handler only increments pageNumber and calls
 * GetListNews, without clearing anything. Every method except OnBackTapped catches its exceptions
 * and logs them with the current username, using a new UserClient when no user is set.
 */
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Services;
using Plugin.SimpleAudioPlayer;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace EltaNia.Pages
{
    public partial class NewsPage : ContentPage
    {
        /// <summary>
        /// Maps a file name or path to an embedded icon resource by extension, ignoring case and
        /// the leading dot. For example, "Report.DOCX" gives ".DOCX", then "docx", and so the word
        /// icon. A null argument makes Path.GetExtension return null, so ToLower throws and the
        /// catch returns the generic file icon.
        /// </summary>
        private ImageSource GetExtensionImage(string doc)
        {
            try
            {
                // Path.GetExtension keeps the dot and the original case, so both are normalized
                // before matching; a name without an extension yields "" and falls to default.
                switch (Path.GetExtension(doc).ToLower().Trim().Replace(".", ""))
                {
                    case "jpg":
                    case "jpeg":
                    case "gif":
                    case "png":
                    case "tiff":
                    case "bmp":
                    case "svg":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.picture.png");
                    case "doc":
                    case "dot":
                    case "wbk":
                    case "docx":
                    case "docm":
                    case "dotx":
                    case "dotm":
                    case "docb":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.word.png");
                    case "xls":
                    case "xlt":
                    case "xlm":
                    case "xlsx":
                    case "xlsm":
                    case "xltx":
                    case "xltm":
                    case "xlsb":
                    case "xla":
                    case "xlam":
                    case "xll":
                    case "xlw":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.excel.png");
                    case "ppt":
                    case "pot":
                    case "pps":
                    case "pptx":
                    case "pptm":
                    case "potx":
                    case "potm":
                    case "ppam":
                    case "ppsx":
                    case "ppsm":
                    case "sldx":
                    case "sldm":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.point.png");
                    case "accdb":
                    case "accde":
                    case "accdt":
                    case "accdr":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.access.png");
                    case "vsd":
                    case "vss":
                    case "vst":
                    case "vdx":
                    case "vsx":
                    case "vtx":
                    case "vsl":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.visio.png");
                    case "one":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.onenote.png");
                    case "pdf":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.pdf.png");
                    case "exe":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.exe.png");
                    case "zip":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.zip.png");
                    case "rar":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.rar.png");
                    case "txt":
                        return ImageSource.FromResource("EltaNia.Images.Extensions.txt.png");
                    // Any extension not listed above, including the empty one, gets the generic
                    // file icon.
                    default:
                        return ImageSource.FromResource("EltaNia.Images.Extensions.file.png");
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and still produce the generic icon, so callers always
                // receive a usable ImageSource.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(NewsPage), nameof(GetExtensionImage), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return ImageSource.FromResource("EltaNia.Images.Extensions.file.png");
            }
        }
        /// <summary>
        /// Stops the shared player and returns all audio controls to their idle state. Play buttons
        /// are enabled at full opacity, pause buttons are disabled at half opacity, and each slider
        /// goes back to 0. The play and pause lists may be null; a null list is treated as empty.
        /// </summary>
        private void ResetAudio(List<Image> listImagesAudioPlay, List<Image> listImagesAudioPause, List<Slider> listSlider)
        {
            try
            {
                // Clearing isAudioPlaying and sliderPlaying before Stop means no slider is still
                // marked as the one playing once playback ends.
                isAudioPlaying = false;
                sliderPlaying = string.Empty;
                CrossSimpleAudioPlayer.Current.Stop();
                foreach (var item in listImagesAudioPlay ?? new List<Image>())
                {
                    item.IsEnabled = true;
                    item.Opacity = 1;
                }
                foreach (var item in listImagesAudioPause ?? new List<Image>())
                {
                    item.IsEnabled = false;
                    item.Opacity = 0.5;
                }
                foreach (var item in listSlider)
                {
                    item.Value = 0;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(NewsPage), nameof(ResetAudio), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Static, so it can be called without a page instance. It shows the optional spinner and
        /// hides the optional label, downloads the whole file at audio.Url, and stores it in
        /// audio.Stream. If the download fails, the error is logged and audio.Stream is left as it
        /// was. The finally block restores the spinner and label in both cases.
        /// </summary>
        public static async Task GetStreamAudio(AudioStream audio, ActivityIndicator indicator = null, Label label = null)
        {
            try
            {
                // UI changes are posted to the main thread because this method may be awaited from
                // any context.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (indicator != null)
                    {
                        indicator.IsVisible = true; indicator.IsRunning = true;
                    }
                    if (label != null)
                    {
                        label.IsVisible = false;
                    }
                });
                // DownloadData blocks, so it runs on a thread-pool task to keep the UI thread free
                // while the file is fetched.
                await Task.Run(() =>
                {
                    byte[] data = null;
                    using (var client = new WebClient())
                    {
                        data = client.DownloadData(audio.Url);
                    }
                    // The entire payload is held in memory, so the stream is seekable for the
                    // player but costs as much memory as the file size.
                    audio.Stream = new MemoryStream(data);
                });
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(NewsPage), nameof(GetStreamAudio), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Runs on success and on failure, so the spinner never stays visible after an
                // error.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (indicator != null)
                    {
                        indicator.IsVisible = false; indicator.IsRunning = false;
                    }
                    if (label != null)
                    {
                        label.IsVisible = true;
                    }
                });
            }
        }


        /// <summary>
        /// Toggles the filter panel and dims the page behind it to 0.5 opacity while the panel is
        /// open. OnResetTapped and OnSearchTapped call it with null arguments after reloading.
        /// Because it only flips isFilterOpen, it closes the panel only if the panel was open.
        /// </summary>
        private void OnFilterTapped(object sender, System.EventArgs e)
        {
            try
            {
                if (isFilterOpen)
                {
                    isFilterOpen = false;
                    stackFilter.IsVisible = false;
                    stackParentPage.Opacity = 1;
                }
                else
                {
                    isFilterOpen = true;
                    stackFilter.IsVisible = true;
                    stackParentPage.Opacity = 0.5;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(NewsPage), nameof(OnFilterTapped), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Stops playback before leaving so audio does not keep playing after the modal closes, and
        /// reinitializes listObjectSaved when one is set. It has no try/catch, so an exception here
        /// escapes the async void handler.
        /// </summary>
        private async void OnBackTapped(object sender, System.EventArgs e)
        {
            CrossSimpleAudioPlayer.Current.Stop();
            if (listObjectSaved != null)
            {
                listObjectSaved.InitializeList();
            }
            await Navigation.PopModalAsync();
        }
        /// <summary>
        /// Restores the default filter: "All" read state, the last monthRange months up to now, and
        /// empty text. It then reloads from page 1 and toggles the panel.
        /// </summary>
        private void OnResetTapped(object sender, System.EventArgs e)
        {
            try
            {
                customFilter = false;
                // A throwaway Frame with StyleId "All" reuses OnFilterFrameTapped to highlight the
                // "All" option and set typeSelected to None.
                var frame = new Frame();
                frame.StyleId = "All";
                OnFilterFrameTapped(frame, null);

                // For example, with monthRange 3 on 15 June, dateFrom becomes 15 March; both
                // pickers are written into filter right away.
                dateFrom.Date = DateTime.Now.AddMonths(-monthRange);
                filter.DateFrom = dateFrom.Date;
                dateTo.Date = DateTime.Now;
                filter.DateTo = dateTo.Date;
                filter.Type = InfoContentState.None;

                entryFilterText.Text = string.Empty;
                filter.Text = string.Empty;

                // The list must be emptied and pageNumber reset before GetListNews, otherwise the
                // new results would be mixed with the old ones.
                stackNews.Children.Clear();
                ListNews = new List<InfoContent>();
                pageNumber = 1;
                GetListNews();
                OnFilterTapped(null, null);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(NewsPage), nameof(OnResetTapped), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Selects one of the three read-state options by the sender's StyleId. The chosen frame
        /// gets a black border and a bold label, and the other two are cleared. Only typeSelected
        /// changes here; it reaches filter.Type when search or refresh runs. An unrecognized
        /// StyleId changes nothing. A sender that is not a Frame makes the cast null, and the
        /// resulting exception is logged.
        /// </summary>
        private void OnFilterFrameTapped(object sender, System.EventArgs e)
        {
            try
            {
                switch ((sender as Frame).StyleId)
                {
                    case "All":
                        frameReadAll.BorderColor = Xamarin.Forms.Color.Black;
                        frameReadReaded.BorderColor = Xamarin.Forms.Color.Transparent;
                        frameReadNotReaded.BorderColor = Xamarin.Forms.Color.Transparent;
                        ObjectCreater.Instance.AddBoldFontFamily(labelReadAll);
                        labelReadReaded.FontFamily = string.Empty;
                        labelReadNotReaded.FontFamily = string.Empty;
                        typeSelected = InfoContentState.None;
                        break;
                    case "Readed":
                        frameReadAll.BorderColor = Xamarin.Forms.Color.Transparent;
                        frameReadReaded.BorderColor = Xamarin.Forms.Color.Black;
                        frameReadNotReaded.BorderColor = Xamarin.Forms.Color.Transparent;
                        ObjectCreater.Instance.AddBoldFontFamily(labelReadReaded);
                        labelReadAll.FontFamily = string.Empty;
                        labelReadNotReaded.FontFamily = string.Empty;
                        typeSelected = InfoContentState.Readed;
                        break;
                    case "NotReaded":
                        frameReadAll.BorderColor = Xamarin.Forms.Color.Transparent;
                        frameReadReaded.BorderColor = Xamarin.Forms.Color.Transparent;
                        frameReadNotReaded.BorderColor = Xamarin.Forms.Color.Black;
                        ObjectCreater.Instance.AddBoldFontFamily(labelReadNotReaded);
                        labelReadAll.FontFamily = string.Empty;
                        labelReadReaded.FontFamily = string.Empty;
                        typeSelected = InfoContentState.NotReaded;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(NewsPage), nameof(OnFilterFrameTapped), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Applies the panel's current values as a custom filter and reloads from page 1. A range
        /// where dateFrom is later than dateTo shows a toast and leaves the filter and list
        /// untouched; equal dates are accepted.
        /// </summary>
        private void OnSearchTapped(object sender, System.EventArgs e)
        {
            try
            {
                if (dateFrom.Date > dateTo.Date)
                {
                    DependencyService.Get<IGetToast>().GetToast("Intervallo di date non corretto", "", false);
                    return;
                }
                customFilter = true;
                filter.DateFrom = dateFrom.Date;
                filter.DateTo = dateTo.Date;
                // A null entry is treated as empty, and surrounding spaces are dropped so that "
                // abc " searches for "abc".
                filter.Text = (entryFilterText.Text ?? string.Empty).Trim();
                filter.Type = typeSelected;

                stackNews.Children.Clear();
                ListNews = new List<InfoContent>();
                pageNumber = 1;
                GetListNews();
                OnFilterTapped(null, null);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(NewsPage), nameof(OnSearchTapped), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Reloads page 1 with the panel's current values, like search, but without the date-range
        /// check and without toggling the panel.
        /// </summary>
        private void OnRefreshTapped(object sender, System.EventArgs e)
        {
            try
            {
                // Rotation alternates between 0 and 360, so each tap animates one full turn, in
                // the opposite direction from the previous one; RotateTo is not awaited.
                if (imageRefresh.Rotation > 0)
                {
                    imageRefresh.RotateTo(0);
                }
                else
                {
                    imageRefresh.RotateTo(360);
                }
                customFilter = true;
                filter.DateFrom = dateFrom.Date;
                filter.DateTo = dateTo.Date;
                filter.Text = (entryFilterText.Text ?? string.Empty).Trim();
                filter.Type = typeSelected;

                stackNews.Children.Clear();
                ListNews = new List<InfoContent>();
                pageNumber = 1;
                GetListNews();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(NewsPage), nameof(OnRefreshTapped), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Requests the next page with the current filter. Unlike the other reload paths, it keeps
        /// stackNews and ListNews as they are.
        /// </summary>
        private void OnScrollMoreTapped(object sender, System.EventArgs e)
        {
            try
            {
                pageNumber++;
                GetListNews();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(NewsPage), nameof(OnScrollMoreTapped), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
