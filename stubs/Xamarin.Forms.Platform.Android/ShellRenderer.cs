// Stand-in for Xamarin.Forms' Android platform: the Shell renderer presents the shell's current page
// and draws it as text, the screen of this stand-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.GoogleMaps;

namespace Xamarin.Forms.Platform.Android
{
    public class ShellRenderer : FrameLayout
    {
        readonly Dictionary<object, View> realizedItems = new Dictionary<object, View>();

        public ShellRenderer(Context context) : base(context)
        {
        }

        protected Shell Element { get; private set; }

        /// <summary>
        /// The page on the screen: the current section's pushed page, else its content's page.
        /// </summary>
        public Page CurrentPage { get; private set; }

        public void SetElement(VisualElement element)
        {
            Element = (Shell)element;
            Element.IsPlatformEnabled = true;
            Element.PropertyChanged += OnElementPropertyChanged;
            Element.SizeChanged += OnElementSizeChanged;
            Present();
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Shell.CurrentStateProperty.PropertyName)
                Present();
        }

        protected virtual void OnElementSizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Creates the current page on its first showing, and sends it Appearing; the shell raises
        /// Navigated once its content has appeared.
        /// </summary>
        void Present()
        {
            var section = Element.CurrentItem?.CurrentItem;
            var content = section?.CurrentItem;
            if (content == null)
                return;

            var page = section.Stack.Count > 1
                ? section.Stack[section.Stack.Count - 1]
                : ((IShellContentController)content).GetOrCreateContent();
            if (page != CurrentPage)
                realizedItems.Clear();
            CurrentPage = page;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Element.SizeChanged -= OnElementSizeChanged;
            }
        }

        public override void Draw(TextWriter screen)
        {
            var page = CurrentPage;
            if (page == null)
                return;

            screen.WriteLine("==== {0} ====", page.Title ?? Element.CurrentItem.CurrentItem.CurrentItem.Title);
            if (page.ToolbarItems.Count > 0)
                screen.WriteLine(string.Join(" ", page.ToolbarItems.Select(t => "[" + t.Text + "]")));
            foreach (var line in Lines(page))
                screen.WriteLine(line);
            screen.WriteLine("====");
        }

        IEnumerable<string> Lines(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;

            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrEmpty(text))
                        yield return label.TextColor == Color.Default ? text : text + " (" + label.TextColor.ToHex() + ")";
                    yield break;
                case Button button:
                    yield return "[" + button.Text + "]";
                    yield break;
                case Switch toggle:
                    yield return "Switch " + (toggle.ClassId ?? string.Empty) + (toggle.IsToggled ? " [on]" : " [off]");
                    yield break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        yield return "(loading)";
                    yield break;
                case Image image:
                    yield return "Image: " + (image.Source == null ? "none" : image.Source is FileImageSource file ? file.File : "loaded");
                    yield break;
                case WebView web:
                    yield return "WebView: " + (web.Source as UrlWebViewSource)?.Url;
                    yield break;
                case Map map:
                    foreach (var line in MapLines(map))
                        yield return line;
                    yield break;
                case ListView list:
                    if (list.Header is View header)
                        foreach (var line in Lines(header))
                            yield return line;
                    foreach (var cell in list.TemplatedItems)
                        yield return "- " + string.Join(" | ", CellLines(cell));
                    yield break;
                case ItemsView items:
                    foreach (var item in items.ItemsSource ?? new object[0])
                        yield return "- " + string.Join(" | ", Lines(Realize(items, item)));
                    yield break;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var line in Lines(child))
                    yield return line;
        }

        IEnumerable<string> CellLines(Cell cell)
        {
            if (cell is TextCell textCell)
                return new[] { textCell.Text };
            if (cell is ViewCell viewCell)
                return Lines(viewCell.View);
            return new string[0];
        }

        /// <summary>
        /// An item's view made from the template, kept while the page stays on the screen.
        /// </summary>
        View Realize(ItemsView items, object item)
        {
            if (!realizedItems.TryGetValue(item, out var view))
            {
                view = (View)items.ItemTemplate.CreateContent();
                view.BindingContext = item;
                view.Parent = items;
                realizedItems[item] = view;
            }
            return view;
        }

        IEnumerable<string> MapLines(Map map)
        {
            var region = map.VisibleRegion;
            if (region != null)
                yield return string.Format(CultureInfo.InvariantCulture, "Map: {0:F5},{1:F5} within {2:F1} mi",
                    region.Center.Latitude, region.Center.Longitude, region.Radius.Miles);
            foreach (var pin in map.Pins)
                yield return (pin == map.SelectedPin ? "  > " : "  * ") + pin.Label + (string.IsNullOrEmpty(pin.Address) ? string.Empty : " - " + pin.Address);
        }
    }
}
