/*
 * A menu list cell with a thin divider line on top and a row below it. The row holds a circular
 * photo bound to FotoSource and four stacked labels bound to Aluno, NomeCurso, NomeTurma and
 * Codigo. Colours and text style come from application resources, so the keys "backgroundAppStyle"
 * and "labelStyle" must exist when the cell is built.
 */
using Xamarin.Forms;



namespace JaldeRia.Elements
{
    public class CellMenu:ViewCell
    {  
        public CellMenu(){

            // The resource value is turned into a string and parsed with FromHex, so
            // "backgroundAppStyle" must hold a hex colour text such as "#FFFFFF", not a Color
            // object.
            StackLayout cell = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 10),
            };
            //view superior
            BoxView boxCima = new BoxView
            {
                HeightRequest = 0.5,
                Color= Color.FromHex("#99AAC3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };

            //============ TEXT E IMAGEM

            StackLayout stackCima = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing=0,
                Padding = new Thickness(10, 10, 0, 0),

            };

            //imagem
            ImageCircle imgAluno = new ImageCircle
            {
                WidthRequest = 50,
                HeightRequest = 50,
                Aspect = Aspect.AspectFit,
                BorderThickness = 1,
                BorderColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            // Binds to "FotoSource", while CellEstouChegando binds to "foto", so the two cells
            // expect different item types.
            imgAluno.SetBinding(Image.SourceProperty, "FotoSource");

            //texto
         
            StackLayout stackTextos = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(10, 0, 0, 0),
            };


            // TailTruncation keeps each label to a single line ending in an ellipsis, which keeps
            // the rows the same height whatever the text length.
            Label lblAluno = new Label {
              LineBreakMode = LineBreakMode.TailTruncation,
              Style = (Style)Application.Current.Resources["labelStyle"],
            };
            lblAluno.SetBinding(Label.TextProperty, "Aluno");

            Label lblNomeCurso = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)Application.Current.Resources["labelStyle"],
            };
            lblNomeCurso.SetBinding(Label.TextProperty, "NomeCurso");

            Label lblNomeTurma = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)Application.Current.Resources["labelStyle"],
            };
            lblNomeTurma.SetBinding(Label.TextProperty, "NomeTurma");

            Label lblCodigo = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                Style = (Style)Application.Current.Resources["labelStyle"],
            };
            lblCodigo.SetBinding(Label.TextProperty, "Codigo");

            stackTextos.Children.Add(lblAluno);
            stackTextos.Children.Add(lblNomeCurso);
            stackTextos.Children.Add(lblNomeTurma);
            stackTextos.Children.Add(lblCodigo);

            stackCima.Children.Add(imgAluno);
            stackCima.Children.Add(stackTextos);

            // The order of adding sets the vertical order: divider first, then the photo and text
            // row.
            cell.Children.Add(boxCima);
            cell.Children.Add(stackCima);

            View = cell;

        }


    
    }
}
