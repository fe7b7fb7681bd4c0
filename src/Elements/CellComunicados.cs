/*
 * Builds the list row for a notice item. An outer StackLayout with the page background wraps a box
 * that holds, from top to bottom, a date label, a thin divider and a bold title label. The date
 * label binds to "dataDateTime" through the nested converter, which turns a DateTime into
 * dd/MM/yyyy text; the title binds to "titulo". Colors and the label style are read from
 * Application.Current.Resources in the constructor, so the keys "backgroundAppStyle",
 * "boxcomunicadosStyle" and "labelStyle" must exist before any cell is created, or the dictionary
 * indexer throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellComunicados : ViewCell
    {
        /// <summary>
        /// One-way converter from the bound DateTime to display text, with "--" when there is no
        /// value.
        /// </summary>
        public class DataEvento : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    return "--";
                }
                // The cast assumes the bound value is a DateTime; any other non-null type throws
                // InvalidCastException here.
                DateTime dateTime = (DateTime)value;
                // Pads by string length, so day 7 becomes "07" and 23 stays "23"; the month on the
                // next line uses the same rule.
                string day = dateTime.Day.ToString().Length == 1 ? "0" + dateTime.Day : dateTime.Day.ToString();
                string month = (dateTime.Month.ToString().Length == 1 ? "0" + dateTime.Month : dateTime.Month.ToString());

                // The year is not padded; 7 March 2021 yields "07/03/2021".
                return day + "/" + month + "/" + dateTime.Year;

            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only one-way bindings are supported; a two-way binding would throw when pushing
                // a value back.
                throw new NotImplementedException();
            }
        }

        public CellComunicados()
        {
            
            StackLayout box = new StackLayout
            {
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["backgroundAppStyle"].ToString()),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 10)
            };
            
            BoxView linha = new BoxView
            {
                HeightRequest = 0.5,
                Color = Color.FromHex("#99AAC3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            
            // The box has a fixed requested height of 100; its children stack vertically in the
            // default orientation.
            StackLayout boxEvento = new StackLayout
            {
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["boxcomunicadosStyle"].ToString()),
                Padding = new Thickness(5, 5, 5, 10),
                HeightRequest = 100,
            };
            
            StackLayout stackDataEvento = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            
            Label dataLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            dataLabel.SetBinding(Label.TextProperty, new Binding("dataDateTime", converter: new DataEvento()));
            // The style is applied after FontSize was set locally, and a locally set value takes
            // precedence over the style's setters.
            dataLabel.Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"];
            stackDataEvento.Children.Add(dataLabel);

            StackLayout stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.7,
                Spacing = 0,
            };

            Label tituloLabel = new Label()
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };
            tituloLabel.SetBinding(Label.TextProperty, new Binding("titulo"));
            tituloLabel.Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"];
            stack.Children.Add(tituloLabel);
            
            // The order of these three adds sets the visual order: date, divider, then title.
            boxEvento.Children.Add(stackDataEvento);

            boxEvento.Children.Add(linha);
            
            boxEvento.Children.Add(stack);

            box.Children.Add(boxEvento);

            // The cell's view is assigned only after the whole tree is built.
            this.View = box;
        }
    }
}
