// Stand-in for Xamarin.Forms' Android platform: the Shell renderer presents the shell's current page,
// draws it as text, the screen of this stand-in, and turns a touch on a drawn line into the event
// that the line's element gets from its Android renderer.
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

        // The list row whose context actions are shown after a long press on it.
        Cell held;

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
            {
                realizedItems.Clear();
                held = null;
            }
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
            foreach (var line in Lines(page))
                screen.WriteLine(line.Text);
            screen.WriteLine("====");
        }

        /// <summary>
        /// Taps the first drawn line, the title aside, that contains the text; false when none does.
        /// </summary>
        public bool Tap(string text)
        {
            var line = Find(text);
            held = null;
            if (line == null)
                return false;

            line.Tap(text);
            return true;
        }

        /// <summary>
        /// Long-presses the shown map at "lat,lon", else the first drawn line that contains the text.
        /// </summary>
        public bool Hold(string text)
        {
            var point = text.Split(',');
            if (point.Length == 2 && double.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
            {
                var map = Shown<Map>(CurrentPage).FirstOrDefault();
                map?.SendMapLongClicked(new Position(lat, lon));
                return map != null;
            }

            var line = Find(text);
            held = null;
            line?.Hold?.Invoke();
            return line != null;
        }

        /// <summary>
        /// Pulls the shown list that allows it down to refresh; false when there is none.
        /// </summary>
        public bool Pull()
        {
            var list = Shown<ListView>(CurrentPage).FirstOrDefault(l => l.IsPullToRefreshEnabled);
            ((IListViewController)list)?.SendRefreshing();
            return list != null;
        }

        Line Find(string text)
        {
            return CurrentPage == null ? null : Lines(CurrentPage).FirstOrDefault(l => l.Text.Contains(text));
        }

        static IEnumerable<T> Shown<T>(Element element) where T : Element
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            if (element is T found)
                yield return found;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var inner in Shown<T>(child))
                    yield return inner;
        }

        IEnumerable<Line> Lines(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;

            switch (element)
            {
                case Page page:
                    if (page.ToolbarItems.Count > 0)
                        yield return new Line(string.Join(" ", page.ToolbarItems.Select(t => "[" + t.Text + "]")), typed =>
                        {
                            (page.ToolbarItems.FirstOrDefault(t => ("[" + t.Text + "]").Contains(typed)) as IMenuItemController)?.Activate();
                            return true;
                        });
                    break;
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (!string.IsNullOrEmpty(text))
                        yield return new Line(label.TextColor == Color.Default ? text : text + " (" + label.TextColor.ToHex() + ")", typed => TapLabel(label, typed));
                    yield break;
                case Button button:
                    yield return new Line("[" + button.Text + "]", () => ((IButtonController)button).SendClicked());
                    yield break;
                case Switch toggle:
                    yield return new Line("Switch " + (toggle.ClassId ?? string.Empty) + (toggle.IsToggled ? " [on]" : " [off]"), () => toggle.IsToggled = !toggle.IsToggled);
                    yield break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        yield return new Line("(loading)");
                    yield break;
                case Image image:
                    yield return new Line("Image: " + (image.Source == null ? "none" : image.Source is FileImageSource file ? file.File : "loaded"));
                    yield break;
                case WebView web:
                    yield return new Line("WebView: " + (web.Source as UrlWebViewSource)?.Url);
                    yield break;
                case Map map:
                    foreach (var line in MapLines(map))
                        yield return line;
                    yield break;
                case ListView list:
                    if (list.Header is View header)
                        foreach (var line in Lines(header))
                            yield return line;
                    var index = 0;
                    foreach (var cell in list.TemplatedItems)
                    {
                        var row = index++;
                        yield return Row(CellLines(cell).ToList(), () => list.NotifyRowTapped(row, cell), () => held = cell);
                        if (cell == held)
                            foreach (var action in cell.ContextActions)
                                yield return new Line("  [" + action.Text + "]", () => ((IMenuItemController)action).Activate());
                    }
                    yield break;
                case ItemsView items:
                    foreach (var item in items.ItemsSource ?? new object[0])
                        yield return Row(Lines(Realize(items, item)).ToList(), () =>
                        {
                            if (items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                                selectable.SelectedItem = item;
                        });
                    yield break;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var line in Lines(child))
                    yield return line;
        }

        IEnumerable<Line> CellLines(Cell cell)
        {
            if (cell is TextCell textCell)
                return new[] { new Line(textCell.Text) };
            if (cell is ViewCell viewCell)
                return Lines(viewCell.View);
            return new Line[0];
        }

        /// <summary>
        /// A row drawn on one line: a tap goes to the part that takes it, such as a link, else to the row.
        /// </summary>
        static Line Row(List<Line> parts, Action tap, Action hold = null)
        {
            return new Line("- " + string.Join(" | ", parts.Select(p => p.Text)), typed =>
            {
                if (!parts.Any(p => p.Tap(typed)))
                    tap();
                return true;
            }, hold);
        }

        /// <summary>
        /// Taps the label's span whose whole text was typed, where that span has a tap gesture, else
        /// the label's own tap gestures; false when neither has one.
        /// </summary>
        static bool TapLabel(Label label, string typed)
        {
            var span = label.FormattedText?.Spans.FirstOrDefault(s => s.Text == typed && s.GestureRecognizers.Count > 0);
            var taps = (span?.GestureRecognizers ?? label.GestureRecognizers).OfType<TapGestureRecognizer>().ToList();
            foreach (var tap in taps)
                tap.SendTapped(label);
            return taps.Count > 0;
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

        IEnumerable<Line> MapLines(Map map)
        {
            var region = map.VisibleRegion;
            if (region != null)
                yield return new Line(string.Format(CultureInfo.InvariantCulture, "Map: {0:F5},{1:F5} within {2:F1} mi",
                    region.Center.Latitude, region.Center.Longitude, region.Radius.Miles));
            foreach (var pin in map.Pins)
            {
                var selected = pin == map.SelectedPin;
                yield return new Line((selected ? "  > " : "  * ") + pin.Label + (string.IsNullOrEmpty(pin.Address) ? string.Empty : " - " + pin.Address),
                    selected ? (Action)(() => map.SendInfoWindowClicked(pin)) : () => map.SendPinClicked(pin));
            }
        }

        /// <summary>
        /// A drawn line and what a touch on it raises: Tap gets the typed text and says whether the
        /// line's element took the tap; Hold is the long press, where the element has one.
        /// </summary>
        class Line
        {
            public Line(string text, Func<string, bool> tap = null, Action hold = null)
            {
                Text = text;
                Tap = tap ?? (typed => false);
                Hold = hold;
            }

            // A line whose element always takes the tap.
            public Line(string text, Action tap) : this(text, typed =>
            {
                tap();
                return true;
            })
            {
            }

            public string Text { get; }

            public Func<string, bool> Tap { get; }

            public Action Hold { get; }
        }
    }
}
