/*
 * SQLite row type keyed by a short PRF_COD, with the string PRF_NOM.
 */
using SQLite;
namespace PELTEVAN
{
	public class PERFIL
	{
		public PERFIL()
		{
			
		}

		[PrimaryKey]
		public short PRF_COD { get; set; }
		public string PRF_NOM { get; set; }
		
	}
}
