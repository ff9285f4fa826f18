/*
 * Shows a popup form built from a SectionUIDefinition, then either adds a new CloneSection to a
 * list owned by the caller or updates the description of an existing entry. Both public
 * constructors chain to the parameterless one, store their arguments and call ViewLayout.
 * ViewLayout builds one Grid per row through Session.CreateComponent and then runs CheckCondition.
 * On save, OnSaveClicked runs the rule, regex and primary-object checks, updates the list and its
 * ListView, refreshes component conditions, marks the main page as modified and closes the popup.
 */
using EltaNia.Pages;
using CalbeVo;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using System.Linq;
using Plugin.SimpleAudioPlayer;
using Plugin.AudioRecorder;
using EltaNia.CustomRenderer;
using EltaNia.Helpers;
using EltaNia.Services;
using EltaNia.Model;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCloneSectionPopup : PopupPage
    {
        SectionUIDefinition section;
        /// <summary>
        /// The caller's list, changed in place on save; listCloneSection is rebound to this same
        /// instance.
        /// </summary>
        List<CloneSection> listCloned;
        ListView listCloneSection;
        /// <summary>
        /// Set only by the edit constructor; its Id picks which entry in listCloned gets the new
        /// description.
        /// </summary>
        CloneSection editCloneSection;
        /// <summary>
        /// Id given to the CloneSection created in add mode; it is not used in edit mode.
        /// </summary>
        long id;
        /// <summary>
        /// Assigned only in the edit constructor, so it stays false when the popup is opened to add
        /// an entry.
        /// </summary>
        readonly bool readOnly;
        bool isEditing;
        /// <summary>
        /// Filled during ViewLayout through Session.CreateComponent and checked by
        /// MainPage.CheckRegex before saving.
        /// </summary>
        List<RegexChecker> ListRegexChecker;
        MainPage mainPage;
        List<ComponentObject> ListComponents { get; set; }
        ImageFaded imageFaded;

        /// <summary>
        /// Always runs first through this(), so the save button's colours and default "Salva" text
        /// are set before the edit constructor overrides the text.
        /// </summary>
        public AddCloneSectionPopup()
        {
            InitializeComponent();
            ListRegexChecker = new List<RegexChecker>();

            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");
            buttonSave.Text = "Salva";
            buttonSave.BackgroundColor = Session.GetColor(ColorStyle.ButtonBackground);
            buttonSave.TextColor = Session.GetColor(ColorStyle.ButtonTextColor, true);
        }

        /// <summary>
        /// Add mode: isEditing is false and readOnly stays false. Any exception is logged and the
        /// popup stays open with whatever layout was already built.
        /// </summary>
        public AddCloneSectionPopup(SectionUIDefinition section, List<CloneSection> listCloned, ListView listCloneSection, long id, MainPage main = null, List<ComponentObject> listComponents = null, ImageFaded imageCloneSection = null) : this()
        {
            try
            {
                this.section = section;
                this.listCloned = listCloned;
                this.listCloneSection = listCloneSection;
                this.id = id;
                this.mainPage = main;
                this.ListComponents = listComponents;
                this.imageFaded = imageCloneSection;

                isEditing = false;

                ViewLayout();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(AddCloneSectionPopup), "AddCloneSectionPopup(SectionUIDefinition section, List<CloneSection> listCloned, ListView listCloneSection, long id)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Edit or view mode: the section comes from the existing item, and the save button is
        /// hidden when readOnly is true (the default). Nothing is caught here, but ViewLayout
        /// catches its own exceptions.
        /// </summary>
        public AddCloneSectionPopup(CloneSection item, List<CloneSection> listCloned, ListView listCloneSection, bool readOnly = true, MainPage main = null, List<ComponentObject> listComponents = null) : this()
        {
            this.readOnly = readOnly;
            buttonSave.Text = "Modifica";
            isEditing = true;
            editCloneSection = item;

            this.listCloned = listCloned;
            this.listCloneSection = listCloneSection;
            section = item.Item;

            mainPage = main;
            this.ListComponents = listComponents;
            buttonSave.IsVisible = !readOnly;
            ViewLayout();
        }

        void ViewLayout()
        {
            try
            {
                // Every object goes to grid row 0; its column comes from the Column property set
                // below.
                int row = 0;
                var grid = new Grid { StyleId = "Row" };
                foreach (RowUI item in section.Objects)
                {
                    grid = new Grid
                    {
                        BackgroundColor = Color.White,
                    };
                    // A ColumnDefinition is added only for a column that has objects or referenced
                    // components. An integer WidthProperty becomes an absolute width, "auto" in
                    // any case becomes Auto, and null, empty or other text becomes one star. For
                    // example "120" gives 120, "Auto" gives Auto, and "2*" gives one star.
                    if (item.Column1.ListReferencedComponent.Count > 0 || item.Column1.Objects.Count > 0)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = int.TryParse(item.Column1.WidthProperty ?? string.Empty, out int width) ? width : (item.Column1.WidthProperty ?? string.Empty).ToLower().Equals("auto") ? new GridLength(1, GridUnitType.Auto) : new GridLength(1, GridUnitType.Star) });
                    }

                    if (item.Column2.ListReferencedComponent.Count > 0 || item.Column2.Objects.Count > 0)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = int.TryParse(item.Column2.WidthProperty ?? string.Empty, out int width) ? width : (item.Column2.WidthProperty ?? string.Empty).ToLower().Equals("auto") ? new GridLength(1, GridUnitType.Auto) : new GridLength(1, GridUnitType.Star) });
                    }

                    if (item.Column3.ListReferencedComponent.Count > 0 || item.Column3.Objects.Count > 0)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = int.TryParse(item.Column3.WidthProperty ?? string.Empty, out int width) ? width : (item.Column3.WidthProperty ?? string.Empty).ToLower().Equals("auto") ? new GridLength(1, GridUnitType.Auto) : new GridLength(1, GridUnitType.Star) });
                    }

                    if (item.Column4.ListReferencedComponent.Count > 0 || item.Column4.Objects.Count > 0)
                    {
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = int.TryParse(item.Column4.WidthProperty ?? string.Empty, out int width) ? width : (item.Column4.WidthProperty ?? string.Empty).ToLower().Equals("auto") ? new GridLength(1, GridUnitType.Auto) : new GridLength(1, GridUnitType.Star) });
                    }

                    row = 0;
                    List<BaseUIObject> items = new List<BaseUIObject>();
                    // Column indices are fixed by position (0 to 3) whatever definitions were
                    // added above. They are written onto the section's own objects.
                    var listColumn1 = item.Column1.Objects; listColumn1.ForEach(x => x.Column = 0);
                    var listColumn2 = item.Column2.Objects; listColumn2.ForEach(x => x.Column = 1);
                    var listColumn3 = item.Column3.Objects; listColumn3.ForEach(x => x.Column = 2);
                    var listColumn4 = item.Column4.Objects; listColumn4.ForEach(x => x.Column = 3);
                    items.AddRange(listColumn1);
                    items.AddRange(listColumn2);
                    items.AddRange(listColumn3);
                    items.AddRange(listColumn4);
                    foreach (var uiObject in items)
                    {
                        // Each object is built into this row's grid. The same regex list,
                        // primary-object setting, read-only and editing flags are passed for every
                        // object.
                        Session.CreateComponent(uiObject, ListComponents, grid, row, ListRegexChecker, section.PrimaryObjectSectionName, mainPage, readOnly, isEditing, Navigation, null, scrollParentContent);
                    }
                    row++;
                    StackLayout child1 = new StackLayout
                    {
                        Padding = 0,
                        BackgroundColor = Color.White,
                        Children = { grid },
                    };
                    // Each row's grid is wrapped in a white StackLayout and added to stackContent
                    // in row order.
                    stackContent.Children.Add(child1);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(AddCloneSectionPopup), nameof(ViewLayout), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Runs in finally, so components are initialised even when building the layout
                // fails partway.
                CheckCondition();
            }
        }

        /// <summary>
        /// Calls Init on every component in ListComponents after the layout exists. When the list
        /// is null, nothing happens.
        /// </summary>
        void CheckCondition()
        {
            try
            {
                if (ListComponents == null)
                {
                    return;
                }

                foreach (var component in ListComponents)
                {
                    component.Init();
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(AddCloneSectionPopup), nameof(CheckCondition), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Closes the popup without touching listCloned or the ListView.
        /// </summary>
        async void OnClosePopup(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// The checks run in a fixed order: section rules, then regex, then primary object. The
        /// first one that fails returns and leaves the popup open. An exception is logged and also
        /// leaves the popup open.
        /// </summary>
        async void OnSaveClicked(object sender, EventArgs e)
        {
            try
            {
                if (!MainPage.CheckAllRule(true, section))
                {
                    return;
                }

                if (!MainPage.CheckRegex(ListRegexChecker))
                {
                    return;
                }

                string description = string.Empty;
                if (!CheckPrimaryObject())
                {
                    return;
                }
                // The description shown in the list is built from the section's primary-object
                // setting after validation passes.
                description = ConfirmPopup.GetPrimaryObjectDescription(section.PrimaryObjectSectionName, null, true, section);

                if (!isEditing)
                {
                    // The new entry uses the id given to the constructor; this method does not
                    // check whether another entry already has the same id.
                    listCloned.Add(new CloneSection(id, description, section));

                    // Setting ItemsSource to null and back makes the ListView read the same List
                    // again, since List<T> raises no change notifications. The height is RowHeight
                    // times the count plus 10, so 3 rows of 40 give 130.
                    listCloneSection.ItemsSource = null;
                    listCloneSection.ItemsSource = listCloned;
                    listCloneSection.HeightRequest = (listCloneSection.RowHeight * listCloned.Count) + 10;
                    // Stops the fade on the image passed by the caller; it is null when none was
                    // supplied.
                    imageFaded?.StopFade();
                }
                else
                {
                    // Updates only the Description of the first entry whose Id matches. If no
                    // entry matches, neither the list nor the ListView changes.
                    foreach (var item in listCloned)
                    {
                        if (item.Id.Equals(editCloneSection.Id))
                        {
                            item.Description = description;
                            listCloneSection.ItemsSource = null;
                            listCloneSection.ItemsSource = listCloned;
                            listCloneSection.HeightRequest = (listCloneSection.RowHeight * listCloned.Count) + 10;
                            break;
                        }
                    }
                }

                if (ListComponents != null)
                {
                    foreach (var component in ListComponents)
                    {
                        // Tells every component to re-evaluate its conditions for this section's
                        // name after the list has changed.
                        component.RefreshConditions(section.Name);
                    }
                }

                if (mainPage != null)
                {
                    mainPage.SetLabelModifiedVisiblity(true);
                }
                
                // The popup closes only after every step above has succeeded.
                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(AddCloneSectionPopup), nameof(OnSaveClicked), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Returns true at once when the primary object is Custom. Otherwise it scans all objects
        /// in all rows and stops at the first primary object whose value is null or whitespace,
        /// shows a toast and returns false. The field name in the toast is the trimmed Label. If
        /// there is none, picker, image, camera, version and action types use Object.Name, and
        /// other types use Placeholder and then Object.Name. For example, an entry field with no
        /// label and placeholder "Nome" gives "Il campo Nome è obbligatorio".
        /// </summary>
        bool CheckPrimaryObject()
        {
            try
            {
                if (section.PrimaryObjectSectionName.Type == EnumPrimaryObject.Custom)
                {
                    return true;
                }

                foreach (var item in section.Objects)
                {
                    List<BaseUIObject> items = new List<BaseUIObject>();

                    items.AddRange(item.Column1.Objects);
                    items.AddRange(item.Column2.Objects);
                    items.AddRange(item.Column3.Objects);
                    items.AddRange(item.Column4.Objects);

                    foreach (var uiObject in items)
                    {
                        if (section.PrimaryObjectSectionName.ListObjectsName.Contains(uiObject.Name))
                        {
                            if (string.IsNullOrEmpty((uiObject.Value ?? string.Empty).ToString().Trim()))
                            {
                                string label = string.IsNullOrEmpty(uiObject.Label) ? string.Empty : uiObject.Label.Trim();
                                if (string.IsNullOrEmpty(label))
                                {
                                    if (uiObject.Object.Type == TypeUI.Picker || uiObject.Object.Type == TypeUI.Image || uiObject.Object.Type == TypeUI.ImageBase64 || uiObject.Object.Type == TypeUI.Camera || uiObject.Object.Type == TypeUI.CustomPicker || uiObject.Object.Type == TypeUI.AppVersion || uiObject.Object.Type == TypeUI.Action)
                                    {
                                        label = uiObject.Object.Name;
                                    }
                                    else
                                    {
                                        label = (uiObject.Placeholder ?? string.Empty).ToString().Trim();
                                        if (string.IsNullOrEmpty(label))
                                        {
                                            label = uiObject.Object.Name;
                                        }
                                    }
                                }
                                DependencyService.Get<IGetToast>().GetToast("Il campo " + label + " è obbligatorio", "", false);
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(AddCloneSectionPopup), nameof(CheckPrimaryObject), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                // An exception counts as a failed check, so the save is blocked.
                return false;
            }
        }
    }
}
