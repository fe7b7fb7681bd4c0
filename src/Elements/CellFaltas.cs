/*
 * Builds the list row for an absence item, using the same layout as the notice cell: a date label,
 * a divider and a bold label bound to "disciplina", inside a box on the page background. The date
 * binds to "dataDateTime" through the nested converter, which formats a DateTime as dd/MM/yyyy or
 * shows "--" for null. Here the content box has no fixed height and no spacing, so it sizes to its
 * content, and the date label is dimmed on its own. Resource keys "backgroundAppStyle",
 * "boxcomunicadosStyle" and "labelStyle" must be present when the constructor runs.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellFaltas : ViewCell
    {
        public class DataEvento : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    return "--";
                }
                // A non-DateTime value that is not null throws InvalidCastException at this cast.
                DateTime dateTime = (DateTime)value;
                // A single-digit day gets a leading zero, e.g. 5 becomes "05"; the month line
                // below uses the same rule.
                string day = dateTime.Day.ToString().Length == 1 ? "0" + dateTime.Day : dateTime.Day.ToString();
                string month = (dateTime.Month.ToString().Length == 1 ? "0" + dateTime.Month : dateTime.Month.ToString());

                // For 5 September 2023 this returns "05/09/2023".
                return day + "/" + month + "/" + dateTime.Year;

            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only display conversion is supported; writing back through the binding throws.
                throw new NotImplementedException();
            }
        }

        public CellFaltas()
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

            // Unlike the notice cell, no HeightRequest is set, so the row height follows its
            // content.
            StackLayout boxEvento = new StackLayout
            {
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["boxcomunicadosStyle"].ToString()),
                Spacing = 0,
                Padding = new Thickness(5, 5, 5, 10),
            };

            StackLayout stackDataEvento = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // This label has its own 0.7 opacity because it sits outside the dimmed stack below.
            Label dataLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Opacity = 0.7
            };
            dataLabel.SetBinding(Label.TextProperty, new Binding("dataDateTime", converter: new DataEvento()));
            // The Style is set after FontSize and Opacity, which remain in effect because local
            // values override style setters.
            dataLabel.Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"];
            stackDataEvento.Children.Add(dataLabel);

            StackLayout stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Opacity = 0.7,
                Spacing = 0,
            };

            Label disciplinaLabel = new Label()
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };
            // Binds to the item's "disciplina" property.
            disciplinaLabel.SetBinding(Label.TextProperty, new Binding("disciplina"));
            disciplinaLabel.Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"];
            stack.Children.Add(disciplinaLabel);

            // Children are added in display order: date, divider, discipline.
            boxEvento.Children.Add(stackDataEvento);

            boxEvento.Children.Add(linha);

            boxEvento.Children.Add(stack);

            box.Children.Add(boxEvento);

            this.View = box;
        }
    }
}
