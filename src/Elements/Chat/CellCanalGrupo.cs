/*
 * Builds the list row for one chat contact: a rounded frame holding, from left to right, a 40 by
 * 40 circular photo, a two-line text stack and the unread count. Every child is bound by property
 * path, so the row fills from whatever BindingContext the list gives the cell. The frame colour is
 * read from Application.Current.Resources when the cell is constructed, so the theme has to be
 * loaded before the list creates its cells.
 */
using Xamarin.Forms;

namespace JaldeRia.Elements.Chat
{
    /// <summary>
    /// List cell for a chat contact, bound to a Models.Chat.GrupoModel: photo (IMG), name, subjects
    /// and, when there are unread messages, their count (Qtd).
    /// </summary>
    public class CellCanalGrupo : ViewCell
    {
        public CellCanalGrupo()
        {
            StackLayout layout = new StackLayout { Padding = new Thickness(5, 5, 5, 5), BackgroundColor = Color.Transparent };
            // The resource key must exist and hold a hex colour string.
            Frame frame = new Frame { BackgroundColor = Color.FromHex(Application.Current.Resources["boxcomunicadosStyle"].ToString()), CornerRadius = 10f, Padding = new Thickness(10, 5), HasShadow = false, VerticalOptions = LayoutOptions.FillAndExpand };
            StackLayout content = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand };

            ImageCircle imgFoto = new ImageCircle
            {
                WidthRequest = 40,
                HeightRequest = 40,
                Aspect = Aspect.AspectFit,
                BorderThickness = 1,
                BorderColor = Color.Gray,
                VerticalOptions = LayoutOptions.Center,
            };
            imgFoto.SetBinding(Image.SourceProperty, "IMG");

            Label nomeLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            // TailTruncation keeps a long name on one line ending in an ellipsis, so the count
            // keeps its place.
            nomeLabel.SetBinding(Label.TextProperty, "Nome");

            Label disciplinasLabel = new Label
            {
                TextColor = Color.Black,
                Opacity = .7,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            // The subjects line is smaller and dimmed to 0.7 opacity, and is truncated the same
            // way as the name.
            disciplinasLabel.SetBinding(Label.TextProperty, "NomeDisciplinas");

            // Spacing 0 keeps the name and subjects lines together, and StartAndExpand lets this
            // stack take the spare width so the count is pushed to the right.
            StackLayout textos = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.Center, Children = { nomeLabel, disciplinasLabel } };

            // Shares the count label built for channel rows, so both lists hide it the same way
            // when Qtd is 0.
            Label qtdLabel = CellCanalComunicacao.QtdLabel();

            // Because of the order they are added in, the photo sits on the left, the texts in the
            // middle and the count at the end.
            content.Children.Add(imgFoto);
            content.Children.Add(textos);
            content.Children.Add(qtdLabel);
            frame.Content = content;
            layout.Children.Add(frame);
            View = layout;
        }
    }
}
