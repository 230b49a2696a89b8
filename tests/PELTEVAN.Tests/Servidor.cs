using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;

namespace PELTEVAN.Tests
{
	/// <summary>
	/// The server stand-in on a free loopback port, which PELTEVAN_SERVER points the app at.
	/// </summary>
	public static class Servidor
	{
		static WebApplication servidor;
		static string url;

		public const string CORREO = "ana.rojas@correo.example";
		public const string CLAVE = "Clave2026";

		/// <summary>Started once, before the app first reads PELTEVAN_SERVER.</summary>
		static Servidor()
		{
			var escucha = new TcpListener(IPAddress.Loopback, 0);
			escucha.Start();
			url = "http://127.0.0.1:" + ((IPEndPoint)escucha.LocalEndpoint).Port;
			escucha.Stop();
			System.Environment.SetEnvironmentVariable("PELTEVAN_SERVER", url);
			Iniciar();
		}

		public static void Iniciar()
		{
			if (servidor != null)
				return;
			servidor = ServidorPeltevan.Crear(new[] { "--urls", url });
			servidor.StartAsync().GetAwaiter().GetResult();
		}

		/// <summary>The requests of a person that the server holds, of one kind.</summary>
		public static JArray Solicitudes(int perId, string tipo)
		{
			var respuesta = new HttpClient().PostAsync(url + "/PeltevanServices/api/solicitud/solicitudes2", new StringContent("{\"PER_ID\":" + perId + "}", Encoding.UTF8, "application/json")).Result;
			return (JArray)JObject.Parse(respuesta.Content.ReadAsStringAsync().Result)[tipo];
		}

		/// <summary>Files a photographic work of the seeded person, as another device would.</summary>
		public static string Radicar(string titulo)
		{
			string solicitud = "{\"titulo\":\"" + titulo + "\",\"estado\":-1,\"estadoPub\":{\"ELE_NOM\":\"Publicada\"},\"autor\":{\"PER_ID\":1001}}";
			var respuesta = new HttpClient().PostAsync(url + "/PeltevanServices/api/solicitud/obraArtistica", new StringContent(solicitud, Encoding.UTF8, "application/json")).Result;
			return (string)JObject.Parse(respuesta.Content.ReadAsStringAsync().Result)["numeroRadicado"];
		}

		/// <summary>Back to the seed alone.</summary>
		public static void Reiniciar()
		{
			Detener();
			Iniciar();
		}

		public static void Detener()
		{
			if (servidor == null)
				return;
			servidor.StopAsync().GetAwaiter().GetResult();
			servidor.DisposeAsync().AsTask().GetAwaiter().GetResult();
			servidor = null;
		}
	}
}
