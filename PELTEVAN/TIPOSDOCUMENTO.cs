/*
 * SQLite row type keyed by a short TDO_ID, with two string columns.
 */
using SQLite;
namespace PELTEVAN
{
	public class TIPOSDOCUMENTO
	{
		public TIPOSDOCUMENTO()
		{
			
		}

		[PrimaryKey]
		public short TDO_ID { get; set; }
		public string  TDO_NOM { get; set; }
		public string  TDO_ABR { get; set; }
	}
}
