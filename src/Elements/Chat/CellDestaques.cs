/*
 * Builds a list cell that displays one highlight as a rounded card. It binds to the cell's
 * BindingContext by property name: "titulo" feeds the visible bold label and "acesso" feeds a
 * label that starts hidden. The views nest from the outside in: an outer vertical stack with
 * bottom padding, a 70-unit-high container, the Frame, and then a horizontal row holding both
 * labels.
 */
using Xamarin.Forms;
namespace JaldeRia.Elements.Chat
{
    public class CellDestaques : Xamarin.Forms.ViewCell
    {
        public CellDestaques()
        {
            StackLayout layout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(0, 0, 0, 10), BackgroundColor = Color.Transparent, };
            StackLayout container = new StackLayout { BackgroundColor = Color.Transparent, Padding = new Thickness(5, 5, 5, 10), HeightRequest = 70, };
            // Application.Current.Resources must hold "boxcomunicadosStyle" as a hex color string
            // by the time each cell is built, because the color is read once here and not bound.
            Frame frame = new Frame { BackgroundColor = Color.FromHex(Application.Current.Resources["boxcomunicadosStyle"].ToString()), CornerRadius = 10f };
            StackLayout content = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Orientation = StackOrientation.Horizontal };
            // Starts hidden, so the bound acesso text takes up no space unless IsVisible is
            // changed later.
            StackLayout acessoLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false,
            };
            Label acessoLabel = new Label {
                TextColor = Color.Black,
                FontSize=Device.GetNamedSize(NamedSize.Small,typeof(Label)),
            };
            acessoLabel.SetBinding(Label.TextProperty, "acesso");
            acessoLayout.Children.Add(acessoLabel);
            // At 0.7 opacity the black title text shows as a softened grey.
            StackLayout tituloLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Opacity = .7,
                Spacing = 0,
            };
            Label tituloLabel = new Label {
                FontAttributes=FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize=Device.GetNamedSize(NamedSize.Small,typeof(Label)),
            };
            tituloLabel.SetBinding(Label.TextProperty, "titulo");
            tituloLayout.Children.Add(tituloLabel);
            content.Children.Add(acessoLayout);
            content.Children.Add(tituloLayout);
            frame.Content = content;
            container.Children.Add(frame);
            layout.Children.Add(container);
            this.View = layout;
        }
    }
}
