/*
 * Holds the fields of one address (name, CUIT, VAT condition, street, postal code, town) and, in
 * Dtdomicilios, a table of address rows that starts null until something sets it.
 */
using System.Data;

namespace NotaDeEntrega.DA.Entities
{
   public class Domicilios
    {
       public DataTable Dtdomicilios
       {
           get
           {
               return dtdomicilios;
           }
           set
           {
               dtdomicilios = value;
           }
       }

       public string Nombre { get; set; }
       public string Cuit { get; set; }
       public string Condicion_IVA { get; set; }
       public string Domicilio1 { get; set; }
       public string CodigoPostal { get; set; }
       public string Localidad { get; set; }

       DataTable dtdomicilios = null;
    }
}
