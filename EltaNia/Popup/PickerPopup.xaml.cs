/*
 * Shows a popup where the user picks one value for a form field, from either plain strings or
 * key/value entries, with a search box that filters the visible list. Each list constructor fills
 * one of two list views, hides the other, and sets isCustom; every handler then reads isCustom to
 * pick the matching list view and backing list. A tap writes the choice to the field object and to
 * the linked picker, marks the main page as modified when one was given, and closes the popup. The
 * list constructors and the handlers log exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EltaNia.Pages;
using EltaNia.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CalbeVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerPopup : PopupPage
    {
        /// <summary>
        /// Full string list kept unfiltered, so clearing the search box can restore every item.
        /// </summary>
        private List<string> list;
        /// <summary>
        /// Full key/value list kept unfiltered, for the same restore as the string list.
        /// </summary>
        private List<DictionaryAppCustomValues> listDictionary;
        private BaseUIObject objectUI;
        private Picker picker;
        /// <summary>
        /// True only when the key/value constructor was used; it decides which list view and list
        /// every handler works on.
        /// </summary>
        private bool isCustom;
        /// <summary>
        /// May be null; it is checked before the modified label is shown.
        /// </summary>
        private MainPage mainPage;

        public PickerPopup()
        {
            InitializeComponent();
            this.labelClose.Text = "ANNULLA";
            this.isCustom = false;
        }

        /// <summary>
        /// The call to this() runs InitializeComponent first, so the named controls exist before
        /// they are set here. A null objectUI throws at the title line; the exception is logged and
        /// the popup stays partly filled.
        /// </summary>
        public PickerPopup(List<string> list, BaseUIObject objectUI, Picker picker, MainPage mainPage) : this()
        {
            try
            {
                this.isCustom = false;

                this.labelTitle.Text = objectUI.Label;
                this.objectUI = objectUI;
                this.picker = picker;
                this.mainPage = mainPage;

                this.stackListFixed.IsVisible = true;
                this.stackListCustom.IsVisible = false;

                this.listViewFixed.ItemsSource = null;
                this.listViewFixed.ItemsSource = list;
                // Height is the row count times the row height plus 3, so five rows of height 40
                // give 203.
                this.listViewFixed.HeightRequest = (list.Count * this.listViewFixed.RowHeight) + 3;

                this.list = list;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(PickerPopup), $"{nameof(PickerPopup)}(string header)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Same setup as the string constructor, but it shows the custom list view and sets
        /// isCustom to true.
        /// </summary>
        public PickerPopup(List<DictionaryAppCustomValues> list, BaseUIObject objectUI, Picker picker, MainPage mainPage) : this()
        {
            try
            {
                this.isCustom = true;

                this.labelTitle.Text = objectUI.Label;
                this.objectUI = objectUI;
                this.picker = picker;
                this.mainPage = mainPage;

                this.stackListFixed.IsVisible = false;
                this.stackListCustom.IsVisible = true;

                this.listViewCustom.ItemsSource = null;
                this.listViewCustom.ItemsSource = list;
                this.listViewCustom.HeightRequest = (list.Count * this.listViewCustom.RowHeight) + 3;

                this.listDictionary = list;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(PickerPopup), $"{nameof(PickerPopup)}(string header)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        async void OnCloseTapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(PickerPopup), nameof(OnCloseTapped), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Writes the tapped item to objectUI and selects the matching item in the picker, so both
        /// show the same choice.
        /// </summary>
        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (!this.isCustom)
                {
                    var selected = e.Item.ToString();

                    this.objectUI.Value = selected;
                    // The picker's ItemsSource must be a List<string>, or the cast gives null and
                    // the call throws into the catch. With no equal string, an empty string is
                    // selected.
                    this.picker.SelectedItem = ((this.picker.ItemsSource as List<string>).Where(x => x.Equals(selected)).FirstOrDefault()) ?? string.Empty;
                }
                else
                {
                    var selected = e.Item as DictionaryAppCustomValues;

                    this.objectUI.Value = selected;
                    // Items are matched by Key, not by reference. With no match, a new empty entry
                    // is selected.
                    this.picker.SelectedItem = ((this.picker.ItemsSource as List<DictionaryAppCustomValues>).Where(x => x.Key.Equals(selected.Key)).FirstOrDefault()) ?? new DictionaryAppCustomValues();
                }

                if (this.mainPage != null)
                {
                    this.mainPage.SetLabelModifiedVisiblity(true);
                }

                // The popup closes only after the values are written, so an exception earlier
                // leaves it open.
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(PickerPopup), nameof(OnItemTapped), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // A blank or whitespace-only search restores the full list and its height.
                if (string.IsNullOrWhiteSpace(this.entrySearch.Text))
                {
                    if (this.isCustom)
                    {
                        this.listViewCustom.ItemsSource = null;
                        this.listViewCustom.ItemsSource = this.listDictionary;
                        this.listViewCustom.HeightRequest = (this.listDictionary.Count * this.listViewCustom.RowHeight) + 3;
                    }
                    else
                    {
                        this.listViewFixed.ItemsSource = null;
                        this.listViewFixed.ItemsSource = this.list;
                        this.listViewFixed.HeightRequest = (this.list.Count * this.listViewFixed.RowHeight) + 3;
                    }

                    return;
                }

                if (this.isCustom)
                {
                    // The match is a case-insensitive substring on Value using the trimmed text,
                    // so "  ros" matches "Rossi".
                    var items = this.listDictionary.Where(x => x.Value.ToLower().Contains(this.entrySearch.Text.Trim().ToLower())).ToList();

                    this.listViewCustom.ItemsSource = null;
                    this.listViewCustom.ItemsSource = items;
                    this.listViewCustom.HeightRequest = (items.Count * this.listViewCustom.RowHeight) + 3;
                }
                else
                {
                    // Same filter as the custom list, applied to the strings themselves. The
                    // height is then recomputed from the filtered count.
                    var items = this.list.Where(x => x.ToLower().Contains(this.entrySearch.Text.Trim().ToLower())).ToList();

                    this.listViewFixed.ItemsSource = null;
                    this.listViewFixed.ItemsSource = items;
                    this.listViewFixed.HeightRequest = (items.Count * this.listViewFixed.RowHeight) + 3;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(PickerPopup), nameof(OnSearchTextChanged), string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
