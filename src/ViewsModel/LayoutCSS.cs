/*
 * Fetches the style entries for the stored school's style key from an API and turns them into
 * app-wide Xamarin.Forms resources. The school record is read from the local database, and its
 * estilo value is passed to APICss.BuscarCSS. Each entry in the result is picked by a substring of
 * its element name, and its color, background-color, height or border-color values are read. Those
 * values become either Style objects with setters or bare strings. The application's resource
 * dictionary is then replaced with them under fixed keys. An empty list returns false before
 * anything changes; otherwise the method returns true after all keys are added.
 */
using System.Collections.Generic;
using JaldeRia.Models;
using System.Linq;
using Xamarin.Forms;
using System;
using System.Globalization;
using System.Threading.Tasks;
using JaldeRia.Data;
using JaldeRia.API;

namespace JaldeRia.ViewsModel
{
    /// <summary>
    /// Holds one API client and a single method that does the whole fetch-and-apply pass, so
    /// calling it again rebuilds every resource from scratch.
    /// </summary>
    public class LayoutCSS
    {
        /// <summary>
        /// Created once per LayoutCSS instance and reused on every BuscarLayoutCSS call; it is the
        /// only source of the style entries.
        /// </summary>
        APICss _apiCss = new APICss();
        /// <summary>
        /// Resolves to false only when the API returns no entries, and to true once every style has
        /// been built and added. The method expects each element name and property name it looks up
        /// below to be present in the fetched list.
        /// </summary>
        public async Task<bool> BuscarLayoutCSS()
        {
            // A new Database is opened on each call. The stored school record is the only input
            // besides the API response, and its estilo field selects which style set is fetched.
            Database _database = new Database();
            ColegioModel colegio = _database.GetColegio();
            // Awaiting here means the UI resources are untouched until the response arrives; the
            // caller must await the task before relying on the new styles.
            List<CSSModel> listaCSS = await _apiCss.BuscarCSS(colegio.estilo);
            if (listaCSS.Count() == 0)
            {
                // Returning at this point leaves Application.Current.Resources exactly as it was,
                // because the dictionary is only replaced further down.
                return false;
            }
            // Matching uses Contains, not equality, and FirstOrDefault keeps the first hit in
            // server order. "labeltitulo" also contains "label", so it is left out here.
            CSSModel labelCSS = listaCSS.Where(c => c.Elemento.Contains("label") && !c.Elemento.Contains("labeltitulo")).FirstOrDefault();
            // This uses the first element whose name contains "labeltitulo".
            CSSModel labelTituloCSS = listaCSS.Where(c => c.Elemento.Contains("labeltitulo")).FirstOrDefault();
            // Like the other lookups, this matches any element name containing the text, so
            // "textbox" also matches a longer name such as "textboxLogin". Whichever comes first
            // in server order wins.
            CSSModel entryCSS = listaCSS.Where(c => c.Elemento.Contains("textbox")).FirstOrDefault();
            CSSModel buttonCSS = listaCSS.Where(c => c.Elemento.Contains("btnConfirmarLogin")).FirstOrDefault();
            // The ":link" suffix is part of the search text, so an entry named just
            // "btnSenhaLogin" does not match; only names containing "btnSenhaLogin:link" do.
            CSSModel buttonLoginSenhaCSS = listaCSS.Where(c => c.Elemento.Contains("btnSenhaLogin:link")).FirstOrDefault();
            // The same menuLogin entry feeds three resources: the StackLayout background, the menu
            // label text colour and boxmenuinferiorStyle.
            CSSModel backgroundMenuLoginCss = listaCSS.Where(c => c.Elemento.Contains("menuLogin")).FirstOrDefault();
            CSSModel backgroundAppCss = listaCSS.Where(c => c.Elemento.Contains("mainapp")).FirstOrDefault();
            CSSModel backgroundMenuInferiorCss = listaCSS.Where(c => c.Elemento.Contains("menuinferiorapp")).FirstOrDefault();
            // None of the opcao search texts is contained in another; "opcaoSLV" does not contain
            // "opcaoSV" because the L sits between S and V. Adding a new option name that contains
            // an existing one would need an exclusion like the one used for "labeltitulo".
            CSSModel opcaoCOMCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoCOM")).FirstOrDefault();
            CSSModel opcaoESCCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoESC")).FirstOrDefault();
            CSSModel opcaoBOLCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoBOL")).FirstOrDefault();
            CSSModel opcaoAULCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoAUL")).FirstOrDefault();
            CSSModel opcaoNOPCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoNOP")).FirstOrDefault();
            CSSModel opcaoFINCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoFIN")).FirstOrDefault();
            CSSModel opcaoRELCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoREL")).FirstOrDefault();
            CSSModel opcaoSVCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoSV")).FirstOrDefault();
            CSSModel opcaoSLVCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoSLV")).FirstOrDefault();
            CSSModel opcaoOCOCSS = listaCSS.Where(c => c.Elemento.Contains("opcaoOCO")).FirstOrDefault();
            CSSModel opcaoCARECSS = listaCSS.Where(c => c.Elemento.Contains("opcaoCARE")).FirstOrDefault();
            // "calendariodirecao" and "calendariodescricao" differ after "calendariod", so neither
            // search text matches the other's entry.
            CSSModel calendariodirecaoCSS = listaCSS.Where(c => c.Elemento.Contains("calendariodirecao")).FirstOrDefault();
            CSSModel calendariodescricaoCSS = listaCSS.Where(c => c.Elemento.Contains("calendariodescricao")).FirstOrDefault();
            CSSModel comunicacoCOMCSS = listaCSS.Where(c => c.Elemento.Contains("comunicacoCOM")).FirstOrDefault();
            CSSModel comunicacoOCOCSS = listaCSS.Where(c => c.Elemento.Contains("comunicacoOCO")).FirstOrDefault();
            CSSModel comunicacoFLTCSS = listaCSS.Where(c => c.Elemento.Contains("comunicacoFLT")).FirstOrDefault();
            CSSModel boxCommCSS = listaCSS.Where(c => c.Elemento.Contains("boxcomunicados")).FirstOrDefault();
            // "buttonCOM" is also contained in "buttonCOMselected", so the selected entry is left
            // out here.
            CSSModel btnComCSS = listaCSS.Where(c => c.Elemento.Contains("buttonCOM") && !c.Elemento.Contains("buttonCOMselected")).FirstOrDefault();
            // This entry is matched on its own, while the lookup above excludes it, so the two
            // button styles always come from different entries.
            CSSModel btnComselectedCSS = listaCSS.Where(c => c.Elemento.Contains("buttonCOMselected")).FirstOrDefault();

            // Each setter value is the raw property string from the API, such as a colour text. It
            // is passed as-is into the Setter, and no parsing happens here.
            var labelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter
                    {
                        // The text colour comes from the "color" property of the label entry, and
                        // linhamenuinferiorStyle below reuses the same value.
                        Property = Label.TextColorProperty,
                        Value = labelCSS.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade
                    }
                }
            };
            var labelTituloStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = labelTituloCSS.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade
                    }
                }
            };
            // Builds the Entry style from four setters read from the textbox entry.
            var entryStyle = new Style(typeof(Entry))
            {
                Setters = {
                    new Setter
                    {
                        // The text colour and the placeholder colour below both read the same
                        // "color" property, so typed text and placeholder look the same.
                        Property = Entry.TextColorProperty,
                        Value = entryCSS.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade
                    },
                    new Setter
                    {
                        Property = Entry.BackgroundColorProperty,
                        Value = entryCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade
                    },
                     new Setter
                    {
                        Property = Entry.PlaceholderColorProperty,
                        Value = entryCSS.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade
                    },
                    new Setter
                    {
                        Property = Entry.HeightRequestProperty,
                        Value = Convert.ToDouble(entryCSS.Propriedades.Where(c => c.NomePropriedade == "height").FirstOrDefault().ValorPropriedade.Replace("px",""), CultureInfo.InvariantCulture)
                    },
                }
            };
            // Builds the login-confirm button style from the same three properties used for the
            // Entry, minus the placeholder colour; height is parsed the same way, so "48px"
            // becomes 48.0.
            var btnConfirmarLoginStyle = new Style(typeof(Button))
            {
                Setters = {
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = buttonCSS.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade
                    },
                    new Setter
                    {
                        Property = Button.BackgroundColorProperty,
                        Value = buttonCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade
                    },
                     new Setter
                    {
                        Property = Button.HeightRequestProperty,
                        Value = Convert.ToDouble(buttonCSS.Propriedades.Where(c => c.NomePropriedade == "height").FirstOrDefault().ValorPropriedade.Replace("px",""), CultureInfo.InvariantCulture)
                    },
                }
            };
            // Mirrors the confirm button, reading colour, background and height from the ":link"
            // entry matched above.
            var btnSenhaLoginStyle = new Style(typeof(Button))
            {
                Setters = {
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = buttonLoginSenhaCSS.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade
                    },
                    new Setter
                    {
                        Property = Button.BackgroundColorProperty,
                        Value = buttonLoginSenhaCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade
                    },
                     new Setter
                    {
                        Property = Button.HeightRequestProperty,
                        Value = Convert.ToDouble(buttonLoginSenhaCSS.Propriedades.Where(c => c.NomePropriedade == "height").FirstOrDefault().ValorPropriedade.Replace("px",""), CultureInfo.InvariantCulture)
                    },
                }
            };
            // Label.BackgroundColorProperty is the static property inherited from VisualElement,
            // so this setter targets the same bindable property a StackLayout has.
            var menuStackStyle = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter
                    {
                        Property = Label.BackgroundColorProperty,
                        Value = backgroundMenuLoginCss.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade
                    }
                }
            };
            // Reads "color" from the menuLogin entry rather than from the label entry, so menu
            // text can differ from ordinary label text.
            var menuLabelStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter
                    {
                        Property = Label.TextColorProperty,
                        Value = backgroundMenuLoginCss.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade
                    }
                }
            };

            // These four values are kept as bare strings, not Style objects, and are stored
            // directly as resources. Pages read them as values, not as styles.
            var backgroundAppStyle = backgroundAppCss.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var backgroundMenuInferiorStyle = backgroundMenuInferiorCss.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            // This reuses the menuLogin background-color, so it always equals the background set
            // by menuStackStyle.
            var boxmenuinferiorStyle = backgroundMenuLoginCss.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var linhamenuinferiorStyle = labelCSS.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade;


            // Every option and communication value below is just that entry's "background-color"
            // string; no other property of these entries is read.
            var opcaoCOMStyle = opcaoCOMCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoESCStyle = opcaoESCCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoBOLStyle = opcaoBOLCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoAULStyle = opcaoAULCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoNOPStyle = opcaoNOPCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoFINStyle = opcaoFINCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoRELStyle = opcaoRELCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoSVStyle = opcaoSVCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoSLVStyle = opcaoSLVCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoOCOStyle = opcaoOCOCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var opcaoCAREStyle = opcaoCARECSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var calendariodirecaoStyle = calendariodirecaoCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var calendariodescricaoStyle = calendariodescricaoCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var comunicadoCOMStyle = comunicacoCOMCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var comunicadoOCOStyle = comunicacoOCOCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var comunicadoFLTStyle = comunicacoFLTCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;
            var boxcomunicadosStyle = boxCommCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade;


            // Builds the communication button style from colour, background and border colour.
            // This is the only place "border-color" is read, along with the selected variant
            // below.
            var btnCOMStyle = new Style(typeof(Button))
            {
                Setters = {
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = btnComCSS.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade
                    },
                    new Setter
                    {
                        Property = Button.BackgroundColorProperty,
                        Value = btnComCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade
                    },
                     new Setter
                    {
                        Property = Button.BorderColorProperty,
                        Value = btnComCSS.Propriedades.Where(c => c.NomePropriedade == "border-color").FirstOrDefault().ValorPropriedade
                    },
                }
            };

            // Same three properties as btnCOMStyle but from the "buttonCOMselected" entry, so the
            // two states can be switched by changing which style key a button uses.
            var btnCOMselectedStyle = new Style(typeof(Button))
            {
                Setters = {
                    new Setter
                    {
                        Property = Button.TextColorProperty,
                        Value = btnComselectedCSS.Propriedades.Where(c => c.NomePropriedade == "color").FirstOrDefault().ValorPropriedade
                    },
                    new Setter
                    {
                        Property = Button.BackgroundColorProperty,
                        Value = btnComselectedCSS.Propriedades.Where(c => c.NomePropriedade == "background-color").FirstOrDefault().ValorPropriedade
                    },
                     new Setter
                    {
                        Property = Button.BorderColorProperty,
                        Value = btnComselectedCSS.Propriedades.Where(c => c.NomePropriedade == "border-color").FirstOrDefault().ValorPropriedade
                    },
                }
            };

            // Every value above is built before this line, so the old resources are discarded only
            // once all lookups have finished. A fresh dictionary on each call also keeps the fixed
            // keys below from meeting entries added by an earlier call.
            Application.Current.Resources = new ResourceDictionary();
            // The string keys are the names pages use to look these resources up; renaming a key
            // here changes the name every lookup must use.
            Application.Current.Resources.Add("labelStyle", labelStyle);
            Application.Current.Resources.Add("labelTituloStyle", labelTituloStyle);
            Application.Current.Resources.Add("entryStyle", entryStyle);
            Application.Current.Resources.Add("btnConfirmarLoginStyle", btnConfirmarLoginStyle);
            Application.Current.Resources.Add("btnSenhaLoginStyle", btnSenhaLoginStyle);
            Application.Current.Resources.Add("menuStackStyle", menuStackStyle);
            Application.Current.Resources.Add("menuLabelStyle", menuLabelStyle);
            // From here the additions mix types: this key and most that follow hold strings, while
            // the label, entry, login button, menu and communication button keys hold Style
            // objects.
            Application.Current.Resources.Add("backgroundAppStyle", backgroundAppStyle);
            Application.Current.Resources.Add("backgroundMenuInferiorStyle", backgroundMenuInferiorStyle);
            Application.Current.Resources.Add("opcaoCOMStyle", opcaoCOMStyle);
            Application.Current.Resources.Add("opcaoESCStyle", opcaoESCStyle);
            Application.Current.Resources.Add("opcaoBOLStyle", opcaoBOLStyle);
            Application.Current.Resources.Add("opcaoAULStyle", opcaoAULStyle);
            Application.Current.Resources.Add("opcaoNOPStyle", opcaoNOPStyle);
            Application.Current.Resources.Add("opcaoFINStyle", opcaoFINStyle);
            Application.Current.Resources.Add("opcaoRELStyle", opcaoRELStyle);
            Application.Current.Resources.Add("opcaoSVStyle", opcaoSVStyle);
            Application.Current.Resources.Add("opcaoSLVStyle", opcaoSLVStyle);
            Application.Current.Resources.Add("opcaoOCOStyle", opcaoOCOStyle);
            Application.Current.Resources.Add("opcaoCAREStyle", opcaoCAREStyle);
            Application.Current.Resources.Add("calendariodirecaoStyle", calendariodirecaoStyle);
            Application.Current.Resources.Add("calendariodescricaoStyle", calendariodescricaoStyle);
            Application.Current.Resources.Add("comunicadoCOMStyle", comunicadoCOMStyle);
            Application.Current.Resources.Add("comunicadoOCOStyle", comunicadoOCOStyle);
            Application.Current.Resources.Add("comunicadoFLTStyle", comunicadoFLTStyle);
            Application.Current.Resources.Add("boxcomunicadosStyle", boxcomunicadosStyle);
            // Both of these keys repeat values already added under other keys: menuLogin's
            // background and the label colour.
            Application.Current.Resources.Add("boxmenuinferiorStyle", boxmenuinferiorStyle);
            Application.Current.Resources.Add("linhamenuinferiorStyle", linhamenuinferiorStyle);
            Application.Current.Resources.Add("btnCOMStyle", btnCOMStyle);
            Application.Current.Resources.Add("btnCOMselectedStyle", btnCOMselectedStyle);


            // Reached only after all resources are added, so a true result means every key above
            // is present in the new dictionary.
            return true;
        }
    }
}
