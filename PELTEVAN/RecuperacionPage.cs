/*
 * Builds a two-tab password recovery screen. The first tab looks up the email addresses on file
 * for a document type and number through HttpClientHelper.darCorreoPorDocumento, then shows up to
 * two buttons that send the recovery message to those addresses. The second tab sends it to an
 * address the user types. Fields correo1 and correo2 carry the search result to the recovery
 * buttons, so a successful search must come first. Validation in EsValido depends on the tab order
 * and layout nesting built in the constructor.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PELTEVAN
{
    public class RecuperacionPage : TabbedPage
    {
        /// <summary>
        /// botonRecuperar1 and botonRecuperar2 start hidden and are shown only by a successful
        /// search.
        /// </summary>
        private Button botonBuscar, botonEnviar, botonRecuperar1,botonRecuperar2;
        private EntryHelp correo;
        private Picker pickerTipoDoc;
        private EntryHelp numDoc;
        /// <summary>
        /// Reloaded on every construction. It fills the picker and later maps the picked name back
        /// to its record.
        /// </summary>
        public static List<TIPOSDOCUMENTO> listTIPOSDOCUMENTO;
        /// <summary>
        /// Addresses from the last successful search. correo2 is null when only one address came
        /// back.
        /// </summary>
        private string correo1, correo2;
      
        public RecuperacionPage()
        {
            PeltevanDatabase database = PeltevanDatabase.getInstance();
            listTIPOSDOCUMENTO = database.GetTabla<TIPOSDOCUMENTO>("TIPOSDOCUMENTO", "TDO_NOM");
            //definir el titulo de la página
            this.Title = "Recuperar clave";
            //definir la imagen de fondo
            this.BackgroundImage = App.TXT_IMG_FONDO;
            //definir picker
            this.pickerTipoDoc = new Picker { Title = "* Tipo de documento", VerticalOptions = LayoutOptions.CenterAndExpand };
            this.botonBuscar = new Button { Text = "Buscar", TextColor = Color.White, BackgroundColor = App.COLOR_VERDE_PELTEVAN };
            this.botonEnviar = new Button { Text = "Enviar", TextColor = Color.White, BackgroundColor = App.COLOR_VERDE_PELTEVAN };
            
            //definir eventos
            botonBuscar.Clicked += ManejoEventoBuscar;
            botonEnviar.Clicked += ManejoEventoEnviar;
            //definir botones de recuperación
            this.botonRecuperar1 = new Button { Text = "Enviar a ", TextColor = Color.White, BackgroundColor = App.COLOR_NARANJA_PELTEVAN, IsVisible = false };
            this.botonRecuperar2 = new Button { Text = "Enviar a ", TextColor = Color.White, BackgroundColor = App.COLOR_AZUL_PELTEVAN, IsVisible = false };
            //asociar eventos de recuperación
            botonRecuperar1.Clicked += ManejoEventoRecuperacion1;
            botonRecuperar2.Clicked += ManejoEventoRecuperacion2;
            correo = new EntryHelp(this,new Entry { Placeholder = "* Email" }, App.PATRON_CORREO, "No es un correo válido",true);
            // Picker items are added in list order, so a SelectedIndex lines up with the same
            // position in listTIPOSDOCUMENTO.
            foreach (var tipo in listTIPOSDOCUMENTO)
            {
                pickerTipoDoc.Items.Add(tipo.TDO_NOM);
            }
            // Unlike correo, this entry gets no pattern, only the flag.
            numDoc = new EntryHelp(this,
                new Entry {
                    Placeholder = "* Número de documento"
                   
                }, true);
            // This tab is child index 0, which is the index ManejoEventoBuscar passes to EsValido.
            this.Children.Add(new ContentPage
            {
                Title = "Con documento",
                BackgroundImage = App.TXT_IMG_FONDO,
                Content =
                 new ScrollView
                 {
                     Orientation = ScrollOrientation.Vertical,
                     Content = new StackLayout
                     {
                         Orientation = StackOrientation.Vertical,
                         Spacing = 20,
                         Padding = 50,
                         VerticalOptions = LayoutOptions.Center,
                         Children = {
                             new Label
                             {
                           Text="Para recuperar su contraseña por favor ingrese su tipo, número de documento y seleccione 'Buscar'.",
                                 VerticalOptions=LayoutOptions.CenterAndExpand,
                                 HorizontalOptions=LayoutOptions.FillAndExpand,
                                 FontSize=App.SIZE_TXT_MEDIANO
                             },
                             new EntryHelp(this, pickerTipoDoc, true),
                             numDoc,
                             botonBuscar,
                             botonRecuperar1,botonRecuperar2
                         }
                     }
                 }
            });

            // This tab is child index 1, checked by EsValido(1) from ManejoEventoEnviar.
            this.Children.Add(new ContentPage
            {
                Title = "Con correo",
                BackgroundImage = App.TXT_IMG_FONDO,
                Content =
                 new ScrollView
                 {
                     Orientation = ScrollOrientation.Vertical,
                     Content = new StackLayout
                     {
                         Orientation = StackOrientation.Vertical,
                         Spacing = 20,
                         Padding = 50,
                         VerticalOptions = LayoutOptions.Center,
                         Children = {
                             new Label
                             {
                           Text="Para recuperar su contraseña por favor ingrese su correo electrónico y seleccione 'Enviar'.",
                                 VerticalOptions=LayoutOptions.CenterAndExpand,
                                 HorizontalOptions=LayoutOptions.FillAndExpand,
                                 FontSize=App.SIZE_TXT_MEDIANO
                             },
                             correo,
                             botonEnviar
                         }
                     }
                 }
            });
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each time the page appears, all four buttons are enabled again, including any a
            // handler left disabled.
            HabilitarBotones();
        }
        public void HabilitarBotones()
        {
            botonBuscar.IsEnabled = true;
            botonEnviar.IsEnabled = true;
            botonRecuperar1.IsEnabled = true;
            botonRecuperar2.IsEnabled = true;
        }
        /// <summary>
        /// Disables the pressed button and starts the send without awaiting it. The button stays
        /// disabled until HabilitarBotones runs.
        /// </summary>
        private async void ManejoEventoRecuperacion1(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;
            enviarCorreo(correo1);
        }
        private async void ManejoEventoRecuperacion2(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;
            enviarCorreo(correo2);
        }

        /// <summary>
        /// Disables itself while it runs and is turned on again when it ends, so a search can be
        /// corrected and made again.
        /// </summary>
        private async void ManejoEventoBuscar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;
            //validar datos
            if (EsValido(0))
            {
             
                string numero = (string)numDoc.GetText();
                // Finds the record whose name matches the picked item, to get its TDO_ID. Find
                // returns the first match, so duplicate names resolve to the earlier record.
                TIPOSDOCUMENTO tipo = listTIPOSDOCUMENTO.Find(elemento => elemento.TDO_NOM == pickerTipoDoc.Items[pickerTipoDoc.SelectedIndex]);
                // The busy indicator is on only while the server call is pending.
                App.getInstance().indicadorOn();
                List<string> correos = await HttpClientHelper.darCorreoPorDocumento(tipo.TDO_ID,numero);
                App.getInstance().indicadorOff();
                // A null result and an empty list are both treated as "document not found".
                if (correos != null 
                    && correos.Count>0)
                {
                    correo1 = correos[0];
                    // A person may have a single address; the second button then stays hidden.
                    correo2 = correos.Count > 1 ? correos[1] : null;
                    // Example: with the result ["a@x", "b@x"], the buttons read "Enviar a a@x" and
                    // "Enviar a b@x", and both are shown. With ["a@x"], correo2 is null and button
                    // 2 reads "Enviar a " but stays hidden.
                    botonRecuperar1.Text = "Enviar a " + correos[0];
                    botonRecuperar2.Text = "Enviar a " + correo2;
                    botonRecuperar1.IsVisible = true;
                    botonRecuperar2.IsVisible = correo2 != null;
                    // Re-enables recovery buttons that an earlier send may have left disabled.
                    HabilitarBotones();

                }
                else
                {
                    // Hiding the buttons keeps addresses from an earlier search from being offered
                    // for a document that was not found.
                    botonRecuperar1.IsVisible = false;
                    botonRecuperar2.IsVisible = false;
                    await DisplayAlert("Información", "No se encontró el documento", "OK");

                }

            }
            else
            {
                botonRecuperar1.IsVisible = false;
                botonRecuperar2.IsVisible = false;

            }
            ((Button)sender).IsEnabled = true;
        }

        /// <summary>
        /// Sends the recovery request for one address and reports one of three outcomes. A null
        /// response gives a retry message, codigo "OK" gives a success message naming the address,
        /// and any other code is shown to the user. Because it is async void, callers cannot await
        /// it.
        /// </summary>
        private async void enviarCorreo(string correo)
        {
                App.getInstance().indicadorOn();
                RespuestaRegUsuario respuesta = await HttpClientHelper.recuperarClaveCorreo(correo);
                App.getInstance().indicadorOff();
                if (respuesta != null)
                {
                    // In C# == on strings compares values, so this matches any response whose
                    // codigo equals "OK".
                    if ("OK" == respuesta.codigo)
                    {
                        await DisplayAlert("Información", "Se han enviado los datos al correo " + correo, "OK");
                    }
                    else
                    {
                        await DisplayAlert("Información", "Se presentó error: COD " + respuesta.codigo, "OK");
                    }

                }
                else
                {
                    await DisplayAlert("Información", "Se presentó un error, intente nuevamente", "OK");

                }
        }
        /// <summary>
        /// Validates the email tab and sends to the typed address. enviarCorreo is not awaited, so
        /// HabilitarBotones below runs as soon as the request has started, and also after failed
        /// validation.
        /// </summary>
        private async void ManejoEventoEnviar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;
            //validar datos
            if (EsValido(1))
            {
                
          
                    string mail = (string)correo.GetText();
                    enviarCorreo(mail);
             

            }
            HabilitarBotones();
        }
        /// <summary>
        /// Walks the tabs by position and examines only the one at index pestania. The casts assume
        /// the ContentPage, ScrollView, StackLayout nesting built in the constructor. Every direct
        /// child whose exact type is EntryHelp is validated, with no early exit after a failure.
        /// Example: pestania 0 checks the picker wrapper and numDoc while the label and buttons are
        /// skipped. An index with no tab returns true because nothing is counted.
        /// </summary>
        public bool EsValido(int pestania)
        {
            int posicion = 0;
            int errores = 0;
            foreach (Page tab in this.Children)
            {
                if (posicion == pestania)
                {
                    ContentPage contenedor = (ContentPage)tab;
                    ScrollView scroll = (ScrollView)contenedor.Content;
                    StackLayout layout = (StackLayout)scroll.Content;
                    IList<View> listaView = layout.Children;
                    foreach (View componente in listaView)
                    {
                        // GetType() == typeof compares exact types, so a subclass of EntryHelp
                        // would not be validated.
                        if (componente.GetType() == typeof(EntryHelp))
                        {
                            if (!((EntryHelp)componente).EsValido())
                            {
                                errores++;
                            }
                        }

                    }
                }
                posicion++;

            }

            return errores == 0;
        }
        static Page instance = null;
        /// <summary>
        /// Each call creates a new page, which also reloads listTIPOSDOCUMENTO from the database.
        /// </summary>
        public static Page GetPage()
        {
            instance = new RecuperacionPage();
            return instance;
        }
        /// <summary>
        /// Event argument that carries a single email address in correo.
        /// </summary>
        public class MailEventArgs : EventArgs
        {
            public MailEventArgs(string correo)
            {
                this.correo = correo;
            }
            public string correo
            {
                get; set;
            }
        }
    }
}
