/*
 * A content view whose layout comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteVo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutHeader : ContentView
    {
        public FlyoutHeader()
        {
            // Builds the XAML-declared children; nothing else happens on construction.
            InitializeComponent();
        }
    }
}
