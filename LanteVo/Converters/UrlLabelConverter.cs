/*
 * Turns a bound string into a FormattedString for a label by walking the link matches left to
 * right, emitting the text between them as plain spans and each match as a tappable span. It
 * converts one way only, and converting back throws.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanteVo.Converters
{
    /// <summary>
    /// Text to FormattedString: each http or https link becomes an underlined span that opens the
    /// link when tapped; the rest stays plain text.
    /// </summary>
    public class UrlLabelConverter : IValueConverter
    {
        static readonly Regex Link = new Regex(@"https?://[A-Za-z0-9\-._~:/?#\[\]@!$&'()*+,;=%]*[A-Za-z0-9\-_~/#=&%*]");

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value is treated as empty, which yields a FormattedString with
            // no spans.
            var text = value as string ?? string.Empty;
            var formatted = new FormattedString();
            int start = 0;

            foreach (Match match in Link.Matches(text))
            {
                if (match.Index > start)
                    formatted.Spans.Add(new Span { Text = text.Substring(start, match.Index - start) });

                var url = match.Value;
                var link = new Span { Text = url, TextDecorations = TextDecorations.Underline };
                var tap = new TapGestureRecognizer();
                // url is a fresh local in each pass, so each span's tap opens its own link.
                tap.Tapped += async (s, e) => await Launcher.OpenAsync(url);
                link.GestureRecognizers.Add(tap);
                formatted.Spans.Add(link);

                start = match.Index + match.Length;
            }

            if (start < text.Length)
                formatted.Spans.Add(new Span { Text = text.Substring(start) });

            return formatted;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
