/*
 * Exposes a remote application service to COM callers. Each public method turns COM-style
 * arguments (DBNull, untyped VARIANT arrays) into the object[] shapes the IAppServerWcf contract
 * expects, calls the channel held in com, and reports failures as COMException. Set_Appserver must
 * run first to create the channel, and ProgramLogin should run next, because InicializaServer
 * saves and replays its input. On a CommunicationException some methods call InicializaServer to
 * rebuild the channel and log in again, then repeat the call once, and a few also do this on a
 * TimeoutException; the other methods report those errors without retrying. Dispose closes or
 * aborts the channel.
 */
using Midas;
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using AppServerClient.ServiceReference;
using KactusDiscovery;

namespace AppServerClient
{

    /// <summary>
    /// COM clients create this class by its ProgId or fixed CLSID, and AutoDual generates a dual
    /// class interface so both late-bound and early-bound callers can reach every public method.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("678B02B7-3A5E-4DEC-ADB5-D6856C3F6919")]    
    [ProgId("LanriVia.WeltaVan")]  
    public class AppServerProxy :  IAppServerProxy,IAppServer,IDisposable
    {

        #region IAppServer members
        /// <summary>
        /// Returns the service result but replaces null with DBNull.Value, so a COM caller receives
        /// a null VARIANT rather than an empty one; a lost connection or a timeout gets one
        /// reconnect and retry.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out Int32 ErrorCount, ref object OwnerData)
        {
            try
            {
                object applyUpdatesReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (applyUpdatesReturn == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return applyUpdatesReturn;
                }
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // ahead of the CommunicationException one, or service faults would trigger a
                // reconnect; only the fault's own text is passed on.
                throw new COMException(e.Message); 
            }
            catch (CommunicationException)
            {
                // InicializaServer rebuilds the channel and replays the saved login, and throws a
                // COMException if that login returns 1; an exception from the repeated call below
                // leaves this handler without being wrapped.
                InicializaServer();

                object applyUpdatesReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (applyUpdatesReturn == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return applyUpdatesReturn;
                }
            }
            catch (TimeoutException)
            {
                InicializaServer();

                object applyUpdatesReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (applyUpdatesReturn == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return applyUpdatesReturn;
                }
            }
            catch (Exception ef) {
                // The COM text is the exception's full type name followed directly by its message,
                // with no separator between them.
                throw new COMException(ef.GetType().FullName + ef.Message);
            }

        }
      
        /// <summary>
        /// Normalizes COM arguments before the call: a null CommandText becomes "", and Params may
        /// arrive as DBNull, a single value or an array, but it is always sent as object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            //Si el CommandText viene nulo coloca cadena vacia
            if (CommandText == null)
                CommandText = "";

            //Si Params viene nulo, convierto a cadena vacia
            if (Params is DBNull)
                Params = "";

            //Convierto Params a object, si prodía venir como string.
            object[] myParam;
            // Any non-array value, for example "", is wrapped as a one-element array such as { "" }.
            if (Params is object[])
            {
                myParam = (object[])Params;
            }
            else
            {
                myParam = new object[1];
                myParam[0] = Params;
            }

            try
            {
                // myParam goes by ref, but what comes back in it is dropped because Params is
                // overwritten after the call; it is declared before the try so the retry handlers
                // can reuse it.
                object retRecord = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myParam, ref OwnerData);

                //Se limpia Params para que devuelve "" y no { "".System.String }, object[1]
                Params = "";

                return retRecord;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object retRecord = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myParam, ref OwnerData);
                Params = "";
                return retRecord;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object retRecord = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref myParam, ref OwnerData);
                Params = "";
                return retRecord;
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + ef.Message);
            }
        }
        /// <summary>
        /// Sends Data as object[]: DBNull becomes { "" } and any other value is cast, so a
        /// non-array value ends up as a COMException from the last handler, while a null reference
        /// passes the cast and is sent as null.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] misParametros = null;
            try
            {
                if (!(Data is DBNull))
                {
                    misParametros = (object[])Data;
                }
                else
                {
                    misParametros = new object[1];
                    misParametros[0] = "";

                }
                return com.AS_DataRequest(ProviderName, misParametros);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, misParametros);
            }
            catch (TimeoutException t)
            {
                // A timeout is not retried here; the COM text is the exception's type name
                // followed by the fixed inactivity text in Message, not the timeout's own message.
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + ef.Message);
            }
        }
        /// <summary>
        /// Follows the same pattern as AS_GetParams and AS_RowRequest: a lost connection gets one
        /// reconnect and retry, and a timeout is reported with the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + ef.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + ef.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + ef.Message);
            }
        }
        /// <summary>
        /// Unlike the other provider calls, this one never reconnects; a lost connection is
        /// reported with the channel's own message, and Params and OwnerData come back as the
        /// service set them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + ef.Message);
            }
        }
        #endregion
        #region Programa_basico
        /// <summary>
        /// Fixed text placed after an exception type name whenever a timeout or lost connection is
        /// reported without a retry.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Método de llamada al servicio de logueo.
        /// </summary>
        /// <param name="p_data_in"> Parámetros de entrada </param>
        /// <param name="p_data_out"> Parámetro de salida</param>
        /// <param name="p_txtError"> Parámetro de salida; se envía el mensaje de error, en el caso que se haya producido</param>
        /// <returns>0 si todo anda bien. 1 si hay errores </returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved first so InicializaServer can replay this exact login after a reconnect;
                // it is kept even if the cast below fails.
                g_data_in = p_data_in;
                object[] arrayAppData = (object[])p_data_in;
                object[] p_out;
                // The service's return code is passed through unchanged, and p_txtError receives
                // its error text.
                Int32 k = this.com.ProgramLogin(arrayAppData, out p_out, out p_txtError);
                p_data_out = p_out;
                return k;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException c)
            {
                // A lost connection or a timeout returns 1 with the error text, as a refused
                // login does, so InicializaServer does not retry on a session that never logged in.
                p_data_out = 0;
                p_txtError = c.Message;
                return 1;
            }
            catch (TimeoutException t)
            {
                p_data_out = 0;
                p_txtError = t.Message;
                return 1;
            }
            catch (Exception ef)
            {
                // Unlike most handlers here, this one does not put the type name before the
                // message.
                throw new COMException(ef.Message);
            }

        }
        #endregion
        #region Funciones_Genericas

        /// <summary>
        /// Método de llamada genérica al servicio.
        /// </summary>
        /// <param name="pDataIN"> Parámetros de entrada</param>
        /// <param name="pDataOUT"> Parámetro de salida</param>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes { "" }; because this conversion runs before the try, a non-array
            // input raises InvalidCastException to the caller instead of a COMException.
            object[] myDataIN;

            if (pDataIN is DBNull)
            {
                myDataIN = new object[1];
                myDataIN[0] = "";
            }
            else
            {
                myDataIN = (object[])pDataIN;
            }

            try
            {
                object[] retWcfOut;
                Int32 k = this.com.Generic(myDataIN, out retWcfOut);
                pDataOUT = retWcfOut;
                return k;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException c)
            {
                // Lost connections and timeouts are not retried here; both are reported as the
                // type name plus the inactivity text.
                throw new COMException(c.GetType().FullName + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + ef.Message);
            }
        }
        #endregion


        #region IAppServerProxy Members

        /// <summary>
        /// Every method in this region calls the service once with no reconnect; apart from service
        /// faults, failures become COMExceptions whose text puts two spaces between the type name
        /// and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + "  " + ef.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + "  " + ef.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument comes back as a COMException
                // naming System.InvalidCastException.
                object[] myDataIN = (object[])pArrPrograma;
                object[] retWcfOut;
                this.com.BuscarPathProgramaArreglo(myDataIN, pStParams, pStTipUsua, pStCodUsua, out retWcfOut);
                pDataOUT = retWcfOut;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + "  " + ef.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] myDataIN = (object[])pDataIN;
                return this.com.GenerarRMT(myDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + "  " + ef.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] myDataIN = (object[])pDataIN;
                this.com.AsignaEmpresa(myDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException c)
            {
                throw new COMException(c.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + "  " + ef.Message);
            }
        }
        #endregion

        #region IAppServerProxy Members


        /// <summary>
        /// Retries once after either a lost connection or a timeout; the handlers cast pDataIN
        /// again because myDataIN is scoped to the try block.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
           
            try
            {
                object[] myDataIN = (object[])pDataIN;
                object[] myDataOUT;
                int wcfOUT;
                wcfOUT = this.com.EjecutarSQL(myDataIN, out   myDataOUT, out pStError );
                pDataOUT = myDataOUT;
                return wcfOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] myDataIN = (object[])pDataIN;
                object[] myDataOUT;
                int wcfOUT  = this.com.EjecutarSQL(myDataIN,out myDataOUT, out pStError);
                pDataOUT = myDataOUT;
                return wcfOUT;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] myDataIN = (object[])pDataIN;
                object[] myDataOUT;
                int wcfOUT = this.com.EjecutarSQL(myDataIN, out myDataOUT, out pStError);
                pDataOUT = myDataOUT;
                return wcfOUT;
            }
            catch (Exception ef)
            {
                throw new COMException(ef.GetType().FullName + "  " + ef.Message);
            }
        }
        #endregion

        /// <summary>
        /// Channel to the service; it is null until Set_Appserver runs and is replaced by every
        /// reconnect, so all other members depend on Set_Appserver having been called.
        /// </summary>
        IAppServerWcf com;
        /// <summary>
        /// Builds a new channel each time it is called; the old channel in com is aborted first.
        /// The address values are kept so InicializaServer can rebuild with the same values.
        /// </summary>
        public void  Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // On the first call com is still null, so there is nothing to abort.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IAppServerWcf>(host, port).Channel;
        }

        /// <summary>
        /// State kept for reconnects: the last login input, the outputs of the replayed login, and
        /// the host and port last passed to Set_Appserver.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        string g_host;
        string g_port;
        /// <summary>
        /// The channel is rebuilt before the login is replayed because the login needs a live
        /// channel; a return of 1, which ProgramLogin also gives for a lost connection or timeout,
        /// becomes a COMException with its error text, and the caller's retry never runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            if ((1 == ProgramLogin(g_data_in, out g_data_out, out g_Txterror)))
            {
                throw new COMException(g_Txterror);

            }

        }
        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #region IDisposable Members

        /// <summary>
        /// Abort is used on a faulted channel because Close on a faulted WCF channel throws; in any
        /// other state Close ends the session in an orderly way.
        /// </summary>
        public void Dispose()
        {
            if( com != null ) { 
             
                if( ((IClientChannel)com).State == CommunicationState.Faulted) {
                    ((IClientChannel)com).Abort();
                }
                else {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion
    }
}
