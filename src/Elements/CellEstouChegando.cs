/*
 * A list cell that shows a bound photo, a hidden code and a name, with a GPS button that toggles
 * an "arriving" state. A tap while the icon is "gps" checks and, if needed, requests location
 * permission, then asks GetCurrentLocation for a position. With a position, it passes the cell's
 * code and coordinates to AtivarGps and sets the static ESC_Ativo flag. Any other tap only resets
 * the icon and the flag. The button's image file name is the only per-cell state that decides
 * which branch runs.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace JaldeRia.Elements
{
    public class CellEstouChegando : ViewCell
    {
        public CellEstouChegando()
        {
            StackLayout stackCelula = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.Transparent,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 10),
            };

            StackLayout stackCima = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.Transparent,
            };

            StackLayout stackImagem = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(15, 0, 10, 0),
            };

            ImageCircle imgAluno = new ImageCircle
            {
                WidthRequest = 60,
                HeightRequest = 60,
                Aspect = Aspect.AspectFit,
                BorderThickness = 1,
                BorderColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            // Bindings resolve against the cell's BindingContext, so each list item needs foto,
            // codigo and nome properties; "codigo" and "nome" are lower case here.
            imgAluno.SetBinding(Image.SourceProperty, "foto");
            stackImagem.Children.Add(imgAluno);

            StackLayout stackTextos = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            // Never shown; it only carries the bound "codigo" value, which the click handler reads
            // back through Text when it calls AtivarGps.
            Label lblAlunoCodigo = new Label
            {
                IsVisible = false,
                Style = (Style)Application.Current.Resources["labelStyle"],
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };

            lblAlunoCodigo.SetBinding(Label.TextProperty, "codigo");

            Label lblNome = new Label
            {
                Style = (Style)Application.Current.Resources["labelStyle"],
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };

            lblNome.SetBinding(Label.TextProperty, "nome");


            stackTextos.Children.Add(lblAlunoCodigo);
            stackTextos.Children.Add(lblNome);


            StackLayout stackButton = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0, 0, 15, 0),
            };


            var btnGps = new Button
            {
                BackgroundColor = Color.Transparent,
                Image = "gps",
            };

            btnGps.Clicked += async (sender, e) =>
            {
                // The icon file name acts as the on/off flag: "gps" means off. It stays in step
                // only because both branches below assign "gps" or "gpsativo".
                if (btnGps.Image.File == "gps")
                {
                    var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);

                    // A request is made whenever the status is not Granted, e.g. Unknown when
                    // never asked. Whatever it returns, the flow goes on, and without a position
                    // the button stays off.
                    if (permissionStatus != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                    }

                    var position = await GetCurrentLocation();

                    // The icon and the shared flag switch on only after a position was obtained
                    // and passed to AtivarGps with "HAB".
                    if (position != null)
                    {
                        // double.ToString() uses the current culture, so in a culture with a comma
                        // decimal separator a latitude of -23.5 is sent as "-23,5".
                        App.Locator.EstouChegando.AtivarGps(lblAlunoCodigo.Text, position.Latitude.ToString(), position.Longitude.ToString(), "HAB");
                        btnGps.Image = "gpsativo";
                        Views.EstouChegando.ESC_Ativo = true;
                    }

                }
                else
                {

                    // Switching off resets only the icon, background and shared flag; no call to
                    // AtivarGps is made in this branch.
                    btnGps.Image = "gps";
                    btnGps.BackgroundColor = Color.Transparent;
                    Views.EstouChegando.ESC_Ativo = false;
                }
            };

            stackButton.Children.Add(btnGps);

            stackCima.Children.Add(stackImagem);
            stackCima.Children.Add(stackTextos);
            stackCima.Children.Add(stackButton);

            stackCelula.Children.Add(stackCima);

            // Assigned last, after every child is added, so the cell's View is the finished tree.
            View = stackCelula;
            return;
        }

        /// <summary>
        /// Returns null when geolocation is unavailable or disabled, or when any call throws.
        /// Otherwise it returns the cached last known position if there is one, and only then waits
        /// for a fresh fix.
        /// </summary>
        public async Task<Position> GetCurrentLocation()
        {
            Position position = null;
            try
            {
                var locator = CrossGeolocator.Current;

                // The value is in metres and is set on the shared CrossGeolocator.Current
                // instance, so it also applies to any other caller of that instance.
                locator.DesiredAccuracy = 50;

                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    //Not available or enabled
                    return null;
                }

                position = await locator.GetLastKnownLocationAsync();

                if (position != null)
                {
                    //got a cahched position, so let's use it.
                    return position;
                }


                // Waits at most 20 seconds; the null token means no cancellation besides that
                // timeout, and true asks for heading as well.
                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(20), null, true);

            }
            catch (Exception ex)
            {
            }


            // Reached after a fresh fix or after a swallowed exception. In the failing cases
            // position is still null, because a non-null cached value has already returned above.
            return position;
        }

    }
}
