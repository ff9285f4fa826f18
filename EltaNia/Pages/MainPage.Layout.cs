/*
 * Builds the page's visual tree in code: a gray column with a top bar, a rounded white scrollable
 * content area and a footer. A hidden dimming grid is laid over that column. Both fill the
 * RelativeLayout, so the grid covers the whole page when shown. Each tap recognizer is wired to
 * its handler as it is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        #region layout

        RelativeLayout RelativeContainer;
        StackLayout MainContainer;
        StackLayout ParentLayout;
        StackLayout stackTopbar;
        Grid gridTopbar;
        StackLayout stackSave;
        Image imageSave;
        Label labelIsModified;
        Image imageEdit;
        Image imageLock;
        StackLayout stackState;
        Label labelState;
        Image imageUndo;
        Image imageCancel;
        ScrollView scrollParentContent;
        StackLayout testLayout;
        StackLayout stackFooter;
        Grid gridFooter;
        StackLayout gridSx;
        Grid gridPosition;
        Image imagePin;
        Grid gridAudio;
        Image imageAudio;
        EltaNia.UIControls.Badge badgeAudio;
        Image imagePrevPage;
        Label labelIndexPage;
        Image imageNextPage;
        StackLayout gridMedia;
        Grid gridVideo;
        Image imageVideo;
        EltaNia.UIControls.Badge badgeVideo;
        Grid gridPhoto;
        Image imagePhoto;
        EltaNia.UIControls.Badge badgePhoto;
        /// <summary>
        /// Added to RelativeContainer after MainContainer, so it is drawn above the whole page when
        /// visible.
        /// </summary>
        Grid ForegroundLayout;
        StackLayout stackForeground;
        ActivityIndicator indicatorBackground;

        /// <summary>
        /// Must run before any of the fields above are read, because each stays null until it is
        /// assigned here.
        /// </summary>
        void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            RelativeContainer = new RelativeLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                IsClippedToBounds = true
            };

            MainContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            ParentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(110, 110, 110),
                Spacing = 0
            };

            // top bar
            stackTopbar = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 50,
                MinimumHeightRequest = 50,
                StyleId = "Topbar"
            };

            gridTopbar = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0),
                ColumnSpacing = 0
            };
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            StackLayout stackTopLeft = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            Grid.SetColumn(stackTopLeft, 0);

            stackSave = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            imageSave = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                HeightRequest = 25
            };
            TapGestureRecognizer saveTap = new TapGestureRecognizer();
            saveTap.Tapped += OnSaveTapped;
            imageSave.GestureRecognizers.Add(saveTap);
            stackSave.Children.Add(imageSave);

            labelIsModified = new Label
            {
                Text = "*",
                Margin = new Thickness(3, 0, 0, 0),
                TextColor = Color.White,
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false
            };
            stackSave.Children.Add(labelIsModified);
            stackTopLeft.Children.Add(stackSave);

            imageEdit = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                IsVisible = false
            };
            TapGestureRecognizer editTap = new TapGestureRecognizer();
            editTap.Tapped += OnEditTapped;
            imageEdit.GestureRecognizers.Add(editTap);
            stackTopLeft.Children.Add(imageEdit);

            imageLock = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                IsVisible = false
            };
            stackTopLeft.Children.Add(imageLock);
            gridTopbar.Children.Add(stackTopLeft);

            stackState = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            Grid.SetColumn(stackState, 1);

            labelState = new Label
            {
                FontSize = 18,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stackState.Children.Add(labelState);
            gridTopbar.Children.Add(stackState);

            StackLayout stackTopRight = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(stackTopRight, 2);

            imageUndo = new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 20, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                IsVisible = false
            };
            TapGestureRecognizer undoTap = new TapGestureRecognizer();
            undoTap.Tapped += OnUndoTapped;
            imageUndo.GestureRecognizers.Add(undoTap);
            stackTopRight.Children.Add(imageUndo);

            imageCancel = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                HeightRequest = 25
            };
            TapGestureRecognizer cancelTap = new TapGestureRecognizer();
            cancelTap.Tapped += OnCancelTapped;
            imageCancel.GestureRecognizers.Add(cancelTap);
            stackTopRight.Children.Add(imageCancel);
            gridTopbar.Children.Add(stackTopRight);

            stackTopbar.Children.Add(gridTopbar);
            ParentLayout.Children.Add(stackTopbar);

            // content
            Xamarin.Forms.PancakeView.PancakeView pancakeContent = new Xamarin.Forms.PancakeView.PancakeView
            {
                CornerRadius = new CornerRadius(30, 30, 0, 0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            scrollParentContent = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0, 10)
            };

            testLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.White,
                Margin = new Thickness(0),
                Padding = new Thickness(10)
            };
            TapGestureRecognizer contentTap = new TapGestureRecognizer();
            contentTap.Tapped += OnContentTapped;
            testLayout.GestureRecognizers.Add(contentTap);

            scrollParentContent.Content = testLayout;
            pancakeContent.Content = scrollParentContent;
            ParentLayout.Children.Add(pancakeContent);

            // footer
            stackFooter = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                StyleId = "Footer"
            };

            gridFooter = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0),
                ColumnSpacing = 0
            };
            gridFooter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridFooter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridFooter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            gridSx = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };

            gridPosition = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                IsVisible = false
            };
            gridPosition.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            imagePin = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                StyleId = "Pin"
            };
            TapGestureRecognizer pinTap = new TapGestureRecognizer();
            pinTap.Tapped += OnPinTapped;
            imagePin.GestureRecognizers.Add(pinTap);
            gridPosition.Children.Add(imagePin);
            gridSx.Children.Add(gridPosition);

            gridAudio = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                WidthRequest = 40
            };
            gridAudio.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            gridAudio.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            TapGestureRecognizer audioTap = new TapGestureRecognizer();
            audioTap.Tapped += OnAudioTapped;
            gridAudio.GestureRecognizers.Add(audioTap);

            imageAudio = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                StyleId = "Audio"
            };
            Grid.SetRow(imageAudio, 0);
            Grid.SetRowSpan(imageAudio, 2);
            gridAudio.Children.Add(imageAudio);

            badgeAudio = new EltaNia.UIControls.Badge();
            gridAudio.Children.Add(badgeAudio);
            gridSx.Children.Add(gridAudio);
            gridFooter.Children.Add(gridSx);

            Grid gridPager = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                ColumnSpacing = 10
            };
            Grid.SetColumn(gridPager, 1);
            gridPager.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            gridPager.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridPager.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            imagePrevPage = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30,
                HeightRequest = 30,
                StyleId = "Prev",
                IsVisible = false
            };
            Grid.SetColumn(imagePrevPage, 0);
            TapGestureRecognizer prevTap = new TapGestureRecognizer();
            prevTap.Tapped += OnPrevTapped;
            imagePrevPage.GestureRecognizers.Add(prevTap);
            gridPager.Children.Add(imagePrevPage);

            labelIndexPage = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0),
                TextColor = Color.White,
                FontSize = 20
            };
            labelIndexPage.FontFamily = (OnPlatform<string>)Application.Current.Resources["BoldFont"];
            Grid.SetColumn(labelIndexPage, 1);
            gridPager.Children.Add(labelIndexPage);

            imageNextPage = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30,
                HeightRequest = 30,
                StyleId = "Next",
                IsVisible = false
            };
            Grid.SetColumn(imageNextPage, 2);
            TapGestureRecognizer nextTap = new TapGestureRecognizer();
            nextTap.Tapped += OnNextTapped;
            imageNextPage.GestureRecognizers.Add(nextTap);
            gridPager.Children.Add(imageNextPage);
            gridFooter.Children.Add(gridPager);

            gridMedia = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(gridMedia, 2);

            gridVideo = new Grid
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                WidthRequest = 40
            };
            gridVideo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            gridVideo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            TapGestureRecognizer videoTap = new TapGestureRecognizer();
            videoTap.Tapped += OnVideoTapped;
            gridVideo.GestureRecognizers.Add(videoTap);

            imageVideo = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                StyleId = "Photo"
            };
            Grid.SetRow(imageVideo, 0);
            Grid.SetRowSpan(imageVideo, 2);
            gridVideo.Children.Add(imageVideo);

            badgeVideo = new EltaNia.UIControls.Badge();
            Grid.SetColumn(badgeVideo, 0);
            Grid.SetRow(badgeVideo, 0);
            gridVideo.Children.Add(badgeVideo);
            gridMedia.Children.Add(gridVideo);

            gridPhoto = new Grid
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                WidthRequest = 40,
                RowSpacing = 0,
                IsVisible = false
            };
            gridPhoto.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            gridPhoto.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            TapGestureRecognizer photoTap = new TapGestureRecognizer();
            photoTap.Tapped += OnPhotoTapped;
            gridPhoto.GestureRecognizers.Add(photoTap);

            imagePhoto = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                StyleId = "Photo"
            };
            Grid.SetRow(imagePhoto, 0);
            Grid.SetRowSpan(imagePhoto, 2);
            gridPhoto.Children.Add(imagePhoto);

            badgePhoto = new EltaNia.UIControls.Badge();
            Grid.SetColumn(badgePhoto, 0);
            Grid.SetRow(badgePhoto, 0);
            gridPhoto.Children.Add(badgePhoto);
            gridMedia.Children.Add(gridPhoto);
            gridFooter.Children.Add(gridMedia);

            stackFooter.Children.Add(gridFooter);
            ParentLayout.Children.Add(stackFooter);
            MainContainer.Children.Add(ParentLayout);

            RelativeContainer.Children.Add(MainContainer,
                Constraint.RelativeToParent(parent => parent.X * 0),
                Constraint.RelativeToParent(parent => parent.Y * 0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            // busy overlay
            ForegroundLayout = new Grid
            {
                IsVisible = false
            };
            TapGestureRecognizer backgroundTap = new TapGestureRecognizer();
            backgroundTap.Tapped += OnBackgroundTapped;
            ForegroundLayout.GestureRecognizers.Add(backgroundTap);

            stackForeground = new StackLayout
            {
                Opacity = 0.3,
                BackgroundColor = Color.Black
            };
            ForegroundLayout.Children.Add(stackForeground);

            indicatorBackground = new ActivityIndicator
            {
                Color = Color.White,
                Opacity = 1,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 80,
                HeightRequest = 80,
                IsRunning = false,
                IsVisible = false
            };
            ForegroundLayout.Children.Add(indicatorBackground);

            RelativeContainer.Children.Add(ForegroundLayout,
                Constraint.RelativeToParent(parent => parent.X * 0),
                Constraint.RelativeToParent(parent => parent.Y * 0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            Content = RelativeContainer;
        }

        #endregion
    }
}
