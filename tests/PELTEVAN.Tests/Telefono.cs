using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using PELTEVAN;
using PELTEVAN.Droid;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELTEVAN.Tests
{
	/// <summary>
	/// The phone: starts MainActivity the launcher's way and does what a person's touch does.
	/// </summary>
	public class Telefono : IDisposable
	{
		static bool iniciado;

		public MainActivity actividad = new MainActivity();

		static Telefono()
		{
			// A fresh home folder, so the local database starts empty.
			string home = Path.Combine(Path.GetTempPath(), "peltevan-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("HOME", home);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Servidor).TypeHandle);
		}

		/// <param name="primeraVez">The local data of earlier tests is removed first, as on a new install.</param>
		public Telefono(bool primeraVez = false)
		{
			if (primeraVez && iniciado)
			{
				EnPrincipal(() =>
				{
					Sesion.GetInstance().cerrarSesion();
					PeltevanDatabase database = PeltevanDatabase.getInstance();
					database.deleteAllTable<GENERAL>();
					database.deleteAllTable<TEXTOSMOVIL>();
					database.deleteAllTable<Memoria>();
				});
			}
			iniciado = true;
			EnPrincipal(() =>
			{
				Instrumentation.CallActivityOnCreate(actividad, null);
				Instrumentation.CallActivityOnStart(actividad);
				Instrumentation.CallActivityOnResume(actividad);
			});
		}

		public void Dispose()
		{
			foreach (var dialogo in Forms.Dialogs.Reverse())
				Forms.Answer(dialogo.Buttons.Last());
			// The person leaves with the back key, so no page stays pushed.
			while (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
			{
				Esperar(() => Pagina.Title != "Procesando", "el fin de Procesando");
				Instrumentation.SendKeyBackPressed(actividad);
			}
			Instrumentation.CallActivityOnPause(actividad);
			Instrumentation.CallActivityOnStop(actividad);
		}

		public static void EnPrincipal(Action accion)
		{
			Instrumentation.RunOnMainSync(accion);
		}

		public static void Esperar(Func<bool> condicion, string que)
		{
			var limite = DateTime.Now.AddSeconds(20);
			while (true)
			{
				bool listo = false;
				EnPrincipal(() => listo = condicion());
				if (listo)
					return;
				if (DateTime.Now > limite)
					throw new TimeoutException("Se esperaba: " + que);
				Thread.Sleep(20);
			}
		}

		public Page Pagina
		{
			get { return actividad.ShownPage; }
		}

		public Page EsperarPagina(string titulo)
		{
			Esperar(() => Pagina != null && Pagina.Title == titulo && !Forms.Dialogs.Any(), "la página " + titulo);
			return Pagina;
		}

		/// <summary>Waits for an open dialog whose title or message holds the text.</summary>
		public static Forms.Dialog EsperarDialogo(string texto)
		{
			Forms.Dialog dialogo = null;
			Esperar(() => (dialogo = Forms.Dialogs.LastOrDefault(d => (d.Title + "\n" + d.Message).Contains(texto))) != null, "el diálogo " + texto);
			return dialogo;
		}

		public static void Responder(string boton)
		{
			Forms.Answer(boton);
		}

		public static IEnumerable<Element> Vistas(Element raiz)
		{
			yield return raiz;
			foreach (var hijo in ((IElementController)raiz).LogicalChildren.ToList())
				foreach (var vista in Vistas(hijo))
					yield return vista;
		}

		public T Buscar<T>(Func<T, bool> condicion) where T : Element
		{
			T encontrado = null;
			Esperar(() => (encontrado = Vistas(Pagina).OfType<T>().FirstOrDefault(v => (!(v is VisualElement ve) || ve.IsVisible) && condicion(v))) != null, "una vista " + typeof(T).Name);
			return encontrado;
		}

		public void Escribir(string placeholder, string texto)
		{
			var entrada = Buscar<Entry>(e => e.Placeholder == placeholder);
			EnPrincipal(() => entrada.Text = texto);
		}

		public void Elegir(string titulo, string opcion)
		{
			var picker = Buscar<Picker>(p => p.Title == titulo && p.Items.Contains(opcion));
			EnPrincipal(() => picker.SelectedIndex = picker.Items.IndexOf(opcion));
		}

		public void IniciarSesion(string correo, string clave)
		{
			EsperarPagina("Bienvenido");
			Escribir("Correo", correo);
			Escribir("Clave", clave);
			Tocar("Ingresar");
		}

		/// <summary>Signs in and opens a request form from the menu, through its terms.</summary>
		public void AbrirFormulario(string opcion, string terminos, string titulo)
		{
			IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
			EsperarPagina("Solicitudes");
			AbrirMenu();
			Responder(opcion);
			EsperarPagina("Términos y condiciones");
			Buscar<Label>(l => l.Text.StartsWith(terminos));
			Tocar("Aceptar");
			EsperarPagina(titulo);
		}

		/// <summary>Sends the request shown in its summary and gives the filing number announced.</summary>
		public string EnviarSolicitud()
		{
			Tocar("Enviar");
			string mensaje = EsperarDialogo("Información").Message;
			Assert.StartsWith("La solicitud se ha enviado con éxito.\nNo. radicado:", mensaje);
			Responder("OK");
			EsperarPagina("Solicitudes");
			return mensaje.Split(':').Last();
		}

		/// <summary>A local file of that size, for the file chooser.</summary>
		public static string Archivo(string nombre, long tamanio)
		{
			string ruta = Path.Combine(Path.GetTempPath(), nombre);
			using (var archivo = File.Create(ruta))
				archivo.SetLength(tamanio);
			return ruta;
		}

		public void Tocar(string boton)
		{
			var encontrado = Buscar<Button>(b => b.Text == boton && b.IsEnabled);
			EnPrincipal(() => ((IButtonController)encontrado).SendClicked());
		}

		/// <summary>Opens the toolbar menu and gives its action sheet.</summary>
		public Forms.Dialog AbrirMenu()
		{
			EnPrincipal(() => ((IMenuItemController)Application.Current.MainPage.ToolbarItems[0]).Activate());
			return EsperarDialogo(App.LBL_BTN_MENU);
		}
	}
}
