/*
 * Builds a list cell that shows one report row: a description followed by four values taken from
 * the bound item's valores collection. The constructor creates five labels and binds each to a
 * path on the item that becomes the cell's BindingContext. It gives them the shared label style
 * and puts each one in its own column of a single-row grid, inside two stacks that use the app's
 * background color. The resources labelStyle and backgroundAppStyle are read in the constructor,
 * so both must already exist in Application.Current.Resources when the cell is created.
 */
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellBoletim : ViewCell
    {
        /// <summary>
        /// Builds the whole view tree once per cell. No text is set here; it comes only from the
        /// bindings, so changing the cell's BindingContext is enough to show another item.
        /// </summary>
        public CellBoletim()
        {
            var descricaoLabel = new Label
            {
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            // The path is resolved against the cell's BindingContext, so the bound item needs a
            // public property named exactly descricao.
            descricaoLabel.SetBinding(Label.TextProperty, "descricao");
            // Assigning the Style after FontSize does not undo it: a value set directly on a label
            // takes precedence over a style setter. The resource indexer throws if the key is
            // missing, and the cast fails if the resource is not a Style.
            descricaoLabel.Style = (Style)Application.Current.Resources["labelStyle"];

            var valor0Label = new Label
            {
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            // This indexed path reads the valor property of element 0 of the item's valores
            // collection. The four value labels use indices 0 to 3, so each item needs at least
            // four entries to fill every column.
            valor0Label.SetBinding(Label.TextProperty, "valores[0].valor");
            valor0Label.Style = (Style)Application.Current.Resources["labelStyle"];

            var valor1Label = new Label
            {
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            valor1Label.SetBinding(Label.TextProperty, "valores[1].valor");
            valor1Label.Style = (Style)Application.Current.Resources["labelStyle"];

            var valor2Label = new Label
            {
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            valor2Label.SetBinding(Label.TextProperty, "valores[2].valor");
            valor2Label.Style = (Style)Application.Current.Resources["labelStyle"];

            var valor3Label = new Label
            {
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            valor3Label.SetBinding(Label.TextProperty, "valores[3].valor");
            valor3Label.Style = (Style)Application.Current.Resources["labelStyle"];

            // The 10-unit bottom padding makes the gap between consecutive rows. The background
            // resource is turned into text and parsed by Color.FromHex, so its string form must be
            // a hex color.
            var mainStack = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 10),
                Children = {

                    new StackLayout
                    {
                        BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                        Padding = new Thickness(5,5,5,10),
                        Children =
                        {
                 
                            new Grid()
                            {
                                // There is one fixed 20-unit row and five columns, and the star
                                // column takes whatever width the four 40-unit value columns
                                // leave. For example, a 360-unit cell minus the 5+5 horizontal
                                // padding is 350, and 350 minus 160 leaves 190 for the description
                                // before column spacing is taken off.
                                RowDefinitions = {new RowDefinition { Height = 20}},
                                ColumnDefinitions = {
                                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                                    new ColumnDefinition {Width = new GridLength(40)},
                                    new ColumnDefinition {Width = new GridLength(40)},
                                    new ColumnDefinition {Width = new GridLength(40)},
                                    new ColumnDefinition {Width = new GridLength(40)}
                                },
                                Children =
                                {
                                    {
                                        new StackLayout
                                        {
                                            HorizontalOptions = LayoutOptions.StartAndExpand,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,                                            
                                            Children =
                                            {
                                                descricaoLabel
                                            }
                                        },0,0
                                    },
                                    {
                                        new StackLayout
                                        {
                                            // In each grid entry, the two numbers after the view
                                            // are its column and then its row. This value label
                                            // goes to column 1, row 0, and the next ones go to
                                            // columns 2, 3 and 4.
                                            HorizontalOptions = LayoutOptions.StartAndExpand,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,                                            
                                            Children =
                                            {
                                                valor0Label
                                            }
                                        },1,0
                                    },
                                    {
                                        new StackLayout
                                        {
                                            HorizontalOptions = LayoutOptions.StartAndExpand,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,                                            
                                            Children =
                                            {
                                                valor1Label
                                            }
                                        },2,0
                                    },
                                    {
                                        new StackLayout
                                        {
                                            HorizontalOptions = LayoutOptions.StartAndExpand,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,                                            
                                            Children =
                                            {
                                                valor2Label
                                            }
                                        },3,0
                                    },
                                    {
                                        new StackLayout
                                        {
                                            HorizontalOptions = LayoutOptions.StartAndExpand,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,                                            
                                            Children =
                                            {
                                                valor3Label
                                            }
                                        },4,0
                                    }                               
                                }
                            }                           
                        }                       
                    }                                       
                }
            };

            // Assigning View makes the tree the cell's visible content.
            View = mainStack;
        }
    }
}
