/*
 * Builds the list row for an occurrence item, with the same structure as the notice cell: a
 * page-background outer StackLayout wraps a box holding a date label, a thin divider and a bold
 * title label bound to "titulo". The date binds to "dataDateTime" through the nested converter,
 * which formats a DateTime as dd/MM/yyyy or returns "--" for null. The content box requests a
 * fixed height of 90, and the dimmed title stack is aligned to the start instead of the center or
 * fill. Colors and styles come from the application resources when the constructor runs, so the
 * keys used there must already exist.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellOcorrencias : ViewCell
    {
        /// <summary>
        /// One-way DateTime-to-text converter for the date label.
        /// </summary>
        public class DataEvento : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    return "--";
                }
                // Any bound value that is not null and not a DateTime fails this cast with
                // InvalidCastException.
                DateTime dateTime = (DateTime)value;
                // Length-based zero padding: day 9 gives "09", day 30 stays "30"; the month line
                // below follows the same rule.
                string day = dateTime.Day.ToString().Length == 1 ? "0" + dateTime.Day : dateTime.Day.ToString();
                string month = (dateTime.Month.ToString().Length == 1 ? "0" + dateTime.Month : dateTime.Month.ToString());

                // For 9 January 2022 this returns "09/01/2022"; the year is written as is.
                return day + "/" + month + "/" + dateTime.Year;

            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The converter is one-way; two-way use throws here.
                throw new NotImplementedException();
            }
        }

        public CellOcorrencias()
        {
            
            StackLayout box = new StackLayout
            {
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["backgroundAppStyle"].ToString()),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0 ,0 , 0 , 10)
            };
            
            BoxView linha = new BoxView
            {
                HeightRequest = 0.5,
                Color = Color.FromHex("#99AAC3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            
            // A fixed requested height of 90 and zero spacing keep date, divider and title packed
            // inside this box.
            StackLayout boxEvento = new StackLayout
            {
                
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["boxcomunicadosStyle"].ToString()),
                Padding = new Thickness(5, 5, 5, 10),
                Spacing = 0,
                HeightRequest=90,
            };
            
            StackLayout stackDataEvento = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            
            Label dataLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            dataLabel.SetBinding(Label.TextProperty, new Binding("dataDateTime", converter:new DataEvento()));
            // Assigned after FontSize, which keeps its local value because local values override
            // style setters.
            dataLabel.Style = (Style)Xamarin.Forms.Application.Current.Resources["labelStyle"];
            stackDataEvento.Children.Add(dataLabel);

            // The stack holding the title is dimmed to 0.7 opacity and aligned to the start of the
            // box.
            StackLayout stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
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
            
            // The add order sets the top-to-bottom order: date, divider, title.
            boxEvento.Children.Add(stackDataEvento);

            boxEvento.Children.Add(linha);
            
            boxEvento.Children.Add(stack);

            box.Children.Add(boxEvento);

            // Assigning View last installs the finished tree as the cell's content.
            this.View = box;
        }
    }
}
