using Xamarin.Forms;

namespace JaldeRia.Elements
{
    /// <summary>
    /// Small round marker (a Frame holding a Label) shown over the bottom menu's messages button.
    /// BadgeRadius is the frame's corner radius.
    /// </summary>
    public class BadgeView : Frame
    {
        readonly Label _label = new Label
        {
            TextColor = Color.White,
            FontSize = 10,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center
        };

        public BadgeView()
        {
            Padding = 0;
            HasShadow = false;
            BackgroundColor = Color.Red;
            Content = _label;
        }

        public string Text
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public double FontSize
        {
            get { return _label.FontSize; }
            set { _label.FontSize = value; }
        }

        public double BadgeRadius
        {
            get { return CornerRadius; }
            set { CornerRadius = (float)value; }
        }
    }
}
