/*
 * Builds the whole popup view tree in code and wires every tap, click and picker change to the
 * class's event handlers. A rounded header frame carries the logout and close images, user and
 * company labels and a version label. Below it, a content stack holds a 2x2 icon grid and four
 * sections (info, password, transmission, calendar) that start hidden. Each section opens with a
 * back image whose StyleId names that section, so the shared OnBackToIconTapped handler can tell
 * which section it came from.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    public partial class UserPopup : PopupPage
    {
        private Frame frameParent;
        private StackLayout stackParent;
        private Frame frameHeader;
        private Grid gridHeader;
        private Image imageLogout;
        private Label labelDev;
        private Image imageClose;
        private Label labelUsername;
        private Label labelCompany;
        private Label labelVersion;
        private StackLayout stackContent;
        private Grid gridIcons;
        private StackLayout stackIconInfo;
        private Image imageInfo;
        private Label labelInfo;
        private StackLayout stackIconChangePassword;
        private Image imageLock;
        private Label labelChangePassword;
        private StackLayout stackIconTransmission;
        private Image imageTransmission;
        private Label labelTransmission;
        private StackLayout stackIconCalendar;
        private Image imageCalendar;
        private Label labelCalendar;
        private StackLayout stackInfo;
        /// <summary>
        /// The info section has three alternative bodies: this loader starts visible, while
        /// stackInfoError and stackInfoContent start hidden.
        /// </summary>
        private StackLayout stackInfoLoader;
        private ActivityIndicator indicatorInfoLoader;
        private StackLayout stackInfoError;
        private Label labelInfoError;
        private Button buttonInfoError;
        private StackLayout stackInfoContent;
        /// <summary>
        /// A Frame wrapping entryName, not a StackLayout.
        /// </summary>
        private Frame stackName;
        private Entry entryName;
        private Frame stackLastName;
        private Entry entryLastName;
        /// <summary>
        /// Disabled at build time, and that disabling reaches the wrapped entryEmail, so the email
        /// cannot be edited.
        /// </summary>
        private Frame stackEmail;
        private Entry entryEmail;
        private Frame stackPhone;
        private Entry entryPhone;
        private Label labelPublicInfo;
        /// <summary>
        /// A horizontal StackLayout holding framePublic and framePrivate, not a Grid.
        /// </summary>
        private StackLayout gridPublicPrivate;
        private Frame framePublic;
        private Label labelPublic;
        private Frame framePrivate;
        private Label labelPrivate;
        private Switch switchGDPR2;
        private Label labelGDPR2;
        private Button buttonSaveInfo;
        private StackLayout stackChangePassword;
        private Entry OldPass;
        private Entry NewPass;
        private Entry ConfirmNewPass;
        private Button buttonChangePassword;
        private StackLayout stackTransmission;
        private Label labelInfoTransmissionTitle;
        private Picker pickerTransmission;
        private Label labelInfoTransmission;
        private Button buttonChangeTransmission;
        private StackLayout stackCalendar;
        private Label labelInfoCalendar;
        private Frame frameCalendar;
        private Picker pickerCalendar;
        /// <summary>
        /// Starts hidden; it sits in the 35-unit column 1 over pickerCalendar, which spans both
        /// columns.
        /// </summary>
        private Image imageCancelCalendar;
        private Button buttonSaveCalendar;

        /// <summary>
        /// Builds the controls from the leaves upward and assigns Content last.
        /// CloseWhenBackgroundIsClicked is false, so a tap outside does not close the popup and
        /// imageClose is the way out.
        /// </summary>
        private void InitializeComponent()
        {
            void AddTap(View view, EventHandler tapped)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += tapped;
                view.GestureRecognizers.Add(tap);
            }

            Image CreateBackImage(string styleId)
            {
                var image = new Image
                {
                    Source = ImageSource.FromResource("EltaNia.Images.arrow-left_blk.png"),
                    StyleId = styleId,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(10, 0, 0, 0),
                    WidthRequest = 25,
                    HeightRequest = 25
                };
                AddTap(image, OnBackToIconTapped);
                return image;
            }

            StackLayout CreateSection() => new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                Spacing = 0,
                IsVisible = false
            };

            StackLayout CreateSectionBody() => new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(20, 10, 0, 0)
            };

            Image CreateIconImage() => new Image
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 50,
                WidthRequest = 50
            };

            Label CreateIconLabel() => new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            StackLayout CreateIconStack(int column, int row, EventHandler tapped, Image image, Label label)
            {
                var stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 5
                };
                Grid.SetColumn(stack, column);
                Grid.SetRow(stack, row);
                AddTap(stack, tapped);
                stack.Children.Add(image);
                stack.Children.Add(label);
                return stack;
            }

            Label CreateInfoLabel() => new Label
            {
                FontSize = 16,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start
            };

            Entry CreateEntry(bool isPassword) => new Entry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsPassword = isPassword,
                TextColor = Color.Black,
                PlaceholderColor = new Color(0.8, 0.8, 0.8),
                FontSize = 16,
                Margin = new Thickness(0),
                BackgroundColor = Color.White
            };

            Frame CreateEntryFrame(Entry entry, Thickness margin) => new Frame
            {
                Padding = new Thickness(6, 3),
                BorderColor = Color.Black,
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = margin,
                Content = entry
            };

            Button CreateActionButton(string styleId, Thickness margin, EventHandler clicked)
            {
                var button = new Button
                {
                    StyleId = styleId,
                    BackgroundColor = Color.Black,
                    TextColor = Color.White,
                    FontSize = 16,
                    CornerRadius = 20,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = margin
                };
                button.Clicked += clicked;
                return button;
            }

            CloseWhenBackgroundIsClicked = false;

            // Header
            imageLogout = new Image
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 25,
                Margin = new Thickness(20, 20, 0, 0)
            };
            Grid.SetColumn(imageLogout, 0);
            Grid.SetRow(imageLogout, 0);
            AddTap(imageLogout, OnLogoutClicked);

            labelDev = new Label
            {
                TextColor = Color.Red,
                FontSize = 20,
                FontFamily = (OnPlatform<string>)Application.Current.Resources["BoldFont"],
                Margin = new Thickness(0, 10, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false
            };
            Grid.SetColumn(labelDev, 0);
            Grid.SetColumnSpan(labelDev, 3);

            imageClose = new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                Margin = new Thickness(0, 20, 20, 0)
            };
            Grid.SetColumn(imageClose, 2);
            Grid.SetRow(imageClose, 0);
            AddTap(imageClose, OnClosePopup);

            labelUsername = new Label
            {
                FontSize = 20,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            labelCompany = new Label
            {
                FontSize = 16,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            var stackUser = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0),
                Spacing = 0
            };
            Grid.SetColumn(stackUser, 0);
            Grid.SetColumnSpan(stackUser, 3);
            Grid.SetRow(stackUser, 1);
            stackUser.Children.Add(labelUsername);
            stackUser.Children.Add(labelCompany);

            labelVersion = new Label
            {
                TextColor = Color.White,
                FontSize = 12,
                Margin = new Thickness(0, 0, 15, 5),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(labelVersion, 0);
            Grid.SetColumnSpan(labelVersion, 3);
            Grid.SetRow(labelVersion, 1);

            gridHeader = new Grid
            {
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            gridHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
            gridHeader.Children.Add(imageLogout);
            gridHeader.Children.Add(labelDev);
            gridHeader.Children.Add(imageClose);
            gridHeader.Children.Add(stackUser);
            gridHeader.Children.Add(labelVersion);

            frameHeader = new Frame
            {
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = 20,
                Padding = new Thickness(0),
                BackgroundColor = Color.FromRgb(110, 110, 110),
                Content = gridHeader
            };

            // Icons
            imageInfo = CreateIconImage();
            labelInfo = CreateIconLabel();
            stackIconInfo = CreateIconStack(0, 0, OnInfoTapped, imageInfo, labelInfo);

            imageLock = CreateIconImage();
            labelChangePassword = CreateIconLabel();
            stackIconChangePassword = CreateIconStack(1, 0, OnLockChangePasswordTapped, imageLock, labelChangePassword);

            imageTransmission = CreateIconImage();
            labelTransmission = CreateIconLabel();
            stackIconTransmission = CreateIconStack(0, 1, OnTransmissionTapped, imageTransmission, labelTransmission);

            imageCalendar = CreateIconImage();
            labelCalendar = CreateIconLabel();
            stackIconCalendar = CreateIconStack(1, 1, OnCalendarTapped, imageCalendar, labelCalendar);

            gridIcons = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 30, 0, 0),
                ColumnSpacing = 10,
                RowSpacing = 10
            };
            gridIcons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridIcons.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridIcons.Children.Add(stackIconInfo);
            gridIcons.Children.Add(stackIconChangePassword);
            gridIcons.Children.Add(stackIconTransmission);
            gridIcons.Children.Add(stackIconCalendar);

            // Info section
            indicatorInfoLoader = new ActivityIndicator
            {
                Color = Color.Black,
                WidthRequest = 40,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsRunning = false
            };
            stackInfoLoader = CreateSectionBody();
            stackInfoLoader.IsVisible = true;
            stackInfoLoader.Children.Add(indicatorInfoLoader);

            labelInfoError = new Label
            {
                TextColor = Color.Black,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start
            };
            buttonInfoError = new Button
            {
                BackgroundColor = Color.Black,
                Margin = new Thickness(0, 10, 0, 0),
                TextColor = Color.White,
                FontSize = 16,
                CornerRadius = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            buttonInfoError.Clicked += OnInfoErrorClicked;
            stackInfoError = CreateSectionBody();
            stackInfoError.IsVisible = false;
            stackInfoError.Children.Add(labelInfoError);
            stackInfoError.Children.Add(buttonInfoError);

            entryName = CreateEntry(false);
            stackName = CreateEntryFrame(entryName, new Thickness(0));
            entryLastName = CreateEntry(false);
            stackLastName = CreateEntryFrame(entryLastName, new Thickness(0));
            entryEmail = CreateEntry(false);
            stackEmail = CreateEntryFrame(entryEmail, new Thickness(0));
            stackEmail.IsEnabled = false;
            entryPhone = CreateEntry(false);
            stackPhone = CreateEntryFrame(entryPhone, new Thickness(0));

            labelPublicInfo = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };

            labelPublic = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            framePublic = new Frame
            {
                StyleId = "public",
                Padding = new Thickness(20, 10),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HasShadow = false,
                BorderColor = Color.Transparent,
                CornerRadius = 20,
                Margin = new Thickness(0, 0, 10, 0),
                Content = labelPublic
            };
            AddTap(framePublic, OnPublicPrivateTapped);

            labelPrivate = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            framePrivate = new Frame
            {
                StyleId = "private",
                Padding = new Thickness(20, 10),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HasShadow = false,
                BorderColor = Color.Transparent,
                CornerRadius = 20,
                Margin = new Thickness(10, 0, 0, 0),
                Content = labelPrivate
            };
            AddTap(framePrivate, OnPublicPrivateTapped);

            gridPublicPrivate = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal
            };
            gridPublicPrivate.Children.Add(framePublic);
            gridPublicPrivate.Children.Add(framePrivate);

            switchGDPR2 = new Switch
            {
                OnColor = Color.Black,
                HorizontalOptions = LayoutOptions.Start
            };
            labelGDPR2 = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var stackGDPR = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 5, 0, 0)
            };
            stackGDPR.Children.Add(switchGDPR2);
            stackGDPR.Children.Add(labelGDPR2);

            buttonSaveInfo = CreateActionButton("info", new Thickness(0), OnSaveInfoClicked);
            var stackSaveInfo = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0, 15, 0, 0)
            };
            stackSaveInfo.Children.Add(buttonSaveInfo);

            var stackInfoFields = new StackLayout();
            stackInfoFields.Children.Add(stackName);
            stackInfoFields.Children.Add(stackLastName);
            stackInfoFields.Children.Add(stackEmail);
            stackInfoFields.Children.Add(stackPhone);
            stackInfoFields.Children.Add(labelPublicInfo);
            stackInfoFields.Children.Add(gridPublicPrivate);
            stackInfoFields.Children.Add(stackGDPR);
            stackInfoFields.Children.Add(stackSaveInfo);

            stackInfoContent = CreateSectionBody();
            stackInfoContent.IsVisible = false;
            stackInfoContent.Children.Add(new ScrollView { Content = stackInfoFields });

            stackInfo = CreateSection();
            stackInfo.Children.Add(CreateBackImage("info"));
            stackInfo.Children.Add(stackInfoLoader);
            stackInfo.Children.Add(stackInfoError);
            stackInfo.Children.Add(stackInfoContent);

            // Change password section
            OldPass = CreateEntry(true);
            NewPass = CreateEntry(true);
            ConfirmNewPass = CreateEntry(true);
            buttonChangePassword = CreateActionButton("password", new Thickness(0, 15, 0, 0), OnChangePasswordClicked);

            var stackPasswordBody = CreateSectionBody();
            stackPasswordBody.Children.Add(CreateEntryFrame(OldPass, new Thickness(0)));
            stackPasswordBody.Children.Add(CreateEntryFrame(NewPass, new Thickness(0, 10, 0, 0)));
            stackPasswordBody.Children.Add(CreateEntryFrame(ConfirmNewPass, new Thickness(0, 10, 0, 0)));
            stackPasswordBody.Children.Add(buttonChangePassword);

            stackChangePassword = CreateSection();
            stackChangePassword.Children.Add(CreateBackImage("password"));
            stackChangePassword.Children.Add(stackPasswordBody);

            // Transmission section
            labelInfoTransmissionTitle = CreateInfoLabel();
            labelInfoTransmissionTitle.Margin = new Thickness(0, 0, 0, 10);

            pickerTransmission = new Picker
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };
            pickerTransmission.SelectedIndexChanged += OnTransmissionIndexChanged;
            var frameTransmission = new Frame
            {
                BorderColor = Color.Black,
                Padding = new Thickness(6, 3),
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Content = pickerTransmission
            };

            labelInfoTransmission = CreateInfoLabel();
            labelInfoTransmission.Margin = new Thickness(0, 10, 0, 0);

            buttonChangeTransmission = CreateActionButton("transmission", new Thickness(0, 15, 0, 0), OnChangeTransmissionClicked);

            var stackTransmissionBody = CreateSectionBody();
            stackTransmissionBody.Children.Add(labelInfoTransmissionTitle);
            stackTransmissionBody.Children.Add(frameTransmission);
            stackTransmissionBody.Children.Add(labelInfoTransmission);
            stackTransmissionBody.Children.Add(buttonChangeTransmission);

            stackTransmission = CreateSection();
            stackTransmission.Children.Add(CreateBackImage("transmission"));
            stackTransmission.Children.Add(stackTransmissionBody);

            // Calendar section
            labelInfoCalendar = CreateInfoLabel();

            pickerCalendar = new Picker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black
            };
            Grid.SetColumn(pickerCalendar, 0);
            Grid.SetColumnSpan(pickerCalendar, 2);
            pickerCalendar.SelectedIndexChanged += OnCalendarIndexChanged;

            imageCancelCalendar = new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 25,
                IsVisible = false
            };
            Grid.SetColumn(imageCancelCalendar, 1);
            AddTap(imageCancelCalendar, OnCancelCalendarTapped);

            var gridCalendar = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 0
            };
            gridCalendar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCalendar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            gridCalendar.Children.Add(pickerCalendar);
            gridCalendar.Children.Add(imageCancelCalendar);

            frameCalendar = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                BorderColor = Color.Black,
                Padding = new Thickness(6, 3),
                CornerRadius = 10,
                Margin = new Thickness(0, 15, 0, 0),
                Content = gridCalendar
            };

            buttonSaveCalendar = CreateActionButton("calendar", new Thickness(0, 20, 0, 0), OnSaveCalendarClicked);

            var stackCalendarBody = CreateSectionBody();
            stackCalendarBody.Children.Add(labelInfoCalendar);
            stackCalendarBody.Children.Add(frameCalendar);
            stackCalendarBody.Children.Add(buttonSaveCalendar);

            stackCalendar = CreateSection();
            stackCalendar.Children.Add(CreateBackImage("calendar"));
            stackCalendar.Children.Add(stackCalendarBody);

            // Content
            stackContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                IsClippedToBounds = true,
                Spacing = 0,
                Padding = new Thickness(0, 0, 20, 20),
                BackgroundColor = Color.White
            };
            stackContent.Children.Add(gridIcons);
            stackContent.Children.Add(stackInfo);
            stackContent.Children.Add(stackChangePassword);
            stackContent.Children.Add(stackTransmission);
            stackContent.Children.Add(stackCalendar);

            stackParent = new StackLayout
            {
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Spacing = 0
            };
            stackParent.Children.Add(frameHeader);
            stackParent.Children.Add(stackContent);

            frameParent = new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                IsClippedToBounds = true,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(30, 0),
                HasShadow = true,
                CornerRadius = 20,
                Padding = new Thickness(0),
                Content = stackParent
            };

            Content = frameParent;
        }
    }
}
