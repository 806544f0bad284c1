/*
 * Compares a version string downloaded from a fixed remote file with the one stored under
 * VersionEnsamblado in the application's config. If they differ and the user agrees, it opens the
 * installer download, records the new version in the config file and exits the application.
 */
using System;
using System.Data.SqlClient;
using System.Net;
using System.Windows.Forms;
using System.Configuration;
using System.Diagnostics;

namespace NotaDeEntrega.DA.DA
{
    public class UpdateDA
    {
        private string connectionString="";
      

        public UpdateDA(string connection)
        {
            connectionString = connection;
         }
        /// <summary>
        /// Writes one appSettings value to the executable's config file, then refreshes the section
        /// so that later ConfigurationManager reads in this process see the new value.
        /// </summary>
        void Save(string Clave, string Valor)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            KeyValueConfigurationCollection appSettings = config.AppSettings.Settings;

              appSettings[Clave].Value = Valor;
                config.Save(ConfigurationSaveMode.Modified);

        // Force a reload of a changed section.
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);




        }
        public void CheckUpdate()
        {

            try
            {
            string appversion = ConfigurationManager.AppSettings["VersionEnsamblado"].ToString();
            
          //  Get the file and download
            WebClient wb = new WebClient();
            string versioncheck = wb.DownloadString("http://updates.example/sistemas/NotasDeEntrega/cliente//version.txt");
            
            
                // Trim removes surrounding whitespace, such as a trailing newline, from the
                // downloaded text before it is compared with the stored version.
                if (versioncheck.Trim() != appversion)
                {
                //if not same then prompt a dialog and direct to download
                    DialogResult willupdate = MessageBox.Show("Nueva versión disponible\n\n\n¿Actualizar a la versión " + versioncheck + "?", "Actualización Dispomible", MessageBoxButtons.YesNo,MessageBoxIcon.Information);
               
              
                // The order matters: the installer is launched and the new version recorded before
                // the application exits, so the next start compares against the new value.
                if (willupdate == DialogResult.Yes)
                {
                    Process.Start("http://updates.example/sistemas/NotasDeEntrega/cliente/setupNotaDeEntregaCliente.exe");
                    Save("VersionEnsamblado", versioncheck);
                    Application.Exit();
                }

            }
            else
            {
                    MessageBox.Show("No hay actualizaciones disponibles", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            catch (Exception ex)
            {

                // Network, config or launch failures only show the message, and the application
                // keeps running.
                MessageBox.Show(ex.Message);

            }

    }
        
    }
}
