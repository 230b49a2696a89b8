/*
 * Static helpers that send the app's HTTP requests: each method builds a form body, query string
 * or JSON text, sends it with a newly created HttpClient, and deserializes a successful response
 * with Newtonsoft.Json. The registration-hook calls use absolute URLs under IP_SERVER_LOGIN, while
 * the request listings and sendPostData go through URL_SERVER, which is built once from
 * IP_SERVER_SOLIC. Each request method accepts exactly one status code (201 for sendPostData, 200
 * for the rest) and otherwise returns null. Every request method except sendPostData also catches
 * all exceptions and returns null, so to a caller null covers every kind of failure.
 * validarUsuario fills fechNacimiento, the field registrarUsuario and modificarUsuario read for
 * the birthday parameters.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PELTEVAN
{
    public class HttpClientHelper
    {
        /// <summary>
        /// Both server fields read the same PELTEVAN_SERVER variable, so when it is set they hold
        /// the same value; only the fallbacks differ, with this one using plain http. Static
        /// initializers run in textual order, which is why this field is set before URL_SERVER
        /// reads it.
        /// </summary>
        public static string IP_SERVER_SOLIC = Environment.GetEnvironmentVariable("PELTEVAN_SERVER") ?? "http://www.copyright-office.example";

        /// <summary>
        /// When PELTEVAN_SERVER is unset this falls back to an https address. Every
        /// registration-hook method builds its absolute URL from this field at call time, so
        /// changing it at runtime affects the next call.
        /// </summary>
        public static string IP_SERVER_LOGIN = Environment.GetEnvironmentVariable("PELTEVAN_SERVER") ?? "https://www.copyright-office.example";

        public static string URL_SERVER = IP_SERVER_SOLIC+"/PeltevanServices/";

        public HttpClientHelper()
        {
        }

        /// <summary>
        /// Returns a new client per call, with a 180-second timeout and URL_SERVER as the base
        /// address. If URL_SERVER is not a valid absolute URI, the Uri constructor throws, the
        /// exception is swallowed, and the client has no base address. A relative path such as the
        /// one sendPostData passes would then fail when the request is sent.
        /// </summary>
        public static HttpClient getHttpClient()
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(180);
            try
            {
                httpClient.BaseAddress = new Uri(URL_SERVER);
            }
            catch (Exception ex)
            {
            }
            return httpClient;
        }

        /// <summary>
        /// Unlike getHttpClient, this sets no timeout, so the HttpClient default of 100 seconds
        /// applies. The callers pass the full endpoint URL, query string included, as the base and
        /// then send to string.Empty, so the request goes to exactly that URL. An invalid URL
        /// leaves BaseAddress unset without any error at this point.
        /// </summary>
        public static HttpClient getHttpClientWithBaseUrl(string url)
        {
            HttpClient httpClient = new HttpClient();
            try
            {
                httpClient.BaseAddress = new Uri(url);
            }
            catch (Exception ex)
            {
            }
            return httpClient;
        }

        /// <summary>
        /// Serializes objectSend to JSON and posts it to service, resolved against URL_SERVER. The
        /// body is returned only when the status is 201 Created, so a 200 OK still yields null.
        /// This is the one request method with no try/catch, so network, timeout and serialization
        /// errors reach the caller as exceptions.
        /// </summary>
        public async static Task<string> sendPostData<T>(string service, T objectSend)
            where T : new()
        {
            string result = null;
            string json = JsonConvert.SerializeObject(objectSend);
            HttpClient httpClient = getHttpClient();
            HttpResponseMessage response = await httpClient.PostAsync(service, new StringContent(json, Encoding.UTF8, "application/json"));
            if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.Created)
            {
                result = await response.Content.ReadAsStringAsync();
            }
            return result;
        }

        public async static Task<Persona> validarUsuario(string usuario, string clave)
        {
            Persona persona = null;
            try
            {
                HttpClient httpClient = getHttpClient();
                string query = HttpClientHelper.IP_SERVER_LOGIN + "/registration-hook/api/secure/jsonws/registro/validar-usuario-contrasenia";
                // Both values are form-encoded, so reserved characters cannot break the body; for
                // example "a+b@c" is sent as "a%2Bb%40c".
                string datos = "emailAddress=" + System.Net.WebUtility.UrlEncode(usuario) + "&password=" + System.Net.WebUtility.UrlEncode(clave);
                // query is absolute, so the base address is ignored, but the 180-second timeout
                // from getHttpClient still applies.
                HttpResponseMessage response = await httpClient.PostAsync(query, new StringContent(datos, Encoding.UTF8, "application/x-www-form-urlencoded"));
                if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    persona = JsonConvert.DeserializeObject<Persona>(content);
                    // If the body deserializes to null, this dereference throws, the catch below
                    // absorbs it, and the method returns null just as it does for a rejected
                    // login.
                    if (persona.fechaNacimiento.HasValue)
                    {
                        // The server's value is treated as a count of milliseconds added to
                        // DocumentoFormato.epoch; for example 86,400,000 gives a date one day
                        // after that epoch. Only fechNacimiento receives the converted value,
                        // while fechaNacimiento keeps the raw number.
                        long milliseconds = Convert.ToInt64(persona.fechaNacimiento.Value);
                        var date = DocumentoFormato.epoch.AddMilliseconds(milliseconds);
                        persona.fechNacimiento = date;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return persona;
        }

        /// <summary>
        /// Builds an application/x-www-form-urlencoded body from persona and posts it to
        /// agregar-persona. The parsed RespuestaRegUsuario is returned only on 200 OK; any other
        /// status or any exception yields null. The parameter list must stay in step with
        /// modificarUsuario, which sends the same fields plus xPERID.
        /// </summary>
        public async static Task<RespuestaRegUsuario> registrarUsuario(Persona persona)
        {
            RespuestaRegUsuario respuesta = null;
            try
            {
                var service = new StringBuilder();
                // The first parameter has no leading ampersand, and every later one starts with
                // "&". Free-text fields are URL-encoded, and a null string is sent as an empty
                // value.
                if (persona.numeroDocumento != null)
                    service.Append("numeroDocumento=" + System.Net.WebUtility.UrlEncode(persona.numeroDocumento));
                else
                    service.Append("numeroDocumento=");

                // tipoDocumento, nacionalidad and lugar are appended through string concatenation
                // without encoding. When null they are sent as 0 rather than left empty, which
                // sets them apart from the free-text fields.
                if (persona.tipoDocumento != null)
                    service.Append("&tipoDocumento=" + persona.tipoDocumento);
                else
                    service.Append("&tipoDocumento=0");

                if (persona.nombres != null)
                    service.Append("&nombres=" + System.Net.WebUtility.UrlEncode(persona.nombres));
                else
                    service.Append("&nombres=");

                if (persona.apellido1 != null)
                    service.Append("&primerApellido=" + System.Net.WebUtility.UrlEncode(persona.apellido1));
                else
                    service.Append("&primerApellido=");

                if (persona.apellido2 != null)
                    service.Append("&segundoApellido=" + System.Net.WebUtility.UrlEncode(persona.apellido2));
                else
                    service.Append("&segundoApellido=");

                if (persona.nacionalidad != null)
                    service.Append("&nacionalidad=" + persona.nacionalidad);
                else
                    service.Append("&nacionalidad=0");

                if (persona.lugar != null)
                    service.Append("&ciudadResidencia=" + persona.lugar);
                else
                    service.Append("&ciudadResidencia=0");

                if (persona.direccion != null)
                    service.Append("&direccion=" + System.Net.WebUtility.UrlEncode(persona.direccion));
                else
                    service.Append("&direccion=");

                if (persona.fax != null)
                    service.Append("&fax=" + System.Net.WebUtility.UrlEncode(persona.fax));
                else
                    service.Append("&fax=");

                if (persona.telefono1 != null)
                    service.Append("&telefono=" + System.Net.WebUtility.UrlEncode(persona.telefono1));
                else
                    service.Append("&telefono=");

                if (persona.telefono2 != null)
                    service.Append("&telefono2=" + System.Net.WebUtility.UrlEncode(persona.telefono2));
                else
                    service.Append("&telefono2=");

                // The same address is sent twice, as emailAddress and as login.
                if (persona.email1 != null)
                {
                    service.Append("&emailAddress=" + System.Net.WebUtility.UrlEncode(persona.email1));
                    service.Append("&login=" + System.Net.WebUtility.UrlEncode(persona.email1));
                }
                else
                {
                    service.Append("&emailAddress=");
                    service.Append("&login=");
                }

                if (persona.email2 != null)
                    service.Append("&emailAddress2=" + System.Net.WebUtility.UrlEncode(persona.email2));
                else
                    service.Append("&emailAddress2=");

                if (persona.clave != null)
                    service.Append("&password=" + System.Net.WebUtility.UrlEncode(persona.clave));
                else
                    service.Append("&password=");

                // For a nullable value type, concatenation uses the inner value's text, so genero
                // = 2 produces "&genero=2". A missing value is sent as 0.
                if (persona.genero.HasValue)
                    service.Append("&genero=" + persona.genero);
                else
                    service.Append("&genero=0");

                if (persona.nivelEducativo.HasValue)
                    service.Append("&tipoNivelEducativo=" + persona.nivelEducativo);
                else
                    service.Append("&tipoNivelEducativo=0");

                // This is the only optional field: when recibirBoletin is null, the key is left
                // out of the body instead of being sent with a default.
                if (persona.recibirBoletin.HasValue)
                {
                    if (persona.recibirBoletin.Value)
                        service.Append("&recibirBoletin=1");
                    else
                        service.Append("&recibirBoletin=0");
                }
                // These keys are always sent with the same fixed values and do not depend on
                // persona.
                service.Append("&tipoSector=4");
                service.Append("&xPERLVIV=0");
                service.Append("&xPERSEUNOM=");
                service.Append("&xPERSEUNOT=");
                service.Append("&xPERSEUESC=");
                service.Append("&xPERSEUFEC_d=0");
                service.Append("&xPERSEUFEC_m=0");
                service.Append("&xPERSEUFEC_a=0");
                service.Append("&xPERSEULUG=0");
                service.Append("&xPERDEFACT=");
                service.Append("&xPERDEFFEC_d=0");
                service.Append("&xPERDEFFEC_m=0");
                service.Append("&xPERDEFFEC_a=0");
                service.Append("&xPERCPO=");
                service.Append("&xPERNMO=");
                service.Append("&xPERTL3=");
                service.Append("&xPERPWE=");
                service.Append("&xPERLSES=0");
                service.Append("&xPEROCU=");

                // The birth date is split into three numeric fields; 5 March 1990 becomes
                // birthdayDay=5&birthdayMonth=3&birthdayYear=1990. If fechNacimiento was never
                // assigned, its type's default value is sent instead.
                var birthdate = persona.fechNacimiento;

                service.Append("&birthdayDay=" + birthdate.Day);
                service.Append("&birthdayMonth=" + birthdate.Month);
                service.Append("&birthdayYear=" + birthdate.Year);

                HttpClient httpClient = getHttpClientWithBaseUrl(HttpClientHelper.IP_SERVER_LOGIN + "/registration-hook/api/secure/jsonws/registro/agregar-persona");
                // An empty request URI makes HttpClient use the base address, which here is the
                // full endpoint.
                HttpResponseMessage response = await httpClient.PostAsync(string.Empty, new StringContent(service.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded"));
                if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    respuesta = JsonConvert.DeserializeObject<RespuestaRegUsuario>(content);
                }
            }
            catch (Exception ex)
            {

            }
            return respuesta;
        }

        /// <summary>
        /// Sends the same form fields as registrarUsuario, in the same order, to modificar-persona,
        /// with xPERID from persona.PER_ID added at the front. It returns the parsed response on
        /// 200 OK and null otherwise, including after any exception.
        /// </summary>
        public async static Task<RespuestaRegUsuario> modificarUsuario(Persona persona)
        {
            RespuestaRegUsuario respuesta = null;
            try
            {
                var service = new StringBuilder();

                // Because xPERID comes first, it carries no ampersand and every following field
                // starts with one; if fields are reordered, keep exactly one parameter without the
                // prefix.
                service.Append("xPERID=" +persona.PER_ID);

                if (persona.numeroDocumento != null)
                    service.Append("&numeroDocumento=" + System.Net.WebUtility.UrlEncode(persona.numeroDocumento));
                else
                    service.Append("&numeroDocumento=");

                if (persona.tipoDocumento != null)
                    service.Append("&tipoDocumento=" + persona.tipoDocumento);
                else
                    service.Append("&tipoDocumento=0");

                if (persona.nombres != null)
                    service.Append("&nombres=" + System.Net.WebUtility.UrlEncode(persona.nombres));
                else
                    service.Append("&nombres=");

                if (persona.apellido1 != null)
                    service.Append("&primerApellido=" + System.Net.WebUtility.UrlEncode(persona.apellido1));
                else
                    service.Append("&primerApellido=");

                if (persona.apellido2 != null)
                    service.Append("&segundoApellido=" + System.Net.WebUtility.UrlEncode(persona.apellido2));
                else
                    service.Append("&segundoApellido=");

                if (persona.nacionalidad != null)
                    service.Append("&nacionalidad=" + persona.nacionalidad);
                else
                    service.Append("&nacionalidad=0");

                if (persona.lugar != null)
                    service.Append("&ciudadResidencia=" + persona.lugar);
                else
                    service.Append("&ciudadResidencia=0");

                if (persona.direccion != null)
                    service.Append("&direccion=" + System.Net.WebUtility.UrlEncode(persona.direccion));
                else
                    service.Append("&direccion=");

                if (persona.fax != null)
                    service.Append("&fax=" + System.Net.WebUtility.UrlEncode(persona.fax));
                else
                    service.Append("&fax=");

                if (persona.telefono1 != null)
                    service.Append("&telefono=" + System.Net.WebUtility.UrlEncode(persona.telefono1));
                else
                    service.Append("&telefono=");

                if (persona.telefono2 != null)
                    service.Append("&telefono2=" + System.Net.WebUtility.UrlEncode(persona.telefono2));
                else
                    service.Append("&telefono2=");

                if (persona.email1 != null)
                {
                    service.Append("&emailAddress=" + System.Net.WebUtility.UrlEncode(persona.email1));
                    service.Append("&login=" + System.Net.WebUtility.UrlEncode(persona.email1));
                }
                else
                {
                    service.Append("&emailAddress=");
                    service.Append("&login=");
                }

                if (persona.email2 != null)
                    service.Append("&emailAddress2=" + System.Net.WebUtility.UrlEncode(persona.email2));
                else
                    service.Append("&emailAddress2=");

                if (persona.clave != null)
                    service.Append("&password=" + System.Net.WebUtility.UrlEncode(persona.clave));
                else
                    service.Append("&password=");

                if (persona.genero.HasValue)
                    service.Append("&genero=" + persona.genero);
                else
                    service.Append("&genero=0");

                if (persona.nivelEducativo.HasValue)
                    service.Append("&tipoNivelEducativo=" + persona.nivelEducativo);
                else
                    service.Append("&tipoNivelEducativo=0");

                // As in registrarUsuario, a null recibirBoletin leaves the key out entirely.
                if (persona.recibirBoletin.HasValue)
                {
                    if (persona.recibirBoletin.Value)
                        service.Append("&recibirBoletin=1");
                    else
                        service.Append("&recibirBoletin=0");
                }

                service.Append("&tipoSector=4");
                service.Append("&xPERLVIV=0");
                service.Append("&xPERSEUNOM=");
                service.Append("&xPERSEUNOT=");
                service.Append("&xPERSEUESC=");
                service.Append("&xPERSEUFEC_d=0");
                service.Append("&xPERSEUFEC_m=0");
                service.Append("&xPERSEUFEC_a=0");
                service.Append("&xPERSEULUG=0");
                service.Append("&xPERDEFACT=");
                service.Append("&xPERDEFFEC_d=0");
                service.Append("&xPERDEFFEC_m=0");
                service.Append("&xPERDEFFEC_a=0");
                service.Append("&xPERCPO=");
                service.Append("&xPERNMO=");
                service.Append("&xPERTL3=");
                service.Append("&xPERPWE=");
                service.Append("&xPERLSES=0");
                service.Append("&xPEROCU=");

                // Birthday parameters come from fechNacimiento in the same way as in
                // registrarUsuario.
                var birthdate = persona.fechNacimiento;

                service.Append("&birthdayDay=" + birthdate.Day);
                service.Append("&birthdayMonth=" + birthdate.Month);
                service.Append("&birthdayYear=" + birthdate.Year);

                HttpClient httpClient = getHttpClientWithBaseUrl(HttpClientHelper.IP_SERVER_LOGIN + "/registration-hook/api/secure/jsonws/registro/modificar-persona");
                HttpResponseMessage response = await httpClient.PostAsync(string.Empty, new StringContent(service.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded"));
                if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    respuesta = JsonConvert.DeserializeObject<RespuestaRegUsuario>(content);
                }
            }
            catch (Exception ex)
            {

            }
            return respuesta;
        }

        /// <summary>
        /// Sends a GET whose parameters sit in the query string of the base URL. For type 1 and
        /// number "12 34", the request ends in "?numeroDocumento=12+34&amp;tipoDocumento=1". The
        /// method returns the parsed RespuestaRegUsuario on 200 OK and null otherwise.
        /// </summary>
        public async static Task<RespuestaRegUsuario> recuperarClaveDocumento(long tipoDocumento, string numeroDocumento)
        {
            RespuestaRegUsuario respuesta = null;
            try
            {
                StringBuilder service = new StringBuilder(HttpClientHelper.IP_SERVER_LOGIN + "/registration-hook/api/secure/jsonws/registro/recuperar-contrasenia-por-documento?");

                if (numeroDocumento != null)
                    service.Append("numeroDocumento=" + System.Net.WebUtility.UrlEncode(numeroDocumento));
                else
                    service.Append("numeroDocumento=");

                // tipoDocumento is a long, so its text is digits with an optional minus sign and
                // needs no encoding.
                service.Append("&tipoDocumento=" + tipoDocumento);

                HttpClient httpClient = getHttpClientWithBaseUrl(service.ToString());
                HttpResponseMessage response = await httpClient.GetAsync(string.Empty);
                if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string str = await response.Content.ReadAsStringAsync();
                    respuesta = JsonConvert.DeserializeObject<RespuestaRegUsuario>(str);
                }
            }
            catch (Exception ex)
            {
            }
            return respuesta;

        }

        /// <summary>
        /// Uses the same query format as recuperarClaveDocumento, but calls
        /// dar-correos-por-documento and parses the body as a JSON array of strings. An empty array
        /// gives an empty list, whereas null means a non-200 status, an exception, or a literal
        /// null body.
        /// </summary>
        public async static Task<List<string>> darCorreoPorDocumento(long tipoDocumento, string numeroDocumento)
        {
            List<string> respuesta = null;
            try
            {
                StringBuilder service = new StringBuilder(HttpClientHelper.IP_SERVER_LOGIN + "/registration-hook/api/secure/jsonws/registro/dar-correos-por-documento?");

                if (numeroDocumento != null)
                    service.Append("numeroDocumento=" + System.Net.WebUtility.UrlEncode(numeroDocumento));
                else
                    service.Append("numeroDocumento=");

                service.Append("&tipoDocumento=" + tipoDocumento);

                HttpClient httpClient = getHttpClientWithBaseUrl(service.ToString());
                HttpResponseMessage response = await httpClient.GetAsync(string.Empty);
                if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string str = await response.Content.ReadAsStringAsync();
                    respuesta = JsonConvert.DeserializeObject<List<string>>(str);
                }
            }
            catch (Exception ex)
            {
            }
            return respuesta;

        }

        /// <summary>
        /// Sends the address as the only query parameter, URL-encoded, in a GET to
        /// recuperar-contrasenia-por-correo. A null address is sent as an empty value, and the
        /// method returns the parsed response on 200 OK and null otherwise.
        /// </summary>
        public async static Task<RespuestaRegUsuario> recuperarClaveCorreo(string correo)
        {
            RespuestaRegUsuario respuesta = null;
            try
            {
                var service = new StringBuilder(HttpClientHelper.IP_SERVER_LOGIN + "/registration-hook/api/secure/jsonws/registro/recuperar-contrasenia-por-correo?");

                if (correo != null)
                    service.Append("emailAddress=" + System.Net.WebUtility.UrlEncode(correo));
                else
                    service.Append("emailAddress=");

                HttpClient httpClient = getHttpClientWithBaseUrl(service.ToString());
                HttpResponseMessage response = await httpClient.GetAsync(string.Empty);

                if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    respuesta = JsonConvert.DeserializeObject<RespuestaRegUsuario>(content);
                }
            }
            catch (Exception ex)
            {

            }
            return respuesta;
        }

        /// <summary>
        /// Posts {"PER_ID":n} to api/solicitud/solicitudes and parses the reply as a list of
        /// Registro. The method returns null on any non-200 status or exception.
        /// </summary>
        public async static Task<List<Registro>> getSolicitudes(int PER_ID) 
        {
            List<Registro> respuesta = null;
            try
            {                
                // The JSON is built by hand; since PER_ID is an int, 42 becomes {"PER_ID":42} with
                // no quoting needed.
                string json = "{\"PER_ID\":" +PER_ID+ "}";
                HttpClient httpClient = getHttpClient();
                // The URL passed here is absolute, so the client's base address is not used to
                // resolve it.
                HttpResponseMessage response = await httpClient.PostAsync(HttpClientHelper.URL_SERVER+"api/solicitud/solicitudes", new StringContent(json, Encoding.UTF8, "application/json"));
                if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string str = await response.Content.ReadAsStringAsync();
                    respuesta = JsonConvert.DeserializeObject<List<Registro>>(str);
                }
            }
            catch (Exception ex)
            {
            }
            return respuesta;
        }

        /// <summary>
        /// Sends the same body as getSolicitudes to the solicitudes2 endpoint, but expects a single
        /// SolicitudRegistrada object instead of a list. Any non-200 status or exception gives
        /// null.
        /// </summary>
        public async static Task<SolicitudRegistrada> getSolicitudesRegistradas(int PER_ID) 
        {
            SolicitudRegistrada respuesta = null;
            try
            {
                string json = "{\"PER_ID\":" + PER_ID + "}";
                HttpClient httpClient = getHttpClient();
                HttpResponseMessage response = await httpClient.PostAsync(HttpClientHelper.URL_SERVER+"api/solicitud/solicitudes2", new StringContent(json, Encoding.UTF8, "application/json"));
                if (response.IsSuccessStatusCode && response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    string str = await response.Content.ReadAsStringAsync();
                    respuesta = JsonConvert.DeserializeObject<SolicitudRegistrada>(str);
                }
            }
            catch (Exception ex)
            {
            }
            return respuesta;
        }
    }
}
