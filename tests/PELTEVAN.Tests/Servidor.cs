using System.Net;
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

		public static void Iniciar()
		{
			if (url == null)
			{
				var escucha = new TcpListener(IPAddress.Loopback, 0);
				escucha.Start();
				url = "http://127.0.0.1:" + ((IPEndPoint)escucha.LocalEndpoint).Port;
				escucha.Stop();
				System.Environment.SetEnvironmentVariable("PELTEVAN_SERVER", url);
			}
			servidor = ServidorPeltevan.Crear(new[] { "--urls", url });
			servidor.StartAsync().GetAwaiter().GetResult();
		}

		public static void Detener()
		{
			servidor.StopAsync().GetAwaiter().GetResult();
			servidor.DisposeAsync().AsTask().GetAwaiter().GetResult();
		}
	}
}
