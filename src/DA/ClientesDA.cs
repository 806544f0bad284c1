/*
 * Returns the whole IMPORTADORES table as a DataTable inside a Clientes object, opening a new
 * connection per call with the string stored by the constructor.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using NotaDeEntrega.DA.Entities;

namespace NotaDeEntrega.DA.DA

{
    public class ClientesDA
    {
        String connectionString = null;

        public ClientesDA(String _conection)
        {

            connectionString = _conection;
        }

        public Clientes LoadClientes()
        {
            try
            {

                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    // No filter or ordering is applied, so every row comes back in whatever order
                    // the server returns.
                    command.CommandText = "Select * from IMPORTADORES";
                    command.ExecuteNonQuery();
                    SqlDataAdapter sda = new SqlDataAdapter(command);
                    System.Data.DataTable dt = new System.Data.DataTable();
                    sda.Fill(dt);
                    Clientes Dt_clientes = new Clientes();
                    Dt_clientes.Dtclientes = dt;
                    return Dt_clientes;
                }
            }
            catch(Exception e)
            {
                // On any error the caller gets null after the message box, never a partially
                // filled table.
                MessageBox.Show(e.ToString());
                return null;
            }

        }
    }
}
