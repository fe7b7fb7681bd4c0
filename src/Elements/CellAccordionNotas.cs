/*
 * Builds an expandable grade panel for one subject. A header row shows the bound description and
 * grade, and below it a list renders each assessment through CellAvaliacao. Bindings resolve by
 * property name against whatever BindingContext the panel receives, so that object must expose
 * descricao, nota and avaliacoes. Tapping an assessment opens an alert with its details and then
 * clears the list selection.
 */
using Acr.UserDialogs;
using JaldeRia.Models;
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellAccordionNotas : StackLayout
    {
        /// <summary>
        /// Kept as a field so the tap handlers can reset its selection after showing the alert.
        /// </summary>
        ListView lstAvaliacao;
        public CellAccordionNotas()
        {
            Padding = new Thickness(0, 0, 0, 0);

            // Each row is a CellAvaliacao whose layout adds up to 30 units (a 20-unit grid row
            // plus 10 of bottom padding), matching RowHeight; changing one without the other clips
            // or pads the rows.
            lstAvaliacao = new ListView
            {
                SeparatorColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(typeof(CellAvaliacao)),
                RowHeight = 30,
                SeparatorVisibility = SeparatorVisibility.None
                
            };

            var lblNota = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Opacity = 0.64,
            };
            // Shows the subject's overall grade from the context's nota property, inside the
            // fixed-size frame below.
            lblNota.SetBinding(Label.TextProperty, nameof(Disciplina.nota));

            // The background reads the backgroundMenuInferiorStyle resource and parses its string
            // form as hex, so that key must exist in the application resources for construction to
            // succeed.
            var frameNota = new Frame
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0,0,0,0),
                HasShadow = false,
                WidthRequest = 50,
                HeightRequest = 30,
                Padding = new Thickness(0,0,0,0),
                BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString()),

                Content = lblNota
            };

            var lblDescricao = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Opacity = 0.64,
            };
            lblDescricao.SetBinding(Label.TextProperty, nameof(Disciplina.descricao));

            // Header: one 40-unit row, with the description in the star column and the grade frame
            // in the fixed 40-unit column; each entry's trailing pair is (column, row), placing
            // them at (0,0) and (1,0).
            Grid gridLayout = new Grid
            {
                BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString()),
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength (40)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength (40)}
                },

                Children =
                {
                    {   new StackLayout
                        {
                          Children=
                          {
                            lblDescricao
                        },
                        Padding= new Thickness(10,0,10,0),
                        HorizontalOptions= LayoutOptions.StartAndExpand
                    },
                        0, 0
                    },
                    {   new StackLayout
                        {
                        HorizontalOptions= LayoutOptions.EndAndExpand,

                        Padding= new Thickness(10,5,20,5),
                        Children =
                        {
                            frameNota
                        }
                        },
                        1, 0
                    },
                },
                
            };

            // Items come from the context's avaliacoes collection, and each item becomes the
            // binding context of its CellAvaliacao row.
            lstAvaliacao.SetBinding(ListView.ItemsSourceProperty, nameof(Disciplina.avaliacoes));

            // The header is added first so it sits above the assessment list in this vertical
            // stack.
            Children.Add(gridLayout);
            Children.Add(new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0,0,10,0),
                Children =
                {
                    lstAvaliacao,
                }
            });

            // Builds the alert from the selected assessment: descricaoAv "Prova 1" with peso 2
            // gives the message "Prova 1\nPeso: 2", titled with descricao and dataAv joined by
            // "-".
            lstAvaliacao.ItemTapped += (sender, e) =>
            {
                Avaliacao item = ((ListView)sender).SelectedItem as Avaliacao; 
                UserDialogs.Instance.Alert(item.descricaoAv+"\nPeso: "+item.peso, item.descricao+"-"+item.dataAv, "OK");
                // Clearing the selection removes the row highlight, so the list returns to its
                // unselected look after the alert.
                lstAvaliacao.SelectedItem = null;
            };
        }

        /// <summary>
        /// Performs the same steps as the lambda attached in the constructor: it alerts with the
        /// assessment's details, then clears the selection.
        /// </summary>
        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = ((ListView)sender).SelectedItem as Avaliacao;
            UserDialogs.Instance.Alert(item.descricaoAv + "\nPeso: " + item.peso, item.descricao + "-" + item.dataAv, "OK");
            lstAvaliacao.SelectedItem = null;
        }
    }
}
