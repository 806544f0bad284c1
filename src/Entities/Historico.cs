/*
 * Carries one DataTable through a property; it is null until assigned.
 */
using System.Data;


namespace NotaDeEntrega.DA.Entities
{
  public class Historico
  {
      private DataTable dtHistorico;
    public System.Data.DataTable DtHistorico
    {
        get { return dtHistorico; }
        set { dtHistorico = value; }
    }
  }
}
