// Stand-in for the Xamarin.Essentials package: TextToSpeech with an English and a Cantonese voice that "speak" on the console.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class TextToSpeech
    {
        static readonly Locale[] voices =
        {
            new Locale("en", "US"),
            new Locale("yue", "HK"),
        };

        public static Task<IEnumerable<Locale>> GetLocalesAsync() => Task.FromResult<IEnumerable<Locale>>(voices);

        // Speaks for 20 ms a character (at most 3 s); a cancelled token stops it early and it still returns normally.
        public static async Task SpeakAsync(string text, SpeechOptions settings = null, CancellationToken cancelToken = default)
        {
            // Without a chosen locale the device's default voice (the first) is used.
            var voice = settings?.Locale ?? voices[0];
            Console.Out.WriteLine($"TextToSpeech: {voice.Language}-{voice.Country}: {text}");

            var duration = TimeSpan.FromMilliseconds(Math.Min(20.0 * text.Length, 3000.0));
            try
            {
                await Task.Delay(duration, cancelToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (cancelToken.IsCancellationRequested)
            {
                Console.Out.WriteLine("TextToSpeech: stopped");
            }
        }
    }

    public class Locale
    {
        internal Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }

        public string Country { get; }
    }

    public class SpeechOptions
    {
        public float? Pitch { get; set; }

        public Locale Locale { get; set; }
    }
}
