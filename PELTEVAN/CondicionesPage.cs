/*
 * Shows the general terms text, read from the local database under the key TERMINOS_GENERAL, as
 * one white label per paragraph in a vertical scroll, followed by Cancel and Accept buttons.
 * GetPage keeps one shared page, so the text is read only once, when that page is first built.
 * Accept disables itself and pushes the registration page. Cancel disables itself and pops back.
 * OnAppearing re-enables both buttons whenever the page is shown again.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace PELTEVAN
{
    public class CondicionesPage : ContentPage
    {
        /// <summary>
        /// Shared page returned by GetPage; it is built on the first call and reused after that.
        /// </summary>
        static Page instance = null;
        private Button botonAceptar;
        private Button botonCancelar;
        public CondicionesPage()
        {
            Title = "Condiciones";
            BackgroundImage = App.TXT_IMG_FONDO;
            botonAceptar = new Button
            {
                Text = "Aceptar",
                TextColor = Color.White,
                BackgroundColor = App.COLOR_VERDE_PELTEVAN
            };
            botonAceptar.Clicked += ManejoEventoAceptar;
            botonCancelar = new Button
            {
                Text = "Cancelar",
                TextColor = Color.White,
                BackgroundColor = App.COLOR_AMARILLO_PELTEVAN
            };
            botonCancelar.Clicked += ManejoEventoCancelar;

            //Obtengo las condiciones de la base de datos            
            PeltevanDatabase peltevanDB = PeltevanDatabase.getInstance();
            String texto = peltevanDB.GetTexto("TERMINOS_GENERAL");

            //Se crea el texto que irá en pantalla
            StackLayout contenidoCondiciones = new StackLayout
            {
                Spacing = 5,
                Padding = 40,
                VerticalOptions = LayoutOptions.Center
            };
            //Se separan los párrafos del texto
            String[] parrafos = Regex.Split(texto, App.PATRON_NUEVA_LINEA);
            for (int i = 0; i < parrafos.Length; i++)//Se cargan los párrafos en la pantalla
            {
                // Empty pieces returned by the split are skipped, so they add no blank labels or
                // extra spacing.
                if (parrafos[i].Length > 0)
                {
                    contenidoCondiciones.Children.Add(new Label
                    {
                        Text = parrafos[i],
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        TextColor = Color.White,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    });
                }
            }

            // The buttons sit in one horizontal row after the last paragraph, with Cancel on the
            // left and Accept on the right.
            contenidoCondiciones.Children.Add(new StackLayout
            {
                Spacing = 50,
                Padding = 0,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    botonCancelar,
                    botonAceptar
                }
            });

            ScrollView scroll = new ScrollView
            {
                Content = contenidoCondiciones,
                Orientation = ScrollOrientation.Vertical
            };

            Content = scroll;
        }
        public static Page GetPage()
        {
            if (instance == null)
                instance = new CondicionesPage();
            return instance;
        }

        /// <summary>
        /// The click handlers disable their button to block double taps while navigating. Because
        /// this page is reused, re-enabling the buttons here makes them usable again when the user
        /// comes back.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            HabilitarBotones();
        }

        public void HabilitarBotones()
        {
            botonAceptar.IsEnabled = true;
            botonCancelar.IsEnabled = true;
        }

        /// <summary>
        /// Pushes a new registration page each time, because RegistroPage.GetPage builds and resets
        /// a new instance on every call.
        /// </summary>
        private void ManejoEventoAceptar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;
            //Llamo a la página de registro
            Navigation.PushAsync(RegistroPage.GetPage());
        }

        /// <summary>
        /// Returns to the page that pushed this one. The button stays disabled until OnAppearing
        /// runs on a later visit.
        /// </summary>
        private void ManejoEventoCancelar(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;
            //Regreso a la página anterior
            Navigation.PopAsync();
        }
    }
}
