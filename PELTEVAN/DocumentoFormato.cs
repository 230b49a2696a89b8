/*
 * Provides the shared base for registration documents: filing number, state, filing timestamp,
 * description, attached file and form data. It also supplies the HTML helpers and styling that
 * subclasses use inside their own darResumen. It renders blocks for the registration PDF link and
 * the returned-document links, and maps the integer estado to an icon file, text colour and label
 * for display.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace PELTEVAN
{
    public abstract class DocumentoFormato
    {
        /// <summary>
        /// Link to the registration PDF; a null value leaves its block out of
        /// renderDocumentoRegistro.
        /// </summary>
        public String docregistro;
        public List<String> devoluciones;
        /// <summary>
        /// Unix epoch in UTC, the base for turning fechaRadicado milliseconds into a date.
        /// </summary>
        public static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public String numeroRadicado { get; set; }
        public int estado { get; set; }
        public long fechaRadicado { get; set; }
        public String descripcion { get; set; }
        public Archivo archivo { get; set; }
        public String formulario { get; set; }

        public DocumentoFormato()
        {
            // -1 lies outside the 0 to 3 range mapped by the display properties, so a new document
            // shows as not sent.
            estado = -1;
            fechaRadicado = 0;
            numeroRadicado = String.Empty;
            archivo = null;
        }

        public string renderDocumentoRegistro()
        {
            string html = String.Empty;
            if (docregistro == null) return html;

            html += "<div style='" + DocumentoFormato.CSS_BORDE + "'>";
            html += "<div style='" + DocumentoFormato.CSS_DIV + "'>";
            html += "<p style='" + DocumentoFormato.CSS_TITULO + "'><b>Documento de registro</b></p>";

            // HtmlEncode escapes quotes, so the URL cannot close the href attribute early.
            html += "<a href=\"" + WebUtility.HtmlEncode(docregistro) + "\">Archivo PDF</a><br/>";

            html += "</div>";
            html += "</div>";
            return html;
        }

        public string renderDevoluciones()
        {
            string html = String.Empty;
            if (devoluciones == null) return html;

            html += "<div style='" + DocumentoFormato.CSS_BORDE + "'>";
            html += "<div style='" + DocumentoFormato.CSS_DIV + "'>";
            html += "<p style='" + DocumentoFormato.CSS_TITULO + "'><b>Archivos de devolucion</b></p>";

            int count = 1;
            foreach (string url in devoluciones)
            {
                // Links are labelled Documento 1, 2 and so on in list order; an empty list still
                // produces the titled box with no links.
                html += "<a href=\"" + WebUtility.HtmlEncode(url) + "\">Documento " + count + "</a><br/>";
                count++;
            }
            html += "</div>";
            html += "</div>";
            return html;
        }

        /// <summary>
        /// Fecha del radicado en formato aaaa/mm/dd
        /// </summary>
        public String darFechaRadicado()
        {
            // Integer division drops the milliseconds, so 86400000 becomes 86400 seconds, one day
            // after the epoch; the result stays in UTC.
            DateTime dt = epoch.AddSeconds(this.fechaRadicado / 1000);
            // In .NET custom formats the slash stands for the current culture's date separator, so
            // the output may not use literal slashes.
            return dt.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// Crea el código de un simbolo en minuscula de acento para usar en html
        /// </summary>
        /// <param name="letra">La letra para poner con acento agudo</param>
        public static string acento(String letra)
        {
            // The letter is not checked; it must make a valid HTML entity, e.g. "o" gives
            // "&oacute;".
            return "&" + letra + "acute;";
        }

        /// <summary>
        /// Crea el código de un simbolo en minuscula de tilde para usar en html
        /// </summary>
        /// <param name="letra">La letra para poner en tilde</param>
        public static string tilde(String letra)
        {
            // Follows the same pattern as acento: "n" yields "&ntilde;", the entity for ñ.
            return "&" + letra + "tilde;";
        }

        /// <summary>
        /// These styles are static and writable, so changing one alters every block rendered
        /// afterward by all document types.
        /// </summary>
        public static string CSS_BORDE = "width:98%; background:#EEEEEE; margin:1%;";
        public static string CSS_DIV = "width:98%; margin:1%;";
        public static String CSS_TITULO = "background:black; color: white; margin:4px; font-weight: bold;";

        public abstract String darResumen(int tipo);

        public string RadicadoLabel
        {
            get
            {
                // The newline puts the number on its own line beneath the label.
                return "# Radicado:\n" + numeroRadicado;
            }
        }

        public string ImageIcon
        {
            get
            {
                // Any value other than 0 to 3, including the constructor's -1, falls through to
                // the not-sent icon; ColorTexto and TextoEstado use the same mapping.
                if (estado == 0) return "entramite.png";
                if (estado == 1) return "aprobado.png";
                if (estado == 2) return "devuelto.png";
                if (estado == 3) return "rechazada.png";
                return "sinenviar.png";
            }
        }

        public Xamarin.Forms.Color ColorTexto
        {
            get
            {
                if (estado == 0) return App.COLOR_AMARILLO_PELTEVAN;
                if (estado == 1) return App.COLOR_VERDE_PELTEVAN;
                if (estado == 2) return App.COLOR_ROJO;
                if (estado == 3) return App.COLOR_NEGRO;
                // Unknown states reuse the yellow of state 0, so colour alone does not tell an
                // in-progress document from an unsent one.
                return App.COLOR_AMARILLO_PELTEVAN;
            }
        }

        public string TextoEstado
        {
            get
            {
                if (estado == 0) return "En trámite";
                if (estado == 1) return "Registrada";
                if (estado == 2) return "Devuelta";
                if (estado == 3) return "Rechazada";
                return "Sin enviar";
            }
        }

    }
}
