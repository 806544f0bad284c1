/*
 * Wraps a single DataTable, which stays null until a caller assigns it.
 */
using System.Data;

namespace NotaDeEntrega.DA.Entities
{
   public class Carpetas
    {
       public DataTable DtCarpetas
       {
           get
           {
               return dtCarpetas;
           }
           set
           {
               dtCarpetas = value;
           }
       }

       DataTable dtCarpetas = null;
    }
}
