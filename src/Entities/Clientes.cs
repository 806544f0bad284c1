/*
 * Wraps a single DataTable, which stays null until a caller assigns it.
 */
using System.Data;


namespace NotaDeEntrega.DA.Entities
{
   public class Clientes
    {

       public DataTable Dtclientes
       {
           get
           {
               return dtclientes;
           }
           set
           {
               dtclientes = value;
           }
       }

       DataTable dtclientes = null;
    }
}
