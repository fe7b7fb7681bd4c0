/*
 * Scrollable stack of collapsible sections. Each item of ItemsSource becomes one section view
 * created by Template, with that item as its BindingContext, added to a layout with one unit of
 * spacing. The item template given to the constructor is passed to every default section, which
 * uses it to build its own inner rows.
 */
using JaldeRia.Models;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldeRia.Views.Accordion
{
    public class NotasAccordionView : ScrollView
    {
        public DataTemplate Template { get; set; }
        public DataTemplate SubTemplate { get; set; }

        public IList ItemsSource { get { return (IList)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IList), typeof(NotasAccordionSectionView), null, BindingMode.OneWay, null, PopulateList);

        private StackLayout _layout = new StackLayout { Spacing = 1 };

        public NotasAccordionView(DataTemplate itemTemplate)
        {
            SubTemplate = itemTemplate;
            // Default section factory. Template has a public setter, so a caller may replace it,
            // and PopulateList casts whatever it creates to View.
            Template = new DataTemplate(() => new NotasAccordionSectionView(itemTemplate, this));
            Content = _layout;
        }

        /// <summary>
        /// Rebuilds all sections each time ItemsSource is assigned. The list must not be null, and
        /// changes made inside the same list are not picked up.
        /// </summary>
        private void PopulateList()
        {
            _layout.Children.Clear();
            foreach (var item in ItemsSource)
            {
                var section = (View)Template.CreateContent();
                section.BindingContext = item;
                _layout.Children.Add(section);
            }
        }

        private static void PopulateList(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue) return;
            
            var self = (NotasAccordionView)bindable;
            self.PopulateList();
           
        }
    }
}
