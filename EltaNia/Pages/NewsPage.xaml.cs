/*
 * Shows a paged list of news items from a web service, filtered by a date range, a search text and
 * a read state. The constructor sets the texts and images and resets the filter to the last month
 * and all states. It then calls GetListNews, which sends the filter and current page and renders
 * each returned item through AddNews. GetListNews also appends the items to ListNews. After every
 * fetch, CheckScrollMoreVisibility compares the server's total count with the current page to show
 * or hide the scroll-more prompt.
 */
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Services;
using Newtonsoft.Json;
using Plugin.AudioRecorder;
using Plugin.SimpleAudioPlayer;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace EltaNia.Pages
{
    public partial class NewsPage : ContentPage
    {
        /// <summary>
        /// Grows across fetches, because GetListNews appends each response to it instead of
        /// replacing it.
        /// </summary>
        List<InfoContent> ListNews { get; set; }
        /// <summary>
        /// Total item count reported by the server as CountAllSave, not the number loaded so far;
        /// CheckScrollMoreVisibility derives the page count from it.
        /// </summary>
        public int NewsCounter { get; set; }

        private AudioPlayer player;
        private bool isAudioPlaying = false;
        private bool isFilterOpen = false;
        private bool customFilter;
        private List<Image> listImagesAudioPlay;
        private List<Image> listImagesAudioPause;
        private List<Slider> listSlider;

        private double sliderInterval = 0.5;
        private string sliderPlaying = string.Empty;
        private int sliderRun;
        /// <summary>
        /// Page size and one-based page number are sent unchanged in every request.
        /// </summary>
        private readonly int pageSize = 10;
        private int pageNumber = 1;

        private NewsFilter filter;
        /// <summary>
        /// Months subtracted for the default start date: opened on 15 May with a value of 1, the
        /// range starts on 15 April.
        /// </summary>
        private int monthRange = 1;
        private InfoContentState typeSelected;
        private ListObjectSaved listObjectSaved;

        public NewsPage(ListObjectSaved listObjectSaved = null)
        {
            InitializeComponent();
            // May be null, since the parameter is optional.
            this.listObjectSaved = listObjectSaved;

            listImagesAudioPlay = new List<Image>();
            listImagesAudioPause = new List<Image>();
            listSlider = new List<Slider>();
            filter = new NewsFilter();
            ListNews = new List<InfoContent>();

            labelTitle.Text = Session.AppWithValues.App.NewsLabel;
            imageBack.Source = ImageSource.FromResource("EltaNia.Images.arrow-left.png");
            imageRefresh.Source = ImageSource.FromResource("EltaNia.Images.refresh.png");
            imageFilter.Source = ImageSource.FromResource("EltaNia.Images.filter.png");
            imageNoResult.Source = ImageSource.FromResource("EltaNia.Images.no-result.png");
            imageScrollMore.Source = ImageSource.FromResource("EltaNia.Images.scroll_more.png");

            labelNoResult.Text = "Nessun risultato!";
            labelInfoFilter.Text = "Ricorda di impostare i filtri per cercare altre notizie";
            labelReadAll.Text = "Tutti";
            labelReadReaded.Text = "Letto";
            labelReadNotReaded.Text = "Da leggere";
            entryFilterText.Placeholder = "Testo di ricerca...";
            buttonFilter.Text = "Cerca";
            buttonReset.Text = "Reset";

            // Calls the tap handler directly with a throwaway Frame whose StyleId is All and null
            // event args, so the handler has to cope with null args.
            customFilter = false;
            OnFilterFrameTapped(new Frame { StyleId = "All" }, null);
            // The Date property drops the time of day, so the range starts and ends at midnight.
            dateFrom.Date = DateTime.Now.AddMonths(-monthRange).Date;
            filter.DateFrom = dateFrom.Date;
            dateTo.Date = DateTime.Now.Date;
            filter.DateTo = dateTo.Date;
            filter.Type = InfoContentState.All;
            typeSelected = InfoContentState.All;
            entryFilterText.Text = string.Empty;
            filter.Text = string.Empty;

            player = new AudioPlayer();
            // Pins the filter panel at x 0 and y 40 inside its parent layout.
            RelativeLayout.SetXConstraint(stackFilter, Constraint.RelativeToParent(parent => 0));
            RelativeLayout.SetYConstraint(stackFilter, Constraint.RelativeToParent(parent => 40));
            // GetListNews is async void, so the constructor returns before the data arrives, while
            // the spinner is showing.
            GetListNews();
        }

        private async void GetListNews()
        {
            try
            {
                // Hides all result panels and shows the spinner for the duration of the request.
                stackNews.IsVisible = false;
                stackScrollMore.IsVisible = false;
                stackNoResult.IsVisible = false;
                stackIndicator.IsVisible = true;
                indicator.IsRunning = true;
                // SpecifyKind marks the local dates as UTC without shifting the clock value, so
                // the server receives the same calendar dates.
                GetInfoContentRequest request = new GetInfoContentRequest()
                {
                    AppGuid = Session.AppWithValues.App.Guid,
                    AppId = Session.AppWithValues.App.Id,
                    PageNumber = pageNumber,
                    PageSize = pageSize,
                    DateFrom = DateTime.SpecifyKind(filter.DateFrom, DateTimeKind.Utc),
                    DateTo = DateTime.SpecifyKind(filter.DateTo, DateTimeKind.Utc),
                    SearchText = filter.Text,
                    State = filter.Type
                };

                string stringResponse = await ServiceClient.SendData("DataWS/GetInfoContent", request, Navigation, false);
                // A null or empty response counts as a failure and shows a generic toast.
                if (!string.IsNullOrEmpty(stringResponse))
                {
                    WSResponse wsResponse = JsonConvert.DeserializeObject<WSResponse>(stringResponse);

                    if (wsResponse.IsValid)
                    {
                        // The payload is the first ListData element, turned back into text and
                        // parsed again. If ListData is empty, FirstOrDefault yields null, ToString
                        // throws, and the catch block logs the exception.
                        InfoContentPlusCount response = JsonConvert.DeserializeObject<InfoContentPlusCount>(wsResponse.RequestAcceptedInfo.ListData.FirstOrDefault().ToString());
                        NewsCounter = response.CountAllSave;
                        foreach (InfoContent info in response.ListInfoContent)
                        {
                            AddNews(info);
                        }
                        ListNews.AddRange(response.ListInfoContent);
                        // Checks the cumulative list, so an empty later page does not show the
                        // no-result panel when earlier items are loaded.
                        if (ListNews.Count == 0)
                        {
                            stackNews.IsVisible = false;
                            stackNoResult.IsVisible = true;
                        }
                        else
                        {
                            stackNews.IsVisible = true;
                            stackNoResult.IsVisible = false;
                        }
                    }
                    else
                    {
                        DependencyService.Get<IGetToast>().GetToast(wsResponse.RequestRefusedInfo.Message);
                    }
                }
                else
                {
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. A null Session.User is replaced with a new
                // UserClient to get a username.
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "NewsPage", "GetListNews", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Runs after success, refusal or exception: it hides the spinner, recomputes the
                // scroll-more prompt and forces layout passes so newly added items are measured.
                stackNews.IsVisible = true;
                stackIndicator.IsVisible = false;
                indicator.IsRunning = false;
                CheckScrollMoreVisibility();
                UpdateChildrenLayout();
                ForceLayout();
                stackNews.ForceLayout();
            }
        }

        private void CheckScrollMoreVisibility()
        {
            try
            {
                // Ceiling division. For example, 25 items gives 2 full pages plus 1 for the
                // remainder, so 3 pages, and the prompt shows while pageNumber is 1 or 2. For 20
                // items, there are exactly 2 pages. For 0 items, there are 0 pages and the prompt
                // stays hidden.
                int pages = (NewsCounter / pageSize);
                if ((NewsCounter % pageSize) > 0)
                {
                    pages++;
                }
                if (pages > pageNumber)
                {
                    stackScrollMore.IsVisible = true;
                }
                else
                {
                    stackScrollMore.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "NewsPage", "CheckScrollMoreVisibility", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
