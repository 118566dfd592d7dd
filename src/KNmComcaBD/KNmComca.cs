/*
 * Exposes a WCF service client to COM callers by forwarding each IKNmComca and Midas IAppServer
 * call to the channel held in com. Set_Appserver must run first to build that channel and remember
 * the endpoint. ProgramLogin then stores its input so the login can be replayed later. On a
 * communication failure, InicializaServer rebuilds the channel, logs in again and retries the call
 * once. This applies to AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames,
 * AS_GetParams, AS_RowRequest and EjecutarSQL; AS_ApplyUpdates, AS_GetRecords and EjecutarSQL also
 * retry after a timeout. Other failures reach the COM caller mostly as COMException with a message
 * string.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmComcaBD.ServiceReference;

namespace KNmComcaBD
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("B8CAEF0D-FB54-4DC3-90E1-A8D27945A1D9")]
    [ProgId("KNmComcaBD.KNmComca")]
    public class KNmComca : IKNmComca, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can repeat the same login on
        /// a fresh channel; null until ProgramLogin runs.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of the login replayed by InicializaServer; only the
        /// error text is read, to build the thrown COMException.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so InicializaServer can rebuild the channel against the
        /// same host and port.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// A null result is mapped to DBNull.Value so the COM caller receives a database null
        /// instead of an empty reference. FaultException is caught before CommunicationException
        /// because it derives from it, so a service-side fault is reported rather than retried.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objReturn;
            try
            {
                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objReturn == null) return DBNull.Value;
                return objReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Channel failure: rebuild the channel, log in again and repeat the call exactly
                // once with the same arguments.
                InicializaServer();
                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objReturn == null) return DBNull.Value;
                return objReturn;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                objReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objReturn == null) return DBNull.Value;
                return objReturn;
            }
            catch (Exception ex)
            {
                // The full type name is prefixed directly to the message with no separator, e.g.
                // "System.InvalidCastException" followed by the text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes Params into the object[] the service contract requires. Example: DBNull
        /// becomes "" and then the array {""}; an object[] passes through unchanged; any other
        /// value, null included, is wrapped as a one-element array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";
            object[] adatosenviar = null;
            if (Params != null && Params is object[] && !(Params is System.DBNull))
                adatosenviar = (object[])Params;
            else
            {
                adatosenviar = new object[1];
                adatosenviar[0] = Params;
            }
            object objReturn;
            try
            {
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref adatosenviar, ref OwnerData);
                // Params is reset to "" after the call, so values the service writes back into
                // adatosenviar through its ref argument are not returned to the caller.
                Params = "";
                return objReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same single rebuild-and-retry as AS_ApplyUpdates, reusing the already normalized
                // adatosenviar.
                InicializaServer();
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref adatosenviar, ref OwnerData);
                Params = "";
                return objReturn;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                objReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref adatosenviar, ref OwnerData);
                Params = "";
                return objReturn;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull, which is sent as {""}, or an object[]. The cast runs before the try
        /// block, so its failure is not wrapped in COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] adatosenviar = null;
            if (Data is System.DBNull)
            {
                adatosenviar = new object[1];
                adatosenviar[0] = "";
            }
            else
                adatosenviar = (object[])Data;

            try
            {
                return com.AS_DataRequest(ProviderName, adatosenviar);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a communication failure triggers the rebuild and retry here. A timeout is
                // reported with the fixed re-login text in Message instead of the exception's own
                // text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, adatosenviar);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Follows the AS_DataRequest pattern: one retry after a communication failure, and the
        /// fixed Message text on timeout.
        /// </summary>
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
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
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
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData travels by ref in both directions, on the first call and on the retried one.
        /// </summary>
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
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other provider methods, a communication failure is not retried. It is
        /// reported with the exception's own message, and the channel is left untouched.
        /// </summary>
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
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Saves p_data_in before calling so InicializaServer can replay this login later;
        /// p_data_in must be an object[]. Communication and timeout failures are not thrown. They
        /// return 1 with the message in p_txtError, which is the value InicializaServer checks to
        /// detect a failed reconnect.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;
                object[] objDataOUT;
                int intReturn = this.com.ProgramLogin((object[])p_data_in, out objDataOUT, out p_txtError);
                p_data_out = objDataOUT;
                return intReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // p_data_out becomes the boxed integer 0, not an array, so callers should check
                // the return value before reading it.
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
                // Unlike most handlers in this class, the type name is not added to the message.
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as {""}; anything else must be an object[]. Communication failures
        /// and timeouts are not retried, and both are reported with the fixed Message text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objdataIN;
            if (pDataIN is System.DBNull)
            {
                objdataIN = new object[1];
                objdataIN[0] = "";
            }
            else
                objdataIN = ((object[])(pDataIN));
            try
            {
                object[] objDataOUT;
                int intReturn = this.com.Generic(objdataIN, out objDataOUT);
                pDataOUT = objDataOUT;
                return intReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Pass-through with no retry. Communication and timeout failures carry the type name, two
        /// spaces, then the fixed Message text, e.g. "System.TimeoutException  " followed by that
        /// text.
        /// </summary>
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
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same no-retry error mapping as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. The service's result array is handed back through
        /// pDataOUT typed as plain object so COM can receive it.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objDataOUT;
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out objDataOUT);
                pDataOUT = objDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// The cast of pDataIN to object[] is inside the try, so a wrong type surfaces as a
        /// COMException starting with its type name.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataIN must be an object[]; failures are mapped as in GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication failure or timeout, like AS_ApplyUpdates. The retried
        /// call overwrites pStError and pDataOUT with its own results.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objDataOUT;
                int intReturn = this.com.EjecutarSQL((object[])pDataIN, out objDataOUT, out pStError);
                pDataOUT = objDataOUT;
                return intReturn;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] objDataOUT;
                int intReturn = this.com.EjecutarSQL((object[])pDataIN, out objDataOUT, out pStError);
                pDataOUT = objDataOUT;
                return intReturn;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] objDataOUT;
                int intReturn = this.com.EjecutarSQL((object[])pDataIN, out objDataOUT, out pStError);
                pDataOUT = objDataOUT;
                return intReturn;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Client channel built by Set_Appserver and replaced on each reconnect. It is null until
        /// Set_Appserver runs, so any earlier call ends in a catch-all handler as a COMException.
        /// </summary>
        private IKNmComcaWCF com;
        /// <summary>
        /// Fixed re-login text used instead of the exception's own message for timeouts in
        /// AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest and AS_Execute. It is
        /// also used for communication failures and timeouts in Generic and the methods after it.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmComca()
        {
        }

        /// <summary>
        /// Reconnects by building a new channel from the saved host and port and replaying the
        /// saved login. The service contract requires a session, so the new channel does not carry
        /// the old one's session state. A ProgramLogin result of 1 means the replay failed, and its
        /// error text is thrown.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Saves host and port for later reconnects and replaces com with the Channel of a new
        /// ServiceWrapper built from them.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            KactusDiscovery.ServiceWrapper<IKNmComcaWCF> sWrap = new KactusDiscovery.ServiceWrapper<IKNmComcaWCF>(host, port);
            com = sWrap.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted instead of closed, because WCF's Close on a faulted channel
        /// throws. Both branches treat com as an IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
    }
}
