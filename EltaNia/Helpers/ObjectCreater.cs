/*
 * Turns each field definition of the form into a Xamarin.Forms control, then keeps the definition
 * and the control in step. Each Create method reads the field's stored Value, normalizes it to one
 * type and writes it back before it subscribes to the control's change event, so building the form
 * never marks the page as modified. After that, every change goes through OnValueChanged: it
 * stores the value, sets TypeValue and asks each registered ComponentObject to refresh. The
 * readers (GetValueOfComponent, CountSection1N, ExistComponentFromName) walk pages, then sections,
 * then rows, then four columns, then objects, using Session state such as Pages and AppWithValues.
 * Values can arrive as native types, as JSON text or as Json.NET tokens, and the private
 * converters accept all three. Each failure is logged, and the method returns a fallback instead
 * of throwing.
 */
using CalbeVo;
using EltaNia.CustomRenderer;
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.Services;
using LabelHtml.Forms.Plugin.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Permissions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Condition = CalbeVo.Condition;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace EltaNia.Helpers
{
    /// <summary>
    /// Builds the form's controls from the app's definition and reads their values back.
    /// Every control writes its value into its BaseUIObject as soon as it changes, so the page
    /// objects always hold what the form shows: text, a DateTime, a TimeSpan, a double, "True" or
    /// "False", a picked DictionaryAppCustomValues or the checked List&lt;CheckListObjectUI&gt;.
    /// </summary>
    public class ObjectCreater
    {
        /// <summary>
        /// Created once, when the type is first used. StackContentApp is the only instance state,
        /// so every page calls the creation methods through this one object.
        /// </summary>
        public static ObjectCreater Instance { get; } = new ObjectCreater();

        /// <summary>
        /// The layout of the page built last; the shared instance works on that page.
        /// </summary>
        public StackLayout StackContentApp { get; set; }

        public void AddBoldFontFamily(Label label)
        {
            // The resource is an OnPlatform<string>. Assigning it to the string FontFamily goes
            // through OnPlatform's implicit conversion, which picks the value for the running
            // platform. There is no try block here, so a missing "BoldFont" key or a resource of
            // another type throws to the caller.
            label.FontFamily = (OnPlatform<string>)Application.Current.Resources["BoldFont"];
        }

        /// <summary>
        /// The regular font is the platform's default one.
        /// </summary>
        public void AddNormalFontFamily(Label label)
        {
            // This clears whatever AddBoldFontFamily set, so the same label can be switched back
            // and forth between the two calls.
            label.FontFamily = string.Empty;
        }

        /// <summary>
        /// One PickerBinding per entry, in the dictionary's order.
        /// </summary>
        public static List<PickerBinding> GetListBinding(Dictionary<object, string> values)
        {
            // ToList runs the projection at once, so later changes to the dictionary do not reach
            // the returned bindings. An empty dictionary gives an empty list.
            return values.Select(x => new PickerBinding(x.Key, x.Value)).ToList();
        }

        /// <summary>
        /// True when a field of the pages has this name. Conditions use it to tell a field from
        /// a 1:N section.
        /// </summary>
        public bool ExistComponentFromName(string name, List<SectionUIList> pages)
        {
            try
            {
                // Any stops at the first match. The comparison is ordinal and case-sensitive, so
                // "Name" and "name" are different fields. ObjectsOf skips null pages, sections,
                // rows, columns and objects, so a partly built definition does not throw.
                return ObjectsOf(pages).Any(x => x.Name == name);
            }
            catch (Exception ex)
            {
                // Every catch in this class logs the same way: the class and method name, the
                // exception text, the user name and the device info. An empty UserClient stands in
                // when nobody is logged in. Here the fallback false reads as "not a field".
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "ExistComponentFromName", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return false;
            }
        }

        /// <summary>
        /// The value of the named field as text: plain text, a date as dd/MM/yyyy, a time as
        /// HH:mm, or the JSON of a picked DictionaryAppCustomValues or of the checked
        /// List&lt;CheckListObjectUI&gt;. With isSection only the fields of sectionDef are looked at.
        /// An unknown name or an empty field gives an empty string.
        /// </summary>
        public string GetValueOfComponent(string name, List<SectionUIList> pages, bool isSection = false, SectionUIDefinition sectionDef = null)
        {
            try
            {
                // With isSection the pages argument is ignored, and only the fields of sectionDef
                // are searched. If isSection is true and sectionDef is null, ObjectsOf returns an
                // empty sequence, so the result is an empty string.
                IEnumerable<BaseUIObject> objects = isSection ? ObjectsOf(sectionDef) : ObjectsOf(pages);
                // The first match in page, section, row and column order wins. If two sections
                // hold a field with the same name, the one on the earlier page, or earlier in the
                // same page, is the one read.
                BaseUIObject objectUI = objects.FirstOrDefault(x => x.Name == name);
                // TextOf does the formatting. A TimeSpan of 9 h 5 min gives "09:05". A
                // List<CheckListObjectUI> becomes its JSON array, which CustomValuesOf parses back
                // with ParseList.
                return objectUI == null ? string.Empty : TextOf(objectUI.Value);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "GetValueOfComponent", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return string.Empty;
            }
        }

        /// <summary>
        /// The number of rows added to the named 1:N section, as text; "0" when there is none.
        /// </summary>
        public string CountSection1N(string sectionName, List<SectionUIList> pages)
        {
            try
            {
                // All sections that are both clonable and named sectionName are added up. For
                // example, two such sections with 2 and 3 cloned rows give "5". No match sums an
                // empty sequence to 0, and a null ListClonedSection counts as 0 rows.
                return SectionsOf(pages).Where(x => x.CanCloneSection && x.Name == sectionName).Sum(x => (x.ListClonedSection ?? new List<CloneSection>()).Count).ToString();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CountSection1N", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return "0";
            }
        }

        /// <summary>
        /// The wrapper a field is placed in: its caption (marked with * when the field is part of
        /// the record's primary object) and then the control. The wrapper shows and hides with
        /// the control, so a field hidden by a condition takes its caption with it.
        /// </summary>
        public StackLayout CreateContainerComponent(BaseUIObject objectUI, List<ComponentObject> listComponents, PrimaryObject primaryObject)
        {
            // The container is built outside the try block, so the catch can still return it and
            // the caller always gets a layout to add.
            StackLayout container = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 3
            };
            try
            {
                container.StyleId = objectUI.Name;
                container.Margin = objectUI.Margin;
                // An empty or unreadable hex value leaves the wrapper transparent, because ColorOf
                // falls back instead of throwing.
                container.BackgroundColor = ColorOf(objectUI.BackgroundColor, Color.Transparent);

                // caption stays null when there is no caption. In that case the check in
                // ChildAdded lets every view added later count as the control.
                Label caption = null;
                // Labels, buttons and shortcuts show their text themselves.
                bool hasCaption = objectUI.Object.Type != TypeUI.Label && objectUI.Object.Type != TypeUI.HtmlLabel && objectUI.Object.Type != TypeUI.Button && objectUI.Object.Type != TypeUI.Shortcut;
                if (hasCaption && !string.IsNullOrEmpty(objectUI.Label))
                {
                    // Contains compares names exactly. A null primary object, or a null name list,
                    // simply means no asterisk.
                    bool isPrimary = primaryObject != null && primaryObject.ListObjectsName != null && primaryObject.ListObjectsName.Contains(objectUI.Name);
                    caption = new Label
                    {
                        Text = isPrimary ? objectUI.Label + " *" : objectUI.Label,
                        TextColor = ColorOf(objectUI.TextColor, Color.Black),
                        FontSize = FontSizeOf(objectUI),
                        HorizontalOptions = LayoutOptions.Start
                    };
                    container.Children.Add(caption);
                }

                // The caption is added before this handler is attached, so only the controls added
                // later by the caller reach it. With more than one control, each one's visibility
                // change sets the wrapper, so the latest change wins.
                container.ChildAdded += (sender, e) =>
                {
                    if (e.Element is View control && control != caption)
                    {
                        // The control's visibility is copied as soon as it is added. A control
                        // already hidden by a condition therefore hides its wrapper at once,
                        // before any change event.
                        container.IsVisible = control.IsVisible;
                        control.PropertyChanged += (s, args) =>
                        {
                            // Only IsVisible changes matter here. Other properties, such as Text
                            // or IsEnabled, raise PropertyChanged too and are ignored.
                            if (args.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
                            {
                                container.IsVisible = control.IsVisible;
                            }
                        };
                    }
                };
                return container;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateContainerComponent", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                // On failure the caller gets whatever part of the wrapper was already set,
                // possibly without a caption and without visibility tracking.
                return container;
            }
        }

        /// <summary>
        /// The bordered frame around an input control. A read-only frame is disabled as a whole,
        /// so enabling the registered component later (edit mode) enables the control again.
        /// </summary>
        public StackLayout CreateFrameContainer(View control, bool readOnly, string widthRequest)
        {
            StackLayout stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            try
            {
                // IsClippedToBounds keeps the control inside the rounded corners of the frame. The
                // control becomes the frame's only content.
                CustomFrame frame = new CustomFrame
                {
                    IsClippedToBounds = true,
                    BorderColor = Color.Black,
                    BackgroundColor = Color.White,
                    CornerRadius = 10,
                    HasShadow = false,
                    Padding = new Thickness(6, 3),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Content = control
                };
                // TryParseSize reads invariant text and accepts only positive sizes. "120" fixes
                // the frame at 120 and aligns it to the start instead of stretching it. Null, "",
                // "0" or "-5" leave it filling the row.
                if (TryParseSize(widthRequest, out double width))
                {
                    frame.WidthRequest = width;
                    frame.HorizontalOptions = LayoutOptions.Start;
                }
                stack.Children.Add(frame);
                // The flag is set on the outer stack, not on the control. IsEditable walks up
                // through this stack, so tap handlers attached inside it refuse input while it is
                // disabled.
                stack.IsEnabled = !readOnly;
                return stack;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateFrameContainer", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return stack;
            }
        }

        /// <summary>
        /// A text field, or a password field when isPassword. A field whose rules compare it with
        /// numbers gets the numeric keyboard. Its regex, if any, joins listRegexChecker.
        /// </summary>
        public View CreateEntry(BaseUIObject objectUI, List<RegexChecker> listRegexChecker, List<ComponentObject> listComponents, bool isPassword, MainPage mainPage)
        {
            // A plain CustomEntry exists before the try block, so the catch can return it. It is
            // replaced by an EntryNumeric only when the field's rules compare it with numbers.
            Entry entry = new CustomEntry();
            try
            {
                if (IsNumeric(objectUI))
                {
                    entry = new EntryNumeric { Keyboard = Keyboard.Numeric };
                }
                entry.StyleId = objectUI.Name;
                entry.IsPassword = isPassword;
                entry.Placeholder = TextOf(objectUI.Placeholder);
                // Whatever type was stored becomes text. A double 3.5 shows as "3,5" or "3.5"
                // depending on the current culture, and null shows as an empty field.
                entry.Text = TextOf(objectUI.Value);
                entry.FontSize = FontSizeOf(objectUI);
                entry.TextColor = ColorOf(objectUI.TextColor, Color.Black);
                entry.BackgroundColor = Color.White;
                entry.HorizontalOptions = LayoutOptions.FillAndExpand;
                // The normalized text is written back. From here on the value is a string and
                // never null, even if the saved record held a number or nothing.
                objectUI.Value = entry.Text;

                AddRegexChecker(objectUI, listRegexChecker);
                // The handler is attached after Text is filled, so the initial fill does not mark
                // the page as modified. A null new text is stored as an empty string, which keeps
                // that rule.
                entry.TextChanged += (sender, e) => OnValueChanged(objectUI, e.NewTextValue ?? string.Empty, listComponents, mainPage);
                return entry;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateEntry", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return entry;
            }
        }

        /// <summary>
        /// A date field that can stay empty. A new record (not isEditing) starts on today's date
        /// when it has none; a saved record shows what was saved, empty included.
        /// </summary>
        public View CreateDatePicker(BaseUIObject objectUI, List<ComponentObject> listComponents, bool isEditing, MainPage mainPage)
        {
            NullableDatePicker picker = new NullableDatePicker();
            try
            {
                picker.StyleId = objectUI.Name;
                picker.FontSize = FontSizeOf(objectUI);
                picker.TextColor = ColorOf(objectUI.TextColor, Color.Black);
                picker.BackgroundColor = Color.White;
                picker.HorizontalOptions = LayoutOptions.FillAndExpand;

                // DateOf accepts a DateTime, "dd/MM/yyyy" text, or any text DateTime.TryParse can
                // read in the current culture. Anything else counts as no date.
                DateTime? date = DateOf(objectUI.Value);
                // isEditing means a saved record is shown. Only a new record is given today's
                // date; a saved empty date stays empty.
                if (!date.HasValue && !isEditing)
                {
                    date = DateTime.Today;
                }
                if (date.HasValue)
                {
                    // .Date drops the time of day. Setting NullableDate runs the picker's property
                    // callback, which restores the format and sets Date as well.
                    picker.NullableDate = date.Value.Date;
                    objectUI.Value = date.Value.Date;
                }
                else
                {
                    // NullableDate starts null, so setting it raises nothing: blank the text here.
                    picker.Format = " ";
                    // An empty date is stored as an empty string, not null, so TextOf and the
                    // conditions read it as an empty field.
                    objectUI.Value = string.Empty;
                }

                // The handler is attached after the initial value, so building the form does not
                // mark the page as modified. A date chosen by the user reaches NullableDate
                // through the picker's DateSelected handler.
                picker.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == NullableDatePicker.NullableDateProperty.PropertyName)
                    {
                        // The cast to object is needed because the conditional mixes a DateTime
                        // and a string, which have no common type. A cleared date is stored as an
                        // empty string.
                        OnValueChanged(objectUI, picker.NullableDate.HasValue ? (object)picker.NullableDate.Value.Date : string.Empty, listComponents, mainPage);
                    }
                };
                return picker;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateDatePicker", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return picker;
            }
        }

        /// <summary>
        /// A choice among the texts listed in the Placeholder (a list or its JSON). A tap on the
        /// field opens PickerPopup, which sets the value.
        /// </summary>
        public StackLayout CreatePicker(BaseUIObject objectUI, List<ComponentObject> listComponents, INavigation navigation, MainPage mainPage, object parent, bool isSection, bool readOnly)
        {
            // This plain stack is replaced by the frame container further down. It is returned
            // empty only if building fails before that point.
            StackLayout stack = new StackLayout();
            try
            {
                // The choices come from a List<string>, a JArray or JSON text starting with "[".
                // Null entries are dropped, and any other form gives no choices.
                List<string> values = StringsOf(objectUI.Placeholder);
                Picker picker = new Picker
                {
                    StyleId = objectUI.Name,
                    Title = objectUI.Label,
                    ItemsSource = values,
                    FontSize = FontSizeOf(objectUI),
                    TextColor = ColorOf(objectUI.TextColor, Color.Black),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    // The field opens PickerPopup instead of the platform's list.
                    InputTransparent = true
                };
                string current = TextOf(objectUI.Value);
                // The stored text must equal one of the choices exactly to be shown as selected.
                // Otherwise the picker shows nothing selected, but the text is still kept as the
                // value.
                if (values.Contains(current))
                {
                    picker.SelectedItem = current;
                }
                objectUI.Value = current;

                stack = CreateFrameContainer(picker, readOnly, objectUI.WidthRequest);
                // The first child is the CustomFrame made by CreateFrameContainer. The tap goes on
                // the frame because the picker itself is input-transparent.
                View frame = stack.Children.First();
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += async (sender, e) =>
                {
                    try
                    {
                        // The check walks up to the stack that CreateFrameContainer disables, so a
                        // read-only form ignores the tap.
                        if (!IsEditable(frame))
                        {
                            return;
                        }
                        // When no navigation is passed, the frame's own Navigation is used.
                        // ItemsSource is the values list built above; any other type falls back to
                        // an empty list.
                        await (navigation ?? frame.Navigation).PushPopupAsync(new PickerPopup(picker.ItemsSource as List<string> ?? new List<string>(), objectUI, picker, mainPage));
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreatePicker Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                    }
                };
                frame.GestureRecognizers.Add(tap);

                // SelectedItem null, meaning a cleared choice, is stored as an empty string. The
                // handler is attached after the initial selection, so that selection does not mark
                // the page as modified.
                picker.SelectedIndexChanged += (sender, e) => OnValueChanged(objectUI, picker.SelectedItem as string ?? string.Empty, listComponents, mainPage);
                return stack;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreatePicker", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return stack;
            }
        }

        /// <summary>
        /// An on/off field, valued "True" or "False". It registers its own ComponentObject, since
        /// the caller places it in the row as it is.
        /// </summary>
        public Switch CreateSwitch(BaseUIObject objectUI, List<ComponentObject> listComponents, bool readOnly, MainPage mainPage)
        {
            CustomSwitch switchUI = new CustomSwitch();
            try
            {
                switchUI.StyleId = objectUI.Name;
                switchUI.HorizontalOptions = LayoutOptions.Start;
                switchUI.VerticalOptions = LayoutOptions.Center;
                switchUI.SwitchOnColor = Session.GetColor(ColorStyle.ButtonBackground);
                // BoolOf accepts a bool, or text that bool.TryParse reads, case-insensitive.
                // Anything else, such as "1" or "yes", gives off.
                switchUI.IsToggled = BoolOf(objectUI.Value);
                switchUI.IsEnabled = !readOnly;
                // The value is stored as the text "True" or "False", not as a bool, the same form
                // the Toggled handler writes below.
                objectUI.Value = switchUI.IsToggled.ToString();

                // Unlike buttons and lists, which get an empty condition list, the switch is given
                // the app's whole condition list. With a null listComponents it is not registered
                // at all.
                listComponents?.Add(new ComponentObject(objectUI.Name, switchUI, Session.AppContent.ListConditions));
                switchUI.Toggled += (sender, e) => OnValueChanged(objectUI, e.Value.ToString(), listComponents, mainPage);
                return switchUI;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateSwitch", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return switchUI;
            }
        }

        /// <summary>
        /// A slider with its current value beside it, put into container. The range is the
        /// Placeholder's JSON array [min, max], 0-100 otherwise. It registers its own
        /// ComponentObject.
        /// </summary>
        public void CreateSlider(BaseUIObject objectUI, List<ComponentObject> listComponents, StackLayout container, bool readOnly, MainPage mainPage)
        {
            try
            {
                double minimum = 0;
                double maximum = 100;
                // For example, a Placeholder of "[10, 50]" gives the range 10 to 50. A single
                // number, or a pair with the second not above the first such as "[50, 10]", keeps
                // the range 0 to 100.
                List<double> range = ParseList<double>(objectUI.Placeholder);
                if (range != null && range.Count > 1 && range[1] > range[0])
                {
                    minimum = range[0];
                    maximum = range[1];
                }
                // Maximum goes first: a Minimum above the current Maximum throws.
                Slider slider = new Slider
                {
                    StyleId = objectUI.Name,
                    Maximum = maximum,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    MinimumTrackColor = Session.GetColor(ColorStyle.ButtonBackground),
                    ThumbColor = Session.GetColor(ColorStyle.ButtonBackground)
                };
                slider.Minimum = minimum;
                // The stored value is clamped into the range. For example, 150 with the range 0 to
                // 100 becomes 100, and a missing or unreadable value becomes the minimum. DoubleOf
                // tries the current culture first, then the invariant culture.
                slider.Value = Math.Max(minimum, Math.Min(maximum, DoubleOf(objectUI.Value) ?? minimum));
                slider.IsEnabled = !readOnly;
                // The clamped double is written back, so a stored value outside the range changes
                // silently when the form is built.
                objectUI.Value = slider.Value;

                // The "0.##" format shows at most two decimals and no trailing zeros. For example,
                // 40 shows as "40" and 12.5 as "12.5".
                Label labelValue = new Label
                {
                    Text = slider.Value.ToString("0.##"),
                    TextColor = ColorOf(objectUI.TextColor, Color.Black),
                    FontSize = FontSizeOf(objectUI),
                    HorizontalOptions = LayoutOptions.Center
                };
                // The slider and its value label go into the caller's container; nothing is
                // returned. If building fails, the container may be left with only part of them.
                container.Children.Add(slider);
                container.Children.Add(labelValue);

                listComponents?.Add(new ComponentObject(objectUI.Name, slider, Session.AppContent.ListConditions));
                // The label is updated together with the value, so the number shown beside the
                // slider always matches what OnValueChanged stores.
                slider.ValueChanged += (sender, e) =>
                {
                    labelValue.Text = e.NewValue.ToString("0.##");
                    OnValueChanged(objectUI, e.NewValue, listComponents, mainPage);
                };
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateSlider", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// A checklist of items; the value is the list of checked rows, empty when none is
        /// checked. A null list means the field has no list at all; an empty one shows that no
        /// item is available yet (a list filtered by another field). A second ComponentObject
        /// holds the ListView, so the lists that depend on another field can be refilled.
        /// </summary>
        public StackLayout CreateListView(BaseUIObject objectUI, List<ComponentObject> listComponents, List<CheckListObjectUI> items, MainPage mainPage, bool readOnly)
        {
            StackLayout stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            try
            {
                // Rows are copies: the items may be the field's Placeholder, which is saved too.
                List<CheckListObjectUI> saved = ParseList<CheckListObjectUI>(objectUI.Value);
                // saved is null when the value is not a list, for example "" on a new record. In
                // that case each item keeps its own Checkbox. Otherwise a row is checked only if
                // its Id is in saved: items 1, 2 and 3 with saved [2] check row 2 alone.
                List<CheckListObjectUI> rows = (items ?? new List<CheckListObjectUI>()).Select(x => new CheckListObjectUI(x.Id, x.Label, saved != null ? saved.Any(y => y.Id == x.Id) : x.Checkbox)).ToList();

                CustomListView listView = new CustomListView
                {
                    StyleId = objectUI.Name,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    SelectionMode = ListViewSelectionMode.None,
                    SeparatorColor = Color.Gray,
                    RowHeight = 40,
                    // The height below fits the rows only.
                    Footer = null
                };
                // The template runs once for each row the ListView creates. Each closure captures
                // its own box, so the handler knows which row fired.
                listView.ItemTemplate = new DataTemplate(() =>
                {
                    CheckBox box = new CheckBox
                    {
                        Color = Session.GetColor(ColorStyle.ButtonBackground),
                        VerticalOptions = LayoutOptions.Center
                    };
                    // When the row gets its item, the two-way binding sets IsChecked, and that
                    // raises CheckedChanged. OnRowChecked sees that the state matches the stored
                    // value, and ignores it.
                    box.SetBinding(CheckBox.IsCheckedProperty, nameof(CheckListObjectUI.Checkbox), BindingMode.TwoWay);
                    box.CheckedChanged += (sender, e) => OnRowChecked(box, e.Value, listView, objectUI, listComponents, mainPage);
                    Label label = new Label
                    {
                        TextColor = ColorOf(objectUI.TextColor, Color.Black),
                        FontSize = FontSizeOf(objectUI),
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.Center
                    };
                    label.SetBinding(Label.TextProperty, nameof(CheckListObjectUI.Label));
                    // A transparent selected colour, together with SelectionMode None, keeps a tap
                    // on a row from highlighting it. Only the checkbox changes state.
                    return new CustomViewCell
                    {
                        SelectedBackgroundColor = Color.Transparent,
                        View = new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Padding = new Thickness(5, 0),
                            Children = { box, label }
                        }
                    };
                });
                listView.ItemsSource = rows;
                // The height is the rows times the fixed row height, plus 5. Three rows give 3 ×
                // 40 + 5 = 125.
                listView.HeightRequest = rows.Count * listView.RowHeight + 5;
                listView.IsVisible = rows.Count > 0;

                Label labelNoItem = new Label
                {
                    Text = "Nessun elemento disponibile",
                    TextColor = Color.Gray,
                    FontSize = 14,
                    IsVisible = items != null && rows.Count == 0
                };
                stack.Children.Add(listView);
                stack.Children.Add(labelNoItem);
                stack.IsEnabled = !readOnly;
                // CheckedValue gives the checked rows, or "" when none is checked. This normalizes
                // the value before any handler is attached.
                objectUI.Value = CheckedValue(listView);

                listComponents?.Add(new ComponentObject(objectUI.Name, listView, new List<Condition>(), labelNoItem));

                // Refilled by another field: rows no longer listed are no longer checked.
                listView.PropertyChanged += (sender, e) =>
                {
                    // The check compares the checked Ids as sorted lists. For example, a value of
                    // rows 2 and 5 against a new source where only 5 is checked differs, so the
                    // value is updated. The same Ids in a new order do not count as a change.
                    if (e.PropertyName == ListView.ItemsSourceProperty.PropertyName && !SameChecked(CheckedValue(listView), objectUI.Value))
                    {
                        OnValueChanged(objectUI, CheckedValue(listView), listComponents, mainPage);
                    }
                };
                return stack;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateListView", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return stack;
            }
        }

        /// <summary>
        /// The image named by the Placeholder (a web address, an EltaNia.Images resource or a
        /// file); a tap shows it zoomed.
        /// </summary>
        public View CreateImage(BaseUIObject objectUI, List<ComponentObject> listComponents)
        {
            ZoomImage image = new ZoomImage();
            try
            {
                image.StyleId = objectUI.Name;
                image.Aspect = Aspect.AspectFit;
                image.HorizontalOptions = LayoutOptions.FillAndExpand;
                // The image source is read from the Placeholder text, not from the Value.
                image.Source = ImageSourceOf(TextOf(objectUI.Placeholder));
                // Only positive sizes apply. Without a width, the image keeps filling the row and
                // the Align setting is ignored.
                if (TryParseSize(objectUI.HeightRequest, out double height))
                {
                    image.HeightRequest = height;
                }
                if (TryParseSize(objectUI.WidthRequest, out double width))
                {
                    image.WidthRequest = width;
                    image.HorizontalOptions = LayoutOptionsOf(objectUI.Align);
                }
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) => image.OpenPopup();
                image.GestureRecognizers.Add(tap);
                return image;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateImage", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return image;
            }
        }

        /// <summary>
        /// A text area, as high as HeightRequest or growing with its text. Its regex, if any,
        /// joins listRegexChecker. On focus the page scrolls to it, above the keyboard.
        /// </summary>
        public View CreateEditor(BaseUIObject objectUI, List<RegexChecker> listRegexChecker, List<ComponentObject> listComponents, MainPage mainPage, ScrollView scrollParentContent, List<View> listInvertVisible, bool isEditing)
        {
            CustomEditor editor = new CustomEditor();
            try
            {
                editor.StyleId = objectUI.Name;
                editor.Placeholder = TextOf(objectUI.Placeholder);
                editor.Text = TextOf(objectUI.Value);
                editor.FontSize = FontSizeOf(objectUI);
                editor.TextColor = ColorOf(objectUI.TextColor, Color.Black);
                editor.BackgroundColor = Color.White;
                editor.HorizontalOptions = LayoutOptions.FillAndExpand;
                // A positive HeightRequest fixes the height. Otherwise the editor grows as text is
                // typed.
                if (TryParseSize(objectUI.HeightRequest, out double height))
                {
                    editor.HeightRequest = height;
                }
                else
                {
                    editor.AutoSize = EditorAutoSizeOption.TextChanges;
                }
                // The read-only view of a saved record prints the value, so it is never null.
                objectUI.Value = editor.Text;

                AddRegexChecker(objectUI, listRegexChecker);
                editor.Focused += (sender, e) =>
                {
                    if (scrollParentContent != null)
                    {
                        // The returned task is discarded, so the focus handler returns at once and
                        // the scroll finishes on its own.
                        _ = scrollParentContent.ScrollToAsync(editor, ScrollToPosition.Center, true);
                    }
                };
                // Attached after the initial text, so the initial fill does not mark the page as
                // modified. A null text is stored as "".
                editor.TextChanged += (sender, e) => OnValueChanged(objectUI, e.NewTextValue ?? string.Empty, listComponents, mainPage);
                return editor;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateEditor", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return editor;
            }
        }

        /// <summary>
        /// A fixed text: the field's Label, or its Value when the Label is empty. isHtml shows it
        /// as HTML.
        /// </summary>
        public View CreateLabel(BaseUIObject objectUI, List<ComponentObject> listComponents, bool isHtml)
        {
            // HtmlLabel derives from Label, so the same property settings below apply to both
            // kinds.
            Label label = isHtml ? new HtmlLabel() : new Label();
            try
            {
                label.StyleId = objectUI.Name;
                // The Label takes precedence. For example, an empty Label with a Value of 42 shows
                // "42", while a non-empty Label hides the Value entirely.
                label.Text = string.IsNullOrEmpty(objectUI.Label) ? TextOf(objectUI.Value) : objectUI.Label;
                label.TextColor = ColorOf(objectUI.TextColor, Color.Black);
                label.FontSize = FontSizeOf(objectUI);
                label.HorizontalOptions = LayoutOptions.FillAndExpand;
                label.HorizontalTextAlignment = TextAlignmentOf(objectUI.Align);
                return label;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateLabel", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return label;
            }
        }

        /// <summary>
        /// A time field (HH:mm). It stays blank until a time is set, as a date field does.
        /// </summary>
        public View CreateTimePicker(BaseUIObject objectUI, List<ComponentObject> listComponents, MainPage mainPage)
        {
            TimePicker picker = new TimePicker();
            try
            {
                picker.StyleId = objectUI.Name;
                picker.FontSize = FontSizeOf(objectUI);
                picker.TextColor = ColorOf(objectUI.TextColor, Color.Black);
                picker.BackgroundColor = Color.White;
                picker.HorizontalOptions = LayoutOptions.FillAndExpand;

                // TimeOf accepts a TimeSpan, a DateTime's time of day, invariant text such as
                // "14:30", or text that DateTime.TryParse can read. Empty or unreadable text gives
                // null.
                TimeSpan? time = TimeOf(objectUI.Value);
                if (time.HasValue)
                {
                    picker.Time = time.Value;
                    picker.Format = "HH:mm";
                    // A time that was found is stored as a TimeSpan, replacing text or a DateTime
                    // from the saved record.
                    objectUI.Value = time.Value;
                }
                else
                {
                    // The picker opens on the current time; a blank format hides it until chosen.
                    picker.Time = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
                    picker.Format = " ";
                    // As with dates, an empty time is stored as an empty string, not null.
                    objectUI.Value = string.Empty;
                }

                // Any change of Time shows the format again, so the field stops looking blank once
                // a time has been set. The TimeSpan is then stored.
                picker.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                    {
                        picker.Format = "HH:mm";
                        OnValueChanged(objectUI, picker.Time, listComponents, mainPage);
                    }
                };
                return picker;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateTimePicker", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return picker;
            }
        }

        /// <summary>
        /// A button that runs the app's remote method named by its Placeholder, after the
        /// confirmation of its DialogMessages (ConfirmPopup "ButtonExecute"). The method gets the
        /// form's pages. It is registered so that edit mode enables it like the fields.
        /// </summary>
        public View CreateButton(BaseUIObject objectUI, List<ComponentObject> listComponents, MainPage mainPage, INavigation navigation, bool readOnly)
        {
            Button button = new Button();
            try
            {
                button.StyleId = objectUI.Name;
                button.Text = objectUI.Label;
                button.FontSize = FontSizeOf(objectUI);
                button.BackgroundColor = Session.GetColor(ColorStyle.ButtonBackground);
                button.TextColor = Session.GetColor(ColorStyle.ButtonTextColor, true);
                button.CornerRadius = 10;
                button.HorizontalOptions = LayoutOptionsOf(objectUI.Align);
                // A read-only form starts with the button disabled. The registration below lets
                // edit mode enable it, like the fields.
                button.IsEnabled = !readOnly;
                listComponents?.Add(new ComponentObject(objectUI.Name, button, new List<Condition>()));

                button.Clicked += async (sender, e) =>
                {
                    try
                    {
                        // IsEditable also checks the layouts around the button, so a button inside
                        // a disabled layout does nothing even if the button itself is enabled.
                        if (!IsEditable(button))
                        {
                            return;
                        }
                        // A field without DialogMessages gets empty texts, so the default texts
                        // below are used.
                        DialogMessages dialog = objectUI.DialogMessages ?? new DialogMessages();
                        // The request carries the whole form, Session.Pages, not only this field.
                        // The remote method therefore sees every value entered so far.
                        ExecuteMethodRequest request = new ExecuteMethodRequest((Session.AppWithValues ?? new AppPlusCustomValues()).App.Guid, TextOf(objectUI.Placeholder), Session.Pages);
                        // The popup's cancel hides this background again, its confirm runs the method.
                        mainPage?.ShowBackground();
                        // Each empty dialog field falls back to its own default, so a definition
                        // can override only the title and keep the other texts.
                        await (navigation ?? button.Navigation).PushPopupAsync(new ConfirmPopup("ButtonExecute",
                            string.IsNullOrEmpty(dialog.Title) ? "Attenzione!" : dialog.Title,
                            string.IsNullOrEmpty(dialog.Text) ? "Vuoi eseguire l'operazione?" : dialog.Text,
                            string.IsNullOrEmpty(dialog.ConfirmButton) ? "Sì" : dialog.ConfirmButton,
                            string.IsNullOrEmpty(dialog.CancelButton) ? "No" : dialog.CancelButton,
                            request, objectUI, mainPage));
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateButton Clicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                    }
                };
                return button;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateButton", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return button;
            }
        }

        /// <summary>
        /// A choice among the app's custom values for this field (or the Placeholder's list of
        /// DictionaryAppCustomValues), filtered by the field named in their ReferencedKey. Each
        /// value is shown as a tappable item; the search icon opens PickerPopup. The value is the
        /// picked DictionaryAppCustomValues. A second ComponentObject holds the Picker, so the
        /// choices follow the field they depend on.
        /// </summary>
        public StackLayout CreateCustomPicker(BaseUIObject objectUI, List<ComponentObject> listComponents, INavigation navigation, MainPage mainPage, object parent, bool isSection, bool readOnly)
        {
            StackLayout stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            try
            {
                // The choices are read once here. Later refills arrive by replacing
                // picker.ItemsSource, which the PropertyChanged handler below turns into new
                // items.
                List<DictionaryAppCustomValues> values = CustomValuesOf(objectUI);
                // Holds the choices and the pick for PickerPopup and the custom-value refresh.
                Picker picker = new Picker
                {
                    StyleId = objectUI.Name,
                    Title = objectUI.Label,
                    ItemDisplayBinding = new Binding(nameof(DictionaryAppCustomValues.Value)),
                    ItemsSource = values,
                    IsVisible = false
                };
                // The saved value may be the object itself, a JObject, or JSON text starting with
                // "{". Anything else is read as no choice.
                DictionaryAppCustomValues current = ParseObject<DictionaryAppCustomValues>(objectUI.Value);
                if (current != null)
                {
                    // SameKey compares the keys as invariant text, so a key read from JSON as the
                    // number 5 matches "5". A saved key that is not among the current choices
                    // leaves nothing selected.
                    picker.SelectedItem = values.FirstOrDefault(x => SameKey(x.Key, current.Key));
                }
                // The value becomes the matching instance from the current list, or "" when there
                // is none. The cast to object lets ?? join the item type with a string.
                objectUI.Value = (object)(picker.SelectedItem as DictionaryAppCustomValues) ?? string.Empty;
                // TypeValue is set together with the value, as OnValueChanged does.
                objectUI.TypeValue = picker.SelectedItem != null ? TypeObjectValue.DictionaryAppValues : TypeObjectValue.Default;

                StackLayout items = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 4
                };
                CustomImage imageSearch = new CustomImage
                {
                    Source = ImageSource.FromResource("EltaNia.Images.search.png", typeof(ObjectCreater).Assembly),
                    WidthRequest = 30,
                    HeightRequest = 30,
                    VerticalOptions = LayoutOptions.Start
                };
                // With no choices, the body (items and search icon) is hidden and labelNoValue is
                // shown instead. This is decided once here.
                StackLayout body = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { items, imageSearch },
                    IsVisible = values.Count > 0
                };
                Label labelNoValue = new Label
                {
                    Text = "Nessun valore disponibile",
                    TextColor = Color.Gray,
                    FontSize = 14,
                    IsVisible = values.Count == 0
                };
                // Shared by Select and Fill: Fill rebuilds it, and Select reads it to repaint each
                // item.
                List<CustomPickerUI> choices = new List<CustomPickerUI>();

                void Select()
                {
                    foreach (CustomPickerUI choice in choices)
                    {
                        // The comparison is by reference, since SelectedItem is an object. An item
                        // equal in content but a different instance does not count as selected.
                        choice.Stack.TapElement(true, choice.Item == picker.SelectedItem);
                    }
                }

                void Fill()
                {
                    items.Children.Clear();
                    choices.Clear();
                    // If ItemsSource is not a List<DictionaryAppCustomValues>, no item is built.
                    // The body's visibility is not changed here.
                    foreach (DictionaryAppCustomValues item in picker.ItemsSource as List<DictionaryAppCustomValues> ?? new List<DictionaryAppCustomValues>())
                    {
                        Label label = new Label
                        {
                            Text = item.Value,
                            FontSize = FontSizeOf(objectUI),
                            VerticalOptions = LayoutOptions.Center
                        };
                        CustomStackPicker stackChoice = new CustomStackPicker
                        {
                            BaseUIObject = objectUI,
                            Padding = new Thickness(10, 8),
                            Children = { label }
                        };
                        CustomPickerUI choice = new CustomPickerUI(item, stackChoice);
                        stackChoice.OnRefresh += () =>
                        {
                            // Selected items take the button colours; the others take the fixed
                            // background and black text.
                            stackChoice.BackgroundColor = stackChoice.IsSelected ? Session.GetColor(ColorStyle.ButtonBackground) : Color.FromHex("#EEEEEE");
                            label.TextColor = stackChoice.IsSelected ? Session.GetColor(ColorStyle.ButtonTextColor, true) : Color.Black;
                        };
                        stackChoice.OnElementTapped += (force, value) =>
                        {
                            try
                            {
                                // The item's tap has already cleared the value and toggled itself.
                                object before = picker.SelectedItem;
                                // On an editable form, the selection follows the item's own state:
                                // selected picks it, deselected sets null. This raises
                                // SelectedIndexChanged, whose handler stores the value.
                                if (IsEditable(body))
                                {
                                    picker.SelectedItem = stackChoice.IsSelected ? choice.Item : null;
                                }
                                // If the selection did not change, because the form is read-only
                                // or the item was already the pick, no event fires. The value
                                // cleared by the tap is restored from before here.
                                if (before == picker.SelectedItem)
                                {
                                    objectUI.Value = before ?? string.Empty;
                                }
                                // Repainting every item takes back the toggle of an item tapped on
                                // a read-only form.
                                Select();
                            }
                            catch (Exception ex)
                            {
                                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateCustomPicker OnElementTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                            }
                        };
                        choices.Add(choice);
                        items.Children.Add(stackChoice);
                    }
                    Select();
                }

                // The first fill runs before the PropertyChanged handler is attached, so it
                // happens once here and not twice.
                Fill();
                stack.Children.Add(body);
                stack.Children.Add(labelNoValue);
                stack.Children.Add(picker);
                // Disabling the outer stack is what IsEditable finds from the body, the items and
                // the search icon.
                stack.IsEnabled = !readOnly;

                TapGestureRecognizer tapSearch = new TapGestureRecognizer();
                tapSearch.Tapped += async (sender, e) =>
                {
                    try
                    {
                        if (!IsEditable(body))
                        {
                            return;
                        }
                        // The popup gets the hidden picker, so whatever it picks comes back
                        // through SelectedIndexChanged like a tap on an item.
                        await (navigation ?? body.Navigation).PushPopupAsync(new PickerPopup(picker.ItemsSource as List<DictionaryAppCustomValues> ?? new List<DictionaryAppCustomValues>(), objectUI, picker, mainPage));
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateCustomPicker Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                    }
                };
                imageSearch.GestureRecognizers.Add(tapSearch);

                listComponents?.Add(new ComponentObject(objectUI.Name, body, new List<Condition>(), labelNoValue, picker));
                picker.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == Picker.ItemsSourceProperty.PropertyName)
                    {
                        // When another field refills the choices, the items are rebuilt and
                        // repainted against the current SelectedItem.
                        Fill();
                    }
                };
                picker.SelectedIndexChanged += (sender, e) =>
                {
                    Select();
                    // A cleared choice is stored as "". OnValueChanged sets TypeValue from the
                    // type of what it is given.
                    OnValueChanged(objectUI, (object)(picker.SelectedItem as DictionaryAppCustomValues) ?? string.Empty, listComponents, mainPage);
                };
                return stack;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateCustomPicker", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return stack;
            }
        }

        /// <summary>
        /// A text field filled by the barcode camera: the icon opens ScannerPopup and the scanned
        /// text becomes the value. The text can also be typed.
        /// </summary>
        public StackLayout CreateScanner(BaseUIObject objectUI, List<ComponentObject> listComponents, INavigation navigation, MainPage mainPage, object parent, bool isSection, bool readOnly)
        {
            StackLayout stack = new StackLayout();
            try
            {
                CustomEntry entry = new CustomEntry
                {
                    StyleId = objectUI.Name,
                    Placeholder = TextOf(objectUI.Placeholder),
                    Text = TextOf(objectUI.Value),
                    FontSize = FontSizeOf(objectUI),
                    TextColor = ColorOf(objectUI.TextColor, Color.Black),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                objectUI.Value = entry.Text;
                CustomImage imageScan = new CustomImage
                {
                    Source = ImageSource.FromResource("EltaNia.Images.code.png", typeof(ObjectCreater).Assembly),
                    WidthRequest = 30,
                    HeightRequest = 30,
                    VerticalOptions = LayoutOptions.Center
                };
                // The entry takes all remaining width in the star column, and the icon keeps its
                // own size in the auto column.
                Grid grid = new Grid
                {
                    ColumnSpacing = 5,
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto } }
                };
                grid.Children.Add(entry, 0, 0);
                grid.Children.Add(imageScan, 1, 0);
                stack = CreateFrameContainer(grid, readOnly, objectUI.WidthRequest);

                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += async (sender, e) =>
                {
                    try
                    {
                        if (!IsEditable(imageScan))
                        {
                            return;
                        }
                        // Any status other than Granted stops here with a message, and the popup
                        // is not opened.
                        if (await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CameraPermission>() != PermissionStatus.Granted)
                        {
                            DependencyService.Get<IGetToast>().GetToast("È necessaria l'autorizzazione alla fotocamera per leggere il codice.", "", true);
                            return;
                        }
                        ScannerPopup scanner = new ScannerPopup();
                        // The scanned text is written into the entry, which raises TextChanged.
                        // The scan is therefore stored and marks the page as modified exactly as
                        // typing does.
                        scanner.OnScannerScanResult += (text) => entry.Text = text;
                        await (navigation ?? imageScan.Navigation).PushPopupAsync(scanner);
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateScanner Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                    }
                };
                imageScan.GestureRecognizers.Add(tap);

                // Attached after the initial text, as in CreateEntry, so building the form does
                // not mark it as modified.
                entry.TextChanged += (sender, e) => OnValueChanged(objectUI, e.NewTextValue ?? string.Empty, listComponents, mainPage);
                return stack;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateScanner", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return stack;
            }
        }

        /// <summary>
        /// A shortcut to one of the page's own commands, the ShortcutType in the Value (name or
        /// number): save, cancel, position, photo, audio or video. A shortcut to a media the app
        /// does not use is hidden. Saving is not possible on a read-only page, so the save
        /// shortcut is registered to be enabled by edit mode; the others stay usable as the
        /// page's own buttons do.
        /// </summary>
        public View CreateShortcut(BaseUIObject objectUI, List<ComponentObject> listComponents, MainPage mainPage, INavigation navigation, bool readOnly)
        {
            StackLayout shortcut = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Padding = new Thickness(5)
            };
            try
            {
                shortcut.StyleId = objectUI.Name;
                shortcut.HorizontalOptions = LayoutOptionsOf(objectUI.Align);
                // TryParse accepts a member name in any case, and also numeric text. Numeric text
                // parses even when no member has that number, so IsDefined is what rejects an
                // undefined one, which leaves the shortcut hidden.
                if (!Enum.TryParse(TextOf(objectUI.Value), true, out ShortcutType type) || !Enum.IsDefined(typeof(ShortcutType), type))
                {
                    shortcut.IsVisible = false;
                    return shortcut;
                }

                // Without a loaded app, an empty App is used, so the media shortcuts read its
                // flags instead of throwing.
                CalbeVo.App app = (Session.AppWithValues ?? new AppPlusCustomValues()).App ?? new CalbeVo.App();
                // Save keeps this default icon, because the switch has no case for it. Save and
                // Cancel are never hidden by the app's flags.
                string icon = "save.png";
                switch (type)
                {
                    case ShortcutType.Cancel:
                        icon = "cancel_blk.png";
                        break;
                    case ShortcutType.Position:
                        icon = "pin.png";
                        shortcut.IsVisible = app.PositionEnabled;
                        break;
                    case ShortcutType.Photo:
                        icon = "photo_blk.png";
                        shortcut.IsVisible = app.PhotoEnabled;
                        break;
                    case ShortcutType.Audio:
                        icon = "audio.png";
                        shortcut.IsVisible = app.AudioEnabled;
                        break;
                    case ShortcutType.Video:
                        icon = "video.png";
                        shortcut.IsVisible = app.VideoEnabled;
                        break;
                }
                shortcut.Children.Add(new CustomImage
                {
                    Source = ImageSource.FromResource("EltaNia.Images." + icon, typeof(ObjectCreater).Assembly),
                    WidthRequest = 30,
                    HeightRequest = 30,
                    VerticalOptions = LayoutOptions.Center
                });
                shortcut.Children.Add(new Label
                {
                    Text = objectUI.Label,
                    TextColor = ColorOf(objectUI.TextColor, Color.Black),
                    FontSize = FontSizeOf(objectUI),
                    VerticalOptions = LayoutOptions.Center
                });
                // Only the save shortcut follows readOnly. The other kinds stay enabled on a
                // read-only form.
                if (type == ShortcutType.Save)
                {
                    shortcut.IsEnabled = !readOnly;
                    listComponents?.Add(new ComponentObject(objectUI.Name, shortcut, new List<Condition>()));
                }

                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += (sender, e) =>
                {
                    try
                    {
                        // Without a page, the tap does nothing. IsEditable still applies to every
                        // kind, so a shortcut inside a disabled layout is ignored.
                        if (mainPage == null || !IsEditable(shortcut))
                        {
                            return;
                        }
                        switch (type)
                        {
                            case ShortcutType.Save:
                                // The shortcut itself is passed as the sender, with empty event
                                // arguments, as if the page's own control had been tapped.
                                mainPage.OnSaveTapped(shortcut, EventArgs.Empty);
                                break;
                            case ShortcutType.Cancel:
                                mainPage.OnCancelTapped(shortcut, EventArgs.Empty);
                                break;
                            case ShortcutType.Position:
                                mainPage.OnPinTapped(shortcut, EventArgs.Empty);
                                break;
                            case ShortcutType.Photo:
                                mainPage.OnPhotoTapped(shortcut, EventArgs.Empty);
                                break;
                            case ShortcutType.Audio:
                                mainPage.OnAudioTapped(shortcut, EventArgs.Empty);
                                break;
                            case ShortcutType.Video:
                                mainPage.OnVideoTapped(shortcut, EventArgs.Empty);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateShortcut Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                    }
                };
                shortcut.GestureRecognizers.Add(tap);
                return shortcut;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "CreateShortcut", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return shortcut;
            }
        }

        /// <summary>
        /// Runs the app's remote method and shows its answer: the refusal message, or the first
        /// item of the data sent back. The page is dimmed meanwhile.
        /// </summary>
        public static async Task ExecuteDLL(ExecuteMethodRequest request, MainPage mainPage, INavigation navigation)
        {
            try
            {
                mainPage?.ShowBackground(true);
                // An empty answer shows a generic error message. The return still runs the finally
                // block, so the background is hidden again.
                string json = await ServiceClient.SendData("DataWS/ExecuteMethod", request, navigation);
                if (string.IsNullOrEmpty(json))
                {
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare");
                    return;
                }
                WSResponse response = JsonConvert.DeserializeObject<WSResponse>(json);
                if (response.IsValid)
                {
                    // Only the first item of ListData is shown. A missing RequestAcceptedInfo, or
                    // a null or empty list, shows nothing.
                    object answer = (response.RequestAcceptedInfo ?? new RequestAccepted()).ListData?.FirstOrDefault();
                    if (answer != null)
                    {
                        DependencyService.Get<IGetToast>().GetToast(answer.ToString());
                    }
                }
                else
                {
                    DependencyService.Get<IGetToast>().GetToast((response.RequestRefusedInfo ?? new RequestFailed()).Message);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "ExecuteDLL", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // This runs on success, on an early return and after a logged exception alike, so
                // the page is never left dimmed.
                mainPage?.HideBackground();
            }
        }

        /// <summary>
        /// Keeps the new value in the page object, then lets the fields that depend on this one
        /// check their conditions and refill their choices, and marks the page as modified.
        /// </summary>
        private void OnValueChanged(BaseUIObject objectUI, object value, List<ComponentObject> listComponents, MainPage mainPage)
        {
            try
            {
                objectUI.Value = value;
                // The type of the value decides TypeValue. A DictionaryAppCustomValues or a
                // checklist gets its own kind; strings, dates, times and doubles get Default.
                objectUI.TypeValue = value is DictionaryAppCustomValues ? TypeObjectValue.DictionaryAppValues : value is List<CheckListObjectUI> ? TypeObjectValue.ListCheckListObjectUI : TypeObjectValue.Default;
                // The loop runs over a copy, so a refresh that adds or removes registrations does
                // not break the enumeration. Each component is told which field changed.
                foreach (ComponentObject component in (listComponents ?? new List<ComponentObject>()).ToList())
                {
                    component.RefreshConditions(objectUI.Name);
                    component.RefreshCustomValues(objectUI.Name, value);
                }
                // This runs for every real change. Controls attach their handlers only after the
                // initial value, so building the form does not reach here.
                mainPage?.SetLabelModifiedVisiblity(true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "OnValueChanged", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// A checklist row was checked or unchecked, by the user or by its binding while the row
        /// is built; only a real change counts, and a read-only list takes the check back.
        /// </summary>
        private void OnRowChecked(CheckBox box, bool isChecked, ListView listView, BaseUIObject objectUI, List<ComponentObject> listComponents, MainPage mainPage)
        {
            try
            {
                // A box whose BindingContext is not a row yet, as can happen while its cell is
                // being created, is ignored.
                if (!(box.BindingContext is CheckListObjectUI item))
                {
                    return;
                }
                // The earlier state is read from the stored value, not from item.Checkbox, because
                // the two-way binding has already written the new state into the item.
                bool wasChecked = (ParseList<CheckListObjectUI>(objectUI.Value) ?? new List<CheckListObjectUI>()).Any(x => x.Id == item.Id);
                // On a read-only list the change is taken back. Setting box.IsChecked raises
                // CheckedChanged again, and that second call sees no change and returns.
                if (wasChecked != isChecked && !IsEditable(listView))
                {
                    item.Checkbox = wasChecked;
                    box.IsChecked = wasChecked;
                    return;
                }
                item.Checkbox = isChecked;
                // Events raised by the binding while a row is built match the stored state, so
                // they do not mark the page as modified.
                if (wasChecked != isChecked)
                {
                    OnValueChanged(objectUI, CheckedValue(listView), listComponents, mainPage);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ObjectCreater", "OnRowChecked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// The checked rows, or an empty string when none is checked, so that an empty checklist
        /// counts as an empty field.
        /// </summary>
        private static object CheckedValue(ListView listView)
        {
            // The checked rows keep the order of the source list. A source that is not a
            // List<CheckListObjectUI> counts as no rows.
            List<CheckListObjectUI> rows = (listView.ItemsSource as List<CheckListObjectUI> ?? new List<CheckListObjectUI>()).Where(x => x.Checkbox).ToList();
            return rows.Count > 0 ? (object)rows : string.Empty;
        }

        private static bool SameChecked(object first, object second)
        {
            // Both sides go through ParseList, so a list, a JArray, JSON text or "" can be
            // compared. "" counts as no rows. The Ids are sorted, so [3, 1] equals [1, 3], but
            // duplicates count: [1, 1] differs from [1].
            List<long> firstIds = (ParseList<CheckListObjectUI>(first) ?? new List<CheckListObjectUI>()).Select(x => x.Id).OrderBy(x => x).ToList();
            List<long> secondIds = (ParseList<CheckListObjectUI>(second) ?? new List<CheckListObjectUI>()).Select(x => x.Id).OrderBy(x => x).ToList();
            return firstIds.SequenceEqual(secondIds);
        }

        /// <summary>
        /// The app's custom values for the field, kept to those that refer to the current value
        /// of the field named in ReferencedKey; without custom values, the Placeholder's list.
        /// </summary>
        private List<DictionaryAppCustomValues> CustomValuesOf(BaseUIObject objectUI)
        {
            // The field name must equal ElementKey exactly. When several entries match, the first
            // one is used.
            AppCustomValuesReturn custom = ((Session.AppWithValues ?? new AppPlusCustomValues()).ListCustomValues ?? new List<AppCustomValuesReturn>()).FirstOrDefault(x => (x.ElementKey ?? string.Empty).Equals(objectUI.Name));
            if (custom == null)
            {
                return ParseList<DictionaryAppCustomValues>(objectUI.Placeholder) ?? new List<DictionaryAppCustomValues>();
            }
            List<DictionaryAppCustomValues> values = custom.DictionaryValues ?? new List<DictionaryAppCustomValues>();
            if (string.IsNullOrEmpty(custom.ReferencedKey))
            {
                // ToList gives a new list, so changes made to the returned choices do not reach
                // the session's list.
                return values.ToList();
            }

            // The referenced field is read from the whole form in Session.Pages, wherever it is,
            // as text in the form GetValueOfComponent gives.
            string source = GetValueOfComponent(custom.ReferencedKey, Session.Pages.Objects);
            if (string.IsNullOrEmpty(source))
            {
                // An empty referenced field gives no choices at all, not all of them.
                return new List<DictionaryAppCustomValues>();
            }
            List<CheckListObjectUI> checkedRows = ParseList<CheckListObjectUI>(source);
            if (checkedRows != null)
            {
                List<string> ids = checkedRows.Select(x => x.Id.ToString()).ToList();
                // The checked Ids are compared as text with each value's ReferencedKey. For
                // example, checked Ids 4 and 9 keep the values whose ReferencedKey is "4" or "9".
                return values.Where(x => ids.Contains(x.ReferencedKey)).ToList();
            }
            DictionaryAppCustomValues picked = ParseObject<DictionaryAppCustomValues>(source);
            // A picked custom value is matched by its Key as invariant text. Any other field, such
            // as a text field or a plain picker, is matched by its raw text, compared exactly and
            // case-sensitively.
            string key = picked != null ? Convert.ToString(picked.Key, CultureInfo.InvariantCulture) : source;
            return values.Where(x => (x.ReferencedKey ?? string.Empty).Equals(key)).ToList();
        }

        private static void AddRegexChecker(BaseUIObject objectUI, List<RegexChecker> listRegexChecker)
        {
            // An empty pattern would fail the whole regex check, so only real ones are added.
            if (listRegexChecker != null && !string.IsNullOrEmpty(objectUI.Regex))
            {
                listRegexChecker.Add(new RegexChecker(objectUI, objectUI.Regex, objectUI.RegexMessage));
            }
        }

        /// <summary>
        /// Rules that compare the field with a number (for a text field, the bounds are numbers).
        /// </summary>
        private static bool IsNumeric(BaseUIObject objectUI)
        {
            // Six comparison operators make a field numeric. A null rule list, or rules with other
            // operators only, keep the text keyboard.
            return (objectUI.ListRule ?? new List<Rule>()).Any(x => x.OperatorCheck == TypeRule.GreaterThan || x.OperatorCheck == TypeRule.LowerThan || x.OperatorCheck == TypeRule.GreaterThanOrEquals || x.OperatorCheck == TypeRule.LowerThanOrEquals || x.OperatorCheck == TypeRule.Between || x.OperatorCheck == TypeRule.BetweenOrEquals);
        }

        /// <summary>
        /// A control takes input only while it and every layout around it are enabled: read-only
        /// pages disable the field's frame, not the control.
        /// </summary>
        private static bool IsEditable(Element element)
        {
            // The walk goes up through every parent to the root. An element not attached to a
            // parent is judged by its own IsEnabled alone.
            for (Element current = element; current != null; current = current.Parent)
            {
                if (current is VisualElement visual && !visual.IsEnabled)
                {
                    return false;
                }
            }
            return true;
        }

        private static IEnumerable<SectionUIDefinition> SectionsOf(List<SectionUIList> pages)
        {
            // Null pages, null section lists and null sections are skipped, so a partial
            // definition yields fewer sections instead of throwing.
            return (pages ?? new List<SectionUIList>()).Where(x => x != null).SelectMany(x => x.Objects ?? new List<SectionUIDefinition>()).Where(x => x != null);
        }

        private static IEnumerable<BaseUIObject> ObjectsOf(List<SectionUIList> pages)
        {
            return SectionsOf(pages).SelectMany(ObjectsOf);
        }

        private static IEnumerable<BaseUIObject> ObjectsOf(SectionUIDefinition section)
        {
            if (section == null)
            {
                return Enumerable.Empty<BaseUIObject>();
            }
            // Each row has four columns, read in order from Column1 to Column4. A null column or a
            // column without objects is skipped, so field order is page, section, row, column,
            // then object.
            return (section.Objects ?? new List<RowUI>()).Where(x => x != null)
                .SelectMany(x => new[] { x.Column1, x.Column2, x.Column3, x.Column4 })
                .Where(x => x != null && x.Objects != null)
                .SelectMany(x => x.Objects)
                .Where(x => x != null);
        }

        /// <summary>
        /// A value as text. A saved record gives back dates as DateTime and pick lists as JSON
        /// tokens, so both forms are handled.
        /// </summary>
        private static string TextOf(object value)
        {
            // The order of the cases matters. A string and a DateTime are both IConvertible, and
            // would otherwise be formatted by the current culture instead of being kept as they
            // are or written as dd/MM/yyyy.
            switch (value)
            {
                case null:
                    return string.Empty;
                case string text:
                    return text;
                case DateTime date:
                    return date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                case TimeSpan time:
                    // The hh\:mm format keeps hours and minutes only. For example, 9 h 5 min gives
                    // "09:05", and the days of a span longer than 24 hours are dropped.
                    return time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
                case JValue token:
                    // A Json.NET value token is unwrapped and formatted as its inner value. For
                    // example, a token holding true gives "True".
                    return TextOf(token.Value);
                case IConvertible convertible:
                    return convertible.ToString(CultureInfo.CurrentCulture);
                default:
                    // Lists and other objects become JSON text. This is how a checklist or a
                    // picked custom value travels as text.
                    return JsonConvert.SerializeObject(value);
            }
        }

        private static DateTime? DateOf(object value)
        {
            if (value is DateTime date)
            {
                return date;
            }
            string text = TextOf(value);
            // The exact dd/MM/yyyy form is tried first, so the text this class writes is always
            // read back the same way, whatever the current culture.
            if (DateTime.TryParseExact(text, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime exact))
            {
                return exact;
            }
            if (!string.IsNullOrWhiteSpace(text) && DateTime.TryParse(text, out DateTime parsed))
            {
                return parsed;
            }
            return null;
        }

        private static TimeSpan? TimeOf(object value)
        {
            if (value is TimeSpan time)
            {
                return time;
            }
            if (value is DateTime date)
            {
                return date.TimeOfDay;
            }
            string text = TextOf(value);
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            // The invariant TimeSpan parse comes first, so "14:30" gives 14 h 30 min. Only text it
            // cannot read falls through to DateTime.TryParse.
            if (TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out TimeSpan parsed))
            {
                return parsed;
            }
            if (DateTime.TryParse(text, out DateTime dateTime))
            {
                return dateTime.TimeOfDay;
            }
            return null;
        }

        private static bool BoolOf(object value)
        {
            if (value is bool flag)
            {
                return flag;
            }
            // Text is parsed case-insensitively, so "True" and "false" both work. A failed parse
            // gives false.
            return bool.TryParse(TextOf(value), out bool parsed) && parsed;
        }

        private static double? DoubleOf(object value)
        {
            if (value is double number)
            {
                return number;
            }
            string text = TextOf(value);
            // The current culture is tried first and the invariant culture second.
            // NumberStyles.Any also allows signs, currency symbols and group separators.
            if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out double parsed) || double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out parsed))
            {
                return parsed;
            }
            return null;
        }

        /// <summary>
        /// A list given as itself, as JSON text or as a JSON token; null when it is none of them.
        /// </summary>
        private static List<T> ParseList<T>(object value)
        {
            try
            {
                switch (value)
                {
                    case null:
                        return null;
                    case List<T> list:
                        // A List<T> is returned as the same instance. Callers that change the rows
                        // must copy them, as CreateListView does.
                        return list;
                    case IEnumerable<T> sequence:
                        return sequence.ToList();
                    case JArray array:
                        return array.ToObject<List<T>>();
                    case string text:
                        // Only text starting with "[" after leading spaces is deserialized. Other
                        // text gives null, and invalid JSON throws into the catch, which also
                        // gives null.
                        return text.TrimStart().StartsWith("[") ? JsonConvert.DeserializeObject<List<T>>(text) : null;
                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static T ParseObject<T>(object value) where T : class
        {
            try
            {
                switch (value)
                {
                    case T item:
                        return item;
                    case JObject token:
                        return token.ToObject<T>();
                    case string text:
                        // Only text starting with "{" is deserialized. Unreadable JSON or another
                        // shape gives null through the catch.
                        return text.TrimStart().StartsWith("{") ? JsonConvert.DeserializeObject<T>(text) : null;
                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static List<string> StringsOf(object value)
        {
            // Null entries are dropped, so the picker never lists a null choice.
            return (ParseList<string>(value) ?? new List<string>()).Where(x => x != null).ToList();
        }

        private static bool SameKey(object first, object second)
        {
            // Convert.ToString turns null into an empty string, so a null key and "" compare
            // equal. A number and its text, such as 5 and "5", compare equal too.
            return Convert.ToString(first, CultureInfo.InvariantCulture) == Convert.ToString(second, CultureInfo.InvariantCulture);
        }

        private static bool TryParseSize(string text, out double size)
        {
            // A null or unreadable text makes TryParse fail. Zero and negative sizes are refused,
            // so callers keep their default layout.
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out size) && size > 0;
        }

        /// <summary>
        /// The field's font size, 16 when the definition gives none.
        /// </summary>
        private static double FontSizeOf(BaseUIObject objectUI) => objectUI.FontSize > 0 ? objectUI.FontSize : 16;

        private static Color ColorOf(string hex, Color fallback)
        {
            try
            {
                // An empty hex string or one FromHex cannot read gives the fallback, so a bad
                // colour in the definition never stops a control from being built.
                return string.IsNullOrEmpty(hex) ? fallback : Color.FromHex(hex);
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        private static ImageSource ImageSourceOf(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }
            // Only absolute http and https addresses load from the web. Other schemes go on to the
            // checks below.
            if (Uri.TryCreate(source, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                return ImageSource.FromUri(uri);
            }
            if (source.StartsWith("EltaNia.Images."))
            {
                return ImageSource.FromResource(source, typeof(ObjectCreater).Assembly);
            }
            // Any other text is taken as a file name. For example, "logo.png" loads from the
            // platform's files.
            return ImageSource.FromFile(source);
        }

        private static LayoutOptions LayoutOptionsOf(AlignElement align)
        {
            switch (align)
            {
                case AlignElement.Center:
                    return LayoutOptions.Center;
                case AlignElement.Right:
                    return LayoutOptions.End;
                case AlignElement.Fill:
                    return LayoutOptions.Fill;
                case AlignElement.LeftAndExpand:
                    return LayoutOptions.StartAndExpand;
                case AlignElement.CenterAndExpand:
                    return LayoutOptions.CenterAndExpand;
                case AlignElement.RightAndExpand:
                    return LayoutOptions.EndAndExpand;
                case AlignElement.FillAndExpand:
                    return LayoutOptions.FillAndExpand;
                default:
                    // Left, and any value with no case here, align to the start.
                    return LayoutOptions.Start;
            }
        }

        private static TextAlignment TextAlignmentOf(AlignElement align)
        {
            switch (align)
            {
                case AlignElement.Center:
                case AlignElement.CenterAndExpand:
                    return TextAlignment.Center;
                case AlignElement.Right:
                case AlignElement.RightAndExpand:
                    return TextAlignment.End;
                default:
                    // Fill, FillAndExpand, Left and LeftAndExpand, or an unlisted value, all give
                    // start alignment for the text.
                    return TextAlignment.Start;
            }
        }
    }
}
