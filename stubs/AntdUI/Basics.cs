// Stand-in for the AntdUI UI kit (no registry here serves it): the theme switch, the enums and the
// plain controls that the parts use, on plain WinForms.
using System.Drawing;
using System.Windows.Forms;

namespace AntdUI
{
    public static class Config
    {
        public static bool IsDark { get; set; }
    }

    public enum TType { None, Success, Info, Warn, Error }

    public enum TTypeMini { Default, Primary }

    public enum TAlignMini { Top }

    public enum ColumnAlign { Left, Center, Right }

    public class Window : Form
    {
    }

    public class Label : System.Windows.Forms.Label
    {
    }

    public class PageHeader : System.Windows.Forms.Label
    {
    }

    public class Input : TextBox
    {
        public string PlaceholderText { get; set; }
    }

    internal static class SvgImage
    {
        /// <summary>Renders the SVG text into a bitmap of the given size, or null when there is nothing to draw.</summary>
        public static Bitmap Render(string svg, int width, int height)
        {
            if (string.IsNullOrEmpty(svg) || width <= 0 || height <= 0) return null;
            return Svg.SvgDocument.FromSvg<Svg.SvgDocument>(svg).Draw(width, height);
        }
    }
}
