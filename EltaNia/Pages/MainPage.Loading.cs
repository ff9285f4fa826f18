/*
 * Fills the main page from the current record and from the page definitions held by Session.
 * LoadVideo and LoadAudio copy the record's video and audio entries into the video slider and
 * audio view, updating the count badges. Entries not yet online are queued to be sent. ViewLayout
 * clears testLayout and rebuilds it for one page: sections the user's role may see, cloneable
 * sections with their lists and popups, component rows created through Session.CreateComponent,
 * separators and page navigation. ListComponents and ListRegexChecker are rebuilt on each
 * ViewLayout call and handed to every component and popup. IsEditing and IsComponentsEnabled
 * decide whether the page is read-only. Failures are sent to Logger rather than thrown.
 */
using EltaNia.CustomRenderer;
using EltaNia.Model;
using EltaNia.Popup;
using EltaNia.Services;
using EltaNia.UIControls;
using Plugin.AudioRecorder;
using Rg.Plugins.Popup.Services;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Pages
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Being async void, this method cannot pass an exception to its caller, so everything runs
        /// inside the try and failures only reach the log. Each video is awaited one at a time, so
        /// items appear in the slider in the record's order.
        /// </summary>
        private async void LoadVideo()
        {
            try
            {
                // Clearing first makes a repeated load rebuild the slider instead of appending to
                // what an earlier call left.
                VideoSlider.ClearList();
                // When the record has no video update list an empty one is used, so the slider
                // never holds null here.
                VideoSlider.ListVideoToUpdate = currentObject.ListVideoToUpdate ?? new List<FileDescription>();
                // The badge shows the number of videos, for example "3", and is hidden with empty
                // text when the record has none.
                if (currentObject.ListVideo.Count > 0)
                {
                    badgeVideo.SetText(currentObject.ListVideo.Count.ToString());
                    badgeVideo.ShowComponent();
                }
                else
                {
                    badgeVideo.SetText(string.Empty);
                    badgeVideo.HideComponent();
                }
                foreach (UriObject video in currentObject.ListVideo)
                {
                    // A Uri that is not a local file path, such as an http address, counts as
                    // remote. A string that does not parse as an absolute Uri throws here; the
                    // catch then ends the loop, and videos already added stay in the slider.
                    var isRemote = !new System.Uri(video.Uri).IsFile;
                    PhotoVideo videoToAdd = new PhotoVideo(video.Uri, isRemote, video.Description, video.IsOnline, null);
                    VideoSlider.ListVideo.Add(videoToAdd);
                    // The indicator is turned on for each video before its stream is fetched and
                    // turned off once that video is handled. It therefore covers the await below.
                    VideoSlider.IndicatorBehavior(true);
                    // The item is already in the slider before its stream arrives, and the stream
                    // is set on it afterwards.
                    Stream stream = await Session.GetStream(video.Uri);
                    // A video already on the server keeps its stream for playing only: as for
                    // photos and audio, only those not yet online are queued to be sent.
                    videoToAdd.Stream = stream;
                    if (!video.IsOnline)
                    {
                        VideoSlider.ListVideoToAdd.Add(new PhotoVideoToSend(stream, video.Uri,video.Description));
                    }
                    VideoSlider.IndicatorBehavior(false);
                }
                // UpdateVideo runs once, after all items and queued uploads are in place, so the
                // slider is refreshed a single time.
                VideoSlider.UpdateVideo(null);
                // When the record cannot be modified, the slider's buttons are hidden after it is
                // filled.
                if (!currentObject.CanModify)
                {
                    VideoSlider.HideButtons();
                }
            }
            catch (Exception ex)
            {
                // The fallback to a new UserClient lets a log be sent even when no user is signed
                // in.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(MainPage), nameof(LoadVideo), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Works like LoadVideo but synchronously and without fetching streams. Audio entries keep
        /// their UriObject form, and the ones not yet online also go into ListPathToAdd.
        /// </summary>
        private void LoadAudio() 
        {
            try
            {
                // Clearing first keeps a repeated load from duplicating entries.
                audioView.ClearList();
                foreach (UriObject audio in currentObject.ListAudio)
                {
                    var isLocal = new System.Uri(audio.Uri).IsFile;
                    audioView.ListPath.Add(audio);
                    if (!audio.IsOnline)
                    {
                        audioView.ListPathToAdd.Add(audio);
                    }
                }
                // The grid is rebuilt only after ListPath and ListPathToAdd are complete, and
                // buttons are hidden only after that rebuild.
                audioView.RefreshGridAudio();
                if (!currentObject.CanModify)
                {
                    audioView.HideButtons();
                }
                // Same badge rule as for video: the count is shown, or the badge is hidden with
                // empty text when there is no audio.
                if (currentObject.ListAudio.Count > 0)
                {
                    badgeAudio.SetText(currentObject.ListAudio.Count.ToString());
                    badgeAudio.ShowComponent();
                }
                else
                {
                    badgeAudio.SetText(string.Empty);
                    badgeAudio.HideComponent();
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(MainPage), nameof(LoadAudio), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Renders one page of the form into testLayout. It also records the page's position in
        /// indexPages for the navigation arrows and the "n / total" label. The component and regex
        /// lists are replaced with new ones, so only this page's components are checked and
        /// refreshed afterwards. CheckCondition runs in finally, so conditions are evaluated even
        /// when building fails partway.
        /// </summary>
        private void ViewLayout(SectionUIList sectionUI)
        {
            try
            {
                // Everything from the page shown before is removed; each call starts from an empty
                // layout.
                testLayout.Children.Clear();
                // IndexOf gives -1 when sectionUI is not in Session.Pages.Objects. The label would
                // then read "0 / total".
                indexPages = Session.Pages.Objects.IndexOf(sectionUI);
                // These are new lists, not cleared ones. Popups and handlers built for the page
                // shown before keep their own lists.
                ListRegexChecker = new List<RegexChecker>();
                ListComponents = new List<ComponentObject>();
                foreach (SectionUIDefinition section in sectionUI.Objects)
                {
                    // An empty role list means the section is visible to everyone. Otherwise the
                    // signed-in user's RoleId must be in the list, or the section is skipped.
                    if (section.ListRolesVisibility.Count > 0 && !section.ListRolesVisibility.Contains(Session.User.RoleId))
                    {
                        continue;
                    }
                    // A cloneable section shows a header with an add icon, followed by a list of
                    // its clones. Each clone opens in AddCloneSectionPopup, and each row can be
                    // deleted from the list.
                    if (section.CanCloneSection)
                    {
                        // Captured by the add handler below and passed to the popup before being
                        // incremented. The first clone added during this rendering gets 0, the
                        // next 1, and so on. The counter starts again at 0 each time ViewLayout
                        // runs.
                        long counter = 0;
                        // The add icon is visible when the page is not read-only, which is the
                        // opposite of the IsEditing && !IsComponentsEnabled flag given to the
                        // popups.
                        ImageFaded imageCloneSection = new ImageFaded
                        {
                            WidthRequest = 30,
                            HeightRequest = 30,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Source = ImageSource.FromResource($"{this.GetType().Assembly.GetName().Name}.Images.add.png"),
                            IsVisible = !IsEditing || IsComponentsEnabled
                        };
                        ListView listCloneSection = null;
                        // Declared null first so the row template's handlers can capture
                        // listCloneSection and refresh it after a delete.
                        listCloneSection = new ListView
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            SelectionMode = ListViewSelectionMode.None,
                            SeparatorColor = Color.Black,
                            RowHeight = 40,
                            ItemTemplate = new DataTemplate(() =>
                            {
                                StackLayout dataTemplateStackLayout = new StackLayout
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    Spacing = 0,
                                    Padding = new Thickness(10, 0),
                                    Orientation = StackOrientation.Horizontal,
                                };

                                Label contentLabel = new Label
                                {
                                    FontSize = 20,
                                    TextColor = Color.Black,
                                    HorizontalOptions = LayoutOptions.StartAndExpand,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                };
                                // Each row's binding context is an item of
                                // section.ListClonedSection, and its Description fills the label.
                                contentLabel.SetBinding(Label.TextProperty, "Description");
                                dataTemplateStackLayout.Children.Add(contentLabel);
                                Image deleteSectionImage = new Image
                                {
                                    HorizontalOptions = LayoutOptions.End,
                                    VerticalOptions = LayoutOptions.CenterAndExpand,
                                    WidthRequest = 30,
                                    HeightRequest = 30,
                                    Source = ImageSource.FromResource($"{this.GetType().Assembly.GetName().Name}.Images.error_red.png"),
                                    Margin = new Thickness(20, 0, 0, 0),
                                    IsVisible = !IsEditing || IsComponentsEnabled
                                };
                                TapGestureRecognizer deleteTapped = new TapGestureRecognizer();
                                // The delete tap takes the row's Item, a SectionUIDefinition, as
                                // its parameter. The open tap below takes the whole row object.
                                deleteTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
                                // A clone is removed only when the list holds one whose Item
                                // equals the tapped one. Taps on anything else change nothing.
                                deleteTapped.Tapped += (object sender, EventArgs e) =>
                                {
                                    try
                                    {
                                        SectionUIDefinition item = (e as TappedEventArgs).Parameter as SectionUIDefinition;
                                        if (section.ListClonedSection.Any(x => x.Item.Equals(item)))
                                        {
                                            section.ListClonedSection.Remove(section.ListClonedSection.Where(x => x.Item.Equals(item)).FirstOrDefault() ?? new CloneSection());
                                            // Setting ItemsSource to null before assigning the
                                            // same list again forces the ListView to rebind.
                                            // Assigning the identical reference alone would not
                                            // change the property value.
                                            listCloneSection.ItemsSource = null;
                                            listCloneSection.ItemsSource = section.ListClonedSection;
                                            // Height follows the number of rows: 40 per row plus
                                            // 10, so 3 clones give 130 and an empty list gives 10.
                                            listCloneSection.HeightRequest = listCloneSection.RowHeight * section.ListClonedSection.Count + 10;
                                            // Removing the last clone fades the add icon, the same
                                            // state an empty list gets when the page is rendered
                                            // outside editing.
                                            if (section.ListClonedSection.Count == 0)
                                            {
                                                imageCloneSection.StartFade();
                                            }
                                            // Every component on the page re-evaluates its
                                            // conditions for the removed section's name, so rules
                                            // depending on that clone update immediately.
                                            foreach (ComponentObject c in ListComponents ?? new List<ComponentObject>())
                                            {
                                                c.RefreshConditions(item.Name);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(MainPage), $"{nameof(ViewLayout)}(SectionUIList sectionUI) {nameof(deleteTapped)}.Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                                    }
                                };
                                deleteSectionImage.GestureRecognizers.Add(deleteTapped);
                                // Delete icons are kept in ListPlus1N together with the add icons,
                                // with the same visibility rule.
                                ListPlus1N.Add(deleteSectionImage);
                                dataTemplateStackLayout.Children.Add(deleteSectionImage);
                                TapGestureRecognizer openCloneSectionTapped = new TapGestureRecognizer();
                                // The binding path "." passes the row object itself, a
                                // CloneSection, to the open handler.
                                openCloneSectionTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                                openCloneSectionTapped.Tapped += async (object sender, EventArgs e) =>
                                {
                                    try
                                    {
                                        CloneSection item = (e as TappedEventArgs).Parameter as CloneSection;
                                        // An existing clone opens in a popup that gets the shared
                                        // clone list, the ListView to refresh and this page's
                                        // components. The popup is read-only when IsEditing &&
                                        // !IsComponentsEnabled.
                                        await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, new AddCloneSectionPopup(item, section.ListClonedSection, listCloneSection, IsEditing && !IsComponentsEnabled, this, ListComponents));
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(MainPage), $"{nameof(ViewLayout)}(SectionUIList sectionUI) {nameof(openCloneSectionTapped)}.Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                                    }
                                };
                                dataTemplateStackLayout.GestureRecognizers.Add(openCloneSectionTapped);
                                return new ViewCell { View = dataTemplateStackLayout };
                            }),
                            ItemsSource = section.ListClonedSection
                        };
                        // Initial height uses the same rule as after a delete: 40 per clone plus
                        // 10.
                        listCloneSection.HeightRequest = listCloneSection.RowHeight * section.ListClonedSection.Count + 10;
                        Grid sectionGrid = new Grid
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            BackgroundColor = Color.White,
                            Margin = new Thickness(0, 15),
                            ColumnSpacing = 10,
                            ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = 40 } }
                        };
                        Label contentSectionLabel = new Label
                        {
                            FontSize = 20,
                            TextColor = Color.Black,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            Text = section.Name
                        };
                        AddFontFamily(contentSectionLabel);
                        TapGestureRecognizer cloneSectionTapped = new TapGestureRecognizer();
                        // The parameter is a SectionUIDefinition built from the section once, when
                        // the layout is created.
                        cloneSectionTapped.CommandParameter = new SectionUIDefinition(section);
                        cloneSectionTapped.Tapped += async (object sender, EventArgs e) =>
                        {
                            try
                            {
                                // A new SectionUIDefinition is built from the parameter on every
                                // tap, so each popup gets its own instance and not the one shared
                                // by all taps.
                                SectionUIDefinition item = new SectionUIDefinition((e as TappedEventArgs).Parameter as SectionUIDefinition);
                                await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, new AddCloneSectionPopup(item, section.ListClonedSection, listCloneSection, counter, this, ListComponents,imageCloneSection));
                                // The counter goes up only after PushPopupAsync completes. If
                                // pushing throws, the same number is passed again on the next tap.
                                counter++;
                            }
                            catch (Exception ex)
                            {
                                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(MainPage), $"{nameof(ViewLayout)}(SectionUIList sectionUI) {nameof(cloneSectionTapped)}.Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                            }
                        };
                        imageCloneSection.GestureRecognizers.Add(cloneSectionTapped);
                        ListPlus1N.Add(imageCloneSection);
                        sectionGrid.Children.Add(contentSectionLabel, 0, 0);
                        sectionGrid.Children.Add(imageCloneSection, 1, 0);
                        testLayout.Children.Add(sectionGrid);
                        // An empty clone list shows a bordered placeholder while editing;
                        // otherwise the add icon is faded.
                        if (section.ListClonedSection.Count == 0)
                        {
                            if (IsEditing)
                            {
                                // The black outer stack with a padding of 1 around a white inner
                                // stack draws a thin black border around the placeholder text. The
                                // box is also kept in ListNoElement1N.
                                StackLayout noItemClonedStack = new StackLayout
                                {
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    BackgroundColor = Color.Black,
                                    Padding = 1,
                                    Children = { 
                                        new StackLayout 
                                        {
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            VerticalOptions = LayoutOptions.FillAndExpand,
                                            BackgroundColor = Color.White,
                                            Padding = new Thickness(10,5),
                                            Children = {
                                                new Label 
                                                {
                                                    TextColor = Color.Black,
                                                    BackgroundColor = Color.White,
                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                                    Text = "Nessun dato presente"
                                                }
                                            }
                                        }
                                    }
                                };
                                ListNoElement1N.Add(noItemClonedStack);
                                testLayout.Children.Add(noItemClonedStack);
                            }
                            else
                            {
                                imageCloneSection.StartFade();
                            }
                        }
                        // The clone list comes after the header and, when present, the
                        // placeholder, so rows appear under the section's title.
                        testLayout.Children.Add(listCloneSection);
                    }
                    else
                    {
                        // A regular section's rows go either into mainStack, through an
                        // ExpandableGrid captioned with the section name, or straight into a plain
                        // white stack.
                        StackLayout mainStack = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Spacing = 0,
                            StyleId = section.Name,
                            Margin = 0
                        };
                        StackLayout stackVerticalSection = new StackLayout
                        {
                            Padding = 0,
                            BackgroundColor = Color.White
                        };
                        // A separate title label is shown only if the title is not hidden and the
                        // section is not rendered as expandable.
                        if (!section.HideTitle)
                        {
                            // Being the only section on the page overrides WithExpandable, so a
                            // lone section is always shown flat with its title label.
                            if (!section.WithExpandable || sectionUI.Objects.Count == 1)
                            {
                                Label labelSection = new Label
                                {
                                    StyleId = section.Name,
                                    Text = section.Name,
                                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                    TextColor = Color.Black,
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    Margin = new Thickness(0, 0, 0, 20)
                                };
                                AddFontFamily(labelSection);
                                testLayout.Children.Add(labelSection);
                            }
                        }
                        Grid Rowgrid = new Grid();
                        ExpandableGrid expandable = new ExpandableGrid(section);
                        CustomStacklayout content = new CustomStacklayout
                        {
                            BackgroundColor = Color.White,
                            Padding = new Thickness(5),
                            GradientOrientation = GradientOrientation.Horizontal,
                            Margin = new Thickness(0)
                        };
                        expandable.Caption = section.Name;
                        Rowgrid.StyleId = "Row";
                        // Each row gets its own Grid, with one column per non-empty column of the
                        // row definition.
                        foreach (RowUI row in section.Objects)
                        {
                            Rowgrid = new Grid();
                            // iOS rows get a 5-unit top margin to add space between rows; other
                            // platforms get none.
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                Rowgrid.Margin = new Thickness(0, 5, 0, 0);
                            }
                            Rowgrid.BackgroundColor = Color.White;
                            // A column is added only when it has its own objects or referenced
                            // components, so a row with columns 1 and 3 filled gets two column
                            // definitions.
                            if (row.Column1.ListReferencedComponent.Count > 0 || row.Column1.Objects.Count > 0)
                            {
                                // A whole number becomes an absolute width, so "120" gives 120.
                                // "auto" in any letter case gives an Auto column. Null, empty or
                                // anything else gives a star column sharing the remaining width.
                                Rowgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = int.TryParse(row.Column1.WidthProperty ?? string.Empty, out int o) ? o : (row.Column1.WidthProperty ?? string.Empty).ToLower().Equals("auto") ? GridLength.Auto : GridLength.Star });
                            }
                            if (row.Column2.ListReferencedComponent.Count > 0 || row.Column2.Objects.Count > 0)
                            {
                                Rowgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = int.TryParse(row.Column2.WidthProperty ?? string.Empty, out int o) ? o : (row.Column2.WidthProperty ?? string.Empty).ToLower().Equals("auto") ? GridLength.Auto : GridLength.Star });
                            }
                            if (row.Column3.ListReferencedComponent.Count > 0 || row.Column3.Objects.Count > 0)
                            {
                                Rowgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = int.TryParse(row.Column3.WidthProperty ?? string.Empty, out int o) ? o : (row.Column3.WidthProperty ?? string.Empty).ToLower().Equals("auto") ? GridLength.Auto : GridLength.Star });
                            }
                            if (row.Column4.ListReferencedComponent.Count > 0 || row.Column4.Objects.Count > 0)
                            {
                                Rowgrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = int.TryParse(row.Column4.WidthProperty ?? string.Empty, out int o) ? o : (row.Column4.WidthProperty ?? string.Empty).ToLower().Equals("auto") ? GridLength.Auto : GridLength.Star });
                            }
                            // Objects get a fixed Column index by position: 0 for column 1 through
                            // 3 for column 4. This index does not depend on how many column
                            // definitions were added above.
                            List<BaseUIObject> listColumn1 = row.Column1.Objects;
                            listColumn1.ForEach(x => x.Column = 0);
                            List<BaseUIObject> listColumn2 = row.Column2.Objects;
                            listColumn2.ForEach(x => x.Column = 1);
                            List<BaseUIObject> listColumn3 = row.Column3.Objects;
                            listColumn3.ForEach(x => x.Column = 2);
                            List<BaseUIObject> listColumn4 = row.Column4.Objects;
                            listColumn4.ForEach(x => x.Column = 3);
                            // Objects are created in column order: all of column 1, then column 2,
                            // and so on.
                            List<BaseUIObject> AllObjectsRow = new List<BaseUIObject>();
                            AllObjectsRow.AddRange(listColumn1);
                            AllObjectsRow.AddRange(listColumn2);
                            AllObjectsRow.AddRange(listColumn3);
                            AllObjectsRow.AddRange(listColumn4);
                            int col = 0;
                            foreach (BaseUIObject uiObject in AllObjectsRow)
                            {
                                // CreateComponent adds each object to Rowgrid and registers it in
                                // ListComponents and ListRegexChecker. col is not used for
                                // placement.
                                Session.CreateComponent(uiObject, ListComponents, Rowgrid, col, ListRegexChecker, Session.Pages.PrimaryObject, this, IsEditing && !IsComponentsEnabled, IsEditing, Navigation, ListInvertVisible,scrollParentContent);
                            }
                            // The row goes into the expandable's content; Content and the
                            // expandable in mainStack are set again after every row.
                            content.Children.Add(Rowgrid);
                            expandable.Content = content;
                            mainStack.Children.Add(expandable);
                            // The same flat-or-expandable test as for the title decides where the
                            // row is placed in testLayout.
                            if (!section.WithExpandable || sectionUI.Objects.Count == 1)
                            {
                                stackVerticalSection.Children.Add(Rowgrid);
                                testLayout.Children.Add(stackVerticalSection);
                            }
                            else
                            {
                                testLayout.Children.Add(mainStack);
                            }
                        }
                        // A separator appears after every section that another shown section
                        // follows; sections hidden by role are not shown.
                        if (sectionUI.Objects.Skip(sectionUI.Objects.IndexOf(section) + 1).Any(x => x.ListRolesVisibility.Count == 0 || x.ListRolesVisibility.Contains(Session.User.RoleId)))
                        {
                            Image separatorImage = new Image
                            {
                                Aspect = Aspect.AspectFill,
                                HeightRequest = 6,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                VerticalOptions = LayoutOptions.Start,
                                Margin = new Thickness(0, 20),
                                Source = ImageSource.FromResource($"{this.GetType().Assembly.GetName().Name}.Images.separatore.png")
                            };
                            testLayout.Children.Add(separatorImage);
                        }
                    }
                }
                // The previous arrow shows on every page after the first, and the next arrow on
                // every page before the last. A single page shows neither.
                if (Session.Pages.Objects.IndexOf(sectionUI) > 0)
                {
                    imagePrevPage.IsVisible = true;
                }
                else
                {
                    imagePrevPage.IsVisible = false;
                }
                if (Session.Pages.Objects.IndexOf(sectionUI) < Session.Pages.Objects.Count - 1)
                {
                    imageNextPage.IsVisible = true;
                }
                else
                {
                    imageNextPage.IsVisible = false;
                }
                // indexPages is zero-based, so the label is one-based: the first of 3 pages reads
                // "1 / 3".
                labelIndexPage.Text = string.Format("{0} / {1}", indexPages + 1, Session.Pages.Objects.Count);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(MainPage), $"{nameof(ViewLayout)}(SectionUIList sectionUI)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Run in finally so conditions are evaluated against whatever components were
                // registered, even when the layout stopped on an exception.
                CheckCondition();
            }
        }
    }
}
