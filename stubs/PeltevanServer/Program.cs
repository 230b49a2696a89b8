// Stand-in for the office's servers: PeltevanServices (parameters and copyright requests) and the
// sign-in service registration-hook, as a small minimal API bound to 127.0.0.1 with --urls. The
// parameters and a seed (one registered person and that person's requests) are JSON files beside
// it; all else lives in memory while it runs.
using System.Text.Json.Nodes;

public static class ServidorPeltevan
{
	public static void Main(string[] args)
	{
		Crear(args).Run();
	}

	public static WebApplication Crear(string[] args)
	{
		var builder = WebApplication.CreateBuilder(args);
		builder.Logging.ClearProviders();
		var app = builder.Build();

		string parametros = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "parametros.json"));
		var semilla = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "semilla.json")));
		var personas = semilla["personas"].AsArray().Select(p => p.DeepClone().AsObject()).ToList();
		var solicitudes = semilla["solicitudes"].AsObject().ToDictionary(t => t.Key, t => t.Value.AsArray().Select(s => s.DeepClone().AsObject()).ToList());
		var cerrojo = new object();
		int radicados = 0;

		JsonObject buscarPersona(Func<JsonObject, bool> condicion)
		{
			lock (cerrojo)
				return personas.FirstOrDefault(condicion);
		}
		bool mismoTexto(JsonNode nodo, string texto) => string.Equals((string)nodo, texto, StringComparison.OrdinalIgnoreCase);
		JsonObject respuestaRegistro(string codigo, string texto) => new JsonObject { ["codigo"] = codigo, ["pendiente"] = false, ["texto"] = texto };

		app.MapGet("/PeltevanServices/api/parameter", () => Results.Content(parametros, "application/json"));

		app.MapPost("/PeltevanServices/api/solicitud/solicitudes2", (JsonObject consulta) =>
		{
			int perId = (int)consulta["PER_ID"];
			lock (cerrojo)
				return Results.Json(new JsonObject(solicitudes.Select(t => KeyValuePair.Create(t.Key, (JsonNode)new JsonArray(
					t.Value.Where(s => (int?)s["autor"]?["PER_ID"] == perId).Select(s => s.DeepClone()).ToArray())))));
		});

		IResult radicar(string tipo, JsonObject solicitud)
		{
			int? perId = (int?)solicitud["autor"]?["PER_ID"];
			string error = null;
			if (perId == null || buscarPersona(p => (int)p["PER_ID"] == perId) == null)
				error = "El autor de la solicitud no está registrado.";
			else if (string.IsNullOrWhiteSpace((string)solicitud["titulo"]))
				error = "La solicitud no tiene título.";
			if (error != null)
				return Results.Json(new JsonObject { ["error"] = 1, ["numeroRadicado"] = null, ["mensajeError"] = error }, statusCode: 201);
			lock (cerrojo)
			{
				string numero = DateTime.UtcNow.Year + "-" + (++radicados).ToString("D6");
				solicitud["numeroRadicado"] = numero;
				solicitud["estado"] = 0;
				solicitud["fechaRadicado"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				solicitudes[tipo].Add(solicitud);
				Console.WriteLine("[servidor] solicitud " + numero + ": " + solicitud["titulo"]);
				return Results.Json(new JsonObject { ["error"] = 0, ["numeroRadicado"] = numero, ["mensajeError"] = null }, statusCode: 201);
			}
		}
		app.MapPost("/PeltevanServices/api/solicitud/obraArtistica", (JsonObject solicitud) => radicar("artisticas", solicitud));
		app.MapPost("/PeltevanServices/api/solicitud/obraAudioVisual", (JsonObject solicitud) => radicar("audiovisuales", solicitud));

		const string registro = "/registration-hook/api/secure/jsonws/registro/";

		app.MapPost(registro + "validar-usuario-contrasenia", async (HttpRequest request) =>
		{
			var form = await request.ReadFormAsync();
			var persona = buscarPersona(p => mismoTexto(p["login"], form["emailAddress"]) && (string)p["clave"] == form["password"]);
			if (persona == null)
				return Results.Content("null", "application/json");
			var respuesta = persona.DeepClone().AsObject();
			respuesta.Remove("clave");
			return Results.Json(respuesta);
		});

		// The person's fields from the form of agregar-persona and modificar-persona; a password
		// left empty keeps the one held.
		void llenarPersona(JsonObject persona, IFormCollection q)
		{
			persona["login"] = (string)q["emailAddress"];
			persona["email1"] = (string)q["emailAddress"];
			persona["email2"] = (string)q["emailAddress2"];
			persona["tipoDocumento"] = (string)q["tipoDocumento"];
			persona["numeroDocumento"] = (string)q["numeroDocumento"];
			persona["nombres"] = (string)q["nombres"];
			persona["apellido1"] = (string)q["primerApellido"];
			persona["apellido2"] = (string)q["segundoApellido"];
			persona["nacionalidad"] = (string)q["nacionalidad"];
			persona["lugar"] = (string)q["ciudadResidencia"];
			persona["direccion"] = (string)q["direccion"];
			persona["telefono1"] = (string)q["telefono"];
			persona["telefono2"] = (string)q["telefono2"];
			persona["fax"] = (string)q["fax"];
			persona["genero"] = int.Parse(q["genero"]);
			persona["nivelEducativo"] = int.Parse(q["tipoNivelEducativo"]);
			persona["recibirBoletin"] = q["recibirBoletin"] == "1";
			persona["sector"] = int.Parse(q["tipoSector"]);
			persona["fechaNacimiento"] = new DateTimeOffset(int.Parse(q["birthdayYear"]), int.Parse(q["birthdayMonth"]), int.Parse(q["birthdayDay"]), 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
			if (!string.IsNullOrEmpty(q["password"]))
				persona["clave"] = (string)q["password"];
		}

		app.MapPost(registro + "agregar-persona", async (HttpRequest request) =>
		{
			var form = await request.ReadFormAsync();
			string correo = form["emailAddress"];
			lock (cerrojo)
			{
				if (personas.Any(p => mismoTexto(p["login"], correo)))
					return Results.Json(respuestaRegistro("CORREO_REGISTRADO", "El correo " + correo + " ya está registrado"));
				int perId = personas.Max(p => (int)p["PER_ID"]) + 1;
				var persona = new JsonObject { ["PER_ID"] = perId, ["userId"] = perId + 4000, ["tipoPersona"] = "Natural" };
				llenarPersona(persona, form);
				personas.Add(persona);
				Console.WriteLine("[servidor] persona " + perId + ": " + correo);
			}
			return Results.Json(respuestaRegistro("OK", "Persona registrada"));
		});

		app.MapPost(registro + "modificar-persona", async (HttpRequest request) =>
		{
			var form = await request.ReadFormAsync();
			string correo = form["emailAddress"];
			lock (cerrojo)
			{
				var persona = personas.FirstOrDefault(p => p["PER_ID"].ToString() == (string)form["xPERID"]);
				if (persona == null)
					return Results.Json(respuestaRegistro("PERSONA_NO_EXISTE", "La persona no está registrada"));
				if (personas.Any(p => p != persona && mismoTexto(p["login"], correo)))
					return Results.Json(respuestaRegistro("CORREO_REGISTRADO", "El correo " + correo + " ya está registrado"));
				llenarPersona(persona, form);
			}
			return Results.Json(respuestaRegistro("OK", "Persona modificada"));
		});

		app.MapGet(registro + "recuperar-contrasenia-por-correo", (string emailAddress) =>
		{
			var persona = buscarPersona(p => mismoTexto(p["email1"], emailAddress) || mismoTexto(p["email2"], emailAddress));
			if (persona == null)
				return Results.Json(respuestaRegistro("CORREO_NO_REGISTRADO", "El correo no está registrado"));
			Console.WriteLine("[correo] Para: " + emailAddress + " | Asunto: Recuperación de clave | Usuario: " + persona["login"] + ", clave: " + persona["clave"]);
			return Results.Json(respuestaRegistro("OK", "Correo enviado"));
		});

		app.MapGet(registro + "dar-correos-por-documento", (string numeroDocumento, string tipoDocumento) =>
		{
			var persona = buscarPersona(p => (string)p["tipoDocumento"] == tipoDocumento && (string)p["numeroDocumento"] == numeroDocumento);
			var correos = persona == null ? new string[0] : new[] { (string)persona["email1"], (string)persona["email2"] };
			return Results.Json(correos.Where(correo => !string.IsNullOrEmpty(correo)));
		});

		return app;
	}
}
