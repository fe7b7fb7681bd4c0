/*
 * Builds a list cell for one partial grade: a description on the left and the grade on the right,
 * in a single-row grid. Both labels are bound to properties of the item that becomes the cell's
 * BindingContext. They get the shared labelStyle, and the layout uses the backgroundAppStyle
 * color, so both resources must exist when the cell is constructed.
 */
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellNotasParciais : ViewCell
    {
        public CellNotasParciais()
        {
            var descricaoLabel = new Label
            {                                                   
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            // The bound item needs a public property named exactly descricao.
            descricaoLabel.SetBinding(Label.TextProperty, "descricao");
            descricaoLabel.Style = (Style)Application.Current.Resources["labelStyle"];

            var notaLabel = new Label
            {                                                   
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            // The grade is shown without a StringFormat, so it appears as the bound value's text
            // form.
            notaLabel.SetBinding(Label.TextProperty, "nota");
            notaLabel.Style = (Style)Application.Current.Resources["labelStyle"];

            // The padding is uneven: 5 units on the left, 10 on the right and 10 at the bottom.
            // The bottom padding separates consecutive rows.
            var mainStack = new StackLayout
            {
                Spacing = 0,                
                BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 0, 10, 10),
                Children = {

                    new StackLayout
                    {
                        BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                        Children =
                        {
                 
                            new Grid()
                            {
                                // The row is fixed at 20 units, and the grade column is fixed at
                                // 50. On a 360-unit cell, minus 15 units of horizontal padding,
                                // the description gets 345 minus 50, or 295, before column
                                // spacing.
                                RowDefinitions = {new RowDefinition { Height = 20}},
                                ColumnDefinitions = {
                                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                                    new ColumnDefinition {Width = new GridLength(50)}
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
                                            // End alignment keeps the grade right-aligned inside
                                            // its 50-unit column.
                                            HorizontalOptions = LayoutOptions.End,
                                            VerticalOptions = LayoutOptions.CenterAndExpand,                                                                                        
                                            Children =
                                            {
                                                notaLabel
                                            }
                                        },1,0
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
