/*
 * SQLite row type keyed by a short LUG_ID, with two strings and a short LUG_PAI.
 */
using SQLite;

namespace PELTEVAN
{
	public  class LUGAR
	{
		public LUGAR()
		{
			
		}

		[PrimaryKey]
		public short LUG_ID { get; set; }
		public string LUG_CIU { get; set; }
		public string LUG_DEP { get; set; }
		public short LUG_PAI { get; set; }

	}
}
