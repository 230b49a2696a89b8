/*
 * Abstract base page for a request flow with two screens, a terms page and a form page, which are
 * swapped into Content. Subclasses must supply paginaFormulario, set solicitud and implement the
 * three abstract hooks. comenzar opens on the terms and resets the form; comenzarAnterior opens
 * straight on the form and picks up any pending attachment. Attaching opens a platform file picker
 * through DependencyService, waits until App.actual is set, then analizarAdjunto moves it into
 * solicitud.archivo or reports its error code. Finalizar validates the visible EntryHelp fields
 * and the attachment before pushing a DetalleSolicitudPage for the request.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PELTEVAN
{
    public abstract class SolRegistro : ContentPage
    {
        // Controles de la página de los términos
        protected Button botonTermAceptar;
        protected Button botonTermCancelar;
        protected ScrollView paginaTerminos;

        // Controles de la página del formulario
        protected ScrollView paginaFormulario;
        protected Button botonAdjuntar;
        protected Button botonFinalizar;

        // Campos del formulario
        protected Entry editRegContrato;
        protected EntryHelp entryRegContrato;

        /// <summary>
        /// Its archivo holds the attachment that EsValido requires and ManejoEventoAdjuntar
        /// replaces.
        /// </summary>
        public DocumentoFormato solicitud;
        protected String tituloSolicitud;

        /// <summary>
        /// Run on every start through comenzarInterno, before the shared controls are cleared.
        /// </summary>
        public abstract void reiniciarCampos();

        /// <summary>
        /// Before the picker opens, actualizarDocumento runs first and actualizarFormulario second;
        /// only actualizarDocumento runs before the summary page.
        /// </summary>
        public abstract void actualizarDocumento();
        public abstract void actualizarFormulario();

        /// <summary>
        /// titulo becomes the form page's title; terminos is a key whose text is looked up in the
        /// local database.
        /// </summary>
        public SolRegistro(String titulo, String terminos)
        {
            BackgroundImage = App.TXT_IMG_FONDO;
            tituloSolicitud = titulo;

            botonTermAceptar = new Button { Text = "Aceptar", TextColor = Color.White, BackgroundColor = App.COLOR_VERDE_PELTEVAN };
            botonTermAceptar.Clicked += ManejoEventoTermAceptar;

            botonTermCancelar = new Button { Text = "Cancelar", TextColor = Color.White, BackgroundColor = App.COLOR_AMARILLO_PELTEVAN };
            botonTermCancelar.Clicked += ManejoEventoTermCancelar;

            // Campo Registro de contrato
            editRegContrato = new Entry { Placeholder = "Registro de contrato" };
            entryRegContrato = new EntryHelp(this, editRegContrato, "El número de registro de derecho de autor del contrato al que está vinculado esta solicitud", false);
            // Hidden and not placed in any layout here; EsValido skips EntryHelp controls that are
            // not visible.
            entryRegContrato.IsVisible = false;

            // Términos y condiciones
            PeltevanDatabase db = PeltevanDatabase.getInstance();
            string textoTerminos = db.GetTexto(terminos);

            // Página de Términos y condiciones
            paginaTerminos = new ScrollView
            {
                Content = new StackLayout
                {
                    Spacing = 20,
                    Padding = 50,
                    VerticalOptions = LayoutOptions.Center,
                    Children = {
                        new Label {
                            Text = textoTerminos,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            TextColor = Color.White,
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                        },
                        new StackLayout{
                            Spacing = 50,
                            Padding = 0,
                            Orientation = StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.Center,
                            Children =
                            {
                                botonTermCancelar,
                                botonTermAceptar
                            }
                        }
                    }
                },
                Orientation = ScrollOrientation.Vertical
            };

            // Controles de la página de formulario
            botonAdjuntar = new Button { Text = "Adjuntar", TextColor = Color.White, BackgroundColor = App.COLOR_VERDE_PELTEVAN };
            botonAdjuntar.Clicked += ManejoEventoAdjuntar;

            botonFinalizar = new Button { Text = "Finalizar", TextColor = Color.White, BackgroundColor = App.COLOR_AMARILLO_PELTEVAN };
            botonFinalizar.Clicked += ManejoEventoFinalizar;
        }

        /// <summary>
        /// Returns a bold title label followed by an italic value label; or decides whether they
        /// sit side by side or stacked.
        /// </summary>
        protected StackLayout crearLabel(String titulo, String texto, StackOrientation or)
        {
            return new StackLayout
            {
                Spacing = 10,
                Padding = 0,
                Orientation = or,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label
                    {
                        Text = titulo,
                        HorizontalOptions = LayoutOptions.Start,
                        TextColor = Color.White,
                        FontSize = App.SIZE_TXT_MEDIANO,
                        FontAttributes = FontAttributes.Bold
                    },
                    new Label
                    {
                        Text = texto,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        TextColor = Color.White,
                        FontSize = App.SIZE_TXT_MEDIANO,
                        FontAttributes = FontAttributes.Italic
                    }
                }
            };
        }

        /// <summary>
        /// Re-enables the buttons because the Aceptar handler disables its button when pressed.
        /// </summary>
        public void setTerminosPage()
        {
            Title = "Términos y condiciones";
            Content = paginaTerminos;

            HabilitarBotonesTerminos();
        }

        public void setFormPage()
        {
            Title = tituloSolicitud;
            Content = paginaFormulario;

            HabilitarBotonesForm();
        }

        /// <summary>
        /// Shows the terms first, then clears the form so it is empty when the user accepts.
        /// </summary>
        public void comenzar()
        {
            setTerminosPage();
            comenzarInterno();
        }

        /// <summary>
        /// analizarAdjunto is not awaited, so actualizarFormulario runs without waiting for its
        /// alert to close.
        /// </summary>
        public void comenzarAnterior()
        {
            setFormPage();
            comenzarInterno();

            analizarAdjunto();
            actualizarFormulario();
        }

        public void comenzarInterno()
        {
            // La solicitud de contrato siempre inicia limpia
            reiniciarCampos();

            // Limpiando los controles del formulario general
            editRegContrato.Text = String.Empty;
            entryRegContrato.EsconderError();

            // Llamar a EsconderError en todos los EntryHelp del formulario
            IList<View> lista = ((StackLayout)paginaFormulario.Content).Children;

            foreach (var item in lista)
            {
                if (item.GetType() == typeof(EntryHelp))
                {
                    var obj = (EntryHelp)item;
                    obj.EsconderError();
                }
            }
        }

        /// <summary>
        /// Re-enables all four buttons when the page shows again, for example after the summary
        /// page is popped, since a successful Finalizar leaves its button disabled.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            HabilitarBotonesTerminos();
            HabilitarBotonesForm();
        }

        public void HabilitarBotonesTerminos()
        {
            botonTermAceptar.IsEnabled = true;
            botonTermCancelar.IsEnabled = true;
        }

        public void HabilitarBotonesForm()
        {
            botonAdjuntar.IsEnabled = true;
            botonFinalizar.IsEnabled = true;
        }

        private void ManejoEventoTermAceptar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;

            setFormPage();
        }

        private async void ManejoEventoTermCancelar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;

            // Leaves the whole request flow and returns to the navigation root.
            await Navigation.PopToRootAsync();
        }

        private async void ManejoEventoAdjuntar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;

            try
            {
                bool continuar = true;

                if (solicitud.archivo != null)
                {
                    var dr = await DisplayAlert("Alerta", "Solo puede adjuntar un archivo, desea reemplazarlo?", "Sí", "No");
                    if (!dr)
                    {
                        continuar = false;
                    }
                }

                // Save changes made so far
                actualizarDocumento();
                actualizarFormulario();

                if (continuar)
                {
                    // App.actual is cleared first because the loop below waits for it to become
                    // non-null, and a leftover value would end the wait at once; the old
                    // attachment is dropped before the pick.
                    App.actual = null;
                    solicitud.archivo = null;

                    var fileGet = DependencyService.Get<IGetFile>();

                    // An exact type match on DocRegAudiovisual picks a video filter; every other
                    // request type picks images.
                    if (solicitud.GetType() == typeof(DocRegAudiovisual))
                    {
                        fileGet.openFilePicker("video/*");
                    }
                    else
                    {
                        fileGet.openFilePicker("image/*");
                    }

                    // Polls once a second with no timeout: the loop ends only when App.actual is
                    // set, and until then the button stays disabled.
                    while (App.actual == null)
                    {
                        await Task.Delay(1000);
                    }

                    await analizarAdjunto();
                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "El archivo no se pudo cargar", "OK");
            }
            finally
            {
                ((Button)sender).IsEnabled = true;
            }
        }

        /// <summary>
        /// An error code of zero or below counts as success; 2 and 1000 have their own messages and
        /// any other code gets the generic one. App.actual is then cleared so a later call does not
        /// process it again. The returned string is always empty.
        /// </summary>
        public async Task<string> analizarAdjunto()
        {
            if (App.actual != null)
            {
                if (App.actual.error <= 0)
                {
                    solicitud.archivo = App.actual;
                    await DisplayAlert("Información", "Archivo cargado exitosamente", "OK");

                }
                else if (App.actual.error == 2) { await DisplayAlert("Error", "El archivo no puede tener más de " + (App.maxFileSize / 1024 / 1024) + " MB", "OK"); }
                else if (App.actual.error == 1000) { await DisplayAlert("Error", "El dispositivo móvil no tiene suficiente memoria para cargar el archivo", "OK"); }
                else { await DisplayAlert("Error", "El archivo no se pudo cargar", "OK"); }
                App.actual = null;
            }
            return ("");
        }

        /// <summary>
        /// Reads the current Content, so it expects the form page to be showing; hidden EntryHelp
        /// fields are not counted.
        /// </summary>
        public virtual bool EsValido()
        {
            int errores = 0;

            // Llamar a EsValido en todos los EntryHelp del formulario
            IList < View > lista = ((StackLayout)((ScrollView)Content).Content).Children;

            foreach (var item in lista)
            {
                if (item.GetType() == typeof(EntryHelp))
                {
                    var obj = (EntryHelp)item;
                    if (obj.IsVisible && !obj.EsValido())
                    {
                        errores++;
                    }
                }
            }

            // Validar el adjunto
            if (solicitud.archivo == null)
            {
                // Not awaited, so the alert appears while the method goes on to return false.
                DisplayAlert("Información", "Debe adjuntar por lo menos un archivo", "OK");
                errores++;
            }

            return (errores == 0);
        }


        /// <summary>
        /// On success the button stays disabled while the summary page is shown; OnAppearing
        /// re-enables it on return.
        /// </summary>
        public async void ManejoEventoFinalizar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;

            if (EsValido())
            {
                // The document is updated from the form before the summary page is built from
                // solicitud.
                actualizarDocumento();

                DetalleSolicitudPage resumen = new DetalleSolicitudPage(solicitud);
                resumen.HabilitarBotonesResumen();
                await Navigation.PushAsync(resumen);
            }
            else
            {
                ((Button)sender).IsEnabled = true;
                await DisplayAlert("Información", "Por favor revise los campos", "OK");
            }
        }
    }
}
