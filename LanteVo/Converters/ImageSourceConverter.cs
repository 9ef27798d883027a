using System;
using System.Globalization;
using System.IO;
using System.Net.Http;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace LanteVo.Converters
{
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The GUID query value makes each load a new URL, so a cached image cannot be
                // reused.
                var url = string.Format("{0}?qqq={1}", AppConfig.DataUrl(value as string), Guid.NewGuid().ToString());
                var client = new HttpClient();
                client.DefaultRequestHeaders.ExpectContinue = false;
                // The download goes on after Convert returns, so a slow network never holds the
                // main thread; when it ends the client is released and a failure reported.
                var bytes = client.GetByteArrayAsync(url);
                bytes.ContinueWith(t =>
                {
                    client.Dispose();
                    if (t.IsFaulted)
                        Crashes.TrackError(t.Exception.InnerException);
                });
                // The factory waits for the download and builds a new stream over the same bytes
                // on every call, so the image can be decoded more than once.
                return ImageSource.FromStream(async token => new MemoryStream(await bytes));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // On failure, the error is reported to App Center and the image is left empty.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
