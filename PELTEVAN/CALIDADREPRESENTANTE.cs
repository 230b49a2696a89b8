/*
 * SQLite row type keyed by a short CAL_ID, plus the string column CAL_NOM.
 */
using SQLite;

namespace PELTEVAN
{
  public  class CALIDADREPRESENTANTE
    {
      public CALIDADREPRESENTANTE()
      {
      }
      [PrimaryKey]
      public short CAL_ID { get; set; }
      public string CAL_NOM { get; set; }

        
    }
}
