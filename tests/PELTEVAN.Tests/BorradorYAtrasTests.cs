/*
 * Checks how the app survives the activity lifecycle and the back key. The first test pauses an
 * artistic form and reads the saved draft from the local database. It then builds a new activity
 * that receives a picked file before it resumes, and expects the form to reopen with both the
 * draft and the file. The second test shows that the back key is ignored while the processing page
 * is on screen and returns to the request list from the terms page.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class BorradorYAtrasTests
	{
		[Fact]
		public void Borrador_SeGuardaAlPausarYSeReabreConElArchivoElegido()
		{
			string imagen = Telefono.Archivo("borrador.jpg", 1500);
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
				telefono.EsperarPagina("Solicitudes");
				telefono.Tocar(App.LBL_BTN_OBRA_ARTIST2);
				telefono.Tocar("Aceptar");
				telefono.EsperarPagina("Registro Fotográfico");
				telefono.Escribir("* Título de la obra", "Borrador de prueba");
				// CallActivityOnPause waits until OnPause has run on the main thread, so the draft
				// can be read back right away; the title is stored upper-cased.
				Instrumentation.CallActivityOnPause(telefono.actividad);
				var guardado = JsonConvert.DeserializeObject<DocRegArtistico>(PeltevanDatabase.getInstance().GetMemoria("SOL_ART"));
				Assert.Equal("BORRADOR DE PRUEBA", guardado.titulo);
				Instrumentation.CallActivityOnResume(telefono.actividad);
			}

			// Android recreates the activity and hands it the file picked meanwhile before it resumes.
			var actividad = new PELTEVAN.Droid.MainActivity();
			Telefono.EnPrincipal(() =>
			{
				Instrumentation.CallActivityOnCreate(actividad, null);
				Instrumentation.CallActivityOnStart(actividad);
				// The result arrives after OnStart and before OnResume, so the form has to keep
				// the picked file even though it is not yet on screen.
				Instrumentation.CallActivityOnActivityResult(actividad, 1, Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(imagen) });
				Instrumentation.CallActivityOnResume(actividad);
			});
			Assert.Equal("Archivo cargado exitosamente", Telefono.EsperarDialogo("Información").Message);
			Telefono.Responder("OK");
			var formulario = (RegistroArtistico)actividad.ShownPage;
			Assert.Equal("Registro Fotográfico", formulario.Title);
			Assert.Equal("BORRADOR DE PRUEBA", Telefono.Vistas(formulario).OfType<Entry>().First().Text);
			Assert.Equal("borrador.jpg", formulario.solicitud.archivo.nombre);
			// Two pages on the stack: the root page and the reopened form.
			Assert.Equal(2, Application.Current.MainPage.Navigation.NavigationStack.Count);
			Telefono.EnPrincipal(() => Instrumentation.SendKeyBackPressed(actividad));
			Instrumentation.CallActivityOnPause(actividad);
			Instrumentation.CallActivityOnStop(actividad);
		}

		[Fact]
		public void TeclaAtras_IgnoradaEnProcesandoYRegresaEnLoDemas()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
				telefono.EsperarPagina("Solicitudes");
				Telefono.EnPrincipal(() => App.getInstance().indicadorOn());
				telefono.EsperarPagina("Procesando");
				// The back key runs synchronously on the main thread, so the title check right
				// after it already sees the outcome.
				Instrumentation.SendKeyBackPressed(telefono.actividad);
				Assert.Equal("Procesando", telefono.Pagina.Title);
				Telefono.EnPrincipal(() => App.getInstance().indicadorOff());
				telefono.EsperarPagina("Solicitudes");

				telefono.Tocar(App.LBL_BTN_OBRA_AUDIO2);
				telefono.EsperarPagina("Términos y condiciones");
				Instrumentation.SendKeyBackPressed(telefono.actividad);
				telefono.EsperarPagina("Solicitudes");
			}
		}
	}
}
