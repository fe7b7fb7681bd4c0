/*
 * Runs the same four intro pages, but swiping onto the fifth slide, IntroCinco, replaces the app's
 * main page with a MasterPage opened with "Dashboard".
 */
using Xamarin.Forms;
using JaldeRia.Views.Menu;

namespace JaldeRia.Views.Introducao
{
	public class IntroDashboard : CarouselPage
	{
		public IntroDashboard()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			BackgroundColor = Color.Transparent;

			Title = "IntroDashboard";

			Opacity = 1;

			OpenCarousel();
		}

		protected void OpenCarousel()
		{
			Children.Add(new IntroUm());

			Children.Add(new IntroDois());

			Children.Add(new IntroTres());

			Children.Add(new IntroQuatro());

			Children.Add(new IntroCinco());
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the back press, so back does not leave the carousel.
			return true;
		}

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();

			// The check compares type names as strings, so it depends on the class being named
			// exactly IntroCinco.
			if (CurrentPage.GetType().Name == "IntroCinco")
				App.Current.MainPage = new MasterPage("Dashboard");
		}
	}
}
