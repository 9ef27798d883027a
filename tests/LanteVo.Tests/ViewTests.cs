/*
 * Checks view construction under the harness: the tab order of the tabbed view, that a pin view's
 * image source yields a stream, and that navigating after the device stops leaves the shown screen
 * unchanged.
 */
using System.Linq;
using LanteVo.Views;
using Xamarin.Forms;
using Xunit;

namespace LanteVo.Tests
{
    public class ViewTests
    {
        [Fact]
        public void TheTabbedViewHasFiveTabsInOrder()
        {
            Phone.Start();
            var tabs = App.GetTabbedView();

            Assert.Equal(new[] { "Tunnels", "Toilets", "Fuel Prices", "Petrol Stations", "Settings" }, tabs.Children.Select(t => t.Title));
            // The fourth tab is wrapped in a NavigationPage, so the page type is checked on its
            // RootPage.
            Assert.IsType<GasStationPage>(((NavigationPage)tabs.Children[3]).RootPage);
        }

        [Fact]
        public void APinViewShowsItsStationsImage()
        {
            Phone.Start();
            var image = new BindingPinView("shell").Find<Image>("image");

            // The stream is read asynchronously; the test waits for completion and then requires a
            // non-null result.
            var stream = ((IStreamImageSource)image.Source).GetStreamAsync();
            Phone.Until(() => stream.IsCompleted);
            Assert.NotNull(stream.Result);
        }

        [Fact]
        public void DestroyingTheActivityUnhooksTheShellRenderer()
        {
            var device = Phone.Start();
            var shown = device.Screen();
            device.Stop();

            // Entering a route after Stop must not replace the screen, because the stopped
            // activity no longer drives the shell.
            device.Enter("//setting");
            Assert.Same(shown, device.Screen());
        }
    }
}
