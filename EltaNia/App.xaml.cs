using EltaNia.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// The auto-login page decides whether the login page or the app list comes next.
        /// </summary>
        public App()
        {
            InitializeComponent();

            MainPage = new AutoLoginPage();
        }
    }
}
