/*
 * Collects the first registration step: email, password and its confirmation, a newsletter switch,
 * an alternate email, names and two surnames, with each entry wrapped in EntryHelp. GetPage builds
 * a new page and calls Reiniciar, which clears the fields and creates the Persona that the
 * Siguiente handler fills. On Siguiente, the field texts are copied into that Persona. EsValido
 * then checks every EntryHelp, that the passwords match and that the two emails differ. Only if
 * everything passes is RegistroPage2 pushed with the Persona; otherwise an alert is shown. The
 * switch writes its state straight into the Persona.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;

namespace PELTEVAN
{
    public class RegistroPage : ContentPage
    {
        /// <summary>
        /// Last page built by GetPage; Reiniciar stores the new Persona through this field.
        /// </summary>
        static RegistroPage instance = null;
        private Button botonSiguiente;
        EntryHelp confirmaClave;
        EntryHelp clave;
        EntryHelp correo;
        EntryHelp correoAlt;
        EntryHelp nombres;
        EntryHelp primerApellido;
        EntryHelp segundoApellido;
        Switch enviarBoletin;
        StackLayout paso1;
        /// <summary>
        /// Data being registered. It is null until Reiniciar runs, and the Siguiente handler needs
        /// it to be set.
        /// </summary>
        Persona personaActual;
        public RegistroPage()
        {
            Title = "Registro";
            BackgroundImage = App.TXT_IMG_FONDO;

            // The email pattern and message check the format. The final flag is true for every
            // field whose placeholder carries an asterisk and false only for the second surname.
            correo = new EntryHelp(this,
                   new Entry
                   {
                       Placeholder = "* Email"
                   }, App.PATRON_CORREO, "No es un correo válido", true);
            nombres = new EntryHelp(this,
                new Entry
                {
                    Placeholder = "* Nombres"
                }, true);
            // upperCase is set only on the three name fields.
            nombres.upperCase = true;
            primerApellido = new EntryHelp(this,
                new Entry
                {
                    Placeholder = "* Primer apellido"
                }, true);
            primerApellido.upperCase = true;
            segundoApellido = new EntryHelp(this,
                new Entry
                {
                    Placeholder = "Segundo apellido"
                }, false);
            segundoApellido.upperCase = true;

            botonSiguiente = new Button
            {
                Text = "Siguiente",
                TextColor = Color.White,
                BackgroundColor = App.COLOR_VERDE_PELTEVAN
            };
            botonSiguiente.Clicked += ManejoEventoSiguiente;

            clave = new EntryHelp(this,
                  new Entry
                  {
                      Placeholder = "* Clave",
                      IsPassword = true
                  }, true);
            confirmaClave = new EntryHelp(this,
                 new Entry
                 {
                     Placeholder = "* Confirmación clave",
                     IsPassword = true
                 }, true);
            correoAlt = new EntryHelp(this,
                  new Entry
                  {
                      Placeholder = "* Email alternativo"
                  }, App.PATRON_CORREO, "No es un correo válido", true);

            Label enviarBoletinLbl = new Label
            {
                Text = "Enviar boletín",
                HorizontalOptions = LayoutOptions.Start,
                FontSize = App.SIZE_TXT_MEDIANO,
                TextColor = Color.White
            };

            // Starts on, matching the label's initial text and the value Reiniciar stores in the
            // Persona.
            enviarBoletin = new Switch
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsToggled = true,
                HeightRequest = 20,
                WidthRequest = App.MIN_ANCHO_SWITCH
            };
            // Keeps the Persona flag and the label text in step with the switch. The null check
            // covers a page whose Persona was never created.
            enviarBoletin.Toggled += (object sender, ToggledEventArgs e) =>
            {
                if (enviarBoletin.IsToggled)
                {
                    if (personaActual != null)
                        personaActual.recibirBoletin = true;
                    enviarBoletinLbl.Text = "Enviar boletín";
                }
                else
                {
                    if (personaActual != null)
                        personaActual.recibirBoletin = false;
                    enviarBoletinLbl.Text = "No enviar nada";
                }
            };

            // The star column gives the label the remaining width and the Auto column sizes to the
            // switch, which pushes the switch to the right edge.
            Grid enviarBoletinGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = GridLength.Auto}
                }
            };
            enviarBoletinGrid.Children.Add(enviarBoletinLbl, 0, 0);
            enviarBoletinGrid.Children.Add(enviarBoletin, 1, 0);

            // Children appear on screen in this order. EsValido finds the entries by walking these
            // children, so an EntryHelp is checked only if it is a direct child here.
            paso1 = new StackLayout
            {
                Spacing = 20,
                Padding = 25,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new Label
                    {
                        Text = "Por favor diligencie los campos que se muestran a continuación, los" +
                               " campos con * son obligatorios.",
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = Color.White
                    },
                    correo,
                    clave,
                    confirmaClave,
                    enviarBoletinGrid,
                    correoAlt,
                    nombres,
                    primerApellido,
                    segundoApellido,
                    botonSiguiente
                }
            };

            Content = new ScrollView
            {
                Content = paso1,
                Orientation = ScrollOrientation.Vertical
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            HabilitarBotones();
        }

        public void HabilitarBotones()
        {
            botonSiguiente.IsEnabled = true;
        }

        public bool EsValido()
        {
            int errores = 0;
            // Assumes Content is a ScrollView holding a StackLayout, as set in the constructor and
            // in Reiniciar. Any other content makes these casts throw.
            var items = ((StackLayout)((ScrollView)Content).Content).Children;
            foreach (View view in items)
            {
                // Exact type comparison, so only direct EntryHelp children count. Counting
                // continues after a failure, so every field is evaluated on a single tap.
                if (view.GetType() == typeof(EntryHelp))
                {
                    if (!((EntryHelp)view).EsValido())
                        errores++;
                }
            }
            // Content is only ever set to paso1 in this file, so these cross-field checks run on
            // every validation.
            if (((ScrollView)Content).Content == paso1)//Si esto pasa, esta en la primera parte
            {
                // Exact, case-sensitive comparison of the password and its confirmation.
                if ((string)this.clave.GetText() != (string)this.confirmaClave.GetText())
                {
                    confirmaClave.MostrarError("La clave no coincide");
                    errores++;
                }
                if (((string)this.correo.GetText()).Trim().ToLower() ==
                    ((string)this.correoAlt.GetText()).Trim().ToLower())
                {
                    correoAlt.MostrarError("Los correos no pueden ser iguales");
                    errores++;
                }
            }
            return errores == 0;
        }

        /// <summary>
        /// The button stays disabled during the async work, so repeated taps can't push several
        /// pages. It is re-enabled after the push or the alert completes.
        /// </summary>
        private async void ManejoEventoSiguiente(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;
            // Values are copied before validation, so the Persona holds the entered text even when
            // validation fails. This line throws if personaActual is null, which is why pages
            // should come from GetPage.
            personaActual.clave = ((string)this.clave.GetText());
            personaActual.email1 = ((string)this.correo.GetText());
            personaActual.email2 = ((string)this.correoAlt.GetText());
            personaActual.nombres = ((string)this.nombres.GetText());
            personaActual.apellido1 = ((string)this.primerApellido.GetText());
            personaActual.apellido2 = ((string)this.segundoApellido.GetText());
            if (this.EsValido())
            {
                // Passes this Persona, including the newsletter flag set by the switch, to
                // RegistroPage2.GetPage.
                var registroPage2 = RegistroPage2.GetPage(personaActual);
                await Navigation.PushAsync(registroPage2);
            }
            else
            {
                await DisplayAlert("Información", "Por favor revise los campos", "OK");
            }
            ((Button)sender).IsEnabled = true;
        }

        /// <summary>
        /// Returns the form to its empty state: puts paso1 back as the scroll content, resets every
        /// EntryHelp and starts a new Persona.
        /// </summary>
        public void Reiniciar()
        {
            ((ScrollView)Content).Content = paso1;
            clave.Reiniciar();
            confirmaClave.Reiniciar();
            correo.Reiniciar();
            correoAlt.Reiniciar();
            nombres.Reiniciar();
            primerApellido.Reiniciar();
            segundoApellido.Reiniciar();
            // Written through the static instance, which GetPage has just set to this page.
            instance.personaActual = new Persona();
            enviarBoletin.IsToggled = true;
            // Set explicitly because assigning true to a switch that is already on raises no
            // Toggled event. Without this line, the handler would not copy the value into the new
            // Persona.
            instance.personaActual.recibirBoletin = enviarBoletin.IsToggled;
        }

        /// <summary>
        /// Unlike CondicionesPage.GetPage, this builds a new page on every call, so each visit
        /// starts with an empty form and a fresh Persona.
        /// </summary>
        public static Page GetPage()
        {
            instance = new RegistroPage();
            instance.Reiniciar();
            return instance;
        }
    }
}
