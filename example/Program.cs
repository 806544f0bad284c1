// The library's example: calls NotaDeEntrega.DA as its Windows Forms program does, on the
// database of App.config. Each message box the library shows is printed and closed after a second.
using System;
using System.Configuration;
using System.Reflection;
using System.Windows.Forms;
using NotaDeEntrega.DA;

class Program
{
    /// <summary>
    /// Windows Forms message boxes need a single-threaded apartment on the main thread.
    /// </summary>
    [STAThread]
    static void Main()
    {
        // Reads the NotaDeEntrega entry of App.config; with no such entry the indexer gives null
        // and this line throws NullReferenceException.
        string cs = ConfigurationManager.ConnectionStrings["NotaDeEntrega"].ConnectionString;
        // A Windows Forms timer ticks only while a message loop runs. Main starts none, so the
        // ticks come from the modal loop of a message box the library has open, about a second
        // after it appears.
        Timer closer = new Timer { Interval = 1000 };
        closer.Tick += (s, e) =>
        {
            // OpenForms is copied first because closing a form removes it from the collection
            // being walked.
            foreach (Form box in new System.Collections.ArrayList(Application.OpenForms))
            {
                // When the form has no msgbox_text field, the line prints the form's Text instead.
                FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Console.WriteLine("Message: " + (text == null ? box.Text : text.GetValue(box)));
                box.Close();
            }
        };
        closer.Start();

        Console.WriteLine("Carpetas: " + SqlFactoryDA.getCarpetaDA(cs).LoadCarpeta().DtCarpetas.Rows.Count);
        Console.WriteLine("Carpetas Sintia: " + SqlFactoryDA.getCarpetaSintiaDA(cs).LoadCarpeta().DtCaratulaSintia.Rows.Count);
        Console.WriteLine("Importadores: " + SqlFactoryDA.getClienteDA(cs).LoadClientes().Dtclientes.Rows.Count);
        Console.WriteLine("Internos: " + SqlFactoryDA.getInternosDA(cs).LoadInterno().Internos1.Rows.Count);

        // Each Save adds a row, so running the example again raises the printed counts.
        SqlFactoryDA.getTransportistasDA(cs).Save("Transportes Sur", "Transportes Sur S.A.", "30-12345678-9", "Av. Roca 100");
        Console.WriteLine("Transportistas: " + SqlFactoryDA.getTransportistasDA(cs).LoadTransportistas().Dttransportistas.Rows.Count);
        SqlFactoryDA.getDomiciliosDA(cs).Save("Importadora Norte", "30-98765432-1", "Responsable Inscripto", "Calle 1 234", "1000", "CABA");
        Console.WriteLine("Domicilios: " + SqlFactoryDA.getDomiciliosDA(cs).LoadDomicilio().Dtdomicilios.Rows.Count);

        // The highest note number stored for company 1, plus one; a company with no notes gives 0,
        // so its first note is 1.
        int nro = SqlFactoryDA.getGuardarDA(cs).getNroDeBoleta("1") + 1;
        SqlFactoryDA.getGuardarDA(cs).guardarFormulario(nro.ToString(), "D-1", "Importadora Norte", "DT-1", "30-98765432-1", "Comprador", "120 kg", "30-12345678-9", "Camion", "4", "G-1", "AB123CD", "Si", "Importadora Norte", "30-98765432-1", "Responsable Inscripto", "Importadora Norte", "30-98765432-1", "Responsable Inscripto", "Calle 1 234", "CABA", "1000", "Transportes Sur", "Transportes Sur S.A.", "Av. Roca 100", "1");
        // Reads the number again, which shows that the saved note became the company's highest.
        Console.WriteLine("Ultima nota: " + SqlFactoryDA.getGuardarDA(cs).getNroDeBoleta("1"));
        Console.WriteLine("Historico: " + SqlFactoryDA.getHistoricoDA(cs).getAll().DtHistorico.Rows.Count);

        SqlFactoryDA.getUpdateDA(cs).CheckUpdate();
    }
}
