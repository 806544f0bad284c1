/*
 * Carries one DataTable between layers; it is null until a caller sets it.
 */
using System.Data;

namespace NotaDeEntrega.DA.Entities
{
   public class CarpetaSintia
    {
       public DataTable DtCaratulaSintia
       {
           get
           {
               return dtCaratulaSintia;
           }
           set
           {
               dtCaratulaSintia = value;
           }
       }

       DataTable dtCaratulaSintia = null;
    }
}
