using Xamarin.Forms;

namespace EltaNia.Pages {

    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class NewsPage : ContentPage {

        RelativeLayout RelativeContainer;
        StackLayout stackParentPage;
        StackLayout stackTopbar;
        Grid gridTopbar;
        Image imageBack;
        Label labelTitle;
        Image imageRefresh;
        Image imageFilter;
        Label labelInfoFilter;
        StackLayout stackNews;
        StackLayout stackScrollMore;
        Image imageScrollMore;
        StackLayout stackIndicator;
        ActivityIndicator indicator;
        StackLayout stackNoResult;
        Image imageNoResult;
        Label labelNoResult;
        /// <summary>
        /// Starts hidden. Taps on its background call OnFilterTapped, the same handler as the
        /// top-bar filter icon.
        /// </summary>
        StackLayout stackFilter;
        StackLayout stackFilterRead;
        Frame frameReadAll;
        Label labelReadAll;
        Frame frameReadReaded;
        Label labelReadReaded;
        Frame frameReadNotReaded;
        Label labelReadNotReaded;
        DatePicker dateFrom;
        DatePicker dateTo;
        Entry entryFilterText;
        StackLayout stackFilterButton;
        Button buttonFilter;
        Button buttonReset;

        /// <summary>
        /// The filter overlay is added to RelativeContainer after the page body, so it draws on
        /// top; both fill the parent.
        /// </summary>
        private void InitializeComponent() {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            RelativeContainer = new RelativeLayout {
                StyleId = "RelativeContainer",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                IsClippedToBounds = true
            };

            // Page body
            stackParentPage = new StackLayout {
                StyleId = "stackParentPage",
                BackgroundColor = Color.FromRgb(110, 110, 110),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // Top bar
            stackTopbar = new StackLayout {
                StyleId = "Topbar",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                MinimumHeightRequest = 40
            };

            gridTopbar = new Grid {
                StyleId = "gridTopbar",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0),
                ColumnSpacing = 0
            };
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25) });
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            imageBack = new Image {
                StyleId = "imageBack",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25
            };
            Grid.SetColumn(imageBack, 0);
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += OnBackTapped;
            imageBack.GestureRecognizers.Add(backTap);
            gridTopbar.Children.Add(imageBack);

            labelTitle = new Label {
                StyleId = "labelTitle",
                TextColor = Color.White,
                FontSize = 16,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["BoldFont"],
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(labelTitle, 0);
            Grid.SetColumnSpan(labelTitle, 4);
            gridTopbar.Children.Add(labelTitle);

            imageRefresh = new Image {
                StyleId = "imageRefresh",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25
            };
            Grid.SetColumn(imageRefresh, 2);
            var refreshTap = new TapGestureRecognizer();
            refreshTap.Tapped += OnRefreshTapped;
            imageRefresh.GestureRecognizers.Add(refreshTap);
            gridTopbar.Children.Add(imageRefresh);

            imageFilter = new Image {
                StyleId = "imageFilter",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25
            };
            Grid.SetColumn(imageFilter, 3);
            var filterTap = new TapGestureRecognizer();
            filterTap.Tapped += OnFilterTapped;
            imageFilter.GestureRecognizers.Add(filterTap);
            gridTopbar.Children.Add(imageFilter);

            stackTopbar.Children.Add(gridTopbar);
            stackParentPage.Children.Add(stackTopbar);

            // Content card
            var pancakeContent = new Xamarin.Forms.PancakeView.PancakeView {
                CornerRadius = new CornerRadius(30, 30, 0, 0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var stackContent = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            var frameInfoFilter = new Frame {
                BorderColor = Color.Black,
                CornerRadius = 10,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(5),
                Margin = new Thickness(10)
            };

            labelInfoFilter = new Label {
                StyleId = "labelInfoFilter",
                TextColor = Color.Black,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            frameInfoFilter.Content = labelInfoFilter;
            stackContent.Children.Add(frameInfoFilter);

            var scrollNews = new ScrollView {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0, 10)
            };

            var stackScrollContent = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            stackNews = new StackLayout {
                StyleId = "stackNews",
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0),
                Padding = new Thickness(20, 10),
                IsVisible = false
            };
            stackScrollContent.Children.Add(stackNews);

            stackScrollMore = new StackLayout {
                StyleId = "stackScrollMore",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                IsVisible = false
            };
            var scrollMoreTap = new TapGestureRecognizer();
            scrollMoreTap.Tapped += OnScrollMoreTapped;
            stackScrollMore.GestureRecognizers.Add(scrollMoreTap);

            imageScrollMore = new Image {
                StyleId = "imageScrollMore",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 20
            };
            stackScrollMore.Children.Add(imageScrollMore);
            stackScrollContent.Children.Add(stackScrollMore);

            stackIndicator = new StackLayout {
                StyleId = "stackIndicator",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };

            indicator = new ActivityIndicator {
                StyleId = "indicator",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 80,
                HeightRequest = 80,
                Color = Color.Black,
                IsVisible = true,
                IsRunning = false
            };
            stackIndicator.Children.Add(indicator);
            stackScrollContent.Children.Add(stackIndicator);

            stackNoResult = new StackLayout {
                StyleId = "stackNoResult",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
                Padding = new Thickness(20),
                IsVisible = false
            };

            imageNoResult = new Image {
                StyleId = "imageNoResult",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 60,
                HeightRequest = 60
            };
            stackNoResult.Children.Add(imageNoResult);

            labelNoResult = new Label {
                StyleId = "labelNoResult",
                Margin = new Thickness(0, 10, 0, 0),
                TextColor = Color.Black,
                FontSize = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            stackNoResult.Children.Add(labelNoResult);
            stackScrollContent.Children.Add(stackNoResult);

            scrollNews.Content = stackScrollContent;
            stackContent.Children.Add(scrollNews);
            pancakeContent.Content = stackContent;
            stackParentPage.Children.Add(pancakeContent);

            RelativeContainer.Children.Add(stackParentPage,
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => 0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            // Filter overlay
            stackFilter = new StackLayout {
                StyleId = "stackFilter",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            var filterBackgroundTap = new TapGestureRecognizer();
            filterBackgroundTap.Tapped += OnFilterTapped;
            stackFilter.GestureRecognizers.Add(filterBackgroundTap);

            var frameFilter = new Frame {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.Black,
                CornerRadius = 30,
                BackgroundColor = Color.White,
                Opacity = 1,
                Padding = new Thickness(20)
            };
            // Swallows taps so they do not close the filter panel
            frameFilter.GestureRecognizers.Add(new TapGestureRecognizer());

            var stackFilterContent = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            stackFilterRead = new StackLayout {
                StyleId = "stackFilterRead",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 15,
                Orientation = StackOrientation.Horizontal
            };

            frameReadAll = new Frame {
                StyleId = "All",
                BorderColor = Color.Black,
                CornerRadius = 10,
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            var readAllTap = new TapGestureRecognizer();
            readAllTap.Tapped += OnFilterFrameTapped;
            frameReadAll.GestureRecognizers.Add(readAllTap);

            labelReadAll = new Label {
                StyleId = "labelReadAll",
                FontSize = 18,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            frameReadAll.Content = labelReadAll;
            stackFilterRead.Children.Add(frameReadAll);

            frameReadReaded = new Frame {
                StyleId = "Readed",
                BorderColor = Color.Transparent,
                CornerRadius = 10,
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            var readReadedTap = new TapGestureRecognizer();
            readReadedTap.Tapped += OnFilterFrameTapped;
            frameReadReaded.GestureRecognizers.Add(readReadedTap);

            labelReadReaded = new Label {
                StyleId = "labelReadReaded",
                FontSize = 18,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            frameReadReaded.Content = labelReadReaded;
            stackFilterRead.Children.Add(frameReadReaded);

            frameReadNotReaded = new Frame {
                StyleId = "NotReaded",
                BorderColor = Color.Transparent,
                CornerRadius = 10,
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            var readNotReadedTap = new TapGestureRecognizer();
            readNotReadedTap.Tapped += OnFilterFrameTapped;
            frameReadNotReaded.GestureRecognizers.Add(readNotReadedTap);

            labelReadNotReaded = new Label {
                StyleId = "labelReadNotReaded",
                FontSize = 18,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            frameReadNotReaded.Content = labelReadNotReaded;
            stackFilterRead.Children.Add(frameReadNotReaded);

            stackFilterContent.Children.Add(stackFilterRead);

            var stackDates = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };

            dateFrom = new DatePicker {
                StyleId = "dateFrom",
                FontSize = 18,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            stackDates.Children.Add(dateFrom);

            stackDates.Children.Add(new Label {
                Text = "-",
                TextColor = Color.Black,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            });

            dateTo = new DatePicker {
                StyleId = "dateTo",
                FontSize = 18,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            stackDates.Children.Add(dateTo);

            stackFilterContent.Children.Add(stackDates);

            entryFilterText = new Entry {
                StyleId = "entryFilterText",
                FontSize = 18,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 10, 0, 0)
            };
            stackFilterContent.Children.Add(entryFilterText);

            stackFilterButton = new StackLayout {
                StyleId = "stackFilterButton",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 20,
                Margin = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Horizontal
            };

            buttonFilter = new Button {
                StyleId = "buttonFilter",
                FontSize = 18,
                WidthRequest = 100,
                CornerRadius = 10,
                BackgroundColor = Color.Black,
                BorderColor = Color.Black,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            buttonFilter.Clicked += OnSearchTapped;
            stackFilterButton.Children.Add(buttonFilter);

            buttonReset = new Button {
                StyleId = "buttonReset",
                FontSize = 18,
                WidthRequest = 100,
                CornerRadius = 10,
                BackgroundColor = Color.White,
                BorderColor = Color.Black,
                BorderWidth = 1,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            buttonReset.Clicked += OnResetTapped;
            stackFilterButton.Children.Add(buttonReset);

            stackFilterContent.Children.Add(stackFilterButton);
            frameFilter.Content = stackFilterContent;
            stackFilter.Children.Add(frameFilter);

            RelativeContainer.Children.Add(stackFilter,
                null,
                null,
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            Content = RelativeContainer;
        }
    }
}
