/*
 * Groups requests into three lists by kind: DocRegAudiovisual, DocRegArtistico and plain Registro
 * items; each list starts null.
 */
using System.Collections.Generic;

namespace PELTEVAN
{
	public class SolicitudRegistrada
	{
		public SolicitudRegistrada()
		{

		}

		public List<DocRegAudiovisual> audiovisuales { get; set; }


		public List<DocRegArtistico> artisticas { get; set; }


		public List<Registro> otras { get; set; }

	}
}
