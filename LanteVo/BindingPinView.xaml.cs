using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanteVo
{
	public partial class BindingPinView : StackLayout
	{
		public BindingPinView ()
		{
            InitializeComponent();
		}

        public BindingPinView(string station)
        {
            InitializeComponent();
            // Loads embedded resource "LanteVo.Images.<station>.png", so each station needs an
            // image with that exact name.
            image.Source = ImageSource.FromResource("LanteVo.Images." + station + ".png");
        }
    }
}
