/*
 * Contract for getting and setting a single Xamarin.Forms Color.
 */
using Xamarin.Forms;

namespace JaldeRia.Interfaces
{
	public interface IStyleKitName
	{
		Color Get ();
		void Set (Color cor);
	}
}
