/*
 * Returns the whole historicoNotasDeEntrega table as a DataTable inside a Historico, opening a new
 * connection per call with the string set by the constructor.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using NotaDeEntrega.DA.Entities;



namespace NotaDeEntrega.DA.DA
{
    public class HistoricoDA
    {
        String connectionString = null;
        
        public HistoricoDA(String connection)
        {
            connectionString = connection;
        }

        public Historico getAll()
        {
            try
            {
                // Created before the connection opens; on an error it is discarded and null is
                // returned instead.
                Historico Dt_historico = new Historico();
                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    command.CommandText = "SELECT * FROM historicoNotasDeEntrega";
                    command.ExecuteNonQuery();
                    SqlDataAdapter sda = new SqlDataAdapter(command);
                    System.Data.DataTable dt = new System.Data.DataTable();
                    sda.Fill(dt);
                    Dt_historico.DtHistorico = dt;
                    return Dt_historico;
                }

            }
            catch (Exception e)
            {
                // Errors, including a failure to open the connection, are shown with full details
                // and turned into null.
                MessageBox.Show(e.ToString());
                return null;
            }
        }
    }

}
