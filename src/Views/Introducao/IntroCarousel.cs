/*
 * Presents four intro pages and a Login slide as a swipeable carousel; swiping onto that last
 * slide swaps the app's main page for a new Login page.
 */
using Acr.UserDialogs;
using Xamarin.Forms;

namespace JaldeRia.Views.Introducao
{
	public class IntroCarousel : CarouselPage
	{
		public IntroCarousel()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			BackgroundColor = Color.Transparent;

			Opacity = 1;

			OpenCarousel();
		}

		protected void OpenCarousel()
		{
			Children.Add(new IntroUm());

			Children.Add(new IntroDois());

			Children.Add(new IntroTres());

			Children.Add(new IntroQuatro());

			Children.Add(new Login());
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the back press, so back does not leave the carousel.
			return true;
		}

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();

			// The check compares type names as strings, so renaming the Login class would stop
			// this switch.
			if (CurrentPage.GetType().Name == "Login")
			{
				UserDialogs.Instance.ShowLoading("", MaskType.Black);

				App.Current.MainPage = new Login();

				UserDialogs.Instance.HideLoading();
			}	
		}
	}
}
