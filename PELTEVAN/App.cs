/*
 * Sets up the application shell: a navigation page rooted at InicioPage with a single "..."
 * toolbar item that opens a context menu. It also holds the shared labels, colours, sizes and
 * patterns, and a modal-like "Procesando" page. syncTables pushes that page through indicadorOn
 * and pops it through indicadorOff, so those two calls must stay paired. On first launch, an empty
 * GENERAL table triggers a parameter sync. OnSleep stores any open registration draft in local
 * memory.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;


namespace PELTEVAN
{
	public class App : Application
	{
		/// <summary>
		/// The menu dispatch compares the chosen option's text to these labels, so each label is
		/// both what the menu shows and the key for its branch.
		/// </summary>
		public static String LBL_BTN_OBRA_ARTIST = "Registrar obra fotográfica";
		public static String LBL_BTN_OBRA_ARTIST2 = "+ Fotográfica";
		public static String LBL_BTN_OBRA_AUDIO = "Registrar obra audiovisual";
		public static String LBL_BTN_OBRA_AUDIO2 = "+ Audiovisual";
		public static String LBL_BTN_CERRAR = "Cerrar sesión";
		public static String LBL_BTN_ACTUALIZAR = "Actualizar datos personales";
		public static String LBL_BTN_ACERCA = "Acerca de...";
		public static String LBL_BTN_SINCRONIZAR = "Actualizar solicitudes";
		public static String LBL_BTN_PARAMETROS = "Sincronizar parámetros";


		public static String LBL_BTN_MENU = "Menú";
		public static String LBL_BTN_CANCEL = "Cancelar";

		public static Color COLOR_AMARILLO_PELTEVAN = Color.FromHex("FFB43C");
		public static Color COLOR_VERDE_PELTEVAN = Color.FromHex("43B649");
		public static Color COLOR_ROJO = Color.FromHex("FF0000");
		public static Color COLOR_BLANCO = Color.FromHex("FFFFFF");
		public static Color COLOR_NEGRO = Color.FromHex ("000000");
		public static Color COLOR_AZUL_PELTEVAN = Color.FromHex("3E3690");
		public static Color COLOR_NARANJA_PELTEVAN = Color.FromHex("EB582F");
		public static int MIN_ANCHO_SWITCH = 100;

		public static string TXT_IMG_FONDO = "tilable_1_4.png";
		/// <summary>
		/// The pattern has a local part of letters, digits, underscore, hyphen or plus with
		/// optional dot segments, then "@", then domain segments ending in a top-level part of at
		/// least two letters.
		/// </summary>
		public static String PATRON_CORREO = @"[_A-Za-z0-9-\+]+(\.[_A-Za-z0-9-]+)*@" + @"[A-Za-z0-9-]+(\.[A-Za-z0-9-]+)*(\.[A-Za-z]{2,})";
		public static String PATRON_NUEVA_LINEA = @"\r\n|\r|\n";

		public static double SIZE_TXT_MEDIANO = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
		public static double SIZE_TXT_PEQUE = Device.GetNamedSize(NamedSize.Small, typeof(Label));
		public static double lineHeight = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

		/// <summary>
		/// The limit works out to 10 × 1024 × 1024 = 10,485,760 bytes.
		/// </summary>
		public static long maxFileSize = 10 * 1024 * 1024;

		public static Archivo actual = null;

		NavigationPage2 principal = null;

		ContentPage pageIndicador;
		ActivityIndicator indicador;
		/// <summary>
		/// The constructor sets this field, so getInstance returns null until App has been
		/// constructed.
		/// </summary>
		private static App instance;

		ToolbarItem menu;

		public App ()
		{
			actual = null;
			instance = this;

			// indicador
			indicador = new ActivityIndicator { 
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Color = Color.Black,
				IsVisible = false
			};

			// boton de navegación
			menu = new ToolbarItem {
				Text = "..."
			};
			menu.Clicked += ManejoEventoMenu;

			// The root page is the InicioPage singleton, and the "..." button replaces any other
			// toolbar items.
			principal = new NavigationPage2(InicioPage.GetPage());

			principal.ToolbarItems.Clear ();
			principal.ToolbarItems.Add (menu);
			principal.BackgroundColor = COLOR_AZUL_PELTEVAN;
			principal.BarBackgroundColor = COLOR_AZUL_PELTEVAN;
			principal.BarTextColor = Color.White;
			MainPage = principal;

			// PageIndicador
			pageIndicador = new ContentPage {
				Title = "Procesando",
				BackgroundImage = TXT_IMG_FONDO,
				Content = new StackLayout {
					Children = {
						indicador,
						new Label {
							Text = "Espere por favor...",
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							FontSize = SIZE_TXT_MEDIANO,
							TextColor = Color.White
						}
					}
				}
			};

			PeltevanDatabase database = PeltevanDatabase.getInstance ();
			List<GENERAL> generals = database.GetTabla<GENERAL> ("GENERAL", null);
			// An empty GENERAL table means parameters were never downloaded. The call is not
			// awaited, so the constructor returns while the sync and its indicator page are still
			// running.
			if (generals.Count == 0) {
				// llama tarea asincronica
				syncTables (database, false);
			}
		}

		// Retorna la instancia
		public static App getInstance(){
			return instance;
		}

		// enciende indicador Desde afuera
		public void indicadorOn(){
			// Setting habilitado to false makes NavigationPage2 swallow the hardware back button,
			// so the user cannot pop the indicator page by hand. Neither the push nor the later
			// pop is awaited.
			principal.habilitado = false;
			indicador.IsRunning = true;
			indicador.IsVisible = true;
			principal.PushAsync (pageIndicador);
		}

		// apaga indidcador Desde afuera
		public void indicadorOff(){
			principal.habilitado = true;
			indicador.IsRunning = false;
			indicador.IsVisible = false;
			// This pops whatever page is on top of the stack, so it relies on pageIndicador still
			// being the current page.
			principal.PopAsync ();
		}

		// Sincroniza tablas
		public async Task<String> syncTables(PeltevanDatabase database, Boolean alertar){
			indicadorOn ();

			// sincronización
			Sync sync = new Sync (database);
			// Only the exact string "OK" counts as success. Any other value is treated as a
			// message and shown to the user when alertar is true.
			string mensaje = await sync.SyncService("api/parameter");

			if (mensaje == "OK") {
				GENERAL general = new GENERAL {
					key = "SYNC_DATE",
					value = "" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
				};
				database.InsertOrReplace (general);
			}
				
			if (alertar == true) {
				if (mensaje == "OK") {
					await InicioPage.GetPage ().DisplayAlert ("Información", "Operación realizada con éxito.", "OK");
				}else {
					await InicioPage.GetPage ().DisplayAlert ("Información", mensaje, "OK");
				}
			}

			// The indicator is removed only after the alert is dismissed, so back navigation stays
			// blocked until then.
			indicadorOff ();
			return mensaje;
		}
			
		// estaSincronizado
		public bool estaSincronizado(){
			PeltevanDatabase database = PeltevanDatabase.getInstance ();
			List<GENERAL> res = database.GetTablaWhere<GENERAL> ("GENERAL", "key", "SYNC_DATE");

			if (res.Count == 0) {
				return false;
			}
			return true;
		}

		private async void ManejoEventoMenu(object sender, EventArgs args )
		{
			// mientras actualiza
			if (indicador.IsRunning) {
				return;
			}

			// opcines si el usuario está logueado
			if (Sesion.GetInstance ().Autenticado == true) {

				String respuesta;
				// The full option list appears only when the root InicioPage is visible. Every
				// other page offers just "about" and logout.
				if(principal.CurrentPage.GetType() == typeof(InicioPage)) {
					respuesta = await principal.DisplayActionSheet (LBL_BTN_MENU, 
						LBL_BTN_CANCEL, null, LBL_BTN_SINCRONIZAR,
						LBL_BTN_OBRA_ARTIST, LBL_BTN_OBRA_AUDIO, 
						LBL_BTN_ACTUALIZAR, LBL_BTN_PARAMETROS,
						LBL_BTN_ACERCA, LBL_BTN_CERRAR);
				}else {
					respuesta = await principal.DisplayActionSheet (LBL_BTN_MENU, 
						LBL_BTN_CANCEL, null, LBL_BTN_ACERCA, LBL_BTN_CERRAR);
				}

				// aqui se definen acciones
				String item = respuesta.ToString ();
				if (item == LBL_BTN_CERRAR) {
					
					// cerrar sesión
					Sesion.GetInstance ().cerrarSesion ();
					InicioPage.GetPage ().setLoginPage ();
					// setLoginPage runs first and the stack is then unwound, so the user lands on
					// the root page in its login state.
					await InicioPage.GetPage ().Navigation.PopToRootAsync ();

				} else if (item == LBL_BTN_OBRA_ARTIST) {

					// obra artística
					await InicioPage.GetPage ().Navigation.PushAsync (RegistroArtistico.GetPage ());

				} else if (item == LBL_BTN_OBRA_AUDIO) {

					// obra audiovisual
					await InicioPage.GetPage ().Navigation.PushAsync (RegistroAudiovisual.GetPage ());
				
				} else if (item == LBL_BTN_SINCRONIZAR) {

					// sincronizar datos
					await InicioPage.GetPage ().actualizarSolicitudes();

				} else if (item == LBL_BTN_ACTUALIZAR) {

					// actualizar registro
					await InicioPage.GetPage ().Navigation.PushAsync (ActualizaRegistroPage.GetPage ());

				} else if (item == LBL_BTN_ACERCA) {

					// mostrar mensaje acerca de
					await mostrarAcercaDe();

				}else if (item == LBL_BTN_PARAMETROS) {

					// sincronizar parámetros
					PeltevanDatabase database = PeltevanDatabase.getInstance ();
					// Passing true shows the result, success or error, as an alert.
					await syncTables (database, true);
				}


			} else {

				String respuesta = await principal.DisplayActionSheet (LBL_BTN_MENU, 
					LBL_BTN_CANCEL, null, LBL_BTN_PARAMETROS, LBL_BTN_ACERCA);
				
				// aqui se definen acciones
				String item = respuesta.ToString ();
				if (item == LBL_BTN_ACERCA) {

					// mostrar mensaje acerca de
					await mostrarAcercaDe();

				}else if (item == LBL_BTN_PARAMETROS) {

					// sincronizar parámetros
					PeltevanDatabase database = PeltevanDatabase.getInstance ();
					await syncTables (database, true);

				}
			}
		}

		/// <summary>
		/// It returns an empty string only so callers can await it like the other menu actions.
		/// </summary>
		private async Task<String> mostrarAcercaDe(){
			PeltevanDatabase database = PeltevanDatabase.getInstance ();
			string texto = database.GetTexto ("ACERCADE");
			await InicioPage.GetPage().DisplayAlert ("Información", texto, "OK");
			return "";
		}

		protected override void OnStart()
		{
		}

		/// <summary>
		/// The artistic draft is refreshed by actualizarDocumento before saving, while the
		/// audiovisual draft is saved as it is. The drafts use the separate keys SOL_ART and
		/// SOL_AUDIO, so both can be kept at once.
		/// </summary>
		protected override void OnSleep()
		{
			PeltevanDatabase database = PeltevanDatabase.getInstance ();

			// guarda en memoria locacl los datos
			if (RegistroArtistico.instance != null) {
				RegistroArtistico activaPage = RegistroArtistico.instance;
				if (activaPage.solicitud != null) {
					activaPage.actualizarDocumento ();
					DocRegArtistico doc = (DocRegArtistico)activaPage.solicitud;
					database.PutMemoria ("SOL_ART", doc);	
				}
			}

			// guarda en memoria locacl los datos
			if (RegistroAudiovisual.instance != null) {
				RegistroAudiovisual activaPage = RegistroAudiovisual.instance;
				if (activaPage.solicitud != null) {
					DocRegAudiovisual doc = (DocRegAudiovisual)activaPage.solicitud;
					database.PutMemoria ("SOL_AUDIO", doc);	
				}
			}
		}

		protected override void OnResume()
		{
		}
	}
}
