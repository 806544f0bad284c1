/*
 * Loads every row of REMITO_PROCESOXML into a DataTable wrapped in a Carpetas object; each
 * LoadCarpeta call opens and disposes its own connection with the string passed to the
 * constructor.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using NotaDeEntrega.DA.Entities;


namespace NotaDeEntrega.DA.DA
{
    public class CarpetasDA
    {
        String connectionString = null;

        public CarpetasDA(String _conection)
        {

            connectionString = _conection;
        }

        public Carpetas LoadCarpeta()
        {
            try
            {

                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    command.CommandText = "Select * from REMITO_PROCESOXML";
                    command.ExecuteNonQuery();
                    SqlDataAdapter sda = new SqlDataAdapter(command);
                    System.Data.DataTable dt = new System.Data.DataTable();
                    // The table's columns come from the query result, so they change with the
                    // table's definition.
                    sda.Fill(dt);
                    Carpetas Dt_carpetas = new Carpetas();
                    Dt_carpetas.DtCarpetas = dt;


                    return Dt_carpetas;
                }
            }
            catch (Exception e)
            {
                // Errors are not rethrown: the text is shown and null is returned.
                MessageBox.Show(e.ToString());
                return null;
            }

        }
    }
}
