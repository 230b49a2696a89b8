/*
 * Runs a photographic work request from the menu to filing. The file chooser is replaced, so
 * attaching returns a generated 3000-byte image and records the MIME type the app asked for. The
 * form is filled and finished, the summary HTML is checked, and the request is sent. The new
 * radicado must then be first in the app's list and appear in the server's artisticas list for
 * person 1001.
 */
using System.Linq;
using Android.App;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class FotograficaTests
	{
		[Fact]
		public void ObraFotografica_DesdeElMenuHastaRadicada()
		{
			string imagen = Telefono.Archivo("atardecer.jpg", 3000);
			string tipoPedido = null;
			Activity.FileChooser = tipo => { tipoPedido = tipo; return imagen; };
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.AbrirFormulario("Registrar obra fotográfica", "Términos del registro de obra fotográfica.", "Registro Fotográfico");
				telefono.Escribir("* Título de la obra", "Niebla en el páramo");
				telefono.Elegir("* Estado", "Inédita");
				var descripcion = telefono.Buscar<Editor>(e => true);
				Telefono.EnPrincipal(() => descripcion.Text = "Paisaje de montaña");
				telefono.Tocar("Adjuntar");
				Assert.Equal("Archivo cargado exitosamente", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
				Assert.Equal("image/*", tipoPedido);

				telefono.Tocar("Finalizar");
				telefono.Buscar<Button>(b => b.Text == "Enviar");
				var resumen = telefono.Buscar<WebView>(w => true);
				string html = ((HtmlWebViewSource)resumen.Source).Html;
				// The summary shows the title upper-cased and is matched only up to the accented
				// letter; the server check below compares the full upper-cased title.
				Assert.Contains("NIEBLA EN EL P", html);
				Assert.Contains("ROJAS", html);
				Assert.Contains("atardecer.jpg", html);
				string radicado = telefono.EnviarSolicitud();
				var primera = IngresoTests.Lista(telefono).First();
				Assert.Equal(radicado, primera.numeroRadicado);
				Assert.Equal("En trámite", primera.TextoEstado);

				var enServidor = Servidor.Solicitudes(1001, "artisticas").Single(s => (string)s["numeroRadicado"] == radicado);
				Assert.Equal("NIEBLA EN EL PÁRAMO", (string)enServidor["titulo"]);
				Assert.Equal("Inédita", (string)enServidor["estadoPub"]["ELE_NOM"]);
				// The stored size equals the 3000 bytes generated above. A new request is stored
				// with estado 0, which the list shows as En trámite.
				Assert.Equal(3000, (long)enServidor["archivo"]["tamanio"]);
				Assert.Equal(0, (int)enServidor["estado"]);
			}
		}
	}
}
