// Stand-in for the Xam.Plugin.TabView package: one tab, a header text and the view shown while it is selected.
using Xamarin.Forms;

namespace Xam.Plugin.TabView
{
    [ContentProperty("Content")]
    public class TabItem
    {
        public string HeaderText { get; set; }

        public View Content { get; set; }
    }
}
