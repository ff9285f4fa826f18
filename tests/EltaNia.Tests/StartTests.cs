using EltaNia.Pages;
using Host;
using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EltaNia.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task WithNothingStoredTheAppEndsOnTheLoginPage()
        {
            string data = Path.Combine(Path.GetTempPath(), "EltaNia.Tests", Guid.NewGuid().ToString());
            PhoneHost.Start("http://127.0.0.1:9/api/", data);

            Assert.IsType<LoginPage>(await Wait.ForPage<LoginPage>());
        }
    }
}
