/*
 * A Xamarin.Forms settings page that shows the app name with the version from a platform service
 * and lets the user switch the interface language between English and Traditional Chinese through
 * an action sheet. Each language choice stores the code in App.Config, reapplies the language,
 * updates the button caption and re-registers for push notifications, and shows any error as a
 * toast. Every third tap on the version label blanks the stored data versions, resets their check
 * times and toasts the AppCenter install id.
 */
namespace LanteVo.Views {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingPage : ContentPage {
        
        /// <summary>
        /// Counts version-label taps for the lifetime of this page instance and is never reset.
        /// </summary>
        int versionclick = 0;
        
        public SettingPage() {
            this.InitializeComponent();
            this.lblVersion.Text = string.Format("{0} v{1}", Resx.AppResources.APPNAME, DependencyService.Get<DependencyServices.IAppVersion>().GetVersion());
        }
        
        private void BtnLang_Clicked(object sender, EventArgs e) {
            var action = new Acr.UserDialogs.ActionSheetConfig()
                    .SetTitle(Resx.AppResources.SETTINGS_LANG)
                    .SetUseBottomSheet(false);
            // Both options run the same steps in the same order and differ only in language code,
            // flag and caption.
            action.Add(Resx.AppResources.SETTINGS_LANG_OPT_ENGLISH, () => {
                try{
                    App.Config.LanguageCode = "en";
                    App.ApplyLanguage();
                    App.IsEnglish = true;
                    this.btnLang.Text = $"{Resx.AppResources.SETTINGS_LANG}: {Resx.AppResources.SETTINGS_LANG_OPT_ENGLISH}";
                    DependencyService.Get<DependencyServices.IPushNotificationRegister>().ExtractTokenAndRegister();
                }catch(Exception ex){
                    MessageBox.Toast(ex.Message);
                }
            });
            action.Add(Resx.AppResources.SETTINGS_LANG_OPT_ZH, () => {
                try{
                    App.Config.LanguageCode = "zh-Hant";
                    App.ApplyLanguage();
                    App.IsEnglish=false;
                    this.btnLang.Text = $"{Resx.AppResources.SETTINGS_LANG}: {Resx.AppResources.SETTINGS_LANG_OPT_ZH}";
                    DependencyService.Get<DependencyServices.IPushNotificationRegister>().ExtractTokenAndRegister();
                }catch(Exception ex){
                    MessageBox.Toast(ex.Message);
                }
            });
            action.SetCancel(Resx.AppResources.TEXT_CANCEL);

            Acr.UserDialogs.UserDialogs.Instance.ActionSheet(action);
        }

        async void LblVersion_OnClicked(object sender, EventArgs e)
        {
            try{
                this.versionclick++;
                // Taps 1 and 2 return here, tap 3 gives 3 % 3 == 0 and runs the reset, and taps 6,
                // 9 and so on run it again.
                if(this.versionclick%3!=0)
                    return;
                // Blanks each version string and sets its last check time to DateTime.MinValue.
                App.Config.GasStationsVersion = "";
                App.Config.ToiletDataVersion = "";
                App.Config.LastGasStationVersionCheck = DateTime.MinValue;
                App.Config.LastToiletVersionCheck = DateTime.MinValue;

                App.Config.MeterDataVersion = "";
                App.Config.LastMeterVersionCheck = DateTime.MinValue;

                App.Config.SnapshotsVersion = "";
                App.Config.LastSnapshotsVersionCheck = DateTime.MinValue;

                // Any exception from the reset or from the install id lookup is swallowed, so no
                // message is shown.
                var installId = await Microsoft.AppCenter.AppCenter.GetInstallIdAsync();
                MessageBox.Toast(installId.ToString());
            }catch(Exception){
            }
        }
    }
}
