/*
 * Reads all rows of the V_ClientesSintia view into a DataTable and returns it inside a
 * CarpetaSintia, using the connection string fixed by the constructor and a fresh connection per
 * call.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using NotaDeEntrega.DA.Entities;

namespace NotaDeEntrega.DA.DA
{
    public class CarpetaSintiaDA
    {
        String connectionString = "";

        public CarpetaSintiaDA(String connectionString)
        {
            this.connectionString = connectionString;
        }

        public CarpetaSintia LoadCarpeta()
        {
            try
            {

                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    command.CommandText = "Select * from V_ClientesSintia";
                    command.ExecuteNonQuery();
                    SqlDataAdapter sda = new SqlDataAdapter(command);
                    System.Data.DataTable dt = new System.Data.DataTable();
                    // Fill takes column names and types from the result set, so the table's shape
                    // follows the view.
                    sda.Fill(dt);
                    CarpetaSintia Dt_carpetasintia = new CarpetaSintia();
                    Dt_carpetasintia.DtCaratulaSintia = dt;


                    return Dt_carpetasintia;
                }
            }
            catch (Exception e)
            {
                // Any failure shows the full exception and yields null, so callers must check for
                // null.
                MessageBox.Show(e.ToString());
                return null;
            }

        }
    }
}
