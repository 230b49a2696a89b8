/*
 * Covers login, and provides the Lista helper that other test classes use to read the requests on
 * the Solicitudes page. A good login on the reset server lists the four seeded requests, newest
 * first, with their state texts. A wrong password, or an empty field, keeps the user on Bienvenido
 * with no authenticated session.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class IngresoTests
	{
		public static List<DocumentoFormato> Lista(Telefono telefono)
		{
			var lista = telefono.Buscar<ListView>(l => true);
			List<DocumentoFormato> solicitudes = null;
			// The ItemsSource is read on the main thread and copied with ToList. Callers get a
			// snapshot that later changes to the list view do not alter.
			Telefono.EnPrincipal(() => solicitudes = ((IEnumerable<DocumentoFormato>)lista.ItemsSource).ToList());
			return solicitudes;
		}

		[Fact]
		public void Ingresar_ListaLasSolicitudesDeLaPersona()
		{
			Servidor.Reiniciar();
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
				telefono.EsperarPagina("Solicitudes");
				Assert.Equal(new[] { "2025-000187", "2025-000142", "2025-000101", "2024-000977" }, Lista(telefono).Select(s => s.numeroRadicado));
				Assert.Equal(new[] { "Rechazada", "Devuelta", "Registrada", "En trámite" }, Lista(telefono).Select(s => s.TextoEstado));
			}
		}

		[Fact]
		public void Ingresar_ClaveErradaOCamposVacios_NoEntra()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.IniciarSesion(Servidor.CORREO, "otra");
				Telefono.EsperarDialogo("Usuario o clave inválidos");
				Telefono.Responder("OK");
				telefono.EsperarPagina("Bienvenido");

				telefono.Escribir("Correo", "");
				telefono.Tocar("Ingresar");
				// The count must be exactly 2, so the assertion also fails if any other field on
				// the page shows the required message.
				Assert.Equal(2, Telefono.Vistas(telefono.Pagina).OfType<Label>().Count(l => l.IsVisible && l.Text == "Este campo es requerido"));
				Assert.Equal("Bienvenido", telefono.Pagina.Title);
				Assert.False(Sesion.GetInstance().Autenticado);
			}
		}
	}
}
