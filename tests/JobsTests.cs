/*
 * Drives each data-access object that SqlFactoryDA builds against the server at the fixed
 * connection string. A test seeds rows with raw parameterized SQL through Scalar, calls the
 * library, then checks the DataTable or entity it returns, or the message boxes it shows, which
 * Boxes.Shown gathers. The library reports its errors in those boxes rather than by exceptions, so
 * the assertions count or match box texts. Most tests leave their rows behind, so each one uses
 * its own values (company 5, 6, 7, 8 or 404, despacho D-501, D-NULL or D-777) and never expects a
 * table to be empty.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using NotaDeEntrega.DA.DA;
using NotaDeEntrega.DA.Entities;
using Xunit;

namespace NotaDeEntrega.DA.Tests
{
    /// <summary>
    /// Jobs 1 to 9 through SqlFactoryDA, against the SQL Server stand-in that run.sh starts.
    /// </summary>
    public class JobsTests
    {
        public const string Cs = "Data Source=127.0.0.1,14330;Initial Catalog=NotaDeEntrega;User ID=sa;Password=stand-in";

        static object Scalar(string sql, params object[] values)
        {
            using (SqlConnection conexion = new SqlConnection(Cs))
            using (SqlCommand command = new SqlCommand(sql, conexion))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                conexion.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Passes when any row's column, converted to text, equals the value, so the number 1002 is
        /// matched as "1002".
        /// </summary>
        static void AssertListed(DataTable dt, string column, string value)
        {
            Assert.Contains(dt.Rows.Cast<DataRow>(), r => r[column].ToString() == value);
        }

        /// <summary>
        /// Saves a note with fixed form fields; only the note number, the despacho and the company
        /// ID, which is the last of the 26 arguments, vary between tests.
        /// </summary>
        static void Guardar(string nro, string despacho, string empresa)
        {
            SqlFactoryDA.getGuardarDA(Cs).guardarFormulario(nro, despacho, "Cliente", "DT-1", "30-1", "Comprador", "120 kg", "30-2", "Camion", "4", "G-1", "AB123CD", "Si", "Cliente", "30-1", "RI", "Cliente", "30-1", "RI", "Calle 1", "CABA", "1000", "Transportes", "Transportes S.A.", "Av. Roca 100", empresa);
        }

        [Fact]
        public void LoadCarpeta_ListsFolders()
        {
            Scalar("INSERT INTO REMITO_PROCESOXML(descripcion) VALUES(@p0)", "Carpeta 1");
            AssertListed(SqlFactoryDA.getCarpetaDA(Cs).LoadCarpeta().DtCarpetas, "descripcion", "Carpeta 1");
        }

        [Fact]
        public void LoadCarpetaSintia_ListsTheView()
        {
            Scalar("INSERT INTO [ALPHA2000].[dbo].[caratula](interno, cliente) VALUES(@p0, @p1)", 1001, "Cliente Sintia");
            AssertListed(SqlFactoryDA.getCarpetaSintiaDA(Cs).LoadCarpeta().DtCaratulaSintia, "cliente", "Cliente Sintia");
        }

        [Fact]
        public void LoadClientes_ListsImporters()
        {
            Scalar("INSERT INTO IMPORTADORES(nombre) VALUES(@p0)", "Importador 1");
            AssertListed(SqlFactoryDA.getClienteDA(Cs).LoadClientes().Dtclientes, "nombre", "Importador 1");
        }

        [Fact]
        public void LoadInterno_ListsInternalNumbers()
        {
            Scalar("INSERT INTO [ALPHA2000].[dbo].[caratula](interno) VALUES(@p0)", 1002);
            AssertListed(SqlFactoryDA.getInternosDA(Cs).LoadInterno().Internos1, "interno", "1002");
        }

        [Fact]
        public void Domicilios_SaveLoadUpdateDelete()
        {
            DomiciliosDA da = SqlFactoryDA.getDomiciliosDA(Cs);
            da.Save("Domicilio 1", "20-1", "RI", "Calle 1", "1000", "CABA");
            // Finds the saved row by name and reads its ID as text, the form Update,
            // LoadDomicilioByID and Delete take; indexing [0] throws if Save added no row.
            string id = da.LoadDomicilio().Dtdomicilios.Select("nombre = 'Domicilio 1'")[0]["ID"].ToString();
            da.Update(id, "Domicilio 2", "20-2", "Monotributo", "Calle 2", "2000", "Rosario");
            Domicilios domicilio = da.LoadDomicilioByID(id);
            Assert.Equal(new[] { "Domicilio 2", "20-2", "Monotributo", "Calle 2", "2000", "Rosario" },
                new[] { domicilio.Nombre, domicilio.Cuit, domicilio.Condicion_IVA, domicilio.Domicilio1, domicilio.CodigoPostal, domicilio.Localidad });
            da.Delete(id);
            // An unknown ID gives an empty entity, not null.
            Assert.Null(da.LoadDomicilioByID(id).Nombre);
            // A missing value fails each write, and the error is shown.
            Assert.Equal(3, Boxes.Shown(() => { da.Save(null, "20-1", "RI", "Calle 1", "1000", "CABA"); da.Update(null, "Domicilio 3", "20-3", "RI", "Calle 3", "3000", "Salta"); da.Delete(null); })
                .Count(t => t.Contains("was not supplied")));
        }

        [Fact]
        public void Transportistas_SaveLoadUpdateDelete()
        {
            TransportistasDA da = SqlFactoryDA.getTransportistasDA(Cs);
            da.Save("Transportista 1", "Razon 1", "30-1", "Ruta 1");
            // Same steps as the address test: save, find the ID by name, update, reload, delete,
            // and then three writes with one null each.
            string id = da.LoadTransportistas().Dttransportistas.Select("nombre = 'Transportista 1'")[0]["ID"].ToString();
            da.Update(id, "Transportista 2", "Razon 2", "30-2", "Ruta 2");
            Transportistas transportista = da.LoadTransportistasByID(id);
            Assert.Equal(new[] { "Transportista 2", "Razon 2", "30-2", "Ruta 2" },
                new[] { transportista.Nombre, transportista.RazonSocial, transportista.Cuit, transportista.Domicilio });
            da.Delete(id);
            Assert.Null(da.LoadTransportistasByID(id).Nombre);
            // Three calls with a null argument each (Save, Update, Delete) should show three boxes
            // whose texts say a parameter was not supplied.
            Assert.Equal(3, Boxes.Shown(() => { da.Save(null, "Razon 1", "30-1", "Ruta 1"); da.Update(null, "Transportista 3", "Razon 3", "30-3", "Ruta 3"); da.Delete(null); })
                .Count(t => t.Contains("was not supplied")));
        }

        [Fact]
        public void GuardarFormulario_StoresTheNoteAndItsNumber()
        {
            // A successful save shows exactly one box, whose text carries the saved note number
            // 501.
            Assert.Equal(new[] { "Se genero la Nota de Entrega Nº: 501" }, Boxes.Shown(() => Guardar("501", "D-501", "5")));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM historicoNotasDeEntrega WHERE despacho=@p0 AND nro_nota=@p1", "D-501", 501)));
            // Saving also records 501 as the latest number of company 5 in NUMERACION_REMITOS.
            Assert.Equal(501, Convert.ToInt32(Scalar("SELECT NRO_DE_REMITO FROM NUMERACION_REMITOS WHERE ID_EMPRESA=@p0", 5)));
        }

        [Fact]
        public void GuardarFormulario_WithoutNumber_RollsBackTheNote()
        {
            // A null note number makes the save fail; exactly one box appears, and afterwards no
            // historico row for D-NULL exists.
            string box = Assert.Single(Boxes.Shown(() => Guardar(null, "D-NULL", "6")));
            Assert.StartsWith("Ha ocurrido un error al insertar los registros en la base. Se hara un Rollback.", box);
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM historicoNotasDeEntrega WHERE despacho=@p0", "D-NULL")));
        }

        [Fact]
        public void GetNroDeBoleta_HighestForTheCompanyOrForAll()
        {
            // Seeds company 7 with 15 and 16 (@p1 is used twice) and company 8 with 900000.
            Scalar("INSERT INTO NUMERACION_REMITOS(NRO_DE_REMITO, ID_EMPRESA) VALUES(@p0, @p1), (@p2, @p1), (@p3, @p4)", 15, 7, 16, 900000, 8);
            // The highest number of company 7 is 16, not 15 and not company 8's value.
            Assert.Equal(16, SqlFactoryDA.getGuardarDA(Cs).getNroDeBoleta("7"));
            // An empty company ID gives the highest number over all companies; 900000 is above
            // every number other tests store, so the result does not depend on test order.
            Assert.Equal(900000, SqlFactoryDA.getGuardarDA(Cs).getNroDeBoleta(""));
        }

        [Fact]
        public void GetNroDeBoleta_CompanyWithoutNotes_IsZero()
        {
            // A company with no numbers gives 0, not an error.
            Assert.Equal(0, SqlFactoryDA.getGuardarDA(Cs).getNroDeBoleta("404"));
        }

        [Fact]
        public void Historico_ListsTheNotes()
        {
            Scalar("INSERT INTO historicoNotasDeEntrega(nro_nota, despacho) VALUES(@p0, @p1)", 777, "D-777");
            AssertListed(SqlFactoryDA.getHistoricoDA(Cs).getAll().DtHistorico, "despacho", "D-777");
        }
    }
}
