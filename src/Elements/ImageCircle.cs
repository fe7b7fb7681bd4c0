/*
 * An Image subclass that adds three bindable properties: border thickness (default 0), border
 * colour (default white) and fill colour (default transparent). Each is reached through a plain
 * property wrapper. The class only stores these values and draws nothing itself.
 */
using System.IO;
using Xamarin.Forms;

using Xamarin.Forms.Internals;

namespace JaldeRia.Elements
{
    public class ImageCircle : Image

    {
        /// <summary>
        /// The name strings passed to Create must match the wrapper property names so that bindings
        /// and styles can resolve them.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create("BorderThickness", typeof(int), typeof(ImageCircle), 0);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(ImageCircle), Color.White);
        public static readonly BindableProperty FillColorProperty = BindableProperty.Create("FillColor", typeof(Color), typeof(ImageCircle), Color.Transparent);


        /// <summary>
        /// The wrappers go through GetValue and SetValue, so values set by bindings or styles are
        /// the ones read here.
        /// </summary>
        public int BorderThickness
        {
            get { return (int)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

    }
}
