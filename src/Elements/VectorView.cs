/*
 * A view that carries a drawing name and a parameter dictionary as bindable properties. Calling
 * Redraw bumps RedrawCount, which raises a property change that anything observing the view can
 * use to repaint.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldeRia.Elements
{
	public class VectorView : View
	{
		public static readonly BindableProperty
			NameProperty = BindableProperty.Create(nameof(Name), typeof(string), typeof(VectorView)),
			ParamsProperty = BindableProperty.Create(nameof(Params), typeof(Dictionary<string, object>), typeof(VectorView)),
			RedrawCountProperty = BindableProperty.Create(nameof(RedrawCount), typeof(int), typeof(VectorView), defaultValue:0);

		public string Name {
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}

		public Dictionary<string,object> Params {
			get { return (Dictionary<string, object>)GetValue(ParamsProperty); }
			set { SetValue(ParamsProperty, value); }
		}

		public int RedrawCount {
			get { return (int)GetValue(RedrawCountProperty); }
			set { SetValue(RedrawCountProperty, value); }
		}

		public VectorView ()
		{
			HorizontalOptions = LayoutOptions.Center;
			VerticalOptions = LayoutOptions.Center;
			// Each instance gets its own dictionary, because the property's registered default is
			// null.
			Params = new Dictionary<string, object> (); 
		}

		/// <summary>
		/// Changing Params' contents raises no notification, so calling this afterwards supplies
		/// the change signal.
		/// </summary>
		public void Redraw() {
			RedrawCount++;
		}
	}
}
