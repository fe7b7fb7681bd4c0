using Xamarin.Forms;

namespace JaldeRia.Elements.Chat
{
    /// <summary>
    /// List cell for one pedagogical access, bound to a PedagogicoModel; shows its "acesso" label
    /// (e.g. "Boletim").
    /// </summary>
    public class CellPedagogico : ViewCell
    {
        public CellPedagogico()
        {
            StackLayout layout = new StackLayout { Padding = new Thickness(5, 5, 5, 5), BackgroundColor = Color.Transparent };
            // The resource key must exist and hold a hex colour string.
            Frame frame = new Frame { BackgroundColor = Color.FromHex(Application.Current.Resources["boxcomunicadosStyle"].ToString()), CornerRadius = 10f, Padding = new Thickness(15, 10), HasShadow = false, VerticalOptions = LayoutOptions.FillAndExpand };

            Label acessoLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            acessoLabel.SetBinding(Label.TextProperty, "acesso");

            frame.Content = acessoLabel;
            layout.Children.Add(frame);
            View = layout;
        }
    }
}
