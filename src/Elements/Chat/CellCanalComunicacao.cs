using Xamarin.Forms;

namespace JaldeRia.Elements.Chat
{
    /// <summary>
    /// List cell for a chat channel, bound to a CanalModel: the channel name and, when there are
    /// unread messages, their count (Qtd).
    /// </summary>
    public class CellCanalComunicacao : ViewCell
    {
        public CellCanalComunicacao()
        {
            StackLayout layout = new StackLayout { Padding = new Thickness(5, 5, 5, 5), BackgroundColor = Color.Transparent };
            // The resource key must exist and hold a hex colour string.
            Frame frame = new Frame { BackgroundColor = Color.FromHex(Application.Current.Resources["boxcomunicadosStyle"].ToString()), CornerRadius = 10f, Padding = new Thickness(15, 10), HasShadow = false, VerticalOptions = LayoutOptions.FillAndExpand };
            StackLayout content = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand };

            Label nomeLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };
            nomeLabel.SetBinding(Label.TextProperty, "nomeCanal");

            Label qtdLabel = QtdLabel();

            content.Children.Add(nomeLabel);
            content.Children.Add(qtdLabel);
            frame.Content = content;
            layout.Children.Add(frame);
            View = layout;
        }

        /// <summary>
        /// The unread count, bound to "Qtd" and hidden at 0; the contact rows use it too.
        /// </summary>
        internal static Label QtdLabel()
        {
            Label qtdLabel = new Label
            {
                TextColor = Color.White,
                BackgroundColor = Color.Red,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 24,
            };
            qtdLabel.SetBinding(Label.TextProperty, "Qtd");
            // The count is hidden while there is nothing unread.
            DataTrigger semMensagens = new DataTrigger(typeof(Label)) { Binding = new Binding("Qtd"), Value = 0 };
            semMensagens.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            qtdLabel.Triggers.Add(semMensagens);
            return qtdLabel;
        }
    }
}
