using System;
using Xamarin.Forms;

namespace JaldeRia
{
    /// <summary>
    /// The pages were written for the retired Xamarin.Forms.CarouselView package, whose carousel
    /// raised ItemSelected and exposed Item. Declared in JaldeRia so the bare name CarouselView
    /// in the pages finds this class and their code stays as it is.
    /// </summary>
    public class CarouselView : Xamarin.Forms.CarouselView
    {
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public object Item => CurrentItem;

        public CarouselView()
        {
            CurrentItemChanged += (sender, e) =>
            {
                if (e.CurrentItem != null)
                {
                    ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(e.CurrentItem, Position));
                }
            };
        }
    }
}
