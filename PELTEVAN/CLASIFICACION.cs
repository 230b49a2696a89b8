/*
 * SQLite row type keyed by a short CLA_ID, with string, short and Boolean columns. CLA_TRT is
 * declared Int16, which is the same type as short.
 */
using System;
using SQLite;
namespace PELTEVAN
{
	public class CLASIFICACION
	{
		public CLASIFICACION()
		{
			
		}

		[PrimaryKey]
		public short CLA_ID { get; set; }
		public string CLA_COD { get; set; }
		public string CLA_NOM { get; set; }
		public short CLA_TIP { get; set; }
		public Boolean CLA_LRTA { get; set; }
		public short CLA_TIE { get; set; }
		public string CLA_TIT { get; set; }
		public Int16 CLA_TRT { get; set; }
		public Boolean CLA_LREG { get; set; }



	}
}
