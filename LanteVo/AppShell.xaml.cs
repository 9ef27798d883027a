/*
 * Sets up the app shell from its XAML, registers a snapshot detail route and removes the "cases"
 * tab on iOS; after each navigation it sets the title to the new location and sends
 * "OnPageActive".
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace LanteVo
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because tabLocal exists only once the XAML is
            // loaded.
            RegisterRoutes();
        }

        void RegisterRoutes() {
            Routing.RegisterRoute("driving/traffic/snapshot/detail", typeof(Views.SnapshotDetailPage));
            if (Device.RuntimePlatform == Device.iOS) {
                var c = tabLocal.Items.FirstOrDefault(x => x.Route.SafeEquals("cases", true));
                if (c != null) tabLocal.Items.Remove(c);
            }
        }

        void OnNavigating(object sender, ShellNavigatingEventArgs e)
        {
        }

        void OnNavigated(object sender, ShellNavigatedEventArgs e)
        {
            // Any exception is swallowed here, so a failed title update or send never reaches the
            // navigation caller.
            try {
                Title = e.Current.Location.OriginalString;
                // The sender is null when MainPage is not an AppShell.
                MessagingCenter.Send((Application.Current.MainPage as AppShell), "OnPageActive");
            } catch (Exception) { }
        }
    }
}
