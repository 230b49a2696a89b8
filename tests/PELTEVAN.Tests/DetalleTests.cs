/*
 * Tests the request detail page in two ways. The first test signs in against a freshly reset
 * server and opens seeded requests from the list. It checks the summary HTML, the file that
 * Descargar opens, and the return to Solicitudes. The second test builds detail pages straight
 * from Registro values, one for each estado, and checks which action button and which message
 * appear. Opening a request always goes through Abrir, which selects the matching item in the list
 * view and then looks for the Regresar button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class DetalleTests
	{
		/// <summary>
		/// Selecting the list item is what opens the detail page, so the selection is made on the
		/// main thread through EnPrincipal. Single fails the test if the radicado is missing from
		/// the list or appears in it twice.
		/// </summary>
		static void Abrir(Telefono telefono, string radicado)
		{
			var lista = telefono.Buscar<ListView>(l => true);
			var solicitud = IngresoTests.Lista(telefono).Single(s => s.numeroRadicado == radicado);
			Telefono.EnPrincipal(() => lista.SelectedItem = solicitud);
			telefono.Buscar<Button>(b => b.Text == "Regresar");
		}

		[Fact]
		public void Detalle_DescargaYRegresa()
		{
			// The reset puts back the four seeded requests, so changes made by other tests do not
			// show here.
			Servidor.Reiniciar();
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
				telefono.EsperarPagina("Solicitudes");
				Abrir(telefono, "2025-000101");
				Assert.Contains("2025-000101", ((HtmlWebViewSource)telefono.Buscar<WebView>(w => true).Source).Html);
				telefono.Buscar<Label>(l => l.Text.StartsWith("Esta solicitud ha sido registrada"));
				telefono.Tocar("Descargar");
				// Forms.OpenedUris records every URI the app has opened, so its last entry is the
				// one Descargar just opened.
				Assert.EndsWith("certificado-2025-000101.pdf", Forms.OpenedUris.Last().AbsolutePath);
				telefono.Tocar("Regresar");
				telefono.EsperarPagina("Solicitudes");

				Abrir(telefono, "2025-000142");
				telefono.Tocar("Descargar");
				// A returned request downloads its return document instead of a certificate. The
				// file name carries the radicado and a trailing number, here 1.
				Assert.EndsWith("devolucion-2025-000142-1.pdf", Forms.OpenedUris.Last().AbsolutePath);
				telefono.Tocar("Regresar");

				// By the list order asserted in IngresoTests, these are the request in trámite and
				// the rejected one. Neither shows a visible Descargar button.
				foreach (var radicado in new[] { "2024-000977", "2025-000187" })
				{
					telefono.EsperarPagina("Solicitudes");
					Abrir(telefono, radicado);
					Assert.DoesNotContain(Telefono.Vistas(telefono.Pagina).OfType<Button>(), b => b.IsVisible && b.Text == "Descargar");
					telefono.Tocar("Regresar");
				}
				telefono.EsperarPagina("Solicitudes");
			}
		}

		[Fact]
		public void Detalle_BotonYMensajeSegunEstadoYDocumentos()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.EsperarPagina("Bienvenido");
				Telefono.EnPrincipal(() =>
				{
					// Each tuple holds estado, certificate URL, return documents, the expected
					// visible button other than Regresar (null for none) and the expected label.
					// Estado 1 without a certificate and estado 2 with an empty list both show no
					// button, so the button depends on the document being present, not only on the
					// state.
					var casos = new List<Tuple<int, string, List<string>, string, string>>
					{
						Tuple.Create(-1, (string)null, (List<string>)null, "Enviar", "Por favor verifique los campos antes de enviar"),
						Tuple.Create(0, (string)null, (List<string>)null, (string)null, "Esta solicitud está en trámite."),
						Tuple.Create(1, "http://documentos.example/c.pdf", (List<string>)null, "Descargar", "Esta solicitud ha sido registrada, puede descargar el certificado de registro."),
						Tuple.Create(1, (string)null, (List<string>)null, (string)null, "Esta solicitud ha sido registrada, puede descargar el certificado de registro."),
						Tuple.Create(2, (string)null, new List<string> { "http://documentos.example/d.pdf" }, "Descargar", "Esta solicitud ha sido devuelta, descargue el documento para saber la razón."),
						Tuple.Create(2, (string)null, new List<string>(), (string)null, "Esta solicitud ha sido devuelta, por favor acerquese a la PELTEVAN."),
						Tuple.Create(3, (string)null, (List<string>)null, (string)null, "Esta solicitud ha sido rechazada. Por favor acérquese a las oficinas de la PELTEVAN."),
					};
					foreach (var caso in casos)
					{
						var registro = new Registro { estado = caso.Item1, docregistro = caso.Item2, devoluciones = caso.Item3 };
						var pagina = new DetalleSolicitudPage(registro);
						var vistas = Telefono.Vistas(pagina).ToList();
						// SingleOrDefault also fails the case if more than one such button is
						// visible.
						Assert.Equal(caso.Item4, vistas.OfType<Button>().SingleOrDefault(b => b.IsVisible && b.Text != "Regresar")?.Text);
						Assert.Contains(vistas.OfType<Label>(), l => l.Text == caso.Item5);
					}
				});
			}
		}
	}
}
