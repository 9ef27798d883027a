using Xamarin.Forms;

namespace LanteVo.ViewModels
{
    /// <summary>
    /// The colours of the three tunnel times; a tunnel without data keeps Color.Default.
    /// </summary>
    public partial class TunnelEstimate
    {
        Color whColor = Color.Default;
        Color chColor = Color.Default;
        Color ehColor = Color.Default;

        public Color WHColor
        {
            get { return whColor; }
            set { SetProperty(ref whColor, value); }
        }

        public Color CHColor
        {
            get { return chColor; }
            set { SetProperty(ref chColor, value); }
        }

        public Color EHColor
        {
            get { return ehColor; }
            set { SetProperty(ref ehColor, value); }
        }
    }
}
