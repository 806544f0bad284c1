/*
 * Holds the fields of one carrier (name, company name, CUIT, address) and, in Dttransportistas, a
 * table of carrier rows that starts null until something sets it.
 */
using System.Data;

namespace NotaDeEntrega.DA.Entities
{
   public class Transportistas
    {
       public DataTable Dttransportistas
       {
           get
           {
               return dttransportistas;
           }
           set
           {
               dttransportistas = value;
           }
       }

       public string Nombre { get; set; }
       public string RazonSocial { get; set; }
       public string Cuit { get; set; }
       public string Domicilio { get; set; }

       DataTable dttransportistas = null;
    }
}
