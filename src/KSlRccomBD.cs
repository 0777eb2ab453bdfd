/*
 * Exposes a COM object that forwards each provider and application call to a WCF service channel
 * and turns service errors into COMException for COM callers. Set_Appserver must run first, since
 * it builds the channel and remembers the host and port, and ProgramLogin remembers the login
 * input. InicializaServer shares those remembered values: several methods call it after a
 * CommunicationException, and some after a TimeoutException, to rebuild the channel and log in
 * again. Some of those methods then retry their call once. Dispose closes or aborts the channel
 * depending on its state.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using KSlRccomBD.ServiceReference;
using System.ServiceModel;

namespace KSlRccomBD
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KSlRccomBD.KSlRccom")]
    [ComVisible(true)]
    [Guid("BFEDA689-DF5E-41C5-B195-E0A3D1A7DF09")]
    public class KSlRccom : IKSlRccom, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed inactivity text that is appended after the exception type name in COMException
        /// messages for timeouts and for some communication failures.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel created by Set_Appserver and used by every forwarding method. If Set_Appserver
        /// has not run, each call fails on null, and the last catch wraps that failure as
        /// COMException.
        /// </summary>
        private IKSlRccomWCF com = null;

        public KSlRccom()
        {
        }

        /// <summary>
        /// Last login input, stored by ProgramLogin so that InicializaServer can replay the same
        /// login after a reconnection. g_data_out and g_Txterror receive that replayed login's
        /// output.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused by InicializaServer to build a
        /// fresh channel.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Rebuilds the channel from the remembered host and port and replays the last login, so
        /// both Set_Appserver and ProgramLogin must have run earlier. A login result of 1 becomes a
        /// COMException that carries the error text. ProgramLogin also returns 1 itself when the
        /// service cannot be reached.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #region Midas.IAppServer Members
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            // Every call replaces com with the wrapper's channel, so a reconnection swaps the
            // channel that all methods use.
            ServiceWrapper<IKSlRccomWCF> serviceWrapper = new ServiceWrapper<IKSlRccomWCF>(host, port);
            this.com = serviceWrapper.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Forwards a delta of changes to the service. The catch order matters: FaultException
        /// derives from CommunicationException, so it has to be caught first. That way the server's
        /// own message is reported instead of starting a reconnection.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object vntData;

            try
            {
                vntData = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM receives as a Null variant.
                return vntData == null ? DBNull.Value : vntData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After a communication failure, the channel is rebuilt and the login replayed,
                // then the update is tried once more. An exception from this retry leaves the
                // method without being wrapped.
                InicializaServer();
                vntData = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return vntData == null ? DBNull.Value : vntData;
            }
            catch (TimeoutException ex)
            {
                // A timeout also reconnects, but the update is not retried. The caller gets a
                // message such as "System.TimeoutException  " followed by the inactivity text.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM inputs before calling the service: a null CommandText becomes "", and
        /// Params becomes an object[] because the service contract takes an array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";

            // A Null from COM becomes "", so it is sent as the one-element array {""}.
            if (Params is DBNull) Params = "";

            object[] vntData;
            // An array is passed through unchanged, and any other value is wrapped. For example,
            // Params = 5 is sent as {5}.
            if (Params is object[])
            {
                vntData = (object[])Params;
            }
            else
            {
                vntData = new object[1];
                vntData[0] = Params;
            }

            object result;

            try
            {
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vntData, ref OwnerData);
                // Params is reset to "" rather than set to vntData, so values the service returns
                // through the ref array do not reach the COM caller.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vntData, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vntData, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a data request. It reconnects and retries once on a communication failure, and
        /// it reports timeouts without reconnecting.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] convert;
            // Only DBNull is replaced, by {""}. Any other value must be an object[]. This cast
            // runs before the try, so a value of the wrong type reaches the caller as
            // InvalidCastException rather than COMException.
            if (!(Data is DBNull))
            {
                convert = (object[])Data;
            }
            else
            {
                convert = new object[]{""};
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, convert);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, convert);
            }
            catch (TimeoutException ex)
            {
                // There is no separator between the type name and the inactivity text, unlike the
                // application methods below, which put two spaces between them.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same error mapping as AS_DataRequest: one reconnect-and-retry on a
        /// communication failure, and a COMException on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the parameter request, with OwnerData passed by ref in both directions. Errors
        /// follow the AS_DataRequest pattern.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Forwards a row request as given, without normalizing Row. Errors follow the
        /// AS_DataRequest pattern.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other provider calls, this one never reconnects: a communication failure is
        /// passed straight to the caller as a COMException with the exception's message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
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
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel is aborted because Close throws on a faulted channel. Any other
        /// state is closed normally. The casts rely on the service channel also implementing
        /// IClientChannel.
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

        #endregion

        #region IKSlRccom Members

        /// <summary>
        /// Returns the service's result. On a communication failure or timeout it does not throw:
        /// it returns 1, puts the exception message in p_txtError and puts a boxed 0 in p_data_out.
        /// InicializaServer depends on this to report reconnection failures.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so a later reconnection replays exactly this input. A
                // value that is not an array fails the cast, and the last catch turns that into a
                // COMException.
                g_data_in = p_data_in;
                object[] p_array_in = (object[])p_data_in;
                object[] p_array_out;
                int result = this.com.ProgramLogin(p_array_in, out p_array_out, out p_txtError);
                p_data_out = p_array_out;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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

        /// <summary>
        /// A Null input becomes {""}, and any other value must be an object[]. That cast runs
        /// before the try, so a mismatch is not wrapped. Communication failures and timeouts both
        /// throw without reconnecting.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p_array_in;
            if (pDataIN is DBNull) {
                p_array_in = new object[]{""};
            }else {
                p_array_in = (object[])pDataIN;
            }

            try
            {
                object[] p_array_out;
                int result = this.com.Generic(p_array_in, out p_array_out);
                pDataOUT = p_array_out;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. None of its failures trigger a reconnection.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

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
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. The service's output array is handed back as the out
        /// object, and this method never reconnects.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] p_array_in = (object[])pArrPrograma;
                object[] p_array_out;
                this.com.BuscarPathProgramaArreglo(p_array_in, pStParams, pStTipUsua, pStCodUsua, out p_array_out);
                pDataOUT = p_array_out;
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Because the cast sits inside the try, an input that is not an array is reported as
        /// COMException. No failure here triggers a reconnection.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] p_array_in = (object[])pDataIN;
                return this.com.GenerarRMT(p_array_in);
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the company data as an object[] without reconnecting on failure. A bad input type
        /// becomes a COMException through the last catch.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] p_array_in = (object[])pDataIN;
                this.com.AsignaEmpresa(p_array_in);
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs SQL through the service. After a communication failure it reconnects and retries
        /// once; after a timeout it reconnects but throws instead of retrying.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] p_array_in;
            object[] p_array_out;
            int result;

            try
            {
                p_array_in = (object[])pDataIN;
                result = this.com.EjecutarSQL(p_array_in, out p_array_out, out pStError);
                pDataOUT = p_array_out;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because, under C# definite-assignment rules, a variable
                // assigned inside the try is not considered assigned inside the catch.
                p_array_in = (object[])pDataIN;
                result = this.com.EjecutarSQL(p_array_in, out p_array_out, out pStError);
                pDataOUT = p_array_out;
                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards ini administration data and returns the service's result and error text. No
        /// failure here triggers a reconnection.
        /// </summary>
        public int AdministrarIni(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] p_array_in = (object[])pDataIn;
                object[] p_array_out;
                int result = this.com.AdministrarIni(p_array_in, out p_array_out, out pStError);
                pDataOut = p_array_out;
                return result;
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

    }
}
