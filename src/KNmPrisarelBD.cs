/*
 * Exposes a COM-callable object that forwards Midas.IAppServer data-provider calls and a set of
 * application calls to a sessionful WCF service through the channel held in com. Set_Appserver
 * must run first, to build the channel and remember host and port. ProgramLogin then remembers its
 * input, so InicializaServer can later rebuild the channel and replay the same login. Each method
 * reshapes COM-style arguments such as DBNull or a bare object into the object[] forms the
 * contract takes, and turns WCF exceptions into COMException. Some methods reconnect and retry
 * once on a communication or timeout error; the rest raise a COMException, or, for ProgramLogin,
 * return 1.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using System.ServiceModel;
using KNmPrisarelBD.ServiceReference;

namespace KNmPrisarelBD
{
    /// <summary>
    /// Members a COM client calls besides the IAppServer ones; each maps to the WCF operation of
    /// the same name, with object parameters standing in for the object[] arrays the service takes.
    /// </summary>
    [ComVisible(true)]
    [Guid("D22F9B24-0483-4F6B-9A06-70CC64133A96")]
    public interface IKNmPrisarel
    {

        //metodos y funciones .....
        void Set_Appserver(String host, String port);

        //Nuestros metodos.......

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(Object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }


    /// <summary>
    /// AutoDual generates a class interface exposing every public member, so COM callers reach the
    /// IAppServer and IKNmPrisarel members through one dispatch interface; the ProgId is the name
    /// COM clients create it by.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("1DEE0E22-1B5F-4C49-9E1D-1D1B6D161C52")]
    [ProgId("KNmPrisarelBD.KNmPrisarel")]
    public class KNmPrisarel : KNmPrisarelBD.IKNmPrisarel, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Null until Set_Appserver runs, so a call before that throws NullReferenceException
        /// inside the method's try and reaches the caller as a COMException.
        /// </summary>
        private IKNmPrisarelWCF com = null;

        /// <summary>
        /// Login input kept by ProgramLogin so InicializaServer can replay the same login after a
        /// reconnect.
        /// </summary>
        private object g_data_in;

        /// <summary>
        /// Output of the replayed login; InicializaServer only reads the error text in g_Txterror.
        /// </summary>
        private object g_data_out;

        private string g_Txterror;

        /// <summary>
        /// Host and port from the last Set_Appserver, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        private string g_host;

        private string g_port;

        /// <summary>
        /// Appended to the exception type name when a communication or timeout error is reported
        /// without a retry; it tells the user the idle time was exceeded and to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object retorno;
            try
            {
                retorno = com.AS_ApplyUpdates(ProviderName,Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value so the COM caller receives a null variant
                // rather than an empty one.
                if (retorno == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // ahead of the CommunicationException one or the compiler rejects it as
                // unreachable; the service's fault text passes through unchanged.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The channel is rebuilt and the login replayed, then the call is repeated once;
                // an exception from the repeat, or the COMException from a failed re-login, is
                // outside this try and reaches the caller as it is.
                InicializaServer();
                retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (Exception ex)
            {
                // Any other error is reported with its type name prefixed to the message, which
                // tells a COM caller what kind of failure it was.
                throw new COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            //para evitar paso nulo hacia el COM
            if (CommandText == null)
                CommandText = "";

            // DBNull is first turned into an empty string, which the next step wraps, so the
            // service receives {""} instead of DBNull.
            if (Params is DBNull)
                Params = "";

            Object[] param_temp;
            // An array is passed as it is; any other single value is wrapped in a one-element
            // array, so Params = 5 gives {5}.
            if (Params is Object[] && !(Params is DBNull))
            {
                param_temp = (System.Object[])Params;
            }
            else
            {

                param_temp = new Object[1];
                param_temp[0] = Params;
            }

            object retorno;
            try
            {
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param_temp, ref OwnerData);
                // The service may hand back updated parameters in param_temp, but the caller's
                // Params is set to an empty string rather than given them.
                Params = "";
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param_temp, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param_temp, ref OwnerData);
                Params = "";
                return retorno;
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] param_temp;
            // Anything but DBNull is cast to object[] before the try, so a non-array value
            // surfaces as an InvalidCastException instead of a COMException; DBNull becomes {""}.
            if (!(Data is DBNull))
            {
                param_temp = (System.Object[])Data;
            }
            else
            {
                param_temp = new Object[1];
                param_temp[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, param_temp);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Only a communication error leads to a reconnect and one retry here.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param_temp);
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates and AS_GetRecords, a timeout is not retried; the caller
                // gets the inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Same reconnect-and-retry-once as AS_DataRequest; timeouts below are reported,
                // not retried.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // Repeats with the same OwnerData reference, so whatever the service writes back
                // on this second call is what the caller sees.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                // Retried once after a reconnect; RequestType and Row are sent again unchanged.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No reconnect here: a communication error is reported with just its own message.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + ex.Message);
            }
        }


        /// <summary>
        /// Creacion del Constructor de KNmPrisarel.
        /// </summary>
        public KNmPrisarel()
        {
        }

        /// <summary>
        /// Realiza la Inicializacion del servidor
        /// </summary>
        private void InicializaServer()
        {
            // Reuses the stored host, port and login input, so it relies on Set_Appserver and
            // ProgramLogin having each run before.
            Set_Appserver(g_host, g_port);
            // A return of 1 is treated as failure; ProgramLogin itself returns 1 when the server
            // still can't be reached, so either a rejected login or a dead connection ends the
            // retry with a COMException carrying the error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        /// <summary>
        /// Configura el canal de comunicacion con el servidor
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        public void Set_Appserver(String host, String port)
        {
            g_host = host;
            g_port = port;
            // Host and port are stored before the channel is built, so a later reconnect targets
            // the same server.
            com = new ServiceWrapper<IKNmPrisarelWCF>(host, port).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {

                // Stored before the call so the input is kept for InicializaServer even when this
                // attempt fails.
                g_data_in = p_data_in;

                Object[] pDataOUT;
                // The input must be an object[]; any other type fails the cast and is reported as
                // a COMException.
                int retorno = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection and timeout failures come back as return code 1, with the message in
                // p_txtError and a boxed 0 in p_data_out, instead of an exception;
                // InicializaServer depends on this.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        #region METODOS NUMERICA

        public int Generic(Object pDataIN, out object pDataOUT)
        {
            Object[] entrada;
            // DBNull becomes {""}; anything else is cast outside the try, so a non-array input
            // throws InvalidCastException untranslated.
            if (pDataIN is DBNull)
            {
                entrada = new Object[1];
                entrada[0] = "";
            }
            else
            {
                entrada = (System.Object[])pDataIN;
            }

            try
            {
                Object[] pDataOUT1;
                int retorno = com.Generic(entrada, out pDataOUT1);
                pDataOUT = pDataOUT1;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // No retry: connection and timeout errors both report the inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // In this method and those after it, the type name and the message are joined with
                // two spaces.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Same error mapping as BuscarFechaServidor; nothing is returned, so success is
                // only the absence of an exception.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                Object[] pDataOUT1;
                // The COM-side out parameter is an object, so the object[] from the service is
                // passed back through a local.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT1);
                pDataOUT = pDataOUT1;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + "  " + ex.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // The cast is inside the try, so a non-array input is reported as a COMException
                // naming InvalidCastException.
                return com.GenerarRMT((object[])pDataIN);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Input is cast to object[] inside the try, so a wrong type surfaces as a
                // COMException like the service errors do.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                Object[] pDataOUT1;
                int retorno = com.EjecutarSQL((object[])pDataIN, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Like AS_ApplyUpdates, both connection and timeout errors reconnect and retry
                // once; the retry casts the input again and assigns both out parameters anew.
                InicializaServer();
                object[] pDataOUT1;
                int retorno = com.EjecutarSQL((object[])pDataIN, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return retorno;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] pDataOUT1;
                int retorno = com.EjecutarSQL((object[])pDataIN, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return retorno;
            }
            catch (Exception ex)
            {
                throw new COMException((ex.GetType().FullName) + "  " + ex.Message);
            }

        }

        #endregion
        #region IDisposable Implementation

        /// <summary>
        /// Dispose Method
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                // Close on a faulted channel throws, so a faulted one is aborted instead; Close
                // lets a healthy channel shut down in order.
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((ICommunicationObject)this.com).Close();
                }
            }

        }

        #endregion
    }
}
