// Stand-in for the Xam.Plugin.TabView package: a row of tab headers above the selected tab's view, where tapping a header selects its tab; every tab shares the control's BindingContext.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Xam.Plugin.TabView
{
    public class TabViewControl : ContentView
    {
        readonly StackLayout headers = new StackLayout { Orientation = StackOrientation.Horizontal };
        readonly ContentView selected = new ContentView();

        public TabViewControl()
        {
            Content = new StackLayout { Children = { headers, selected } };
            ItemSource.CollectionChanged += (s, e) => Select(SelectedTabIndex < 0 ? 0 : SelectedTabIndex);
        }

        public ObservableCollection<TabItem> ItemSource { get; } = new ObservableCollection<TabItem>();

        public double HeaderTabTextFontSize { get; set; } = 14;

        public int SelectedTabIndex { get; private set; } = -1;

        public void SelectFirst()
        {
            Select(0);
        }

        public void SelectLast()
        {
            Select(ItemSource.Count - 1);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ShareBindingContext();
        }

        // Shows the tab's view below the headers; the selected header is bold.
        void Select(int index)
        {
            SelectedTabIndex = index;
            headers.Children.Clear();
            for (int i = 0; i < ItemSource.Count; i++)
            {
                var tab = i;
                headers.Children.Add(new Label
                {
                    Text = ItemSource[i].HeaderText,
                    FontSize = HeaderTabTextFontSize,
                    FontAttributes = i == index ? FontAttributes.Bold : FontAttributes.None,
                    GestureRecognizers = { new TapGestureRecognizer { Command = new Command(() => Select(tab)) } },
                });
            }
            selected.Content = ItemSource[index].Content;
            ShareBindingContext();
        }

        // A view out of the layout inherits nothing, so each tab's view gets the context directly.
        void ShareBindingContext()
        {
            foreach (var item in ItemSource)
                SetInheritedBindingContext(item.Content, BindingContext);
        }
    }
}
