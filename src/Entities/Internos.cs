/*
 * Wraps a single DataTable exposed as Internos1, which stays null until assigned.
 */
using System.Data;


namespace NotaDeEntrega.DA.Entities
{
   public class Internos
    {

       public DataTable Internos1
       {
           get
           {
               return internos;
           }
           set
           {
               internos = value;
           }
       }

       DataTable internos = null;

    }
}
