/*
 * Saves a delivery note and reads the note numbers already used. guardarFormulario runs the
 * SP_INSERTAR_FORMULARIO_NE procedure and then adds the note number to NUMERACION_REMITOS, both on
 * one connection inside one transaction, so either both writes are kept or neither. getNroDeBoleta
 * reads the highest number in NUMERACION_REMITOS, overall or for one company. getNroDeBoleta has
 * no catch, so its errors reach the caller, while guardarFormulario reports its outcome through
 * message boxes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using NotaDeEntrega.DA.Entities;

namespace NotaDeEntrega.DA.DA
{
    public class GuardarDA
    {
        /// <summary>
        /// Set once in the constructor; each method opens its own connection with it.
        /// </summary>
        String connectionString = null;


        public GuardarDA(String _connection)
        {
            connectionString = _connection;

        }

        /// <summary>
        /// All values arrive as strings. Any that are null or empty are sent as SQL NULL. The
        /// stored procedure receives 25 of the fields; id_empresa is used only for the numbering
        /// row.
        /// </summary>
        public void guardarFormulario(String Nroboleta, String despacho, String cliente, String documentoDeTransporte, String CUITimportadorExportador, String compradorVendedor, String pesoBrutoBultos, String CUITransportista, String medioDeTransporte, String cantidadDeBultos, String nroDeGuia, String matriculaMedioTransporte, String inscriptoEnIVA, String nombreCliente, String cuitCliente, String condicionIVACliente, String nombreClienteDomicilio, String CUITClienteDomicilio, String condicionIVADomicilio, String domicilio, String localidad, String CP, String nombreTransportista, String RazonSocialTransportista, String domicilioTransportista, string id_empresa)
        {
            // Declared outside the try so the catch can roll it back.
            SqlTransaction myTrans;
            
            using (SqlConnection conexion = new SqlConnection(connectionString))
            {
                // Opening the connection and starting the transaction happen before the try, so a
                // failure in either is not caught here and reaches the caller.
                conexion.Open();
                // Every command below must be given this transaction; SqlClient refuses to run a
                // command on a connection with a pending local transaction unless the command's
                // Transaction is set.
                myTrans = conexion.BeginTransaction("Transaccion");

                try
                {
                    //Registro 
                    using (SqlCommand cmdFormulario = new SqlCommand())
                    {
                        cmdFormulario.Connection = conexion;
                        cmdFormulario.Transaction = myTrans;
                        // Ninety seconds, longer than the 30-second default, for both commands of
                        // this save.
                        cmdFormulario.CommandTimeout = 90;
                        // CommandText, set further down, is taken as a procedure name, and each
                        // parameter is matched to the procedure's parameters by name.
                        cmdFormulario.CommandType = System.Data.CommandType.StoredProcedure;


                        // Each field follows the same pattern: null or empty becomes DBNull, so
                        // the procedure sees NULL rather than an empty string; any other text is
                        // sent unchanged as a string parameter.
                        if (String.IsNullOrEmpty(Nroboleta))
                        {
                            cmdFormulario.Parameters.AddWithValue("@nro_nota", DBNull.Value);
                        }
                        else
                        {
                            // Example: Nroboleta "17" is sent as the string "17", and Nroboleta ""
                            // is sent as NULL, yet the numbering insert below still receives the
                            // raw Nroboleta for the same number.
                            cmdFormulario.Parameters.AddWithValue("@nro_nota", Nroboleta);
                        }

                        // despacho and cliente follow the same rule; a cliente of "" is sent as
                        // NULL, not as an empty string.
                        if (String.IsNullOrEmpty(despacho))
                        {
                            cmdFormulario.Parameters.AddWithValue("@despacho", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@despacho", despacho);
                        }

                        if (String.IsNullOrEmpty(cliente))
                        {
                            cmdFormulario.Parameters.AddWithValue("@cliente", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@cliente", cliente);
                        }


                        if (String.IsNullOrEmpty(documentoDeTransporte))
                        {
                            cmdFormulario.Parameters.AddWithValue("@documentoDeTransporte", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@documentoDeTransporte", documentoDeTransporte);
                        }

                        if (String.IsNullOrEmpty(CUITimportadorExportador))
                        {
                            cmdFormulario.Parameters.AddWithValue("@CUITimportadorExportador", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@CUITimportadorExportador", CUITimportadorExportador);
                        }

                        if (String.IsNullOrEmpty(compradorVendedor))
                        {
                            cmdFormulario.Parameters.AddWithValue("@compradorVendedor", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@compradorVendedor", compradorVendedor);
                        }

                        // Weights and counts also travel as text; if the procedure declares
                        // numeric parameters, the server converts them, and text it cannot convert
                        // fails the call and triggers the rollback.
                        if (String.IsNullOrEmpty(pesoBrutoBultos))
                        {
                            cmdFormulario.Parameters.AddWithValue("@pesoBrutoBultos", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@pesoBrutoBultos", pesoBrutoBultos);
                        }

                        // The carrier's CUIT is sent as given; no format or check digit is
                        // validated here.
                        if (String.IsNullOrEmpty(CUITransportista))
                        {
                            cmdFormulario.Parameters.AddWithValue("@CUITransportista", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@CUITransportista", CUITransportista);
                        }


                        if (String.IsNullOrEmpty(medioDeTransporte))
                        {
                            cmdFormulario.Parameters.AddWithValue("@mediodetransporte", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@mediodetransporte", medioDeTransporte);
                        }

                        if (String.IsNullOrEmpty(cantidadDeBultos))
                        {
                            cmdFormulario.Parameters.AddWithValue("@cantidaddebultos", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@cantidaddebultos", cantidadDeBultos);
                        }


                        // Guide number and vehicle plate follow the same NULL-for-empty rule;
                        // whitespace-only text is not empty, so it is sent as is.
                        if (String.IsNullOrEmpty(nroDeGuia))
                        {
                            cmdFormulario.Parameters.AddWithValue("@nroDeGuia", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@nroDeGuia", nroDeGuia);
                        }

                        if (String.IsNullOrEmpty(matriculaMedioTransporte))
                        {
                            cmdFormulario.Parameters.AddWithValue("@matriculaMedioTransporte", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@matriculaMedioTransporte", matriculaMedioTransporte);
                        }

                        if (String.IsNullOrEmpty(inscriptoEnIVA))
                        {
                            cmdFormulario.Parameters.AddWithValue("@inscriptoenIVA", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@inscriptoenIVA", inscriptoEnIVA);
                        }

                        // The client's name, CUIT and VAT condition come as separate strings;
                        // nothing here ties them to IMPORTADORES or any other table.
                        if (String.IsNullOrEmpty(nombreCliente))
                        {
                            cmdFormulario.Parameters.AddWithValue("@nombreCliente", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@nombreCliente", nombreCliente);
                        }

                        if (String.IsNullOrEmpty(cuitCliente))
                        {
                            cmdFormulario.Parameters.AddWithValue("@cuitCliente", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@cuitCliente", cuitCliente);
                        }

                        if (String.IsNullOrEmpty(condicionIVACliente))
                        {
                            cmdFormulario.Parameters.AddWithValue("@condicionIVACliente", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@condicionIVACliente", condicionIVACliente);
                        }

                        // The address fields, from nombreClienteDomicilio to CP, are sent
                        // separately from the client fields above; this method does not check that
                        // they agree.
                        if (String.IsNullOrEmpty(nombreClienteDomicilio))
                        {
                            cmdFormulario.Parameters.AddWithValue("@nombreClienteDomicilio", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@nombreClienteDomicilio", nombreClienteDomicilio);
                        }

                        if (String.IsNullOrEmpty(CUITClienteDomicilio))
                        {
                            cmdFormulario.Parameters.AddWithValue("@cuitclienteDomicilio", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@cuitclienteDomicilio", CUITClienteDomicilio);
                        }

                        if (String.IsNullOrEmpty(condicionIVADomicilio))
                        {
                            cmdFormulario.Parameters.AddWithValue("@condicionIVADomicilio", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@condicionIVADomicilio", condicionIVADomicilio);
                        }

                        if (String.IsNullOrEmpty(domicilio))
                        {
                            cmdFormulario.Parameters.AddWithValue("@domicilio", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@domicilio", domicilio);
                        }

                        // Localidad and CP are independent: an empty CP becomes NULL even when
                        // localidad is given.
                        if (String.IsNullOrEmpty(localidad))
                        {
                            cmdFormulario.Parameters.AddWithValue("@localidad", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@localidad", localidad);
                        }

                        if (String.IsNullOrEmpty(CP))
                        {
                            cmdFormulario.Parameters.AddWithValue("@CP", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@CP", CP);
                        }

                        if (String.IsNullOrEmpty(nombreTransportista))
                        {
                            cmdFormulario.Parameters.AddWithValue("@nombreTransportista", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@nombreTransportista", nombreTransportista);
                        }

                        if (String.IsNullOrEmpty(RazonSocialTransportista))
                        {
                            cmdFormulario.Parameters.AddWithValue("@RazonSocialTransportista", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@RazonSocialTransportista", RazonSocialTransportista);
                        }

                        // Parameter names must match the procedure's; an unknown name fails the
                        // call.
                        if (String.IsNullOrEmpty(domicilioTransportista))
                        {
                            cmdFormulario.Parameters.AddWithValue("@domicilioTransportista", DBNull.Value);
                        }
                        else
                        {
                            cmdFormulario.Parameters.AddWithValue("@domicilioTransportista", domicilioTransportista);
                        }

                        // Set after the parameters; for a stored procedure the order of these
                        // assignments does not matter.
                        cmdFormulario.CommandText = "SP_INSERTAR_FORMULARIO_NE";
                        // If the procedure raises an error, execution jumps to the catch and the
                        // numbering insert never runs.
                        cmdFormulario.ExecuteNonQuery();
                    }
                    
                    // Runs only after the procedure succeeded, in the same transaction, so a
                    // failure here also undoes the procedure's writes.
                    using (SqlCommand cmdNroRemito = new SqlCommand())
                    {
                        cmdNroRemito.Connection = conexion;
                        cmdNroRemito.Transaction = myTrans;
                        cmdNroRemito.CommandTimeout = 90;
                        // Nroboleta is passed unchanged here, unlike the NULL mapping above; a
                        // null value leaves the parameter unsupplied, the insert fails, and the
                        // whole save is rolled back.
                        cmdNroRemito.Parameters.AddWithValue("@NUMERO", Nroboleta);
                        // This company ID is what getNroDeBoleta filters on, so it decides which
                        // company's numbering the note counts toward.
                        cmdNroRemito.Parameters.AddWithValue("@ID_EMPRESA", id_empresa);
                        cmdNroRemito.CommandText = "INSERT INTO NUMERACION_REMITOS(NRO_DE_REMITO,ID_EMPRESA) VALUES(@NUMERO,@ID_EMPRESA)";
                        cmdNroRemito.ExecuteNonQuery();
                
                        // Commit happens only when both commands have run; the message after it is
                        // shown only on success.
                        myTrans.Commit();
                        // The note number in the success message is the raw Nroboleta.
                        MessageBox.Show("Se genero la Nota de Entrega Nº: " + Nroboleta, "Generado", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch(Exception e)
                {
                    // Errors are handled here and not rethrown, so the caller returns normally
                    // whether or not the note was saved.
                    MessageBox.Show("Ha ocurrido un error al insertar los registros en la base. Se hara un Rollback."+e.Message);
                    // Rollback can itself throw, for example when the connection has already
                    // broken, hence its own try.
                    try
                    {
                        myTrans.Rollback();
                    }
                    catch (Exception ex2)
                    {   
                        // A failed rollback is reported in two message boxes, the exception type
                        // and then its message.
                        MessageBox.Show("Rollback error "+ex2.GetType());
                        MessageBox.Show(ex2.Message);  
                    }         
                }
            }
        }

        /// <summary>
        /// Returns the highest note number recorded, across all companies if id_empresa is "" and
        /// for that company otherwise, and 0 when there are none. Example: rows 15 and 16 for a
        /// company give 16.
        /// </summary>
        public int getNroDeBoleta(string id_empresa)
        {
            // Holds the result for the filtered branch, which falls through to the final return;
            // the unfiltered branch returns directly.
            int nroDeRemito=0 ;
            // The connection opens inside whichever branch runs and closes when this using block
            // ends, including on exceptions.
            using (SqlConnection conexion = new SqlConnection(connectionString))
            {
                // Only an empty string selects the all-companies query. A null id_empresa takes
                // the filtered branch, where the unsupplied parameter makes the query throw.
                if (id_empresa == "")
                {
                    using (SqlCommand command = new SqlCommand())
                    {
                        conexion.Open();
                        command.Connection = conexion;
                        command.CommandTimeout = 90;
                        // MAX ignores NULLs and sees every company's rows here.
                        command.CommandText = "select max(nro_de_remito) from NUMERACION_REMITOS";
                        // With no rows, MAX returns NULL, which is taken as number 0.
                        object max = command.ExecuteScalar();
                        // Convert.ToInt32 throws if the maximum is outside the Int32 range or
                        // cannot be converted, and this method does not catch it.
                        nroDeRemito= Convert.IsDBNull(max) ? 0 : Convert.ToInt32(max);

                        return nroDeRemito;
                    }
                }
                else
                {
                    using (SqlCommand command = new SqlCommand())
                    {
                        conexion.Open();
                        command.Connection = conexion;
                        command.CommandTimeout = 90;
                        // The parameter is a string; the server compares it to ID_EMPRESA with its
                        // own type conversion.
                        command.Parameters.AddWithValue("@id_empresa", id_empresa);
                        command.CommandText = "select max(nro_de_remito) from NUMERACION_REMITOS where ID_EMPRESA=@ID_EMPRESA";
                        object max = command.ExecuteScalar();
                        // As in the other branch, a company with no rows gives NULL and so 0, even
                        // when other companies have numbers.
                        nroDeRemito = Convert.IsDBNull(max) ? 0 : Convert.ToInt32(max);
                    }
                }
            }
            // Only the filtered branch reaches this return.
            return nroDeRemito;
            
        }



    }
}
