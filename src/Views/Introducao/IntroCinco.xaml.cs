/*
 * Code-behind for a XAML page whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldeRia.Views.Introducao
{
    public partial class IntroCinco : ContentPage
    {
        public IntroCinco()
        {
            InitializeComponent();
        }
    }
}
