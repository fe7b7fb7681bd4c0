/*
 * Defines the list row for one assessment, with its description on the left and a score shown as
 * nota / notaMax on the right. All of these are bound by property name to the row's Avaliacao
 * binding context. The content is a single grid wrapped in a stack that carries the background
 * color and padding, and this stack is assigned to View as the cell's content.
 */
using JaldeRia.Models;
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellAvaliacao: ViewCell
    {
        public CellAvaliacao()
        {
          
            // The background comes from the backgroundAppStyle resource parsed as hex; 10 of
            // bottom padding plus the 20-unit grid row give the 30 units the parent list allots
            // per row.
            StackLayout stack = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 0, 10),
            };

            var lblDescricao = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Opacity = 0.64,
                TextColor = Color.Black,
            };
            // Binding paths are names only; they resolve at runtime against the Avaliacao each row
            // receives from the list's ItemsSource.
            lblDescricao.SetBinding(Label.TextProperty, nameof(Avaliacao.descricao));

            var lblNota = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Opacity = 0.64,
                HorizontalOptions = LayoutOptions.End
            };
            // Right-aligned in its 30-unit column so the value sits against the separator; notaMax
            // is left-aligned on the other side for the same reason.
            lblNota.SetBinding(Label.TextProperty, nameof(Avaliacao.nota));

            var lblNotaMax = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Opacity = 0.64,
                HorizontalOptions = LayoutOptions.Start
            };
            lblNotaMax.SetBinding(Label.TextProperty, nameof(Avaliacao.notaMax));

            // Columns are star, 30, 10 and 30 wide: the description takes the leftover width, and
            // the score reads across the three fixed columns, so nota 7 and notaMax 10 show as "7
            // / 10".
            Grid gridLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength (20)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength (30)},
                    new ColumnDefinition {Width = new GridLength (10)},
                    new ColumnDefinition {Width = new GridLength (30)},
                },
                Children =
                {
                    {   lblDescricao,
                        0, 0
                    },
                    {   lblNota,
                        1, 0
                    },
                    {   new Label {
                                // Unbound separator label, centered in the 10-unit middle column.
                                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                                Opacity = 0.64,
                                HorizontalOptions= LayoutOptions.CenterAndExpand,
                                Text=" / "
                        },
                        2, 0
                    },
                    {   lblNotaMax,
                        3, 0
                    },
                },

            };

            stack.Children.Add(gridLayout);
            // Setting View makes the stack the cell's visible content; without it the row would
            // render empty.
            View = stack;

        }
    }
}
