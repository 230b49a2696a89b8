/*
 * Tests the form rules for artistic and audiovisual requests. Most steps go through the app UI,
 * and some build pages directly on the main thread. Adjuntar replaces Activity.FileChooser with a
 * function returning a given path, or null for a failed pick. It then taps Adjuntar and answers
 * the dialog. The tests cover attaching, replacing and the size limit, refused finishes, a server
 * rejection on send, the scriptwriter switch, EntryHelp messages and duration round-tripping.
 */
using System.Linq;
using Android.App;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class ReglasSolicitudTests
	{
		/// <summary>
		/// The dialog is awaited with the expected message used as its title, and its Message must
		/// be that same text.
		/// </summary>
		static void Adjuntar(Telefono telefono, string archivo, string mensaje)
		{
			Activity.FileChooser = tipo => archivo;
			telefono.Tocar("Adjuntar");
			Assert.Equal(mensaje, Telefono.EsperarDialogo(mensaje).Message);
			Telefono.Responder("OK");
		}

		[Fact]
		public void Adjuntar_CargaReemplazaLimitaYCancela()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.AbrirFormulario(App.LBL_BTN_OBRA_ARTIST, "Términos del registro de obra fotográfica.", "Registro Fotográfico");
				Adjuntar(telefono, Telefono.Archivo("foto.jpg", 2048), "Archivo cargado exitosamente");
				// The current page is the form itself, so its solicitud shows the attached file's
				// name and the number of bytes read.
				var formulario = (SolRegistro)telefono.Pagina;
				Assert.Equal("foto.jpg", formulario.solicitud.archivo.nombre);
				Assert.Equal(2048, formulario.solicitud.archivo.datos.Length);

				// The file is one byte over App.maxFileSize. The app first asks whether to replace
				// the current file; after Sí it refuses the size and leaves no file at all, so the
				// earlier foto.jpg is gone too.
				Activity.FileChooser = tipo => Telefono.Archivo("grande.jpg", App.maxFileSize + 1);
				telefono.Tocar("Adjuntar");
				Telefono.EsperarDialogo("Solo puede adjuntar un archivo, desea reemplazarlo?");
				Telefono.Responder("Sí");
				Assert.Equal("El archivo no puede tener más de 10 MB", Telefono.EsperarDialogo("Error").Message);
				Telefono.Responder("OK");
				Assert.Null(formulario.solicitud.archivo);

				// A null path from the chooser reports a failed load and still leaves no file
				// attached.
				Adjuntar(telefono, null, "El archivo no se pudo cargar");
				Assert.Null(formulario.solicitud.archivo);
			}
		}

		[Fact]
		public void Finalizar_RechazaCamposVaciosSinAdjuntoDuracionCeroYActorSinNombre()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.AbrirFormulario(App.LBL_BTN_OBRA_ARTIST, "Términos del registro de obra fotográfica.", "Registro Fotográfico");
				// With nothing filled, two dialogs are open: the missing-attachment one, and last
				// in Forms.Dialogs the generic revise los campos. Both must be answered before the
				// page is checked.
				telefono.Tocar("Finalizar");
				Telefono.EsperarDialogo("Debe adjuntar por lo menos un archivo");
				Assert.Equal("Por favor revise los campos", Forms.Dialogs.Last().Message);
				telefono.Buscar<Label>(l => l.Text == "Este campo es requerido");
				Telefono.Responder("OK");
				Telefono.Responder("OK");
				Assert.Equal("Registro Fotográfico", telefono.Pagina.Title);
			}
			// This phone is created without primeraVez and is expected to open on Solicitudes with
			// a session already stored.
			using (var telefono = new Telefono())
			{
				telefono.EsperarPagina("Solicitudes");
				telefono.AbrirMenu();
				Telefono.Responder(App.LBL_BTN_OBRA_AUDIO);
				telefono.EsperarPagina("Términos y condiciones");
				// Cancelar on the terms page returns to the list without opening the form.
				telefono.Tocar("Cancelar");
				telefono.EsperarPagina("Solicitudes");

				telefono.Tocar(App.LBL_BTN_OBRA_AUDIO2);
				telefono.Tocar("Aceptar");
				telefono.EsperarPagina("Registro Audiovisual");
				telefono.Escribir("* Título de la obra", "Corto");
				telefono.Elegir("* Género", "Animación");
				var sinopsis = Telefono.Vistas(telefono.Pagina).OfType<Editor>().Single();
				Telefono.EnPrincipal(() => sinopsis.Text = "Dibujos");
				Adjuntar(telefono, Telefono.Archivo("corto.mp4", 100), "Archivo cargado exitosamente");
				telefono.Tocar("Finalizar");
				Telefono.EsperarDialogo("La duración de la obra no puede ser 0");
				Assert.Equal("Por favor revise los campos", Forms.Dialogs.Last().Message);
				Telefono.Responder("OK");
				Telefono.Responder("OK");

				// The last Stepper holds the seconds, as the three steppers are hours, minutes and
				// seconds in that order; 30 seconds is enough to get past the zero-duration rule.
				var segundos = Telefono.Vistas(telefono.Pagina).OfType<Stepper>().Last();
				Telefono.EnPrincipal(() => segundos.Value = 30);
				// Agregar actor adds an actor with empty names, which Finalizar then refuses.
				telefono.Tocar("Agregar actor");
				telefono.Tocar("Finalizar");
				Telefono.EsperarDialogo("Debe ingresar nombres y primer apellido para los actores");
				Assert.Equal("Por favor revise los campos", Forms.Dialogs.Last().Message);
				Telefono.Responder("OK");
				Telefono.Responder("OK");
				Assert.Equal("Registro Audiovisual", telefono.Pagina.Title);
			}
		}

		[Fact]
		public void Enviar_ElRechazoDelServidorMuestraSuMensaje()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
				telefono.EsperarPagina("Solicitudes");
				// The author's PER_ID 9 is not known to the server, so the send is rejected. The
				// request must keep estado -1, and the page must still show the same object.
				var desconocido = new DocRegArtistico { titulo = "Ajena", estadoPub = new ELEMENTO { ELE_NOM = "Publicada" }, autor = new Persona { PER_ID = 9 } };
				// The detail page is pushed directly on the start page's navigation, with no list
				// item behind it.
				Telefono.EnPrincipal(() => InicioPage.GetPage().Navigation.PushAsync(new DetalleSolicitudPage(desconocido)));
				telefono.Tocar("Enviar");
				Assert.Equal("El autor de la solicitud no está registrado.", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
				Assert.Equal(-1, desconocido.estado);
				Assert.Same(desconocido, ((DetalleSolicitudPage)telefono.Pagina).solicitud);
			}
		}

		[Fact]
		public void Guionista_ElSwitchMuestraYEscondeSusCampos()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.AbrirFormulario(App.LBL_BTN_OBRA_AUDIO, "Términos del registro de obra audiovisual.", "Registro Audiovisual");
				var nombre = Telefono.Vistas(telefono.Pagina).OfType<Entry>().Single(e => e.Placeholder == "* Nombres guionista");
				var guionista = Telefono.Vistas(telefono.Pagina).OfType<Switch>().First();
				// The scriptwriter fields sit two levels below the container whose visibility the
				// switch controls. The switch starts on with them hidden, and turning it off shows
				// them.
				Assert.False(((View)nombre.Parent.Parent).IsVisible);
				Telefono.EnPrincipal(() => guionista.IsToggled = false);
				Assert.True(((View)nombre.Parent.Parent).IsVisible);
				telefono.Elegir("* País guionista", "Ecuador");
				var ciudades = Telefono.Vistas(telefono.Pagina).OfType<Picker>().Single(p => p.Title == "* Ciudad guionista");
				// Choosing a country fills the city picker with that country's cities only.
				Assert.Equal(new[] { "Guayaquil", "Quito" }, ciudades.Items);

				// A scriptwriter living in a country without cities has none, and the form goes on.
				telefono.Escribir("* Nombres guionista", "Eva");
				telefono.Escribir("* 1er apellido guionista", "Luna");
				telefono.Elegir("* Nacionalidad guionista", "Venezolano");
				telefono.Elegir("* Tipo documento guionista", "Pasaporte");
				telefono.Escribir("* Número documento guionista", "V1234");
				telefono.Elegir("* País guionista", "Venezuela");
				Adjuntar(telefono, Telefono.Archivo("guion.mp4", 100), "Archivo cargado exitosamente");
				var escritor = ((DocRegAudiovisual)((SolRegistro)telefono.Pagina).solicitud).guionista;
				// The country is stored by its key as a string. lugar stays null because the
				// chosen country has no cities.
				Assert.Equal("4", escritor.pais);
				Assert.Null(escritor.lugar);
				Telefono.EnPrincipal(() => guionista.IsToggled = true);
				Assert.False(((View)nombre.Parent.Parent).IsVisible);
			}
		}

		[Fact]
		public void EntryHelp_ValidaRequeridoPatronYTamanioMaximo()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.EsperarPagina("Bienvenido");
				Telefono.EnPrincipal(() =>
				{
					var entrada = new Entry();
					// The arguments are the page, the entry, the email pattern, its error text and
					// true; with true, an empty value shows the required message.
					var correo = new EntryHelp(telefono.Pagina, entrada, App.PATRON_CORREO, "No es un correo válido", true);
					correo.setMaxSize(20);
					Assert.False(correo.EsValido());
					Assert.Equal("Este campo es requerido", ((Label)correo.Children[0]).Text);
					entrada.Text = "no es correo";
					Assert.False(correo.EsValido());
					Assert.Equal("No es un correo válido", ((Label)correo.Children[0]).Text);
					entrada.Text = "muy.largo@correo.example";
					Assert.False(correo.EsValido());
					// The checks run in order: required, then pattern, then size. The 24-character
					// address passes the pattern but exceeds the limit of 20, and the message
					// gives both numbers.
					Assert.Equal("Tamaño máximo: 20, actual: 24", ((Label)correo.Children[0]).Text);
					entrada.Text = "a@correo.example";
					Assert.True(correo.EsValido());
					// A valid value hides the error label, Children[0], instead of leaving it
					// shown.
					Assert.False(correo.Children[0].IsVisible);
				});
			}
		}

		[Fact]
		public void Duracion_SeEscribeYSeLeeDeVuelta()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.EsperarPagina("Bienvenido");
				Telefono.EnPrincipal(() =>
				{
					var pagina = (RegistroAudiovisual)RegistroAudiovisual.GetPage();
					pagina.setFormPage();
					var pasos = Telefono.Vistas(pagina).OfType<Stepper>().ToList();
					pasos[0].Value = 2;
					pasos[1].Value = 5;
					pasos[2].Value = 59;
					// actualizarDocumento writes the stepper values into the document as text, so
					// 2, 5 and 59 become 2 HORAS 5 MINUTOS 59 SEGUNDOS. GetPage with that document
					// then parses the text back into the three steppers.
					pagina.actualizarDocumento();
					var documento = (DocRegAudiovisual)pagina.solicitud;
					Assert.Equal("2 HORAS 5 MINUTOS 59 SEGUNDOS", documento.duracion);

					var otra = (RegistroAudiovisual)RegistroAudiovisual.GetPage(documento);
					Assert.Equal(new double[] { 2, 5, 59 }, Telefono.Vistas(otra).OfType<Stepper>().Select(s => s.Value));
				});
			}
		}
	}
}
