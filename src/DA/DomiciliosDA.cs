/*
 * Offers a full-table read, a single-row lookup by ID, and insert, update and delete on
 * Domicilios_PROCESOXML. All statements take their values as SQL parameters, not by joining text
 * into the query. The read methods return null on error, while the write methods return nothing,
 * so a caller cannot tell whether a write succeeded.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using NotaDeEntrega.DA.Entities;

namespace NotaDeEntrega.DA.DA 
{
    /// <summary>
    /// Reads and maintains the client addresses in Domicilios_PROCESOXML. Every method opens its
    /// own connection and shows database errors in a message box.
    /// </summary>
    public class DomiciliosDA
    {
        /// <summary>
        /// Set only by the constructor and reused by each method; nothing here checks it.
        /// </summary>
        String connectionString = null;
        
        public DomiciliosDA(String connection)
        {
            this.connectionString = connection;
        }
        /// <summary>
        /// Returns every address row as a DataTable in a Domicilios object, or null after showing
        /// the error.
        /// </summary>
        public Domicilios LoadDomicilio()
        {
            try
            {

                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    command.CommandText = "Select * from Domicilios_PROCESOXML";
                    command.ExecuteNonQuery();
                    SqlDataAdapter sda = new SqlDataAdapter(command);
                    System.Data.DataTable dt = new System.Data.DataTable();
                    sda.Fill(dt);
                    Domicilios Dt_Dom = new Domicilios();
                    // The object is returned as soon as the table is filled; the using blocks then
                    // close the connection.
                    Dt_Dom.Dtdomicilios = dt;
                    return Dt_Dom;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                return null;
            }

        }

        /// <summary>
        /// Looks up one address by ID and copies its columns into a new Domicilios. With no
        /// matching row the empty object is still returned, not null; null means an error.
        /// </summary>
        public Domicilios LoadDomicilioByID(String ID)
        {
            Domicilios domicilios = new Domicilios();
            // Declared outside the try so the finally block can close it.
            SqlDataReader dr = null;

            try
            {
                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    // The ID is sent as a string parameter and the server converts it for the
                    // comparison; if the ID column is numeric, a non-numeric ID makes the query
                    // fail and null is returned.
                    command.Parameters.AddWithValue("@ID", ID);
                    command.CommandText = "SELECT * FROM Domicilios_PROCESOXML WHERE ID=@ID";
                    dr = command.ExecuteReader();

                    // Only the first row read is used, so if several rows share the ID the rest
                    // are ignored.
                    if (dr.Read())
                    {
                        // Each column is copied only when it is not NULL, so a NULL column leaves
                        // that property as the new object had it.
                        if (Convert.IsDBNull(dr["nombre"]) == false)
                        {
                            domicilios.Nombre = dr["nombre"].ToString();
                        }

                        if (Convert.IsDBNull(dr["CUIT"]) == false)
                        {
                            domicilios.Cuit = dr["CUIT"].ToString();
                        }

                        if (Convert.IsDBNull(dr["Condicion_IVA"]) == false)
                        {
                            domicilios.Condicion_IVA = dr["Condicion_IVA"].ToString();
                        }

                        if (Convert.IsDBNull(dr["domicilio"]) == false)
                        {
                            domicilios.Domicilio1 = dr["domicilio"].ToString();
                        }

                        if (Convert.IsDBNull(dr["CP"]) == false)
                        {
                            domicilios.CodigoPostal = dr["CP"].ToString();
                        }

                        if (Convert.IsDBNull(dr["Localidad"]) == false)
                        {
                            domicilios.Localidad = dr["Localidad"].ToString();
                        }
                    }

                    // Reached with or without a row, so an unknown ID and a row whose columns are
                    // all NULL look the same to the caller.
                    return domicilios;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return null;
            }
            finally
            {
                // The reader is still null if the failure came before ExecuteReader, hence the
                // check.
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// Adds a new address row. The ID is not passed, so the table must generate it. Nothing is
        /// returned, so the caller cannot learn the new ID; a failed insert is shown in a message box.
        /// </summary>
        public void Save(String nombre, String cuit, String condicion_IVA, String domicilio, String cp, String localidad)
        {
            try
            {
                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    // AddWithValue with a null string throws when the command runs, not here, and
                    // that error is shown below, so a null field means no row is written.
                    command.Parameters.AddWithValue("@nombre", nombre);
                    command.Parameters.AddWithValue("@cuit", cuit);
                    command.Parameters.AddWithValue("@condicion_iva", condicion_IVA);
                    command.Parameters.AddWithValue("@domicilio", domicilio);
                    command.Parameters.AddWithValue("@cp", cp);
                    command.Parameters.AddWithValue("@localidad", localidad);
                    command.CommandText = "INSERT INTO Domicilios_PROCESOXML(nombre,cuit,condicion_iva,domicilio,cp,localidad) VALUES(@nombre,@cuit,@condicion_iva,@domicilio,@cp,@localidad)";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Overwrites all six fields of the row with this ID; every field must be supplied, since a
        /// null one makes the command fail and nothing changes. An ID that matches no row updates
        /// nothing and shows no message.
        /// </summary>
        public void Update(String ID, String nombre, String cuit, String condicion_IVA, String domicilio, String cp, String localidad)
        {
            try
            {
                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    command.Parameters.AddWithValue("@ID", ID);
                    command.Parameters.AddWithValue("@nombre", nombre);
                    command.Parameters.AddWithValue("@cuit", cuit);
                    command.Parameters.AddWithValue("@condicion_iva", condicion_IVA);
                    command.Parameters.AddWithValue("@domicilio", domicilio);
                    command.Parameters.AddWithValue("@cp", cp);
                    command.Parameters.AddWithValue("@localidad", localidad);
                    
                    // The WHERE clause limits the write to the row with this ID; nothing reports
                    // how many rows changed.
                    command.CommandText = "UPDATE Domicilios_PROCESOXML SET nombre=@nombre,cuit=@cuit,condicion_iva=@condicion_iva,domicilio=@domicilio,cp=@cp,localidad=@localidad where id=@id";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // As in Save, the error text is shown and the method returns normally, so code
                // after the call runs even when nothing was written.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Removes the address with this ID. A missing ID ends silently; a failed delete is shown in a
        /// message box.
        /// </summary>
        public void Delete(String ID)
        {
            try
            {
                using (SqlConnection conexion = new SqlConnection(connectionString))
                using (SqlCommand command = new SqlCommand())
                {
                    conexion.Open();
                    command.Connection = conexion;
                    command.Parameters.AddWithValue("@ID", ID);
                    command.CommandText = "DELETE FROM Domicilios_PROCESOXML WHERE ID=@ID";
                    // Any database constraint that blocks the delete ends in the catch below.
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }



    }
}
