/*
 * Handles taps and playback for entries in NewsPage's news list through three linked context
 * objects: audio context to section context to item context to page. Taps open and close an
 * entry's text, audio and document panels, and opening an entry reports it as read to the DataWS
 * service. Clips play through the single shared CrossSimpleAudioPlayer. The page fields
 * isAudioPlaying, sliderPlaying and sliderRun decide which slider a repeating timer moves and when
 * that timer stops.
 */
using LabelHtml.Forms.Plugin.Abstractions;
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Services;
using Newtonsoft.Json;
using Plugin.SimpleAudioPlayer;
using CalbeVo;
using System;
using Xamarin.Forms;

namespace EltaNia.Pages
{
    public partial class NewsPage : ContentPage
    {
        /// <summary>
        /// Links one news entry to its page and content, and its PlaybackEnded is the handler
        /// attached to the shared player while that entry's clip plays.
        /// </summary>
        private sealed class NewsItemContext
        {
            public NewsPage page;
            public InfoContent info;

            public void PlaybackEnded(object sender, EventArgs e)
            {
                // The handler is held only while this item's clip plays.
                CrossSimpleAudioPlayer.Current.PlaybackEnded -= PlaybackEnded;
                page.ResetAudio(page.listImagesAudioPlay, page.listImagesAudioPause, page.listSlider);
            }

            /// <summary>
            /// Clearing isAudioPlaying and sliderPlaying makes the running slider timer return
            /// false on its next tick, so the slider stops where it was.
            /// </summary>
            public void AudioPauseTapped(object sender, EventArgs e)
            {
                try
                {
                    page.isAudioPlaying = false;
                    page.sliderPlaying = string.Empty;
                    CrossSimpleAudioPlayer.Current.PlaybackEnded -= PlaybackEnded;
                    CrossSimpleAudioPlayer.Current.Stop();
                    page.ResetAudio(page.listImagesAudioPlay, page.listImagesAudioPause, page.listSlider);
                }
                catch (Exception ex)
                {
                    Logger.INSTANCE.SendLog(new Log(DateTime.Now, "NewsPage", "AddNews audioPauseTapped", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
                }
            }
        }

        /// <summary>
        /// Holds the views and open or closed flags of one entry's card, and each flag mirrors the
        /// visibility of its panel and selects the plus or less arrow image.
        /// </summary>
        private sealed class NewsSectionContext
        {
            public bool isAudioOpen;
            public Image imageArrowAudio;
            public StackLayout stackContentAudio;
            public bool isDocumentOpen;
            public Image imageArrowDoc;
            public StackLayout stackContentDoc;
            public bool isOpen;
            public StackLayout stackMedia;
            public HtmlLabel labelContent;
            public Label labelOpen;
            public BoxView boxNotRead;
            public Label labelTitle;
            public NewsItemContext item;

            public void AudioTapped(object sender, EventArgs e)
            {
                try
                {
                    // Closing the audio panel also resets the page's audio controls, while opening
                    // it only shows the panel.
                    if (isAudioOpen)
                    {
                        imageArrowAudio.Source = ImageSource.FromResource("EltaNia.Images.plus_expand.png");
                        isAudioOpen = false;
                        stackContentAudio.IsVisible = false;
                        item.page.ResetAudio(item.page.listImagesAudioPlay, item.page.listImagesAudioPause, item.page.listSlider);
                    }
                    else
                    {
                        imageArrowAudio.Source = ImageSource.FromResource("EltaNia.Images.less_expand.png");
                        isAudioOpen = true;
                        stackContentAudio.IsVisible = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.INSTANCE.SendLog(new Log(DateTime.Now, "NewsPage", "AddNews audioTapped", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
                }
            }

            /// <summary>
            /// Same toggle as AudioTapped for the document panel, but audio is left untouched.
            /// </summary>
            public void DocumentTapped(object sender, EventArgs e)
            {
                try
                {
                    if (isDocumentOpen)
                    {
                        imageArrowDoc.Source = ImageSource.FromResource("EltaNia.Images.plus_expand.png");
                        isDocumentOpen = false;
                        stackContentDoc.IsVisible = false;
                    }
                    else
                    {
                        imageArrowDoc.Source = ImageSource.FromResource("EltaNia.Images.less_expand.png");
                        isDocumentOpen = true;
                        stackContentDoc.IsVisible = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.INSTANCE.SendLog(new Log(DateTime.Now, "NewsPage", "AddNews docTapped", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
                }
            }

            public async void FrameTapped(object sender, EventArgs e)
            {
                try
                {
                    // This runs on both opening and closing, so every tap on a card passes through
                    // the page's audio reset first.
                    item.page.ResetAudio(item.page.listImagesAudioPlay, item.page.listImagesAudioPause, item.page.listSlider);

                    // Collapsing returns here, so only an expansion sends the read request below.
                    if (isOpen)
                    {
                        stackMedia.IsVisible = false;
                        isOpen = false;
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            labelContent.LineBreakMode = LineBreakMode.TailTruncation;
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            labelContent.MaxLines = 2;
                        }
                        labelOpen.Text = "Apri";
                        return;
                    }

                    stackMedia.IsVisible = true;
                    isOpen = true;
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        labelContent.LineBreakMode = LineBreakMode.WordWrap;
                    }
                    else if (Device.RuntimePlatform == Device.iOS)
                    {
                        // A very large MaxLines lifts the two-line limit set on collapse, and
                        // Android gets the same effect by switching from tail truncation to word
                        // wrap.
                        labelContent.MaxLines = 100000000;
                    }
                    boxNotRead.IsVisible = false;
                    labelOpen.Text = "Chiudi";

                    // The tapped InfoContent comes from the gesture's parameter, and if it is
                    // absent, content.Id throws and the catch below logs it.
                    InfoContent content = (e as TappedEventArgs).Parameter as InfoContent;

                    UpdateReadInfoContentUserRequest request = new UpdateReadInfoContentUserRequest();
                    request.ContentId = content.Id;
                    request.AppGuid = Session.AppWithValues.App.Guid;

                    // The request is sent on each expansion, including for entries already marked
                    // read.
                    string result = await ServiceClient.SendData("DataWS/UpdateReadInfoContentUser", request, item.page.Navigation, false);

                    // A null or empty result shows the generic retry toast; otherwise the
                    // WSResponse decides between marking read and showing the refusal message.
                    if (!string.IsNullOrEmpty(result))
                    {
                        WSResponse response = JsonConvert.DeserializeObject<WSResponse>(result);
                        if (response.IsValid)
                        {
                            item.info.Read = true;
                            content.Read = true;
                            // Clearing the font family first means the title ends up with only
                            // what AddNormalFontFamily applies.
                            labelTitle.FontFamily = string.Empty;
                            ObjectCreater.Instance.AddNormalFontFamily(labelTitle);
                        }
                        else
                        {
                            DependencyService.Get<IGetToast>().GetToast(response.RequestRefusedInfo.Message, "", false);
                        }
                    }
                    else
                    {
                        DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", "", false);
                    }
                }
                catch (Exception ex)
                {
                    Logger.INSTANCE.SendLog(new Log(DateTime.Now, "NewsPage", "AddNews frameTapped", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
                }
            }
        }

        /// <summary>
        /// Holds one clip's play and pause images, loading indicator, duration label and slider,
        /// plus the section that leads back to the page.
        /// </summary>
        private sealed class NewsAudioContext
        {
            public Image imagePlay;
            public Image imagePause;
            public ActivityIndicator indicator;
            public Label labelDuration;
            public Slider slider;
            public NewsSectionContext section;

            public async void AudioPlayTapped(object sender, EventArgs e)
            {
                try
                {
                    NewsPage page = section.item.page;

                    page.ResetAudio(page.listImagesAudioPlay, page.listImagesAudioPause, page.listSlider);

                    // Both buttons are dimmed and disabled while the stream may still be loading,
                    // and only pause is turned back on below.
                    imagePlay.IsEnabled = false;
                    imagePause.IsEnabled = false;
                    imagePlay.Opacity = 0.5;
                    imagePause.Opacity = 0.5;

                    AudioStream audio = (e as TappedEventArgs).Parameter as AudioStream;

                    // The stream is fetched once and kept on the AudioStream, so later plays of
                    // the same clip reuse it.
                    if (audio.Stream == null)
                    {
                        await GetStreamAudio(audio, indicator, labelDuration);
                    }

                    imagePause.IsEnabled = true;
                    imagePause.Opacity = 1;

                    // Rewinding lets a reused stream play again from its start.
                    audio.Stream.Position = 0;
                    // The item's handler is taken off the shared player before it is added, and it
                    // takes itself off at the end or at a pause, so repeated plays never stack it.
                    CrossSimpleAudioPlayer.Current.PlaybackEnded -= section.item.PlaybackEnded;
                    CrossSimpleAudioPlayer.Current.PlaybackEnded += section.item.PlaybackEnded;
                    CrossSimpleAudioPlayer.Current.Load(audio.Stream);

                    // Duration is read from the player only on the first load. For example, 65
                    // seconds shows as 01:05 and sets the slider range to 0–65. The mm specifier
                    // holds minutes within the hour, so 3725 seconds shows as 02:05.
                    if (audio.Duration == 0)
                    {
                        audio.Duration = CrossSimpleAudioPlayer.Current.Duration;
                        labelDuration.Text = TimeSpan.FromSeconds(audio.Duration).ToString("mm\\:ss");
                        slider.Maximum = audio.Duration;
                    }

                    CrossSimpleAudioPlayer.Current.Play();
                    // sliderPlaying names this slider by its StyleId, which SliderTimerTick
                    // compares so that only this clip's slider moves.
                    page.sliderPlaying = slider.StyleId;
                    page.isAudioPlaying = true;

                    // Each play has its own run, so the loop of a play paused just before stops
                    // at its next tick instead of moving the slider too.
                    int run = ++page.sliderRun;
                    // Device.StartTimer repeats while the callback returns true, and a stale run
                    // short-circuits to false before SliderTimerTick is reached.
                    Device.StartTimer(TimeSpan.FromSeconds(page.sliderInterval), () => run == page.sliderRun && SliderTimerTick());
                }
                catch (Exception ex)
                {
                    Logger.INSTANCE.SendLog(new Log(DateTime.Now, "NewsPage", "AddNews audioPlayTapped", "", ex.ToString(), "", (Session.User ?? new UserClient()).Username, Session.DeviceInfo, ""));
                }
            }

            /// <summary>
            /// Runs on each timer tick. It ends the loop when nothing is playing or another slider
            /// has taken over, and otherwise posts the step to the main thread, since the slider is
            /// a view.
            /// </summary>
            public bool SliderTimerTick()
            {
                NewsPage page = section.item.page;

                if (!page.isAudioPlaying || !slider.StyleId.Equals(page.sliderPlaying))
                {
                    return false;
                }

                Device.BeginInvokeOnMainThread(AdvanceSlider);
                return true;
            }

            public void AdvanceSlider()
            {
                NewsPage page = section.item.page;

                // With an interval of 1 and a Maximum of 65, a value of 64 steps to 65. The next
                // call sees 66 > 65 and clears the playing state, so the following tick returns
                // false and ends the timer.
                if (slider.Value + page.sliderInterval <= slider.Maximum)
                {
                    slider.Value += page.sliderInterval;
                    return;
                }

                page.isAudioPlaying = false;
                page.sliderPlaying = string.Empty;
            }
        }
    }
}
