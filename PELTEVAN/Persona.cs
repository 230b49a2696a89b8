/*
 * Stores a person's identity, contact and profile fields as an SQLite row and builds an HTML
 * summary whose detail grows with the tipo argument. Below 1 only the three upper-cased names
 * appear. From 1 it adds person type, document type, document number and nationality, turning
 * codes into names through TIPOSDOCUMENTO and PAISES lookups. From 2 it adds country, city,
 * address, first email and first phone, resolving the place through LUGAR and then that place's
 * country through PAISES.
 */
using System;
using System.Net;
using SQLite;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PELTEVAN
{
	public class Persona
	{

		/// <summary>
		/// New instances default to a natural person whose birth date is the current local time.
		/// </summary>
		public Persona()
		{
            tipoPersona = "Natural";
            fechNacimiento = DateTime.Now;
		}


		[PrimaryKey]
		public int? PER_ID { get; set; }

		public int? userId { get; set; }

		public string login { get; set; }

		public string clave { get; set; }

		public string tipoPersona { get; set; }

		public string tipoDocumento { get; set; }

		public string numeroDocumento { get; set; }

		public string nacionalidad { get; set; }

		public string nombres { get; set; }

		public string apellido1 { get; set; }

		public string apellido2 { get; set; }

        public string pais { get; set; }

		public string lugar { get; set; }

		public string direccion { get; set; }

		public string email1 { get; set; }

		public string email2 { get; set; }

		public string telefono1 { get; set; }

		public string telefono2 { get; set; }

		public string fax { get; set; }

		public long? fechaNacimiento { get; set; }

        public DateTime fechNacimiento { get; set; }

        public int? genero { get; set; }

		public int? nivelEducativo { get; set; }

		public bool? recibirBoletin { get; set; }

		public int? sector { get; set; }

        public string darResumen(int tipo)
        {                    
            string s = string.Empty;
                    
            // Prefixing string.Empty turns a null name into an empty string, so ToUpper cannot
            // throw on it.
            s += "<p><b>Nombres: </b>" + WebUtility.HtmlEncode((string.Empty + this.nombres).ToUpper()) + "</p>";           
                    
            s += "<p><b>1er apellido: </b>" + WebUtility.HtmlEncode((string.Empty + this.apellido1).ToUpper()) + "</p>";
                    
            s += "<p><b>2do apellido: </b>" + WebUtility.HtmlEncode((string.Empty + this.apellido2).ToUpper()) + "</p>";
                    

            if (tipo >= 1)
            {
                
                // One database handle is taken here and reused for every lookup that follows.
                PeltevanDatabase database = PeltevanDatabase.getInstance();

                // Starts as the raw code, so the card still shows that code when it is null or no
                // TIPOSDOCUMENTO row matches; only the first match is used.
                string documento = this.tipoDocumento;

                if (this.tipoDocumento != null)
                {
                    List<TIPOSDOCUMENTO> temp = database.GetTablaWhere<TIPOSDOCUMENTO>("TIPOSDOCUMENTO", "TDO_ID", this.tipoDocumento);
                    
                    if (temp != null && temp.Count > 0)
                    {
                        var doc = temp[0];

                        documento = doc.TDO_NOM;
                    }
                    
                }


                // The query runs before the emptiness check, but its result is applied only when
                // nacionalidad has text; the card then shows PAI_NAC rather than PAI_NOM, or else
                // the raw code.
                List<PAISES> temppaises = database.GetTablaWhere<PAISES>("PAISES", "PAI_ID", this.nacionalidad);

                string nacionalidad = this.nacionalidad;


                if (this.nacionalidad != null && this.nacionalidad.Length > 0)
                {
                    if (temppaises != null && temppaises.Count > 0)
                    {
                        var pai = temppaises[0];

                        nacionalidad = pai.PAI_NAC;
                    }
                   
                }

            
                s += "<p><b>Tipo persona: </b>" + WebUtility.HtmlEncode((string.Empty + this.tipoPersona).ToUpper()) + "</p>";

                
                s += "<p><b>Tipo documento: </b>" + WebUtility.HtmlEncode(documento) + "</p>";

                s += "<p><b>N" + DocumentoFormato.acento("u") + "mero documento: </b>" + WebUtility.HtmlEncode(this.numeroDocumento) +"</p>";

                s += "<p><b>Nacionalidad: </b>" + WebUtility.HtmlEncode(nacionalidad) + "</p>";

                if (tipo >= 2)
                {
                  
                    List<LUGAR> templugar;

                    LUGAR lug = null;

                    // Unlike document and nationality, city and country default to empty, so an
                    // unknown place prints blank values rather than a code.
                    string ciudad = string.Empty;

                    if(this.lugar != null && this.lugar.Length > 0)
                    { 
                    templugar = database.GetTablaWhere<LUGAR>("LUGAR", "LUG_ID", this.lugar);
                    

                    if (templugar != null && templugar.Count > 0)
                    {
                        lug = templugar[0];
                       
                        ciudad = lug.LUG_CIU;
                    }
                    }
                  
                    string pais = string.Empty;

                    if(lug != null)
                    { 
                    // The country comes from the matched place's LUG_PAI, not from the pais
                    // property, and temppaises is reused to hold this second lookup.
                    temppaises = database.GetTablaWhere<PAISES>("PAISES", "PAI_ID", lug.LUG_PAI);

                    if (temppaises != null && temppaises.Count > 0)
                    {
                        PAISES p = temppaises[0];

                        pais = p.PAI_NOM;
                    }

                    }

                    s += "<p><b>Pa" + DocumentoFormato.acento("i") + "s: </b>" + WebUtility.HtmlEncode(pais) + "</p>";


                    s += "<p><b>Ciudad: </b>" + WebUtility.HtmlEncode(ciudad) + "</p>";


                    s += "<p><b>Direcci" + DocumentoFormato.acento("o") + "n: </b>" + WebUtility.HtmlEncode(this.direccion) + "</p>";


                    // Only the first email and phone are shown; email2, telefono2 and fax do not
                    // appear at any level.
                    s += "<p><b>Correo: </b>" + WebUtility.HtmlEncode(this.email1) + "</p>";

         
                    s += "<p><b>Tel" + DocumentoFormato.acento("e") + "fono: </b>" + WebUtility.HtmlEncode(this.telefono1) + "</p>";


                }
            }

            return s;
        }

    }
}
