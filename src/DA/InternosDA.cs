/*
 * Reads the interno column of every row in the caratula table of the ALPHA2000 database and
 * returns it as a DataTable inside an Internos object; a new connection is opened per call.
 */
using System;
using System.Data.SqlClient;

using NotaDeEntrega.DA.Entities;

using System.Windows.Forms;


namespace NotaDeEntrega.DA.DA
{
    public class InternosDA
    {
        String connectionString = null;

        public InternosDA(String _conection)
        {

            connectionString = _conection;
        }

        public Internos LoadInterno()
        {
            try
            {

                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    // The three-part name reaches ALPHA2000 whatever the default database of the
                    // connection string, so the login needs access there.
                    command.CommandText = "select interno from [ALPHA2000].[dbo].[caratula]";
                    command.ExecuteNonQuery();
                    SqlDataAdapter sda = new SqlDataAdapter(command);
                    System.Data.DataTable dt = new System.Data.DataTable();
                    sda.Fill(dt);
                    Internos Dt_internos = new Internos();
                    Dt_internos.Internos1 = dt;

                    return Dt_internos;
                }
            }
            catch (Exception e)
            {
                // Failures end with a message box and null.
                MessageBox.Show(e.ToString());
                return null;
            }
        }
    }
}
