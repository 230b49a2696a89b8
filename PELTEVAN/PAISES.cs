/*
 * SQLite row type keyed by a short PAI_ID, with three string columns.
 */
using SQLite;

namespace PELTEVAN
{
	public class PAISES
	{
		public PAISES()
		{
		
		}

		[PrimaryKey]
		public short PAI_ID { get; set; }
		public string PAI_NOM { get; set; }
		public string PAI_NAC { get; set; }
		public string PAI_SGL { get; set; }

	}
}
