/*
 * Builds a list cell for a financial entry. The top line shows the due date, the type in bold and
 * the amount at the right edge, and the second line shows linhaDigitavel. Each label is bound to a
 * property of the item set as the cell's BindingContext and gets the shared labelStyle. A thin
 * divider sits above the content, and 10 units of padding sit below it. Because labelStyle and
 * backgroundAppStyle are looked up in the constructor, they must be present in
 * Application.Current.Resources before any cell is created.
 */
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellFinanceiro : ViewCell
    {
        public CellFinanceiro()
        {
            var vencimentoLabel = new Label
            {
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            // No StringFormat is given, so the due date appears in whatever text form the bound
            // value converts to.
            vencimentoLabel.SetBinding(Label.TextProperty, "vencimento");
            vencimentoLabel.Style = (Style)Application.Current.Resources["labelStyle"];

            // FontAttributes is set directly on the label, so Bold wins over any font attributes
            // in the labelStyle assigned after it.
            var tipoLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            tipoLabel.SetBinding(Label.TextProperty, "tipo");
            tipoLabel.Style = (Style)Application.Current.Resources["labelStyle"];

            // EndAndExpand here acts only inside the label's own small stack. The right-edge
            // placement comes from that stack's EndAndExpand in the horizontal row.
            var valorLabel = new Label
            {                                                                
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            valorLabel.SetBinding(Label.TextProperty, "valor");
            valorLabel.Style = (Style)Application.Current.Resources["labelStyle"];

            var linhaDigitavelLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,                                                        
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label))
            };
            // linhaDigitavel is shown on its own line below the row so that a long value is not
            // squeezed between the date, type and amount.
            linhaDigitavelLabel.SetBinding(Label.TextProperty, "linhaDigitavel");
            linhaDigitavelLabel.Style = (Style)Application.Current.Resources["labelStyle"];

            // The background resource's string form must be a hex color that Color.FromHex can
            // parse; otherwise building the cell fails.
            var mainStack = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,                
                Padding = new Thickness(0, 0, 0, 10),
                Children = {
                    new BoxView
                    {
                        // This half-unit line uses a fixed color, not a resource, and separates
                        // this entry from the one above it.
                        HeightRequest = 0.5,
                        Color = Color.FromHex("#99AAC3"),
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },

                    new StackLayout
                    {
                        Padding = new Thickness(5, 5, 5, 5),
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,                                        
                        Spacing = 0,        
                        HeightRequest = 50,
                        Children = 
                        {      
                            new StackLayout
                            {
                                // The row holds three stacks. The type stack and the amount stack
                                // both expand, so the spare width is shared between them. The date
                                // keeps its natural width at the left, and the amount ends at the
                                // right.
                                Orientation = StackOrientation.Horizontal,                                                
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,                                              
                                Spacing = 0,
                                Children =
                                {
                                    new StackLayout
                                    {
                                        // Each text stack is dimmed to 70% opacity. The opacity
                                        // applies to the whole stack, including every label placed
                                        // in it.
                                        Opacity = 0.7,
                                        HorizontalOptions = LayoutOptions.Start,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,                                                        
                                        Children =
                                        {
                                            vencimentoLabel
                                        }
                                    },

                                    new StackLayout
                                    {
                                        Padding = new Thickness(5, 0, 0, 0),
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                        Opacity = 0.7,
                                        Spacing = 0,
                                        Children =
                                        {
                                            tipoLabel
                                        }
                                    },

                                    new StackLayout
                                    {                                                        
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        VerticalOptions = LayoutOptions.CenterAndExpand,
                                        Opacity = 0.7,
                                        Spacing = 0,
                                        Children =
                                        {
                                            valorLabel
                                        }
                                    }

                                }
                            },

                            new StackLayout
                            {
                                Padding = new Thickness(0, 5, 0 , 0),
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                Opacity = 0.7,
                                Spacing = 0,
                                Children =
                                {
                                    linhaDigitavelLabel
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
