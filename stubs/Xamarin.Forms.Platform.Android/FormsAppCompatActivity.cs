// Stand-in for Xamarin.Forms' Android platform: the activity that loads the Forms application,
// creates the renderer registered for its main page, and shows the page's alerts.
using System;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        global::Android.Views.View renderer;

        /// <summary>
        /// The alert on the screen, until a button of it is pressed.
        /// </summary>
        public AlertArguments ShownAlert { get; private set; }

        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);

            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, alert) =>
            {
                ShownAlert = alert;
                Console.WriteLine("Alert: {0} {1} [{2}] [{3}]", alert.Title, alert.Message, alert.Accept, alert.Cancel);
            });

            var page = application.MainPage;
            var rendererType = Registrar.Registered.GetHandlerTypeForObject(page);
            var shellRenderer = (ShellRenderer)Activator.CreateInstance(rendererType, this);
            shellRenderer.SetElement(page);
            renderer = shellRenderer;
            SetContentView(renderer);

            application.SendStart();
        }

        /// <summary>
        /// Presses the shown alert's button that has this text; false when none has it.
        /// </summary>
        public bool PressAlertButton(string text)
        {
            var alert = ShownAlert;
            if (alert == null || (text != alert.Accept && text != alert.Cancel))
                return false;

            ShownAlert = null;
            alert.SetResult(text == alert.Accept);
            return true;
        }

        protected override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
            renderer?.Dispose();
            renderer = null;
            base.OnDestroy();
        }
    }
}
