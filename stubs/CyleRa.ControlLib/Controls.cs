// Stand-in for the maker's control library (no registry here serves it): the title controls show
// their TitleName; the meter is a plain user control.
using System.Windows.Forms;

namespace CyleRa.ControlLib
{
    public class NaviButton2 : Label
    {
        public string TitleName { get => Text; set => Text = value; }
    }

    public class TitleTime : Label
    {
        public string TitleName { get => Text; set => Text = value; }
    }

    public class Title : Label
    {
        public string TitleName { get => Text; set => Text = value; }
    }

    public class LongTitleStyle2 : Label
    {
        public string TitleName { get => Text; set => Text = value; }
    }

    public class UCElectricityMeterV : UserControl
    {
    }
}
