/*
 * Checks that a cold start on a Hong Kong Chinese locale with no saved language opens the tunnel
 * page under its shell route, with Chinese toolbar text, before stopping the device.
 */
using LanteVo.Views;
using Xamarin.Forms;
using Xunit;

namespace LanteVo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheTunnelPageInTheDevicesLanguage()
        {
            var device = Phone.Start(lang: "zh_HK.UTF-8");

            var page = Assert.IsType<TunnelPage>(device.Screen());
            Assert.False(App.IsEnglish);
            Assert.Equal("重新整理", page.ToolbarItems[0].Text);
            Assert.Equal("//driving/traffic/tunnel", Shell.Current.Title);
            device.Stop();
        }
    }
}
