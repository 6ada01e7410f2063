// Replacement of the icon-font library's ImageAwesome: keeps Icon and Spin but shows nothing, since the
// icon font is missing (a blank placeholder of the requested size).
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        PowerOff,
        Spinner
    }

    public class ImageAwesome : FrameworkElement
    {
        public FontAwesomeIcon Icon { get; set; }

        public bool Spin { get; set; }

        // A transparent fill: nothing shows, yet the area takes mouse clicks (MouseLeftButtonUp) as an icon would.
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }
    }
}
