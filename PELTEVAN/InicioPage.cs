/*
 * Serves as the app's home screen, switching its content between a login form and a list of the
 * person's registered requests. One shared instance is handed out by GetPage, which picks the form
 * from the session's authenticated flag, while OnAppearing makes the same choice from whether any
 * Persona row is stored locally. On login, or on the first appearance with stored credentials,
 * requests are fetched through HttpClientHelper and each is inserted into an observable collection
 * kept in descending fechaRadicado order, which the list view shows through SolicitudCell. Buttons
 * disable themselves when tapped, and HabilitarBotones turns them back on each time the page
 * appears.
 */
using PELTEVAN;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PELTEVAN
{

    public class InicioPage : ContentPage
    {
        /// <summary>
        /// Shown by the three login-form handlers whenever App reports that its parameters are not
        /// synchronized.
        /// </summary>
        public static string MSG_ERROR_SINC = "Debe sincronizar los parámetros usando internet"; 
        /// <summary>
        /// Held by GetPage for the life of the app, so the collection and the actualizado flag
        /// survive navigation away and back.
        /// </summary>
        private static InicioPage instance;

        //main
        ListView listaSolicitudes;
        /// <summary>
        /// Bound as the list's ItemsSource, so inserts and clears appear in the list at once.
        /// </summary>
        ObservableCollection<DocumentoFormato> ModeloSolicitudes;
        /// <summary>
        /// The list form and the login form are each built once in the constructor and only swapped
        /// into Content afterwards.
        /// </summary>
        StackLayout paginaListaSol;


        //login
        EntryHelp login;
        EntryHelp clave;
        Button botonIngresar;
        Button botonOlvideMiClave;
        Button botonRegistrarse;

        //crear solicitud
        Button BotonNuevaSolArtist;
        Button BotonNuevaSolAudiov;
       

        ScrollView paginaLogin;
        PeltevanDatabase database;

        EntryHelp labelInstrucciones;

        /// <summary>
        /// Used both as the list's row height and to size the list in AgregarSolicitud.
        /// </summary>
        public int alturaCeldaSolicitud;

        /// <summary>
        /// Guards the automatic fetch in OnAppearing. It is set before that fetch and on fetch
        /// errors, and nothing in this class sets it back to false after the constructor.
        /// </summary>
        public bool actualizado;

        public InicioPage()
        {
            actualizado = false;
       
            alturaCeldaSolicitud = 85;

            BackgroundImage = App.TXT_IMG_FONDO;

            BotonNuevaSolArtist = new Button { Text = App.LBL_BTN_OBRA_ARTIST2, TextColor = Color.White, BackgroundColor = App.COLOR_NARANJA_PELTEVAN, HorizontalOptions=LayoutOptions.FillAndExpand };
            // The button disables itself before the push so a second tap cannot push the page
            // twice; HabilitarBotonesMain re-enables it when this page appears again.
            BotonNuevaSolArtist.Clicked+= async (sender, e) =>
            {
               ((Button)sender).IsEnabled = false;
                await Navigation.PushAsync(RegistroArtistico.GetPage());
            };

            BotonNuevaSolAudiov = new Button { Text = App.LBL_BTN_OBRA_AUDIO2, TextColor = Color.White, BackgroundColor = App.COLOR_AZUL_PELTEVAN, HorizontalOptions = LayoutOptions.FillAndExpand };
            BotonNuevaSolAudiov.Clicked += async (sender, e) =>
            {
               ((Button)sender).IsEnabled = false;
                await Navigation.PushAsync(RegistroAudiovisual.GetPage());
            };

            ModeloSolicitudes = new ObservableCollection<DocumentoFormato>();

            listaSolicitudes = new ListView { RowHeight = alturaCeldaSolicitud };

            listaSolicitudes.ItemsSource = ModeloSolicitudes;
            listaSolicitudes.ItemTemplate = new DataTemplate(typeof(SolicitudCell));
            // After opening the detail page the selection is cleared so the same row can be tapped
            // again; clearing raises ItemSelected once more with a null item, which the null check
            // ignores.
            listaSolicitudes.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem != null)
                {
                    DocumentoFormato solicitudCell = (DocumentoFormato)e.SelectedItem;

                    DetalleSolicitudPage detalleSolicitudPage = new DetalleSolicitudPage(solicitudCell);
                    Navigation.PushAsync(detalleSolicitudPage);
                }
                ((ListView)sender).SelectedItem = null;
            };

            // Its help text is filled in OnAppearing from the stored "INSTRUCCIONES" text.
            labelInstrucciones = new EntryHelp(this,new Label
            {
                Text = "Cree y consulte solicitudes aquí.",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = App.SIZE_TXT_MEDIANO,
                TextColor = Color.White
            }, string.Empty, false);

            paginaListaSol = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 8,
                Padding = 12,
                Children = {
                    labelInstrucciones,
                    listaSolicitudes,
                    new StackLayout{
                        Spacing=5,
                        Padding=1,
                        HorizontalOptions=LayoutOptions.FillAndExpand,

                        Orientation=StackOrientation.Horizontal,
                        Children={
                                  BotonNuevaSolArtist,BotonNuevaSolAudiov
                        }
                    }
                 }
            };

            botonIngresar = new Button { Text = "Ingresar", TextColor = Color.White, BackgroundColor = App.COLOR_VERDE_PELTEVAN };
			botonIngresar.Clicked += ManejoEventoIngreso;

			botonOlvideMiClave = new Button { Text = "Olvidé mi clave", TextColor = Color.White, BackgroundColor = App.COLOR_NARANJA_PELTEVAN };
			botonOlvideMiClave.Clicked += ManejoEventoRecuperacion;

			botonRegistrarse = new Button { Text = "Registrarse", TextColor = Color.White, BackgroundColor = App.COLOR_AZUL_PELTEVAN };
			botonRegistrarse.Clicked += ManejoEventoRegistro;

			//login
			login = new EntryHelp(this, new Entry { Placeholder = "Correo" }, true);
			clave = new EntryHelp(this, new Entry { Placeholder = "Clave", IsPassword = true }, true);

            paginaLogin = new ScrollView();

            paginaLogin.Content = new StackLayout
            {

                Spacing = 20,
                Padding = 50,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    login,
                    clave,
                    botonIngresar,
                    botonOlvideMiClave,
                    botonRegistrarse
                }
            };
            paginaLogin.Orientation = ScrollOrientation.Vertical;
        }

        /// <summary>
        /// Decides which form to show from the local Persona table, marks the session, runs the
        /// one-time fetch, reloads the instructions and, when App.actual holds a pending file,
        /// reopens a saved draft with that file attached.
        /// </summary>
        protected override async void OnAppearing()
        {
            RegistroArtistico.instance = null;
            RegistroAudiovisual.instance = null;

            database = PeltevanDatabase.getInstance();
            // Any stored Persona row is treated as a logged-in person; the session takes the first
            // row that has a PER_ID, or null when none has one.
            List<Persona> cred = database.GetTabla<Persona>("Persona", null);
            if (cred.Count > 0)
            {
                setMainPage();

                Sesion sesion = Sesion.GetInstance();
                
                sesion.Autenticado = true;
                sesion.persona = cred.Find(persona => persona.PER_ID.HasValue);

                // The fetch runs only when the list is empty and no earlier attempt was made.
                if (ModeloSolicitudes.Count == 0&&!actualizado)
				{
                    actualizado = true;
                    await actualizarSolicitudes();
                }

                database = PeltevanDatabase.getInstance();
                string cons = database.GetTexto("INSTRUCCIONES");
                labelInstrucciones.setHelp(cons);

                try { 
                    //verificar si guardó datos de texto pobrados u obras audiovisuales
                    if(App.actual != null) { 
                    String sol_a = PeltevanDatabase.getInstance().GetMemoria("SOL_AUDIO");
                    String sol_t = PeltevanDatabase.getInstance().GetMemoria("SOL_ART");

                    if (sol_a != null || sol_t != null)
                    {
                        

                            if (sol_t != null) // es texto
                        {
                            DocRegArtistico regArtistico = null;
                            // A failed deserialization is swallowed here, and any exception later
                            // in this block is swallowed by the outer catch, leaving the list form
                            // in place.
                            try { regArtistico= JsonConvert.DeserializeObject<DocRegArtistico>(sol_t); } catch (Exception) { }

                            regArtistico.archivo = App.actual;

                            Navigation.PushAsync(RegistroArtistico.GetPage(regArtistico));
                            
                        }
                        else // es audiovisual
                        {
                            DocRegAudiovisual regAudiovisual = null;
                            try { regAudiovisual= JsonConvert.DeserializeObject<DocRegAudiovisual>(sol_a);} catch (Exception) { }

                            regAudiovisual.archivo = App.actual;
                            Navigation.PushAsync(RegistroAudiovisual.GetPage(regAudiovisual));

                             
                        }
                    }}

                }
                catch (Exception)
                {

                }

            }
            else
            {
                setLoginPage();
            }

            base.OnAppearing();
            // Runs for both forms, so every button disabled by an earlier tap is usable again.
            HabilitarBotones();
        }

        public void HabilitarBotones()
		{
            HabilitarBotonesLogin();
            HabilitarBotonesMain();
           
        }
        public void HabilitarBotonesLogin()
		{
            if (botonIngresar != null) {
                botonIngresar.IsEnabled = true;
            }

            if (botonOlvideMiClave != null)
            {
                botonOlvideMiClave.IsEnabled = true;
            }

            if (botonRegistrarse != null)
            {
                botonRegistrarse.IsEnabled = true;
            }
           
        }
        public void HabilitarBotonesMain()
		{
            BotonNuevaSolArtist.IsEnabled = true;
            BotonNuevaSolAudiov.IsEnabled = true;
        }

        /// <summary>
        /// Clearing the list here means that requests fetched after the next login are not added to
        /// the previous person's list.
        /// </summary>
        public void setLoginPage ()
		{
            Title = "Bienvenido";
            Content = paginaLogin;
            HabilitarBotonesLogin();
            ModeloSolicitudes.Clear();
        }
        public void setMainPage()
		{
            Title = "Solicitudes";
            Content = paginaListaSol;
            HabilitarBotonesMain();
        }

        /// <summary>
        /// Appends to the collection without clearing it; actualizarSolicitudes and setLoginPage do
        /// the clearing. Always returns an empty string. Because AgregarSolicitud sorts on insert,
        /// the final order does not depend on which of the three groups is added first.
        /// </summary>
        public async Task<string> getSolicitudes()
        {
            
            try
            {
                // Requests are fetched only for a persona with an id. A failure is told to the
                // person once: it counts as the fetch that OnAppearing would make, and the menu
                // fetches again. The list keeps whatever was added before the error.
                if (Sesion.GetInstance().persona.PER_ID.HasValue)
                {
                    int val =  Sesion.GetInstance().persona.PER_ID.Value;
                    SolicitudRegistrada solicitudes = await HttpClientHelper.getSolicitudesRegistradas(val);
                    
                    if (solicitudes != null)
                    {
                        if (solicitudes.artisticas  != null)
                        {
                            foreach (DocRegArtistico doc in solicitudes.artisticas)
                            {
                                AgregarSolicitud(doc);
                            }
                        }


                        if (solicitudes.audiovisuales != null)
                        {
                            foreach (DocRegAudiovisual doc in solicitudes.audiovisuales)
                            {
                                AgregarSolicitud(doc);
                            }
                        }

                        if (solicitudes.otras != null)
                        {
                            foreach (Registro doc in solicitudes.otras)
                            {
                                AgregarSolicitud(doc);
                            }
                        }
                    }
                    else
                    {
                        actualizado = true;
                        await DisplayAlert("Información", "Se presentó un error, intente nuevamente", "OK");
                    }


                }
                return string.Empty;

            }
            catch (Exception)
            {
                actualizado = true;
                await DisplayAlert("Información", "Se presentó un error, intente nuevamente", "OK");

                return string.Empty;
            }
        }

        /// <summary>
        /// Neither the alert nor the push is awaited, so the button is re-enabled right after this
        /// runs.
        /// </summary>
        private void ManejoEventoRegistro(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;

            if (!App.getInstance().estaSincronizado())
            {
                DisplayAlert("Información", MSG_ERROR_SINC, "OK");
            }
            else
            {
                Navigation.PushAsync(CondicionesPage.GetPage());
            }

            ((Button)sender).IsEnabled = true;
        }

        /// <summary>
        /// Checks synchronization, validates both fields, authenticates, and on success fetches
        /// requests before switching to the list form. The email is cleared only on success so it
        /// stays for a retry, the password is cleared either way, and the button stays disabled
        /// until the fetch ends.
        /// </summary>
        private async void ManejoEventoIngreso(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;    

            if (!App.getInstance().estaSincronizado())
			{
                await DisplayAlert("Información", MSG_ERROR_SINC, "OK");
            }
            else if (EsValido())
            {
                App.getInstance().indicadorOn();
                var autenticado = await Sesion.GetInstance().Autenticar((string)login.GetText(), (string)clave.GetText());

                if (autenticado)
                {
                    login.Reiniciar();

                    //main
                    await getSolicitudes();

                    setMainPage();
                    App.getInstance().indicadorOff();
                }
                else
                {
                    App.getInstance().indicadorOff();

                    await DisplayAlert("Información", "Usuario o clave inválidos", "OK");
                }
                clave.Reiniciar();   
            }
            
            ((Button)sender).IsEnabled = true;
        }

        /// <summary>
        /// Both checks always run rather than stopping at the first failure, so each field's own
        /// EsValido is called.
        /// </summary>
        public Boolean EsValido()
        {
            var errores = 0;
			
			if (!login.EsValido())
            {
                errores++;
            }

            if (!clave.EsValido())
            {
                errores++;
            }
            return errores == 0;
        }

        /// <summary>
        /// Follows the same pattern as ManejoEventoRegistro, pushing the recovery page instead.
        /// </summary>
        private void ManejoEventoRecuperacion(object sender, EventArgs args)
        {
            ((Button)sender).IsEnabled = false;

            if (!App.getInstance().estaSincronizado())
            {
                DisplayAlert("Información", MSG_ERROR_SINC, "OK");
            }
            else
            {
                Navigation.PushAsync(RecuperacionPage.GetPage());
            }

            ((Button)sender).IsEnabled = true;
        }

        /// <summary>
        /// Creates the instance on first use; every call also resets the shown form from the
        /// session's Autenticado flag.
        /// </summary>
        public static InicioPage GetPage()
        {
            if (instance == null)
            {
                instance = new InicioPage();
            }

            if (Sesion.GetInstance().Autenticado)
            {
                instance.setMainPage();
            }
            else
            {
                instance.setLoginPage();
            }

            return instance;
        }

        /// <summary>
        /// Empties the list and fetches it again with the busy indicator on. Since getSolicitudes
        /// catches its own errors, the indicator is turned off in every case, but only after any
        /// error alert is dismissed.
        /// </summary>
        public async Task<string> actualizarSolicitudes()
        {
            App.getInstance().indicadorOn();
            ModeloSolicitudes.Clear();
            await getSolicitudes();
            App.getInstance().indicadorOff();
            return string.Empty;
        }

        /// <summary>
        /// Inserts before the first existing item whose date is not later, giving an insertion sort
        /// in descending order. With dates written as 10, 7, 3 and a new 5: 5 is below 10 and 7, so
        /// i becomes 2, and the list becomes 10, 7, 5, 3. A new item dated the same as an existing
        /// one goes ahead of it, and an empty list gives index 0.
        /// </summary>
        public void AgregarSolicitud(DocumentoFormato doc)
        {
            int i = 0;
            foreach (DocumentoFormato d in ModeloSolicitudes)
            {
                if (doc.fechaRadicado >= d.fechaRadicado)
                {
                    break;
                }
                else
                {
                    i++;
                }
            }

            ModeloSolicitudes.Insert(i,doc);

            // The list is sized to show every row, for example 4 rows times 85 gives 340.
            listaSolicitudes.HeightRequest = ModeloSolicitudes.Count * alturaCeldaSolicitud;
        }
    }
}
