/*
 * Hands out one shared instance of each data-access class for the whole process. Each getter
 * creates its instance on its first call, using the connection string passed at that time, stores
 * it in a static field, and returns that same object on every later call. A different connection
 * string passed later is ignored, so all callers share whatever state that first instance holds.
 */
using NotaDeEntrega.DA.DA;

namespace NotaDeEntrega.DA
{
    public class SqlFactoryDA
    {
        /// <summary>
        /// Each static field stays null until its getter's first call and is never reset after
        /// that.
        /// </summary>
        static CarpetasDA _carpetaDA = null;
        static UpdateDA _updateDA = null;
        static CarpetaSintiaDA _CarpetaSintiaDA = null;
        static InternosDA _internosDA = null;
        static ClientesDA _clienteDA = null;
        static DomiciliosDA _domicilioDA = null;
        static TransportistasDA _transportistasDA = null;
        static GuardarDA _guardarDA = null;
        static HistoricoDA _historicoDA = null;


        public static UpdateDA getUpdateDA(string connection)
        {
            // The null check is the only guard, so the connection argument counts only while the
            // field is still null; for example, getUpdateDA("A") followed by getUpdateDA("B")
            // returns the object built with "A" both times.
            if (_updateDA == null)
            {
                _updateDA = new UpdateDA(connection);
            }
            return _updateDA;
        }
        public static CarpetasDA getCarpetaDA(string connection)
        {
            if (_carpetaDA == null)
            {
                _carpetaDA = new CarpetasDA(connection);
            }
            return _carpetaDA;
        }
        public static CarpetaSintiaDA getCarpetaSintiaDA(string connection)
        {
            if (_CarpetaSintiaDA == null)
            {
                _CarpetaSintiaDA = new CarpetaSintiaDA(connection);
            }
            return _CarpetaSintiaDA;
        }
        public static InternosDA getInternosDA(string connection)
        {
            if (_internosDA == null)
            {
                _internosDA = new InternosDA(connection);
            }
            return _internosDA;
        }
        public static ClientesDA getClienteDA(string connection)
        {
            if (_clienteDA == null)
            {
                _clienteDA = new ClientesDA(connection);
            }
            return _clienteDA;
        }
        public static DomiciliosDA getDomiciliosDA(string connection)
        {
            if (_domicilioDA == null)
            {
                _domicilioDA = new DomiciliosDA(connection);
            }
            return _domicilioDA;
        }
        public static TransportistasDA getTransportistasDA(string connection)
        {
            if (_transportistasDA == null)
            {
                _transportistasDA = new TransportistasDA(connection);
            }
            return _transportistasDA;
        }
        public static GuardarDA getGuardarDA(string connection)
        {
            if (_guardarDA == null)
            {
                _guardarDA = new GuardarDA(connection);
            }
            return _guardarDA;
        }
        public static HistoricoDA getHistoricoDA(string connection)
        {
            if (_historicoDA == null)
            {
                _historicoDA = new HistoricoDA(connection);
            }
            return _historicoDA;
        }

    }
}
