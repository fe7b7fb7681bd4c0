/*
 * Builds one menu row whose look comes from the bound item. The row background and the label text
 * both come from the item's "Descricao" code, through OpcaoBackground and OpcaoLabel, and the icon
 * comes from its "Icon" code through OpcaoIcon. The three converters share the same set of codes
 * (COM, ESC, AUL, NOP, BOL, FIN, REL, SV, CARE, CAV) and compare them by exact, case-sensitive
 * string match, so a new code must be added to each converter to get its own color, text and icon.
 * Icon file names add UsuarioLocal.estiloCSSEscola, a static member brought in by the using static
 * directive, so that value must be set before rows are bound.
 */
using static JaldeRia.Views.Login;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace JaldeRia.Elements
{
    public class CellMenuOpcao:ViewCell
    {
        /// <summary>
        /// Maps a code to a background Color taken from a per-code resource key such as
        /// "opcaoCOMStyle".
        /// </summary>
        public class OpcaoBackground : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if(value == null)
                {
                    // Null falls back to the page background, the same as an unknown code at the
                    // end of the method.
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["backgroundAppStyle"].ToString());
                }
                // Matching is exact; e.g. "com" in lower case matches no branch and gets the
                // default background.
                if(value.ToString() == "COM")
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["opcaoCOMStyle"].ToString());
                }
                else if (value.ToString() == "ESC")
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["opcaoESCStyle"].ToString());
                }
                else if (value.ToString() == "AUL")
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["opcaoAULStyle"].ToString());
                }
                else if (value.ToString() == "NOP")
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["opcaoNOPStyle"].ToString());
                }
                else if (value.ToString() == "BOL")
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["opcaoBOLStyle"].ToString());
                }
                else if (value.ToString() == "FIN")
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["opcaoFINStyle"].ToString());
                }
                else if (value.ToString() == "REL")
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["opcaoRELStyle"].ToString());
                }
                else if (value.ToString() == "SV")
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["opcaoSVStyle"].ToString());
                }
                else if (value.ToString() == "CARE")
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["opcaoCAREStyle"].ToString());
                }
                else if (value.ToString() == "CAV")
                {
                    // CAV is the only code whose color is a fixed hex literal instead of a
                    // resource lookup.
                    return Color.FromHex("#A1A2AC");
                }
                return Color.FromHex(Xamarin.Forms.Application.Current.Resources["backgroundAppStyle"].ToString());
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Maps a code to the Portuguese caption shown in the row.
        /// </summary>
        public class OpcaoLabel : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    // Null and unknown codes both give "--".
                    return "--";
                }
                if (value.ToString() == "COM")
                {
                    return "Comunicados";
                }
                else if (value.ToString() == "ESC")
                {
                    return "Estou chegando";
                }
                else if (value.ToString() == "AUL")
                {
                    return "Aulas";
                }
                else if (value.ToString() == "NOP")
                {
                    return "Notas";
                }
                else if (value.ToString() == "BOL")
                {
                    return "Boletins";
                }
                else if (value.ToString() == "FIN")
                {
                    return "Financeiro";
                }
                else if (value.ToString() == "REL")
                {
                    return "Relatórios";
                }
                else if (value.ToString() == "SV")
                {
                    return "Sala virtual";
                }
                else if (value.ToString() == "CARE")
                {
                    return "Educacional Care";
                }
                else if (value.ToString() == "CAV")
                {
                    return "Carteirinha Virtual";
                }
                return "--";
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Maps a code to an image file name built from a prefix, the static estiloCSSEscola value
        /// and ".png".
        /// </summary>
        public class OpcaoIcon : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    return "--";
                }
                if (value.ToString() == "COM")
                {
                    // If estiloCSSEscola were "2", COM would give "comunicado2.png".
                    return "comunicado" + UsuarioLocal.estiloCSSEscola +".png";
                }
                else if (value.ToString() == "ESC")
                {
                    return "localizacao" + UsuarioLocal.estiloCSSEscola + ".png";
                }
                else if (value.ToString() == "AUL")
                {
                    return "aula" + UsuarioLocal.estiloCSSEscola + ".png";
                }
                else if (value.ToString() == "NOP")
                {
                    return "notaparcial" + UsuarioLocal.estiloCSSEscola + ".png";
                }
                else if (value.ToString() == "BOL")
                {
                    return "boletim" + UsuarioLocal.estiloCSSEscola + ".png";
                }
                else if (value.ToString() == "FIN")
                {
                    return "financa" + UsuarioLocal.estiloCSSEscola + ".png";
                }
                else if (value.ToString() == "REL")
                {
                    // REL and CARE give an empty string instead of a built file name.
                    return "";
                }
                else if (value.ToString() == "SV")
                {
                    return "salavirtual" + UsuarioLocal.estiloCSSEscola + ".png";
                }
                else if (value.ToString() == "CARE")
                {
                    return "";
                }
                else if (value.ToString() == "CAV")
                {
                    return "qrcode" + UsuarioLocal.estiloCSSEscola + ".png";
                }
                // Unknown codes, like null, return "--" as the source text.
                return "--";
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds a vertical row in which a divider sits above a horizontal icon-and-caption strip.
        /// </summary>
        public CellMenuOpcao()
        {
            StackLayout box = new StackLayout
            {
                BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["backgroundAppStyle"].ToString()),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 10)
            };
            // Once the binding resolves, the converted color replaces the literal background set
            // just above.
            box.SetBinding(StackLayout.BackgroundColorProperty, new Binding("Descricao", converter: new OpcaoBackground()));
            BoxView linha = new BoxView
            {
                HeightRequest = 0.5,
                Color = Color.FromHex("#99AAC3"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            // Horizontal orientation puts the icon on the left and the caption on the right.
            StackLayout boxOption = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = new Thickness(10, 10, 0, 0),
                
            };
            Image img = new Image
            {
                WidthRequest = 30,
                HeightRequest = 30,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The icon binds to the "Icon" property, while the background and caption bind to
            // "Descricao".
            img.SetBinding(Image.SourceProperty, new Binding("Icon", converter:new OpcaoIcon()));
            StackLayout labelOption = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(10, 5, 0, 0),
            };
            Label opcLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
            };
            opcLabel.SetBinding(Label.TextProperty, new Binding("Descricao", converter: new OpcaoLabel()));
            Style style = (Style)Application.Current.Resources["labelTituloStyle"];
            // Reads the first setter of "labelTituloStyle" as a hex color and replaces the White
            // set above; this depends on that setter holding a color value.
            opcLabel.TextColor = Color.FromHex(style.Setters[0].Value.ToString());
            labelOption.Children.Add(opcLabel);
            boxOption.Children.Add(img);
            boxOption.Children.Add(labelOption);
            // The divider is added before the option strip so it is drawn at the top of each row.
            box.Children.Add(linha);
            box.Children.Add(boxOption);
            this.View = box;
        }
    }
}
