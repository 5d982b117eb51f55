/*
 * User control whose labels and picture are filled with one day's forecast.
 */
using System.Windows.Forms;

namespace Dalsanix
{
    public partial class WeatherCheat : UserControl
    {
        public WeatherCheat()
        {
            InitializeComponent();
        }
    }
}
