/*
 * Builds one collapsible section: a tappable header row with an arrow icon and two title texts
 * (the second inside a small colored frame), above a content stack that holds one view per item.
 * The constructor assembles the header tree and wires a tap that toggles the content's visibility.
 * The three bindable properties reach the section through static change callbacks, which cast the
 * bindable back to the section and call the matching instance method. Item views are created from
 * the template passed to the constructor.
 */
using JaldeRia.Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldeRia.Views.Accordion
{
    public class NotasAccordionSectionView : StackLayout
    {
        /// <summary>
        /// Starts false to match _content being hidden. The tap command flips it together with the
        /// arrow image and the visibility.
        /// </summary>
        private bool _isExpanded;
        
        /// <summary>
        /// Hidden until the header is tapped. PopulateList clears and refills its children.
        /// </summary>
        private StackLayout _content = new StackLayout { IsVisible = false }; //Aqui vai o listView dos professores no template.
        private StackLayout _headerInfo = new StackLayout { Padding = new Thickness (10,10,10,0), IsVisible = false };  

        private StackLayout _headercontent = new StackLayout {HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Horizontal};
        private StackLayout _headerMateria = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand };        
        private StackLayout _headerNota = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand, Padding = new Thickness(10, 5, 20, 5) };

        /// <summary>
        /// The background is read from the application resources when the field is initialized. The
        /// "backgroundMenuInferiorStyle" key must therefore hold a hex color string before any
        /// section is created.
        /// </summary>
        private Frame _headerFrameNota = new Frame
        {
            HorizontalOptions = LayoutOptions.EndAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Margin = new Thickness (0f, 0f, 0f ,0f),
            Padding = new Thickness(0f, 0f, 0f, 0f),
            WidthRequest = 50,
            HeightRequest = 30,
            HasShadow = false,
            BackgroundColor = Color.FromHex(Application.Current.Resources["backgroundMenuInferiorStyle"].ToString())
        };

        /// <summary>
        /// Shared by the text row and the AbsoluteLayout, so the whole header shows one color. It
        /// needs the "boxcomunicadosStyle" resource as a hex string.
        /// </summary>
        private Color _headerColor = Color.FromHex(Application.Current.Resources["boxcomunicadosStyle"].ToString());
        /// <summary>
        /// Image names are built from the logged-in user's style suffix, so Login.UsuarioLocal must
        /// already be set when a section is constructed. The right arrow marks collapsed and the
        /// down arrow marks expanded.
        /// </summary>
        private ImageSource _arrowRight = ImageSource.FromFile("right" + Login.UsuarioLocal.estiloCSSEscola + ".png");
        private ImageSource _arrowDown = ImageSource.FromFile("down" + Login.UsuarioLocal.estiloCSSEscola + ".png");        

        private AbsoluteLayout _header = new AbsoluteLayout();
        private Image _headerIcon = new Image() { VerticalOptions = LayoutOptions.Center };
        private Label _headerTitle = new Label { VerticalTextAlignment = TextAlignment.Center, HeightRequest = 50 };
        private Label _headerTitleMateria = new Label { VerticalTextAlignment = TextAlignment.Center, HeightRequest = 50, VerticalOptions = LayoutOptions.CenterAndExpand };
        private Label _headerTitleNota = new Label { VerticalTextAlignment = TextAlignment.Center, HeightRequest = 50, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };
        private DataTemplate _template;
        
        
        public IList ItemsSource { get { return (IList)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }        
        public string TitleMateria { get { return (string)GetValue(TitleMateriaProperty); } set { SetValue(TitleMateriaProperty, value); } }
        public string TitleNota { get { return (string)GetValue(TitleNotaProperty); } set { SetValue(TitleNotaProperty, value); } }

        /// <summary>
        /// Each property registers a change callback, so assigning it from a binding or from code
        /// rebuilds the matching header label or the content list.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IList), typeof(NotasAccordionSectionView), null, BindingMode.OneWay, null, PopulateList);
        public static readonly BindableProperty TitleMateriaProperty =
            BindableProperty.Create("TitleMateria", typeof(string), typeof(NotasAccordionSectionView), null, BindingMode.OneWay, null, ChangeTitleMateria);
        public static readonly BindableProperty TitleNotaProperty =
            BindableProperty.Create("TitleNota", typeof(string), typeof(NotasAccordionSectionView), null, BindingMode.OneWay, null, ChangeTitleNota);

        /// <summary>
        /// itemTemplate must produce a View, because PopulateList casts each created content to
        /// View.
        /// </summary>
        public NotasAccordionSectionView(DataTemplate itemTemplate, ScrollView parent)
        {

            _headercontent.BackgroundColor = _headerColor;
            _headerIcon.Source = _arrowRight;
            _headerIcon.HeightRequest = 20;
            _headerIcon.WidthRequest = 20;
            _header.BackgroundColor = _headerColor;
            _headerMateria.Children.Add(_headerTitleMateria);
            _headerFrameNota.Content = _headerTitleNota;
            _headerNota.Children.Add(_headerFrameNota);

            _headercontent.Children.Add(_headerMateria);
            _headercontent.Children.Add(_headerNota);

            // With AbsoluteLayoutFlags.All every rectangle value is proportional. The icon takes
            // the left 10% of the width at full height, while the text row (x = 1, width 0.9) is
            // pinned to the right edge and fills the remaining 90%.
            _header.Children.Add(_headerIcon,
                new Rectangle(0, 1, 0.1, 1),
                AbsoluteLayoutFlags.All);
            _header.Children.Add(_headercontent,
                new Rectangle(1, 1, 0.9, 1),
                AbsoluteLayoutFlags.All);

            // Kept for PopulateList, which runs each time ItemsSource receives a new list.
            _template = itemTemplate;

            // Zero spacing keeps the expanded content directly under the header.
            Spacing = 0;
            Children.Add(_header);
            Children.Add(_content);

                        
            // The recognizer sits on the AbsoluteLayout, so a tap anywhere on the icon or the text
            // row toggles the section.
            _header.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                { //Abrir e fechar a seção
                    // Expanded goes to collapsed: the arrow turns right and the content hides,
                    // while the item views stay in place for the next expand.
                    if (_isExpanded)
                    {
                        _headerIcon.Source = _arrowRight;
                        _content.IsVisible = false;
                        _headerInfo.IsVisible = false;
                        _isExpanded = false;

                        
                    }
                    else
                    {
                        _headerIcon.Source = _arrowDown;

                        // Reapplied on every expand so the visible content fills the space the
                        // parent stack gives it.
                        _content.VerticalOptions = LayoutOptions.FillAndExpand;
                        _content.IsVisible = true;
                        _headerInfo.IsVisible = true;
                        _isExpanded = true;
                    }
                })
            });
                     
                  
        }

        private void ChangeTitleMateria()
        {
            _headerTitleMateria.Text = TitleMateria;
        }

        private void ChangeTitleNota()
        {
            _headerTitleNota.Text = TitleNota;
        }

        /// <summary>
        /// Static callbacks required by BindableProperty. Since oldValue and newValue are typed
        /// object, == compares references, so only reassigning the same instance is skipped.
        /// </summary>
        private static void ChangeTitleMateria(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue) return;
            var self = (NotasAccordionSectionView)bindable;
            self.ChangeTitleMateria();
        }

        private static void ChangeTitleNota(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue) return;
            var self = (NotasAccordionSectionView)bindable;
            self.ChangeTitleNota();
        }

        
        /// <summary>
        /// Clearing first means a new list replaces the previous item views instead of appending to
        /// them. Each item gets a fresh view from the template with the item as its BindingContext,
        /// so a list of three items yields three child views in list order. ItemsSource is
        /// enumerated directly and must not be null. Edits inside the same IList are not observed;
        /// only assigning the property again repopulates.
        /// </summary>
        private void PopulateList()
        {
            _content.Children.Clear();
            foreach (var item in ItemsSource)
            {
                var v = (View)_template.CreateContent();
                v.BindingContext = item;
                _content.Children.Add(v);
            }
        }

        private static void PopulateList(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue) return;
            var self = (NotasAccordionSectionView)bindable;
            self.PopulateList();
        }
    }
}
