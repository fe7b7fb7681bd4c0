// Stands in for CarouselView.FormsPlugin: CarouselViewControl with the members Destaques sets.
// Items, template, Position and spacing are handed on to Xamarin.Forms 5's CarouselView, whose
// position changes are raised again as PositionSelected. Arrows and indicators are drawing-only
// settings and are kept as given.
using System;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class CarouselViewControl : global::Xamarin.Forms.CarouselView
    {
        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public bool ShowArrows { get; set; }
        public float ArrowsTransparency { get; set; } = 1;
        public Color ArrowsBackgroundColor { get; set; }
        public Color ArrowsTintColor { get; set; }
        public bool ShowIndicators { get; set; }
        public Color CurrentPageIndicatorTintColor { get; set; }
        public Color IndicatorsTintColor { get; set; }

        // A new layout per change, so a layout shared by other carousels is never altered.
        public int InterPageSpacing
        {
            get => (int)ItemsLayout.ItemSpacing;
            set => ItemsLayout = new LinearItemsLayout(ItemsLayout.Orientation)
            {
                ItemSpacing = value,
                SnapPointsType = ItemsLayout.SnapPointsType,
                SnapPointsAlignment = ItemsLayout.SnapPointsAlignment
            };
        }

        protected override void OnPositionChanged(PositionChangedEventArgs args)
        {
            base.OnPositionChanged(args);
            PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = args.CurrentPosition });
        }
    }
}
