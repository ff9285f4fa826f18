using CalbeVo;
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EltaNia.Helpers
{
    /// <summary>
    /// Builds the form's controls from the app's definition and reads their values back.
    /// </summary>
    public class ObjectCreater
    {
        public static ObjectCreater Instance { get; } = new ObjectCreater();

        /// <summary>
        /// The layout of the page built last; the shared instance works on that page.
        /// </summary>
        public StackLayout StackContentApp { get; set; }

        public void AddBoldFontFamily(Label label)
        {
            label.FontFamily = (OnPlatform<string>)Application.Current.Resources["BoldFont"];
        }

        /// <summary>
        /// The regular font is the platform's default one.
        /// </summary>
        public void AddNormalFontFamily(Label label)
        {
            label.FontFamily = string.Empty;
        }

        /// <summary>
        /// One PickerBinding per entry, in the dictionary's order.
        /// </summary>
        public static List<PickerBinding> GetListBinding(Dictionary<object, string> values)
        {
            return values.Select(x => new PickerBinding(x.Key, x.Value)).ToList();
        }

        public bool ExistComponentFromName(string name, List<SectionUIList> pages)
        {
            throw new NotImplementedException();
        }

        public string GetValueOfComponent(string name, List<SectionUIList> pages, bool isSection = false, SectionUIDefinition sectionDef = null)
        {
            throw new NotImplementedException();
        }

        public string CountSection1N(string sectionName, List<SectionUIList> pages)
        {
            throw new NotImplementedException();
        }

        public StackLayout CreateContainerComponent(BaseUIObject objectUI, List<ComponentObject> listComponents, PrimaryObject primaryObject)
        {
            throw new NotImplementedException();
        }

        public StackLayout CreateFrameContainer(View control, bool readOnly, string widthRequest)
        {
            throw new NotImplementedException();
        }

        public View CreateEntry(BaseUIObject objectUI, List<RegexChecker> listRegexChecker, List<ComponentObject> listComponents, bool isPassword, MainPage mainPage)
        {
            throw new NotImplementedException();
        }

        public View CreateDatePicker(BaseUIObject objectUI, List<ComponentObject> listComponents, bool isEditing, MainPage mainPage)
        {
            throw new NotImplementedException();
        }

        public StackLayout CreatePicker(BaseUIObject objectUI, List<ComponentObject> listComponents, INavigation navigation, MainPage mainPage, object parent, bool isSection, bool readOnly)
        {
            throw new NotImplementedException();
        }

        public Switch CreateSwitch(BaseUIObject objectUI, List<ComponentObject> listComponents, bool readOnly, MainPage mainPage)
        {
            throw new NotImplementedException();
        }

        public void CreateSlider(BaseUIObject objectUI, List<ComponentObject> listComponents, StackLayout container, bool readOnly, MainPage mainPage)
        {
            throw new NotImplementedException();
        }

        public StackLayout CreateListView(BaseUIObject objectUI, List<ComponentObject> listComponents, List<CheckListObjectUI> items, MainPage mainPage, bool readOnly)
        {
            throw new NotImplementedException();
        }

        public View CreateImage(BaseUIObject objectUI, List<ComponentObject> listComponents)
        {
            throw new NotImplementedException();
        }

        public View CreateEditor(BaseUIObject objectUI, List<RegexChecker> listRegexChecker, List<ComponentObject> listComponents, MainPage mainPage, ScrollView scrollParentContent, List<View> listInvertVisible, bool isEditing)
        {
            throw new NotImplementedException();
        }

        public View CreateLabel(BaseUIObject objectUI, List<ComponentObject> listComponents, bool isHtml)
        {
            throw new NotImplementedException();
        }

        public View CreateTimePicker(BaseUIObject objectUI, List<ComponentObject> listComponents, MainPage mainPage)
        {
            throw new NotImplementedException();
        }

        public View CreateButton(BaseUIObject objectUI, List<ComponentObject> listComponents, MainPage mainPage, INavigation navigation, bool readOnly)
        {
            throw new NotImplementedException();
        }

        public StackLayout CreateCustomPicker(BaseUIObject objectUI, List<ComponentObject> listComponents, INavigation navigation, MainPage mainPage, object parent, bool isSection, bool readOnly)
        {
            throw new NotImplementedException();
        }

        public StackLayout CreateScanner(BaseUIObject objectUI, List<ComponentObject> listComponents, INavigation navigation, MainPage mainPage, object parent, bool isSection, bool readOnly)
        {
            throw new NotImplementedException();
        }

        public View CreateShortcut(BaseUIObject objectUI, List<ComponentObject> listComponents, MainPage mainPage, INavigation navigation, bool readOnly)
        {
            throw new NotImplementedException();
        }

        public static Task ExecuteDLL(ExecuteMethodRequest request, MainPage mainPage, INavigation navigation)
        {
            throw new NotImplementedException();
        }
    }
}
