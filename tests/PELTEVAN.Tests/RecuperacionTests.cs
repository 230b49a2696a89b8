/*
 * Tests password recovery on the tabbed Recuperar clave page. The first tab searches by document
 * type and number and offers one send button per address of the person found. The second tab sends
 * to a typed email. Tabs are switched by setting CurrentPage on the main thread, and each dialog
 * is answered before the page is awaited again.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class RecuperacionTests
	{
		[Fact]
		public void OlvideMiClave_PorDocumentoYPorCorreo()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.EsperarPagina("Bienvenido");
				telefono.Tocar("Olvidé mi clave");
				var pestanias = (TabbedPage)telefono.EsperarPagina("Recuperar clave");

				// Without a document type the search is refused, and can be made again once it is chosen.
				telefono.Escribir("* Número de documento", "99999999");
				telefono.Tocar("Buscar");
				telefono.Buscar<Label>(l => l.Text == "Este campo es requerido");
				telefono.Elegir("* Tipo de documento", "Cédula de ciudadanía");
				telefono.Tocar("Buscar");
				// An unknown document number, once the search is allowed, ends in the not-found
				// dialog.
				Telefono.EsperarDialogo("No se encontró el documento");
				Telefono.Responder("OK");

				telefono.EsperarPagina("Recuperar clave");
				// The document tab is selected explicitly before the next search so its fields are
				// the ones filled.
				Telefono.EnPrincipal(() => pestanias.CurrentPage = pestanias.Children[0]);
				telefono.Escribir("* Número de documento", "52123456");
				telefono.Tocar("Buscar");
				// The seeded person has two addresses, so there is a button for each; tapping the
				// alternative one sends the data there.
				telefono.Buscar<Button>(b => b.Text == "Enviar a " + Servidor.CORREO);
				telefono.Tocar("Enviar a arojas@otro.example");
				Assert.Equal("Se han enviado los datos al correo arojas@otro.example", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");

				// A person with a single address gets a single button.
				telefono.EsperarPagina("Recuperar clave");
				telefono.Elegir("* Tipo de documento", "Pasaporte");
				telefono.Escribir("* Número de documento", "EC4471209");
				telefono.Tocar("Buscar");
				telefono.Buscar<Button>(b => b.Text == "Enviar a jorge.vera@correo.example");
				// Assert.Single counts the visible Enviar a buttons on every tab, so the buttons
				// from the previous search must no longer be visible.
				Assert.Single(Telefono.Vistas(pestanias).OfType<Button>(), b => b.IsVisible && b.Text.StartsWith("Enviar a"));

				telefono.EsperarPagina("Recuperar clave");
				Telefono.EnPrincipal(() => pestanias.CurrentPage = pestanias.Children[1]);
				telefono.Escribir("* Email", "nadie@correo.example");
				telefono.Tocar("Enviar");
				// An email that is not registered comes back as the server's error code inside the
				// message.
				Assert.Equal("Se presentó error: COD CORREO_NO_REGISTRADO", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
				telefono.EsperarPagina("Recuperar clave");
				telefono.Escribir("* Email", Servidor.CORREO);
				telefono.Tocar("Enviar");
				Assert.Equal("Se han enviado los datos al correo " + Servidor.CORREO, Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
			}
		}
	}
}
