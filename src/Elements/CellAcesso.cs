/*
 * Builds one fixed list-row layout for Xamarin.Forms: a rounded, shadowed frame holding a colored
 * strip with an image and a label, next to an empty white area. Nothing in the cell reads its
 * binding context, so every row made from this cell looks the same whatever item it is bound to.
 * The whole tree is built in the constructor and assigned to View as the last step.
 */
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellAcesso : ViewCell
    {

        public CellAcesso()
        {
            

            // The background is read from the app resource backgroundAppStyle, turned into a
            // string and parsed as hex, so that resource must exist in
            // Application.Current.Resources and hold a hex color string before any cell is
            // created. The bottom padding of 10 leaves a gap between consecutive rows.
            StackLayout stack = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundAppStyle"].ToString()),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 10)
            };

            // The height request of 80 sets every row's frame height, and the inner padding of 30
            // left and 10 top offsets the strip from the frame's edge.
            Frame frame = new Frame
            {                
                HeightRequest = 80,                
                CornerRadius = 10,
                HasShadow = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Padding = new Thickness(30, 10, 0, 0),
                    Children =
                    {
                       new StackLayout
                       {
                            BackgroundColor = Color.FromHex("684DF0"),
                            Orientation = StackOrientation.Horizontal,
                            Children =
                            {
                                new StackLayout
                                {
                                    Children=
                                    {
                                        new Image
                                        {
                                            Source = "aula",
                                        }
                                    }
                                },
                                new StackLayout
                                {
                                    Children=
                                    {
                                        new Label
                                        {
                                            Text = "Conteúdo de Aula",
                                        }
                                    }
                                }
                            }
                       },
                       new StackLayout
                       {
                            BackgroundColor = Color.White,
                            Children =
                            {

                            }
                       }
                    }
                }
            };

            stack.Children.Add(frame);
            View = stack;
        }
    }
}
