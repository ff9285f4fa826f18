/*
 * Builds one news card for the NewsPage and appends it to stackNews, drawing everything from a
 * single InfoContent. The card has a tappable grey header, a title row with an attachment icon, an
 * HTML body label and a hidden media area. The media area holds an image carousel and collapsible
 * Audio and Documenti panels, each included only when its list is non-empty. Tap handlers do not
 * capture local variables directly; they receive shared NewsItemContext and NewsSectionContext
 * objects, plus one NewsAudioContext per audio row, that hold references to the controls they
 * change. Every audio row's play image, pause image and slider is also appended to page-level
 * lists that outlive this call.
 */
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Services;
using EltaNia.UIControls;
using Plugin.LocalNotifications;
using Rg.Plugins.Popup.Services;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Pages
{
    public partial class NewsPage : ContentPage
    {
        /// <summary>
        /// Called once per news item; each call appends exactly one Frame to stackNews. The whole
        /// body sits in one try, and the card is added as the very last step, so any exception
        /// thrown earlier, such as a failed timestamp conversion, leaves no partial card on screen
        /// and only sends a log entry.
        /// </summary>
        void AddNews(InfoContent info)
        {
            try
            {
                // Outer card: the 10-unit corner radius together with IsClippedToBounds makes the
                // grey header strip follow the rounded corners instead of overflowing them.
                Frame frame = new Frame()
                {
                    IsClippedToBounds = true,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = 0,
                    Padding = 0,
                    CornerRadius = 10,
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#6e6e6e")
                };

                // Vertical column for the whole card, in order: header strip, title row, body and
                // media, then the date row when it is shown. Spacing 0 keeps the header flush
                // against the title row.
                StackLayout stack = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = 0,
                    Padding = 0,
                    Spacing = 0
                };

                StackLayout stackHeader = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.FromHex("#6e6e6e")
                };

                // Header caption; the same tap recognizer that is attached to the whole card is
                // also attached to this strip near the end of the method.
                Label labelOpen = new Label()
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Text = "Apri",
                    TextColor = Color.White,
                    FontSize = 16,
                    Margin = new Thickness(0, 5)
                };
                stackHeader.Children.Add(labelOpen);

                // Unread marker placed in the bottom date row. Its visibility is the inverse of
                // info.Read, and the reference is stored in the section context.
                BoxView boxNotRead = new BoxView()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 10,
                    Color = Color.FromHex("#6e6e6e"),
                    WidthRequest = 100
                };
                boxNotRead.IsVisible = !info.Read;

                // Two columns: the title takes the remaining width (Star), and a fixed 30-unit
                // column is reserved for the attachment icon, which matches the icon's
                // WidthRequest.
                Grid gridHeader = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(10, 0, 10, 0),
                    ColumnSpacing = 10,
                    ColumnDefinitions = new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition(){ Width = GridLength.Star },
                        new ColumnDefinition(){ Width = 30 },
                    }
                };

                Label labelTitle = new Label()
                {
                    Text = info.Title,
                    TextColor = Color.Black,
                    FontSize = 20,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Unread titles get the bold font helper and read titles the normal one;
                // labelTitle is passed into the section context along with the other controls.
                if (!info.Read)
                {
                    ObjectCreater.Instance.AddBoldFontFamily(labelTitle);
                }
                else
                {
                    ObjectCreater.Instance.AddNormalFontFamily(labelTitle);
                }

                // Attachment indicator, created unconditionally but placed into column 1 only when
                // at least one of the three attachment lists has entries.
                Image imageClip = new Image()
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    WidthRequest = 30,
                    HeightRequest = 30,
                    Source = ImageSource.FromResource("EltaNia.Images.clip.png"),
                    Margin = new Thickness(0, 5, 0, 0)
                };

                gridHeader.Children.Add(labelTitle, 0, 0);
                // Same three-list test as the media block further down, so the clip icon appears
                // exactly when a media area is attached to the card.
                if (info.ListUriImages.Count > 0 || info.ListUriAudio.Count > 0 || info.ListUriOther.Count > 0)
                {
                    gridHeader.Children.Add(imageClip, 1, 0);
                }

                stack.Children.Add(stackHeader);
                stack.Children.Add(gridHeader);

                // Holds the body label and, when there are attachments, the media area beneath it;
                // side margins of 10 line it up with the title row.
                StackLayout stackNewsContent = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(10, 10, 10, 0)
                };

                // The body text is passed to an HtmlLabel, so info.Text is handled as HTML markup
                // rather than plain text.
                LabelHtml.Forms.Plugin.Abstractions.HtmlLabel labelContent = new LabelHtml.Forms.Plugin.Abstractions.HtmlLabel()
                {
                    Text = info.Text,
                    TextColor = Color.Black,
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Collapsed preview per platform: Android truncates with an ellipsis at the tail,
                // and iOS caps the label at two lines. Other platforms get neither setting and
                // show the full text.
                if (Device.RuntimePlatform == Device.Android)
                {
                    labelContent.LineBreakMode = LineBreakMode.TailTruncation;
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    labelContent.MaxLines = 2;
                }

                // Media area starts hidden; its reference goes into the section context together
                // with labelContent.
                StackLayout stackMedia = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 10, 0, 10),
                    IsVisible = false
                };

                // Each image Uri is mapped to a PhotoVideo carrying its description and IsOnline
                // flag. The Carousel is always built, even for an empty list, but it is added to
                // the media area only when ListUriImages is non-empty.
                List<PhotoVideo> listImages = new List<PhotoVideo>();
                listImages.AddRange(info.ListUriImages.Select(item => new PhotoVideo(item.Uri, true, item.Description, item.IsOnline, null)));
                Carousel carousel = new Carousel(listImages, null, new List<FileDescription>(), true);

                // Audio panel: a bordered header frame, built below, followed by
                // stackContentAudio, which holds one row per audio entry.
                StackLayout stackAudio = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Padding = new Thickness(0,10),
                    BackgroundColor = Color.Transparent
                };

                Frame frameAudio = new Frame()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = 10,
                    BackgroundColor = Color.White,
                    BorderColor = Color.Black
                };

                StackLayout stackHeaderAudio = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal
                };

                Label labelAudio = new Label()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 20,
                    Text = "Audio",
                    TextColor = Color.Black
                };
                ObjectCreater.Instance.AddBoldFontFamily(labelAudio);

                Image imageArrowAudio = new Image()
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 40,
                    WidthRequest = 40,
                    Source = ImageSource.FromResource("EltaNia.Images.plus_expand.png")
                };

                // Audio rows live here and start hidden; this control and imageArrowAudio are the
                // ones stored in the section context for the audio header tap.
                StackLayout stackContentAudio = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Padding = new Thickness(0, 10),
                    IsVisible = false
                };

                // The taps of this item share its state through these contexts.
                NewsItemContext newsItem = new NewsItemContext { page = this, info = info };
                // The document-panel fields of this object are filled in later, just before the
                // Documenti tap recognizer is attached, so they are already set when that handler
                // can first fire.
                NewsSectionContext section = new NewsSectionContext { imageArrowAudio = imageArrowAudio, stackContentAudio = stackContentAudio, stackMedia = stackMedia, labelContent = labelContent, labelOpen = labelOpen, boxNotRead = boxNotRead, labelTitle = labelTitle, item = newsItem };

                // Each audio Uri is turned into an AudioStream and then gets its own row: play and
                // pause images, a slider, a duration label and a busy indicator. The Select is
                // materialized with ToList before the loop runs.
                foreach (AudioStream item in info.ListUriAudio.Select(item => new AudioStream(item.Uri, null, 0, DateTime.Now, string.Empty, item.IsOnline)).ToList())
                {
                    StackLayout stackAudioPlay = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        Spacing = 0,
                        Padding = 10,
                        Margin = new Thickness(0, 0, 0, 0),
                        Orientation = StackOrientation.Horizontal
                    };

                    // The play image is the one enabled control in a fresh row; the slider and the
                    // pause image start disabled.
                    Image imagePlay = new Image()
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 40,
                        WidthRequest = 40,
                        Source = ImageSource.FromResource("EltaNia.Images.play.png")
                    };

                    // Pause starts disabled and half transparent. Its tap handler is on the shared
                    // newsItem context, not on a per-row context.
                    Image imagePause = new Image()
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 40,
                        WidthRequest = 40,
                        Source = ImageSource.FromResource("EltaNia.Images.pause.png"),
                        IsEnabled = false,
                        Opacity = 0.5
                    };

                    StackLayout stackSlider = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal
                    };

                    // Each slider gets a new Guid as its StyleId, so no two sliders share that
                    // value, including sliders from other cards on the page.
                    Slider slider = new Slider()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        MinimumTrackColor = Color.Black,
                        MaximumTrackColor = Color.Gray,
                        IsEnabled = false,
                        ThumbColor = Color.Black,
                        StyleId = Guid.NewGuid().ToString()
                    };
                    // With a Duration of 0, Maximum keeps the Slider default instead of being set
                    // to zero.
                    if (item.Duration != 0)
                    {
                        slider.Maximum = item.Duration;
                    }

                    // Seconds are formatted as minutes:seconds, so a Duration of 95 shows "01:35".
                    // Hours are not part of the format, so 3725 seconds shows "02:05".
                    Label labelDuration = new Label()
                    {
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Color.Black,
                        Text = TimeSpan.FromSeconds(item.Duration).ToString(@"mm\:ss")
                    };
                    // A zero duration hides the label rather than showing "00:00".
                    if (item.Duration == 0)
                    {
                        labelDuration.IsVisible = false;
                    }

                    // Busy indicator, hidden and stopped at creation, sharing the right end of the
                    // slider row with the duration label.
                    ActivityIndicator indicator = new ActivityIndicator()
                    {
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Color = Color.Black,
                        IsVisible = false,
                        IsRunning = false
                    };

                    stackSlider.Children.Add(slider);
                    stackSlider.Children.Add(labelDuration);
                    stackSlider.Children.Add(indicator);

                    // Each play tap carries its AudioStream as CommandParameter and goes to a
                    // NewsAudioContext built for this row. That context holds the row's own play,
                    // pause, indicator, label and slider, plus the card's section context.
                    var gesturePlay = new TapGestureRecognizer();
                    gesturePlay.CommandParameter = item;
                    gesturePlay.Tapped += new NewsAudioContext { imagePlay = imagePlay, imagePause = imagePause, indicator = indicator, labelDuration = labelDuration, slider = slider, section = section }.AudioPlayTapped;
                    imagePlay.GestureRecognizers.Add(gesturePlay);

                    // Pause taps also carry the row's AudioStream, but they are handled by the
                    // card-wide newsItem context, which holds the page and the InfoContent.
                    var gesturePause = new TapGestureRecognizer();
                    gesturePause.CommandParameter = item;
                    gesturePause.Tapped += newsItem.AudioPauseTapped;
                    imagePause.GestureRecognizers.Add(gesturePause);

                    BoxView boxLineAudio = new BoxView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        HeightRequest = 1,
                        Margin = new Thickness(10, 10, 10, 10),
                        Color = Color.Black
                    };

                    stackAudioPlay.Children.Add(imagePlay);
                    stackAudioPlay.Children.Add(imagePause);
                    stackAudioPlay.Children.Add(stackSlider);

                    stackContentAudio.Children.Add(stackAudioPlay);
                    stackContentAudio.Children.Add(boxLineAudio);

                    // These page-level lists are only appended to here, so they gather the
                    // controls of every audio row from every card added through this method.
                    listImagesAudioPlay.Add(imagePlay);
                    listImagesAudioPause.Add(imagePause);
                    listSlider.Add(slider);
                }

                // Tapping anywhere on the Audio header frame calls section.AudioTapped; the
                // handler works with the arrow and content stack that were stored in the section
                // context.
                var gestureOpenAudio = new TapGestureRecognizer();
                gestureOpenAudio.Tapped += section.AudioTapped;
                frameAudio.GestureRecognizers.Add(gestureOpenAudio);

                stackHeaderAudio.Children.Add(labelAudio);
                stackHeaderAudio.Children.Add(imageArrowAudio);

                frameAudio.Content = stackHeaderAudio;
                stackAudio.Children.Add(frameAudio);
                stackAudio.Children.Add(stackContentAudio);

                // Documenti panel, built the same way as the audio panel: a bordered header frame
                // above a hidden stack that holds one row per entry in ListUriOther.
                StackLayout stackDoc = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Padding = new Thickness(0, 10, 0, 0),
                    BackgroundColor = Color.Transparent
                };

                Frame frameDoc = new Frame()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Padding = 10,
                    BackgroundColor = Color.White,
                    BorderColor = Color.Black
                };

                StackLayout stackHeaderDoc = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal
                };

                Label labelDoc = new Label()
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 20,
                    Text = "Documenti",
                    TextColor = Color.Black
                };
                ObjectCreater.Instance.AddBoldFontFamily(labelDoc);

                Image imageArrowDoc = new Image()
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 40,
                    WidthRequest = 40,
                    Source = ImageSource.FromResource("EltaNia.Images.plus_expand.png")
                };

                StackLayout stackContentDoc = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Padding = new Thickness(0, 10),
                    IsVisible = false
                };

                // Each non-image, non-audio attachment becomes a row showing a type icon and the
                // file name, followed by a divider line.
                foreach (UriObject item in info.ListUriOther)
                {
                    StackLayout stackDocument = new StackLayout()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        Spacing = 0,
                        Padding = new Thickness(10),
                        Margin = new Thickness(0),
                        Orientation = StackOrientation.Horizontal
                    };

                    // The icon is picked by GetExtensionImage from the Uri string.
                    Image imageDocument = new Image()
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        WidthRequest = 40,
                        HeightRequest = 40,
                        Source = GetExtensionImage(item.Uri),
                        Margin = new Thickness(0, 0, 20, 0)
                    };

                    // Path.GetFileName keeps only the text after the last separator, so
                    // "a/b/report.pdf" is shown as "report.pdf".
                    Label labelDocument = new Label()
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        FontSize = 20,
                        TextColor = Color.Black,
                        Text = Path.GetFileName(item.Uri)
                    };

                    stackDocument.Children.Add(imageDocument);
                    stackDocument.Children.Add(labelDocument);

                    BoxView boxLine = new BoxView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        HeightRequest = 1,
                        Margin = new Thickness(10, 10, 10, 10),
                        Color = Color.Black
                    };

                    // The tap reads the UriObject back from the event's Parameter instead of
                    // capturing the loop variable, and opens it through Xamarin.Essentials
                    // Launcher.
                    var gestureOpenWeb = new TapGestureRecognizer();
                    gestureOpenWeb.CommandParameter = item;
                    gestureOpenWeb.Tapped += (s, o) =>
                    {
                        try
                        {
                            // new Uri throws for a string that is not an absolute URI; that
                            // exception is caught below, so one bad entry only produces a log and
                            // does not affect the rest of the card.
                            Launcher.OpenAsync(new Uri(((UriObject)((TappedEventArgs)o).Parameter).Uri));
                        }
                        catch (Exception ex)
                        {
                            // Falling back to a new UserClient lets the log entry be built even
                            // when Session.User is null.
                            Logger.INSTANCE.SendLog(new Log(DateTime.Now, "NewsPage", "AddNews openDocTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                        }
                    };
                    stackDocument.GestureRecognizers.Add(gestureOpenWeb);

                    stackContentDoc.Children.Add(stackDocument);
                    stackContentDoc.Children.Add(boxLine);
                }

                // The document controls are stored in the section context before the recognizer is
                // attached, so DocumentTapped can already find them on the first tap.
                var gestureOpenDoc = new TapGestureRecognizer();
                section.imageArrowDoc = imageArrowDoc;
                section.stackContentDoc = stackContentDoc;
                gestureOpenDoc.Tapped += section.DocumentTapped;
                frameDoc.GestureRecognizers.Add(gestureOpenDoc);

                stackHeaderDoc.Children.Add(labelDoc);
                stackHeaderDoc.Children.Add(imageArrowDoc);

                frameDoc.Content = stackHeaderDoc;

                stackDoc.Children.Add(frameDoc);
                stackDoc.Children.Add(stackContentDoc);

                // The body label always goes in; the media area is added only when there is
                // something to put in it.
                stackNewsContent.Children.Add(labelContent);
                stackAudio.GestureRecognizers.Add(new TapGestureRecognizer());
                stackDoc.GestureRecognizers.Add(new TapGestureRecognizer());

                // Each part of the media area is added only for a non-empty list, in a fixed
                // order: carousel, then audio, then documents.
                if (info.ListUriImages.Count > 0)
                {
                    stackMedia.Children.Add(carousel);
                }
                if (info.ListUriAudio.Count > 0)
                {
                    stackMedia.Children.Add(stackAudio);
                }
                if (info.ListUriOther.Count > 0)
                {
                    stackMedia.Children.Add(stackDoc);
                }

                // Without attachments, stackMedia is never put into the layout, although the
                // section context still holds a reference to it.
                if (info.ListUriImages.Count > 0 || info.ListUriAudio.Count > 0 || info.ListUriOther.Count > 0)
                {
                    stackNewsContent.Children.Add(stackMedia);
                }

                stack.Children.Add(stackNewsContent);

                // Bottom row holding the unread marker on the left and the date on the right.
                var stackGoTo = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 10, 10, 0),
                    Orientation = StackOrientation.Horizontal
                };

                // Without a timestamp the card shows today's date. A timestamp that cannot be
                // converted throws here, and the outer catch then drops the whole card.
                DateTime date = DateTime.Now;
                if (info.Timestamp != null)
                {
                    date = Convert.ToDateTime(info.Timestamp);
                }

                Label labelDate = new Label()
                {
                    Text = date.ToString("dd/MM/yyyy"),
                    TextColor = Color.Black,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                stackGoTo.Children.Add(boxNotRead);
                // Ticks are 0 only for DateTime.MinValue, so a converted value equal to MinValue
                // takes the else branch; a missing timestamp never does, because DateTime.Now is
                // used instead.
                if (date.Ticks > 0)
                {
                    stackGoTo.Children.Add(labelDate);
                    stack.Children.Add(stackGoTo);
                }
                else
                {
                    // Without a valid date, the bottom row is kept only for unread items, so the
                    // unread marker stays visible and a read item gets no empty row.
                    if (!info.Read)
                    {
                        stack.Children.Add(stackGoTo);
                    }
                }

                frame.Content = stack;

                // One recognizer instance, carrying the InfoContent, is attached to both the card
                // frame and the header strip, so a tap on either one calls section.FrameTapped.
                var gestureClickNews = new TapGestureRecognizer();
                gestureClickNews.CommandParameter = info;
                gestureClickNews.Tapped += section.FrameTapped;
                frame.GestureRecognizers.Add(gestureClickNews);
                stackHeader.GestureRecognizers.Add(gestureClickNews);

                // Appending to stackNews is the final step, which is what makes building the card
                // all-or-nothing.
                stackNews.Children.Add(frame);
            }
            catch (Exception ex)
            {
                // Any failure during construction ends up here and is sent to the logger, so the
                // page keeps loading the remaining news items.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "NewsPage", "AddNews", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
