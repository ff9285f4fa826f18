using MetaModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using EltaNia.Popup;
using SQLite;
using EltaNia.DataManager;
using System.Collections.ObjectModel;
using EltaNia.Services;

namespace EltaNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListObjectSaved : ContentPage
    {
        #region Attributes

        MetaObject curMetaObject, oldMetaObject;
        MetaForm curMetaForm, oldMetaForm;
        int increment = 20;
        int page = 1;
        string match = null;
        List<string> values;
        List<ObjectValue> parentHierachical;
        SmartObject parentObject;
        bool sort = true;
        string currentArea = "";

        #endregion

        #region Properties

        #endregion

        #region Constructor

        public ListObjectSaved(string saveOjectId)
        {
            Initialization(saveOjectId);
            InitializeComponent();
            InitializeEvents();
            LoadContent();
            currentArea = null;
        }

        public ListObjectSaved(string saveOjectId, List<string> values2, List<EltaNia.DataManager.Filter> filters, SmartObject parentObject, string parentAreaName = null)
        {
            this.values = values2;
            this.parentObject = parentObject;
            this.currentArea = parentAreaName;
            Initialization(saveOjectId);
            InitializeComponent();
            // The wizard tab is only toggled by this constructor, which is the child-list entry
            // point.
            ToggleWizardTab(true);
            InitializeEvents();
            LoadContent();
            // The filters are read by position: index 0 is the text, 1 is the from date and 2 is
            // the to date. All three must be present.
            if (filters != null)
            {
                entryFilter.Text = filters[0].Value;
                dateFilterFrom.Date = Convert.ToDateTime(filters[1].Value);
                dateFilterTo.Date = Convert.ToDateTime(filters[2].Value);
                entryFilter.WidthRequest = this.Width - 80;
                imageCancelTextFilter.IsVisible = true;
                imageFilter.BackgroundColor = Color.FromHex("#CFE2F3");
            }
        }
        #endregion

        #region Delegate and event method

        public void InitializeEvents()
        {

        }
        #endregion

        #region Loading


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-subscribed on every appearance and dropped in OnDisappearing, so an
            // "UpdateRecord" message reloads the list only while this page is visible.
            MessagingCenter.Subscribe<object, MessagePayload>(this, "UpdateRecord", (sender, parameter) => refreshView_Refreshing(null, null));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<object, MessagePayload>(this, "UpdateRecord");
        }

        async private void LoadContent()
        {
            if (this.curMetaObject != null)
            {
                var pageParameter = new List<EltaNia.DataManager.Filter>();

                if (this.entryFilter?.Text != null && this.dateFilterFrom?.Date != null && this.dateFilterTo?.Date != null)
                    pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "filter", Value = this.entryFilter.Text });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "filter", Value = this.entryFilter.Text });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "filter", Value = this.entryFilter.Text });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "from", Value = this.dateFilterFrom.Date.ToString() });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "to", Value = this.dateFilterTo.Date.ToString() });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "localId", Value = this.localId });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "state", Value = this.state });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "replica", Value = this.replica });
                List<SmartObject> objectsSave = null;

                if (isMenu)
                {
                    var metaClass = Service.CurrentService.MetaModelDesignData.GetL3ClassByCodeName(curMetaObject.codeName);
                    if (metaClass != null)
                    {
                        var controller = MetaModelUtils.L3TypeNameToLocal(metaClass.codeName) + "Controller";
                        objectsSave = await DataAccessRule.GetListSmartObjectMenu(controller, page, increment, match, values, pageParameter, Constants.LocalHost);
                        // Menu lists are read from the local host first. The current local server
                        // is tried only when that gives nothing and it is a different server.
                        if ((objectsSave == null || objectsSave?.Count == 0) && Service.CurrentService.CurrentLocalServer != Constants.LocalHost)
                        {
                            objectsSave = await DataAccessRule.GetListSmartObjectMenu(controller, page, increment, match, values, pageParameter, Service.CurrentService.CurrentLocalServer);
                            // A token refresh is done only when the first record returned belongs
                            // to a class found in MetaObjectDataDictionary.
                            if (objectsSave?.Count > 0 && Service.CurrentService.MetaObjectDataDictionary.ContainsKey(objectsSave.FirstOrDefault().MetaClassCodeName))
                            {
                                TokenResult result = await RefreshAccessToken();
                                // With no server in the token result, the current server is used.
                                // Otherwise the result's server is mapped through
                                // ServerDictionnary before it is switched to.
                                string cache = result.server == null ? Service.CurrentService.CurrentServer : Service.CurrentService.ServerDictionnary[result.server];
                                if (result.server != null && !string.IsNullOrEmpty(cache) && Service.CurrentService.ServerDictionnary.ContainsKey(cache))
                                {
                                    Service.CurrentService.CurrentServer = cache;
                                    imageUploadAll.IsVisible = false;
                                    objectsSave = await DataAccessRule.GetListSmartObjectMenu(controller, page, increment, match, values, pageParameter, Constants.LocalHost);
                                }
                                else
                                {
                                    TokenResult result2 = await RefreshAccessToken(true);
                                    if (result2.server != null)
                                    {
                                        objectsSave = await DataAccessRule.GetListSmartObjectMenu(controller, page, increment, match, values, pageParameter, Constants.LocalHost);
                                    }
                                }
                            }
                        }
                    }
                    // In menu mode, an empty result ends the page after the alert, so nothing
                    // below runs for it.
                    if (objectsSave == null || objectsSave?.Count == 0)
                    {
                        await DisplayAlert("", AppResources.NoObjFound, AppResources.Ok);
                        PopPage(isPop: false);
                        return;
                    }
                }
                else
                {
                    objectsSave = DataAccessRule.GetListSmartObject(curMetaObject.codeName, match, values, pageParameter);
                }

                // A record counts as synchronised when its class code name is a key in
                // MetaObjectDataDictionary.
                var objects2 = objectsSave.Select(o => new EltaNia.Helpers.ObjectIdWithDate { ObjectId = o.Id, ObjectsAt = o.ObjectLastUpdatedAt, ImageShow = false, ObjectDescription = o.ObjectDescription, MetaObject = curMetaObject, IsSynchronized = Service.CurrentService.MetaObjectDataDictionary.ContainsKey(o.MetaClassCodeName) });
                await Task.Run(() => { AttachFavorites(objects2); });

                var objects = objects2.ToList();
                if (objects?.Count > 0)
                {

                    if (isMenu)
                    {
                        var firstObject = objectsSave.FirstOrDefault();
                        if (firstObject != null && Service.CurrentService.MetaModelDesignData != null)
                        {
                            this.curMetaObject = Service.CurrentService.MetaModelDesignData.GetL3ClassByCodeName(firstObject.MetaClassCodeName);
                            NavigationPage.SetTitleView(this, this.titleView);
                            labelTitle.Text = this.curMetaObject.Name;
                        }
                    }

                    if (this.Build)
                    {
                        BuildPage(objects);
                    }
                    var indexPage = page - 1;
                    var countInPage = GetCountPage();
                    // Takes only what is left of the page after the rows already counted by
                    // GetCountPage. With increment 20, page 2 and 5 rows already shown, it skips
                    // 20 and takes 15. If the count goes past increment, it takes 0 rather than a
                    // negative number.
                    var sub = objects.Skip(indexPage * increment).Take((increment - countInPage) < 0 ? 0 : increment - countInPage);
                    currentStartIndex = 0;
                    LoadGrid(sub);
                    curMetaForm = MetaFormCloneForList.CloneMetaForm(currentMetaForm);
                    oldMetaObject = curMetaObject;
                    oldMetaForm = curMetaForm;

                    if (eventArgsRefresh is not null && eventArgsRefresh.ScrollTo)
                    {
                        // Runs once after 300 ms, since the callback returns false. This gives the
                        // rebuilt rows time to lay out before the scroll reads their positions.
                        Device.StartTimer(TimeSpan.FromMilliseconds(300), () =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Scrolls just past the last row of the previous page, the child
                                // at index increment - 1.
                                var frame = this.listView.Children.Skip(increment - 1).FirstOrDefault();
                                this.scrollStackRecord.ScrollToAsync(0, frame.Y + frame.Height + 1, false);
                                eventArgsRefresh = null;
                            });
                            return false;
                        });
                    }
                }
                else
                {
                    stackNoResult.IsVisible = true;
                    LoadGrid(new List<EltaNia.Helpers.ObjectIdWithDate>());
                }
                refreshView.IsRefreshing = false;
                if (isShared == false)
                {
                    List<EltaNia.Helpers.ObjectIdWithDate> item = (List<EltaNia.Helpers.ObjectIdWithDate>)objects;
                    this.listView.BindingContext = new List<EltaNia.Helpers.ObjectIdWithDate>(item.Select(item => new EltaNia.Helpers.ObjectIdWithDate { IsSynchronized = item.IsSynchronized,MetaObject=item.MetaObject,ObjectDescription=item.ObjectDescription,ObjectId=item.ObjectId,ObjectsAt=item.ObjectsAt}));
                    MessagingCenter.Send(this,
                       "Done", 1);
                }
            }
            else if (this.parentObject != null)
            {
                // At most three hierarchical-summary values of the parent are kept.
                parentHierachical = this.parentObject.Values.Where(obj => StringCast.ConvertTo<bool>(obj.attributeMetaData.isHierarchicalSummary)).Take(3).ToList();


                stackNoResult.IsVisible = true;
                var firstValue = this.values?.FirstOrDefault();
                var baseTypeInput = Utils.GetEnumType(this.currentMetaForm.inputType, this.currentMetaObject.codeName);
                if (!string.IsNullOrEmpty(firstValue) && Utils.IsArray(baseTypeInput))
                {
                    stackNoResult.IsVisible = false;
                }
                var pageParameter = new List<EltaNia.DataManager.Filter>();
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "filter", Value = this.entryFilter.Text, Area = currentArea });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "filter", Value = this.entryFilter.Text, Area = currentArea });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "filter", Value = this.entryFilter.Text, Area = currentArea });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "from", Value = this.dateFilterFrom.Date.ToString(), Area = currentArea });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "to", Value = this.dateFilterTo.Date.ToString(), Area = currentArea });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "localId", Value = this.localId, Area = currentArea });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "state", Value = this.state, Area = currentArea });
                pageParameter.AddValue(new EltaNia.DataManager.Filter { Name = "replica", Value = this.replica, Area = currentArea });
                // An existing refresh request is kept as it is, so its Transaction and ScrollTo
                // still apply below.
                eventArgsRefresh ??= new() { IsRefresh = true };
                var objectsSave = DataAccessRule.GetListSmartObject(curMetaObject.codeName, match, values, pageParameter, currentStartIndex, increment);
                var objects2 = objectsSave.Select(o => new EltaNia.Helpers.ObjectIdWithDate { ObjectId = o.Id, ObjectsAt = o.ObjectLastUpdatedAt, ImageShow = false, ObjectDescription = o.ObjectDescription, MetaObject = curMetaObject, IsSynchronized = Service.CurrentService.MetaObjectDataDictionary.ContainsKey(o.MetaClassCodeName) });
                AttachFavorites(objects2);
                // Indexable classes list favourites first. All others list the most recently
                // updated first.
                List<EltaNia.Helpers.ObjectIdWithDate> objects = (curMetaObject.isIndexable ? objects2.OrderByDescending(o => o.isFavorite) : objects2.OrderByDescending(o => o.ObjectsAt)).ToList();
                if (objects?.Count > 0)
                {
                    if (this.Build)
                    {
                        BuildPageFlat(objects);
                    }
                    else
                    {
                        stackNoResult.IsVisible = false;
                    }
                    // isChild is reset to false further down, so the tile title and form filtering
                    // happen on the first load only.
                    if (isChild)
                    {
                        LoadContentTile();
                        currentMetaForm = FilteredMetaForm(currentMetaForm);
                        curMetaForm = FilteredMetaForm(curMetaForm);
                    }
                    LoadGrid(objects);
                    oldMetaObject = curMetaObject;
                    oldMetaForm = curMetaForm;
                }
                refreshView.IsRefreshing = false;

                if (isShared == false)
                {
                    this.listView.BindingContext = objects;
                    MessagingCenter.Send(this,
                       "Done", 1);
                }
                if (isChild)
                {
                    isChild = false;
                }

                var transaction = eventArgsRefresh.Transaction;
                if (eventArgsRefresh.IsRefresh && eventArgsRefresh.ScrollTo && transaction is not null && Service.CurrentService.MetaModelDesignData is not null)
                {
                    var metaClass = Service.CurrentService.MetaModelDesignData.GetL3ClassByCodeName(transaction.MetaClassCodeName);
                    if (metaClass is not null)
                    {
                        int i = 1;

                        var obj = objects.Where(item =>
                        {
                            return item.ObjectId == transaction.ObjectId;
                        }).FirstOrDefault();

                        // For hierarchical classes, the target record may sit among a top-level
                        // row's other children rather than in the list itself.
                        if (curMetaObject.isHierarchical && obj is null)
                        {
                            objects.Where(item =>
                            {
                                obj = item.OParent?.OtherChildren.FirstOrDefault(item =>
                                {
                                    return item.ObjectId == transaction.ObjectId;
                                });
                                return obj is not null;
                            }).FirstOrDefault();
                        }

                        if (obj is not null)
                        {
                            // With i starting at 1, exactly one delayed scroll is scheduled. It
                            // fires after 500 ms and then clears eventArgsRefresh.
                            while (i > 0)
                            {
                                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        this.scrollStackRecord.ScrollToAsync(0, GetParentPostion(obj), false);
                                        eventArgsRefresh = null;
                                    });
                                    return false;
                                });
                                --i;
                            }
                        }
                    }
                }
            }
        }

        void LoadContentTile()
        {
            if (currentMetaForm != null)
            {
                var tileForm = currentMetaForm.GetTile();
                // Only values whose attribute is flagged needTile "True" feed the tile. They are
                // passed in the order of parentObject.Values.
                var values = parentObject.Values.Where(ov => ov.attributeMetaData.needTile == "True").Select(ov => ov.value);
                var htmlString = Utils.EvaluateTile(tileForm, values);
                labelTitle.Text = htmlString;
            }
        }

        MetaForm FilteredMetaForm(MetaForm metaForm)
        {
            return metaForm.FilterAndSortMetaForm();
        }

        void DesignElement()
        {
            indicator.Color = MasterPage.Current.buttonMetaClassNode.BackgroundColor;

            imageNewsWizard.Source = Settings.GetNewsBarIcon().ToImageSource();
            imageContactsWizard.Source = Settings.GetContactBarIcon().ToImageSource();
            imageCloseAppWizard.Source = Settings.GetStopWizardBarIcon().ToImageSource();

            if (Settings.GetLogging())
            {
                imageCloseApp.IsVisible = true;
            }
        }

        void LoadGrid(IEnumerable<EltaNia.Helpers.ObjectIdWithDate> objects)
        {
            // A record is marked as syncing only when every bit of localId is set in its
            // IsSynchonizeInProgress mask.
            var data = from obj in objects
                       let img = (Source: Images(obj, out bool isfile), IsFile: isfile)
                       select new { Description = obj.ObjectDescription, Id = obj.ObjectId, At = obj.ObjectsAt, Img = img.Source, IsImage = img.IsFile, Tile = obj.ObjectCurrentView, IsSynchronized = obj.IsSynchronized, IsSynchonizeInProgress = ((obj.IsSynchonizeInProgress & this.localId)== this.localId) };
            listView.ItemTemplate = new DataTemplate(() =>
            {
                EltaNia.UIControls.Badge badgeFav;

                var descriptions = new List<Label>();
                // The description labels come from the first record's view, so the template needs
                // at least one object. Reading stops at the first meta object whose level is not
                // 0, so only the leading top-level entries become labels.
                foreach (var obj in objects.First().ObjectCurrentView.metaObjects)
                {
                    if (obj.objectMetaFormLevel != 0)
                    {
                        break;
                    }
                    var lbl = new Label { StyleId = "label",FontFamily = "BoldFont", Text = currentMetaForm.inputType.Equals("Template") ? currentMetaForm.outputs : $"<{obj.outputs}>"};
                    lbl.SetBinding(Label.IsVisibleProperty, new Binding { Path = "IsImage", Converter = new BooleanFalseVisibilityConverter() });
                    lbl.SetBinding(Label.TextProperty, new Binding { Path = "Description" });
                    descriptions.Add(lbl);
                }

                Image img = new() { StyleId = "image", Aspect = Aspect.Fill, HeightRequest = 100, WidthRequest = 100, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
                img.SetBinding(Image.IsVisibleProperty, new Binding { Path = "IsImage", Converter = new BooleanTrueVisibilityConverter() });
                img.SetBinding(Image.SourceProperty, new Binding { Path = "Img" });

                Label at = new() { StyleId = "label", FontSize = 11, Margin = new(0, 0), Padding = new(0, 0), TextColor = ColorStyle.Current.ToSecondaryTextColor() };
                at.SetBinding(Label.TextProperty, new Binding { Path = "At", StringFormat = "{0: MMM dd yyyy HH:mm:ss}" });
                at.SetBinding(Label.IsVisibleProperty, new Binding { Path = "IsImage", Converter = new BooleanFalseVisibilityConverter() });
                badgeFav = new EltaNia.UIControls.Badge() { StyleId = "badge", IsVisible = false, Text = "!", WidthRequest = 25, HeightRequest = 25, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End, BadgeFontSize = 13 };

                // Image view
                Image imageView = new() { StyleId = "imageTuneSync", HeightRequest = 25, WidthRequest = 25, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, IsVisible = false, Margin = new Thickness(2, 0) };
                imageView.SetBinding(Image.SourceProperty, new Binding { Path = "IsSynchonizeInProgress", Converter = new BoolToImageSyncSourceConverter() });
                imageView.SetBinding(Image.IsVisibleProperty, new Binding { Path = "IsSynchronized", Converter = new BooleanTrueVisibilityConverter() });

                Label tapLabel = new() { StyleId = "labelClick", TextColor = ColorStyle.Current.ToSecondaryTextColor() };
                Label textLabel = new() { StyleId = "labelClick", Text = AppResources.TapHereToLoad, TextColor = ColorStyle.Current.ToSecondaryTextColor() };
                textLabel.SetBinding(Label.IsVisibleProperty, new Binding { Path = "IsSynchronized", Converter = new BooleanFalseVisibilityConverter() });
                tapLabel.SetBinding(Label.IsVisibleProperty, new Binding { Path = "IsSynchonizeInProgress", Converter = new BooleanFalseVisibilityConverter() });

                foreach (var item in descriptions)
                {
                    item.SetBinding(Label.TextColorProperty, new Binding { Path = "IsSynchronized", Converter = new IsSynchronizedTextColorConvererter() });
                }

                StackLayout descriptionStack = new() { Children = { new StackLayout { Orientation = StackOrientation.Horizontal, Children = { imageView, tapLabel, textLabel } } } };
                descriptions.ForEach(desc => descriptionStack.Children.Add(desc));

                // Label on right
                Label label = new() { Text = AppResources.RectangleInfo, TextColor = ColorStyle.Current.ToAlwaysRedColor(), WidthRequest = 30, HeightRequest = 20, Margin = new Thickness(0, 0), VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.End };
                label.SetBinding(Label.IsVisibleProperty, new Binding { Path = "IsVisibleVisible", Converter = new BooleanFalseVisibilityConverter() });

                StackLayout st = new() { Children = { new Grid { RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Star } }, RowSpacing = 15, Margin = new Thickness(10, 5), Children = { descriptionStack, at, img, badgeFav, label } } } };
                StackLayout st2 = new() { Spacing = 0, Children = { st } };
                var tapped = new TapGestureRecognizer() { NumberOfTapsRequired = 1, CommandParameter = st };
                tapped.Tapped += OnTapped;
                imageView.GestureRecognizers.Add(tapped);

                TapGestureRecognizer tapGestureRecognizer = new();
                tapGestureRecognizer.Tapped += OnRecordTapped;
                st.GestureRecognizers.Add(tapGestureRecognizer);

                // The delete tap on the right-hand marker is wired only for the SelfTrack profile.
                if (Service.CurrentService.Profile == AppResources.SelfTrack)
                {
                    var tapCancel = new TapGestureRecognizer { NumberOfTapsRequired = 1, CommandParameter = st };
                    tapCancel.Tapped += OnTapDelete;
                    label.GestureRecognizers.Add(tapCancel);
                }

                return new CustomViewCell { View = st2 };
            });
            listView.ItemHeightRequest = 200;
            if (currentMetaForm != null)
            {
                // listItemHeight is parsed as a GridLength. If it cannot be parsed, the height
                // stays at 200.
                listView.ItemHeightRequest = (new Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString(currentMetaForm.listItemHeight) as GridLength?)?.Value ?? listView.ItemHeightRequest;
            }
            listView.BindingContext = data;
        }

        #endregion


        #region Init

        void Initialization(string saveOjectId)
        {
            currentSaveObject = this.Service.CurrentMetaModelData.GetSaveObjectById(saveOjectId);
            currentMetaClass = this.Service.MetaModelDesignData.GetL3ClassById(currentSaveObject.metaObject.id);

            label = labelCounter;

            Utils.SetMetaClassRoleContext(this.currentMetaClass, this.Service.CurrentProject);


            this.Title = currentSaveObject.metaObject.name + " (" + AppResources.SaveObjects + ")";
            this.curMetaObject = this.Service.MetaModelDesignData.GetL3ClassById(currentSaveObject.metaObject.id);

        }

        #endregion

        #region Control event

        private void OnListViewRefreshing(object sender, EventArgs e)
        {
            refreshView_Refreshing(null, null);
        }

        readonly object syncLock = new();
        private void refreshView_Refreshing(object sender, EventArgs e)
        {
            // isLoading stops a second refresh from starting while one is running. LoadContent is
            // async void, so the lock and the flag cover only the part that runs before its first
            // await.
            lock (syncLock)
            {
                if (isLoading)
                    return;
                refreshView.IsRefreshing = isLoading = true;
                LoadContent();
                isLoading = false;
            }
        }

        private void OnAddedTapped(object sender, EventArgs e)
        {
            FinalizeTransaction(false);
        }

        private async void OnFilterTapped(object sender, EventArgs e)
        {
            var filter = entryFilter.Text;
            // An empty filter reloads nothing, but it still shows the clear icon and toggles the
            // filter panel.
            if (!string.IsNullOrEmpty(filter) && filter.Length > 0)
            {
                page = 1;
                values = new List<string>();
                var indexAttrWithFilter = new List<int>();
                var query = from n in this.curMetaObject.AllMetaAttributes
                            from m in this.currentMetaForm.AllMetaForms
                            where m.kind.StartsWith("output")
                            where n.codeName.Equals(m.outputs)
                            where n.isSearchable == "True" || n.isSearchable.ToLower() == "true"
                            select n;
                foreach (var attr in query)
                {
                    indexAttrWithFilter.Add(curMetaObject.AllMetaAttributes.IndexOf(attr));
                }

                if (indexAttrWithFilter.Count > 0)
                {
                    for (var n = 0; n < indexAttrWithFilter.Count; ++n)
                    {
                        values.Add(filter);
                    }

                    // Fills in "" for every non-searchable attribute so that values lines up with
                    // AllMetaAttributes by index. With 5 attributes, searchable at 1 and 3, and
                    // filter "f", the result is ["", "f", "", "f", ""].
                    for (var n = 0; n < curMetaObject.AllMetaAttributes.Count; ++n)
                    {
                        if (!indexAttrWithFilter.Contains(n))
                        {
                            values.Insert(n, "");
                        }
                    }
                }
                else
                {
                    // With no searchable output attribute, the text goes into a free match instead
                    // of per-attribute values.
                    match = filter;
                }
                eventArgsRefresh ??= new() { IsRefresh = true };

                imageFilter.BackgroundColor = Color.FromHex("#CFE2F3");
                LoadContent();
            }
            imageCancelTextFilter.IsVisible = true;

            frameFilter.IsVisible = !frameFilter.IsVisible;
        }

        private void OnCancelTextFilterTapped(object sender, EventArgs e)
        {
            // Clearing the text must not reuse a pending scroll-to-record request.
            if (eventArgsRefresh is not null)
            {
                eventArgsRefresh.ScrollTo = false;
            }

            eventArgsRefresh ??= new() { IsRefresh = true };
            entryFilter.Text = "";
            match = null;
            values = null;
            page = 1;
            LoadContent();
            imageCancelTextFilter.IsVisible = false;
            // -1 restores the default size that the filter constructor had overridden.
            entryFilter.WidthRequest = -1;
            imageFilter.BackgroundColor = Color.FromHex("#0B5394");
            imageFilter.WidthRequest = -1;
        }

        private void OnTextrFilterTextChanged(object sender, TextChangedEventArgs e)
        {
            // Emptying the entry counts as clearing the filter.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                OnCancelTextFilterTapped(null, null);
            }
        }

        private void OnToDateSelected(object sender, DateChangedEventArgs e)
        {
            UpdateListWithFilter();
        }

        private void OnFromDateSelected(object sender, DateChangedEventArgs e)
        {
            UpdateListWithFilter();
        }

        private void UpdateListWithFilter()
        {
            // A date change starts again from the first page.
            page = 1;
            LoadContent();
        }
        #endregion

        #region User control fonctions

        void GatherUnsynchronizedObjects()
        {
            if (Application.Current.Resources.TryGetValue($"{this.currentMetaClass.CodeName}Active", out object obj) && obj is ObservableCollection<SmartObject> collection)
            {
                // The "<CodeName>Active" resource holds the live objects. Only those whose LocalId
                // equals Globals.LocalId get the sync icon.
                var unsynchornizedObjects = collection.Where(sO => sO.LocalId == Globals.LocalId);
                foreach (var obj2 in unsynchornizedObjects)
                {
                    // show icon for non sync obj 
                    SearchLayout(this.listView, obj2.Id, new(this.localId), true);
                }
            }
        }
        #endregion
    }   
}
