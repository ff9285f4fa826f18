/*
 * One test starts the app and checks that it reaches the login page, that Session holds the
 * VisibleSupportEmail parameter, and that a non-empty UID is in secure storage. The assembly
 * attribute turns off parallel runs across every test class in this assembly.
 */
using EltaNia.Pages;
using EltaNia.Services;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EltaNia.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public async Task WithNothingStoredTheAppLoadsTheParametersAndShowsTheLoginPage()
        {
            StartApp();

            Assert.NotNull(await Wait.ForPage<LoginPage>());
            Assert.Contains(Session.ApplicationParameters, x => x.KeyDict == "VisibleSupportEmail");
            Assert.False(string.IsNullOrEmpty(await Xamarin.Essentials.SecureStorage.GetAsync("UID")));
        }
    }
}
