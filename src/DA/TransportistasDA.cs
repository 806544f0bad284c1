/*
 * Data access for the Transportistas_Remito table: it reads every row into a DataTable, reads one
 * row by ID into the entity's fields, and inserts, updates or deletes rows. Each method builds its
 * own SqlConnection from the string stored at construction and disposes it through using blocks,
 * so no connection is shared between calls. Values reach SQL only through named parameters.
 * Exceptions are not rethrown: their text is shown in a MessageBox, the loaders then return null,
 * and the write methods return normally, so callers cannot tell a failed write from a successful
 * one.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using NotaDeEntrega.DA.Entities;
using System.Windows.Forms;

namespace NotaDeEntrega.DA.DA
{
    public class TransportistasDA
    {

        /// <summary>
        /// Set once by the constructor and read by every method to open a fresh connection.
        /// </summary>
        private string connectionString = null;


        public TransportistasDA(string  connection)
        {
            connectionString = connection;
        }


        /// <summary>
        /// Returns an entity whose Dttransportistas holds every column of every row in the table,
        /// or null if opening, querying or filling throws.
        /// </summary>
        public Transportistas LoadTransportistas()
        {
            
            try
            {

                string selectStatement = "Select * from Transportistas_Remito";
                using (SqlConnection cnn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand())
                {
                    //Open the connection
                    cnn.Open();


                    //Prepare create  command
                    cmd.Connection = cnn;
                    cmd.CommandText = selectStatement;


                    //Execute id
                    cmd.ExecuteNonQuery();

                    // The adapter executes the same select command and loads its result set into
                    // dt; because the connection is already open, Fill leaves it open for the
                    // using block to close.
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    DataTable dt = new DataTable();

                    adapter.Fill(dt);

                    Transportistas transportistas = new Transportistas();

                    transportistas.Dttransportistas = dt;

                    return transportistas;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                // Null tells the caller the load failed; the error has already been shown to the
                // user.
                return null;
            }
            finally
            { }
        }

        /// <summary>
        /// Inserts one row from the four strings; no ID value is supplied by this statement.
        /// </summary>
        public void Save(string nombre, string razonSocial, string cuit, string domicilio)
        {
            try
            {


               
                using (SqlConnection cnn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand())
                {
                    //Open the connection
                    cnn.Open();


                    //Prepare create  command
                    cmd.Connection = cnn;                    
                    cmd.Parameters.AddWithValue("@nombre", nombre);                    
                    cmd.Parameters.AddWithValue("@Razon_social", razonSocial);
                    cmd.Parameters.AddWithValue("@cuit", cuit);
                    cmd.Parameters.AddWithValue("@domicilio", domicilio);
                    cmd.CommandText = "insert into Transportistas_Remito(nombre,razon_social,cuit,domicilio) values (@nombre,@razon_social,@cuit,@domicilio)";


                    //Execute id
                    cmd.ExecuteNonQuery();                   
                    
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
           }
         /// <summary>
         /// Returns an entity filled from the first matching row. If no row matches, the entity
         /// comes back with no property set, and null is returned only when an exception occurs.
         /// </summary>
         public Transportistas LoadTransportistasByID(string ID)
        {
            // Created before the query so that a lookup with no match returns this empty entity
            // rather than null.
            Transportistas transportistas = new Transportistas();

            // Declared outside the try so the finally block can still close it after an exception.
            SqlDataReader reader = null;

            try
            {
                string selectStatement = "SELECT * FROM Transportistas_Remito WHERE ID=@ID";

                using (SqlConnection cnn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand())
                {
                    //Open the connection
                    cnn.Open();


                    //Prepare create  command
                    cmd.Connection = cnn;
                    cmd.Parameters.AddWithValue("@ID", ID);

                    cmd.CommandText = selectStatement;
                    reader = cmd.ExecuteReader();

                    // Only the first row is read; any further rows with the same ID are ignored.
                    if (reader.Read())
                    {
                        // Each column is copied only when it is not DBNull, so a NULL column
                        // leaves that property unset.
                        if (!Convert.IsDBNull(reader["nombre"]))
                        {

                            transportistas.Nombre = reader["nombre"].ToString();

                        }

                        if (!Convert.IsDBNull(reader["Razon_social"]))
                        {

                            transportistas.RazonSocial = reader["Razon_social"].ToString();

                        }

                        if (!Convert.IsDBNull(reader["CUIT"]))
                        {

                            transportistas.Cuit = reader["CUIT"].ToString();

                        }

                        if (!Convert.IsDBNull(reader["domicilio"]))
                        {

                            transportistas.Domicilio = reader["domicilio"].ToString();

                        }



                    }


                    // Returning here makes the using blocks dispose the command and connection on
                    // the way out; the finally block then closes the reader.
                    return transportistas;

                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.ToString());
                return null;
            }

            finally
            {

                if (reader != null)
                    reader.Close();
            }


        }
        /// <summary>
        /// Overwrites all four fields of the row whose ID matches; an ID that matches no row
        /// changes nothing and raises no error.
        /// </summary>
        public void Update(string ID,string nombre, string razonSocial, string cuit, string domicilio)
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand())
                {
                    //Open the connection
                    cnn.Open();


                    //Prepare create  command
                    cmd.Connection = cnn;
                    cmd.Parameters.AddWithValue("@ID", ID);
                    cmd.Parameters.AddWithValue("@nombre", nombre);
                    cmd.Parameters.AddWithValue("@Razon_social", razonSocial);
                    cmd.Parameters.AddWithValue("@cuit", cuit);
                    cmd.Parameters.AddWithValue("@domicilio", domicilio);
                    cmd.CommandText = "UPDATE Transportistas_Remito SET nombre=@NOMBRE, razon_social=@RAZON_SOCIAL, cuit=@CUIT, domicilio=@DOMICILIO WHERE ID=@ID";
                    


                    //Execute id
                    cmd.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
           
        }



        /// <summary>
        /// Removes the row with the given ID; as with Update, an ID that matches no row affects
        /// nothing and is not reported.
        /// </summary>
        public void Delete(string ID)
        {
            try
            {
                
                using (SqlConnection cnn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand())
                {
                    //Open the connection
                    cnn.Open();



                    //Prepare create  command
                    cmd.Connection = cnn;
                    
                    cmd.Parameters.AddWithValue("@ID", ID);
                    cmd.CommandText = "DELETE FROM Transportistas_Remito WHERE ID=@ID";
                    


                    //Execute id
                    cmd.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
               
            }

        }




    }

}
