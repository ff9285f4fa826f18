/*
 * Footer content view whose only code-behind logic, after building its XAML, is loading FooterImg
 * from the assembly's embedded plus.png image.
 */
using EltaNia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterListView : ContentView
    {
        public FooterListView()
        {
            InitializeComponent();           

            FooterImg.Source = ImageSource.FromResource("EltaNia.Images.plus.png");
        }
    }
}
