using System;
using Acr.UserDialogs;

namespace LanteVo
{
    public static class MessageBox
    {
        /// <summary>
        /// Shows a short message that goes away by itself after the given seconds.
        /// </summary>
        public static void Toast(string message, int seconds = 3)
        {
            UserDialogs.Instance.Toast(message, TimeSpan.FromSeconds(seconds));
        }
    }
}
