// Stand-in for the Acr.UserDialogs package: toasts and action sheets shown on the console and answered by Choose.
using System;
using System.Linq;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        // The action sheet on screen, or null when none is waiting for an answer.
        public ActionSheetConfig Shown { get; private set; }

        // The last line written by Toast, e.g. "Toast: Saved".
        public string LastToast { get; private set; }

        public IDisposable Toast(string message, TimeSpan? dueTime = null)
        {
            LastToast = "Toast: " + message;
            Console.Out.WriteLine(LastToast);
            return new Dismiss(() => { });
        }

        // A new sheet replaces one still shown; disposing the result dismisses the sheet without an answer.
        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            Console.Out.WriteLine("ActionSheet: " + config.Title);
            foreach (var option in config.Options)
            {
                Console.Out.WriteLine("  option: " + option.Text);
            }

            if (config.Cancel != null)
            {
                Console.Out.WriteLine("  cancel: " + config.Cancel.Text);
            }

            Shown = config;
            return new Dismiss(() =>
            {
                if (Shown == config)
                {
                    Shown = null;
                }
            });
        }

        // Picks the shown sheet's option (or cancel) with this text, dismisses the sheet and runs the option's action.
        public bool Choose(string text)
        {
            var picked = Shown?.Options.Concat(new[] { Shown.Cancel }).FirstOrDefault(o => o != null && o.Text == text);
            if (picked == null)
            {
                return false;
            }

            Shown = null;
            picked.Action?.Invoke();
            return true;
        }

        sealed class Dismiss : IDisposable
        {
            readonly Action action;

            public Dismiss(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                action();
            }
        }
    }
}
