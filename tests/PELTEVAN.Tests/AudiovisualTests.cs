/*
 * Drives the audiovisual registration form from start to finish on the simulated phone. The file
 * chooser is replaced so it records the MIME type the form asks for and returns a generated video.
 * The test then fills the fields, duration steppers, musician fields, actor list and synopsis, and
 * sends the request. Finally it compares the returned filing number with the app's request list
 * and reads the stored request back from the server to see how each value was sent.
 */
using System.Linq;
using Android.App;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class AudiovisualTests
	{
		[Fact]
		public void ObraAudiovisual_DesdeElMenuHastaRadicada()
		{
			string video = Telefono.Archivo("rio.mp4", 5000);
			string tipoPedido = null;
			// The chooser both records the type it was asked for and returns the video's path, so
			// the check after attaching can confirm the form asked for video files.
			Activity.FileChooser = tipo => { tipoPedido = tipo; return video; };
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.AbrirFormulario("Registrar obra audiovisual", "Términos del registro de obra audiovisual.", "Registro Audiovisual");
				telefono.Escribir("* Título de la obra", "La montaña");
				telefono.Elegir("* Género", "Ficción");
				var duracion = Telefono.Vistas(telefono.Pagina).OfType<Stepper>().ToList();
				// The three steppers, in page order, are hours, minutes and seconds: 1, 36 and 15
				// reach the server as "1 HORAS 36 MINUTOS 15 SEGUNDOS".
				Telefono.EnPrincipal(() => { duracion[0].Value = 1; duracion[1].Value = 36; duracion[2].Value = 15; });

				// The musician switch shows the musician's fields, and the country fills the cities.
				Assert.DoesNotContain(Telefono.Vistas(telefono.Pagina).OfType<Entry>(), e => e.Placeholder == "* Nombres músico" && ((View)e.Parent.Parent).IsVisible);
				var musico = Telefono.Vistas(telefono.Pagina).OfType<Switch>().ElementAt(1);
				Telefono.EnPrincipal(() => musico.IsToggled = true);
				telefono.Escribir("* Nombres músico", "Pedro");
				telefono.Escribir("* 1er apellido músico", "Díaz");
				telefono.Elegir("* Tipo documento músico", "Cédula de ciudadanía");
				telefono.Escribir("* Número documento músico", "1020304050");
				// Picking Ecuador and then Colombia makes the city list follow the last country,
				// so Cali is chosen from Colombia's cities.
				telefono.Elegir("* País músico", "Ecuador");
				telefono.Elegir("* País músico", "Colombia");
				telefono.Elegir("* Ciudad músico", "Cali");

				telefono.Tocar("Agregar actor");
				var actores = telefono.Buscar<ListView>(l => true);
				Telefono.EnPrincipal(() =>
				{
					// The first templated cell is the one created by tapping "Agregar actor"; its
					// entries are found by placeholder and set on the main thread.
					var celda = ((ITemplatedItemsView<Cell>)actores).TemplatedItems[0];
					Telefono.Vistas(celda).OfType<Entry>().First(e => e.Placeholder == "* Nombres").Text = "Marta";
					Telefono.Vistas(celda).OfType<Entry>().First(e => e.Placeholder == "* 1er apellido").Text = "Ruiz";
				});
				var sinopsis = Telefono.Vistas(telefono.Pagina).OfType<Editor>().Single();
				Telefono.EnPrincipal(() => sinopsis.Text = "Una familia sube la montaña");
				telefono.Tocar("Adjuntar");
				Assert.Equal("Archivo cargado exitosamente", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
				Assert.Equal("video/*", tipoPedido);

				telefono.Tocar("Finalizar");
				string radicado = telefono.EnviarSolicitud();
				Assert.Equal(radicado, IngresoTests.Lista(telefono).First().numeroRadicado);
				var enServidor = Servidor.Solicitudes(1001, "audiovisuales").Single(s => (string)s["numeroRadicado"] == radicado);
				// The server copy shows that text typed into the form is sent upper-cased ("La
				// montaña" becomes "LA MONTAÑA"), while the genre is sent as an object whose
				// ELE_NOM is the chosen text.
				Assert.Equal("LA MONTAÑA", (string)enServidor["titulo"]);
				Assert.Equal("Ficción", (string)enServidor["genero"]["ELE_NOM"]);
				Assert.Equal("1 HORAS 36 MINUTOS 15 SEGUNDOS", (string)enServidor["duracion"]);
				Assert.Equal("PEDRO", (string)enServidor["musico"]["nombres"]);
				Assert.Equal("3", (string)enServidor["musico"]["lugar"]);
				Assert.Equal("MARTA", (string)enServidor["actores"][0]["nombres"]);
				Assert.Equal("rio.mp4", (string)enServidor["archivo"]["nombre"]);
			}
		}
	}
}
