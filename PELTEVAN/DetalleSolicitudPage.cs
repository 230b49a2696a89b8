/*
 * Shows one request's HTML summary with a status message and an action button, all chosen in the
 * constructor from the request's estado. For estado -1 the button submits the request. For estado
 * 1 and 2 it opens a document link, and for estado 3 it is hidden. A successful submission stores
 * the filing number and time on the request and sets estado to 0. It then adds the request to the
 * start page, clears the stored draft data and the two registration singletons, and returns to the
 * root page. The back button pops this page.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace PELTEVAN
{
    public class DetalleSolicitudPage : ContentPage
    {
        protected Layout paginaResumen;

        protected Page paginaResumen1;

        protected Button botonEnviar;

        protected Button botonRegresar;

        protected WebView contenedorResumen;

        protected HtmlWebViewSource contenidoResumen;

        /// <summary>
        /// The request shown here, shared by the constructor and the handlers; a successful
        /// submission changes its estado, number and date in place.
        /// </summary>
        public DocumentoFormato solicitud;

        string mensaje;

        string txtBotonAccion;

        EventHandler evento;

        public DetalleSolicitudPage(DocumentoFormato item)
        {
            solicitud = item;
            BackgroundImage = App.TXT_IMG_FONDO;
            // The summary HTML is built once for display; a submission rebuilds it with the same
            // argument to fill formulario.
            string c_resumen_html = item.darResumen(0);

            // Each known estado picks the message, the button text and the click handler; the
            // branches below may still hide the button.
            if (solicitud.estado == -1)
            {
                mensaje = "Por favor verifique los campos antes de enviar";
                txtBotonAccion = "Enviar";
                evento = new EventHandler(ManejoEventoEnviar);
            }
            else if (solicitud.estado == 0)
            {
                mensaje = "Esta solicitud está en trámite.";
                txtBotonAccion = "Descargar";
                evento = new EventHandler(ManejoEventoDescargar);

            }
            else if (solicitud.estado == 1)
            {
                mensaje = "Esta solicitud ha sido registrada, puede descargar el certificado de registro.";
                txtBotonAccion = "Descargar";
                evento = new EventHandler(ManejoEventoDescargar);
            }
            else if (solicitud.estado == 2)
            {
                mensaje = "Esta solicitud ha sido devuelta, ";
                txtBotonAccion = "Descargar";
                evento = new EventHandler(ManejoEventoDescargar);
            }
            else if (solicitud.estado == 3)
            {
                mensaje = "Esta solicitud ha sido rechazada. Por favor acérquese a las oficinas de la PELTEVAN.";
                txtBotonAccion = string.Empty;
                evento = null;
            }

            // At this point the button is hidden only when its text is empty, which happens for
            // estado 3.
            botonEnviar = new Button()
            {
                Text = txtBotonAccion,
                TextColor = Color.White,
                BackgroundColor = App.COLOR_VERDE_PELTEVAN,
                IsVisible = txtBotonAccion != string.Empty,
            };


            if (solicitud.estado == 2)
            {
                // Returned requests without a document cannot download, so the message points to
                // the office; with documents, the user downloads one to learn the reason.
                if (solicitud.devoluciones == null || solicitud.devoluciones.Count == 0)
                {
                    botonEnviar.IsVisible = false;
                    mensaje += "por favor acerquese a la PELTEVAN.";
                } else
                {
                    mensaje += "descargue el documento para saber la razón.";
                }
            }
            else if (solicitud.estado == 1)
            {
                // A registered request with no certificate link has nothing to download, so the
                // button is hidden.
                if (solicitud.docregistro == null || solicitud.docregistro.Length == 0)
                {
                    botonEnviar.IsVisible = false;
                }
            } else if (solicitud.estado == 0) {
                // An in-process request keeps the "Descargar" text but never shows the button.
                botonEnviar.IsVisible = false;
            }

            // Estado 3 leaves evento null, so no click handler is attached.
            if (evento != null) { 
                botonEnviar.Clicked += evento;
            }
            botonRegresar = new Button() { Text = "Regresar", TextColor = Color.White, BackgroundColor = App.COLOR_AMARILLO_PELTEVAN };
            botonRegresar.Clicked += ManejoEventoRegresar;

            contenidoResumen = new HtmlWebViewSource() { Html = c_resumen_html };

            // The web view starts hidden. Navigating hides it and Navigated shows it, so it only
            // appears after the summary has loaded.
            contenedorResumen = new WebView() { Source = contenidoResumen, IsVisible = false, WidthRequest = 1000, HeightRequest = 1000 };

            contenedorResumen.Navigating += (object sender, WebNavigatingEventArgs e) =>
            {
                contenedorResumen.IsVisible = false;
            };
            contenedorResumen.Navigated += (object sender, WebNavigatedEventArgs e) =>
            {
                contenedorResumen.IsVisible = true;
            };

            View innerWebview = contenedorResumen;
            // On iOS the web view is wrapped in a vertically filling ScrollView; other platforms
            // place it in the grid directly.
            if (Device.OS == TargetPlatform.iOS)
            {
                var outerScrollview = new ScrollView()
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Content = contenedorResumen
                };
                innerWebview = outerScrollview;
            }

            // There are three rows: the message and the buttons take their natural height, and the
            // star row gives all remaining height to the summary.
            Grid grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                RowSpacing = 5,
                Padding = 10,
                RowDefinitions =
                            {
                                new RowDefinition { Height = GridLength.Auto },
                                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                                new RowDefinition { Height = GridLength.Auto}
                            },
                ColumnDefinitions =
                            {
                                new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star)},
                            }
            };
            grid.Children.Add(new Label { Text = mensaje, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = App.lineHeight, TextColor = Color.White }, 0, 0);

            grid.Children.Add(innerWebview, 0, 1);

            grid.Children.Add(new StackLayout() { Spacing = 50, Padding = 0, Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.CenterAndExpand,
                                                             Children = {botonEnviar, botonRegresar}
                                       }, 0, 2);

            paginaResumen = grid;
            Content = paginaResumen;
        }

        /// <summary>
        /// Turns both buttons back on after a handler has disabled them.
        /// </summary>
        public void HabilitarBotonesResumen() {
            botonEnviar.IsEnabled = true;
            botonRegresar.IsEnabled = true;
        }

        /// <summary>
        /// The sender stays disabled while the request is posted, and the busy indicator is on
        /// until a result is shown.
        /// </summary>
        public async void ManejoEventoEnviar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;
            App.getInstance().indicadorOn();
            string resultado = null;
            try
            {
                // The type must match exactly. Any other runtime type posts nothing and leaves
                // resultado null, which leads to the generic error alert.
                if (solicitud.GetType() == typeof(DocRegArtistico))
                {
                    DocRegArtistico item = (DocRegArtistico)solicitud;
                    // formulario is refreshed with the current summary so the server receives what
                    // the user saw.
                    item.formulario = item.darResumen(0);
                    resultado = await HttpClientHelper.sendPostData<DocRegArtistico>("api/solicitud/obraArtistica", item);
                }
                else if (solicitud.GetType() == typeof(DocRegAudiovisual))
                {
                    DocRegAudiovisual item = (DocRegAudiovisual)solicitud;
                    item.formulario = item.darResumen(0);
                    resultado = await HttpClientHelper.sendPostData<DocRegAudiovisual>("api/solicitud/obraAudioVisual", item);
                }
            }
            catch (Exception e1)
            {
                // This alert is not awaited. Since resultado stays null, the generic error alert
                // below also follows.
                DisplayAlert("Error", e1.Message, "OK");
            }

            if (resultado != null)
            {
                Respuesta respuesta = JsonConvert.DeserializeObject<Respuesta>(resultado);
                // Success needs error 0 and a numeroRadicado that is not blank. Anything else
                // shows the server's mensajeError.
                if (respuesta != null && respuesta.error == 0 && respuesta.numeroRadicado != null && respuesta.numeroRadicado.Trim().Length > 0)
                {
                    string strRadicado = respuesta.numeroRadicado;
                    // The filing time is stored as milliseconds since DocumentoFormato.epoch in
                    // UTC; for example, 90 seconds after the epoch gives 90000.
                    solicitud.fechaRadicado = (long)((DateTime.Now.ToUniversalTime() - DocumentoFormato.epoch).TotalSeconds * 1000);
                    solicitud.numeroRadicado = strRadicado;
                    // Estado 0 is the in-process state, so reopening this request later shows the
                    // in-process message.
                    solicitud.estado = 0;
                    InicioPage.GetPage().AgregarSolicitud(solicitud);

                    // The indicator goes off before the success alert is awaited, and the cleanup
                    // runs before the dialog and the return to the root page.
                    App.getInstance().indicadorOff();
                    PeltevanDatabase database = PeltevanDatabase.getInstance();
                    database.DeleteMemoria();

                    RegistroArtistico.instance = null;
                    RegistroAudiovisual.instance = null;

                    await DisplayAlert("Información", "La solicitud se ha enviado con éxito.\nNo. radicado:" + strRadicado, "OK");
                    await Navigation.PopToRootAsync();
                }
                else
                {                    
                    App.getInstance().indicadorOff();
                    // Also reached when respuesta is null, an empty or null reply.
                    await DisplayAlert("Información", respuesta != null ? respuesta.mensajeError : "Se presentó un error, por favor intente nuevamente", "OK");
                }
            }
            else
            {                
                // Here the alert is awaited first, so the indicator stays on until the user
                // dismisses it.
                await DisplayAlert("Información", "Se presentó un error, por favor intente nuevamente", "OK");
                App.getInstance().indicadorOff();
            }

            ((Button)sender).IsEnabled = true;
        }

        /// <summary>
        /// For a returned request only the first returned-document URL is opened. For a registered
        /// request the certificate link is opened, and at most one branch runs because estado holds
        /// one value.
        /// </summary>
        public void ManejoEventoDescargar(object sender, EventArgs args) {
            if (solicitud.estado == 2 && solicitud.devoluciones.Count > 0) {
                Uri uri = new Uri(solicitud.devoluciones[0]);
                Device.OpenUri(uri);
            }

            if (solicitud.estado == 1 && solicitud.docregistro != null)
            {
                Uri uri = new Uri(solicitud.docregistro);
                Device.OpenUri(uri);
            }
        }

        private async void ManejoEventoRegresar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;
            // The button was disabled first, so a second tap cannot pop another page while this
            // one is being removed.
            await Navigation.PopAsync();
        }
    }
}
