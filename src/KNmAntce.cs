/*
 * Exposes a COM class that passes each call from a COM client to a session-bound WCF channel held
 * in com, and turns WCF failures into COMException so the client sees a COM error. Set_Appserver
 * has to run first to build the channel. ProgramLogin keeps its input so that InicializaServer can
 * rebuild the channel from the stored host and port and log in again without the client's help.
 * After a CommunicationException or TimeoutException, some methods reconnect and retry once, and
 * the rest only rethrow. Dispose closes the channel, or aborts it if it has faulted.
 */
using KNmAntceBD.ServiceReference;
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

using KactusDiscovery;

namespace KNmAntceBD
{
    /// <summary>
    /// COM interface with a fixed Guid for the methods that are not the AS_ ones. COM clients bind
    /// to this Guid, so changing it or reordering members breaks existing callers.
    /// </summary>
    [Guid("4508E90F-725B-4CCC-BBFA-C9AFEF650469")]
    [ComVisible(true)]
    public interface IKNmAntce
    {
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns the service's code. InicializaServer treats 1 as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    /// <summary>
    /// Registered under a fixed class Guid and ProgId. AutoDual also generates a class interface
    /// covering every public method, including the AS_ ones.
    /// </summary>
    [Guid("B4A6580A-EE6B-4348-9861-540BCD36EEBB")]
    [ProgId("KNmAntceBD.KNmAntce")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]

    public class KNmAntce : IKNmAntce, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to the exception type name when a call times out or loses its connection and is
        /// not retried. Some methods join the two with no separator and later ones use two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

      
        /// <summary>
        /// Null until Set_Appserver runs. Before that, each call fails with a
        /// NullReferenceException, which the general catch wraps as a COMException. The object is
        /// cast to IClientChannel for Abort, Close and State.
        /// </summary>
        IKNmAntceWCF com;
        /// <summary>
        /// Holds the input of the last ProgramLogin call, so InicializaServer can repeat the login
        /// after a reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of the automatic re-login. g_Txterror becomes the
        /// COMException message when that login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Rebuilds the channel with the stored host and port, then logs in again with g_data_in.
        /// It must run in that order because Set_Appserver replaces com, and the new session has no
        /// login. A result of 1 is raised as a COMException.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }


        /// <summary>
        /// Set only by Set_Appserver. They let InicializaServer reconnect to the same endpoint.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// COM activation needs a public parameterless constructor. No channel exists yet.
        /// </summary>
        public KNmAntce()
        {
        }
 
        /// <summary>
        /// A null result becomes DBNull.Value, which COM interop passes as a null variant.
        /// FaultException must be caught before CommunicationException because it derives from it.
        /// TimeoutException is a separate type, so it needs its own catch.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Result == null)
                    return DBNull.Value;
                else
                    return Result;
            }
            catch (FaultException ex)
            {
                // A FaultException carries the service's own error, so only its message is passed
                // on and no reconnect is tried.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again and repeats the call once. This catch block has no try
                // of its own, so an exception from the second attempt reaches the caller
                // unwrapped.
                InicializaServer();
                object Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Result == null)
                    return DBNull.Value;
                else
                    return Result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Result == null)
                    return DBNull.Value;
                else
                    return Result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        
        }

        /// <summary>
        /// Normalizes COM inputs before the call because the service expects an object[] of
        /// parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull is first replaced by "", then wrapped below. For example, DBNull gives {""},
            // 5 gives {5}, and an object[] is passed as it is.
            if (Params is DBNull)
                Params = "";
            object[] lparams;
            if ((Params is object[]) && (!(Params is DBNull)))
                lparams = (object[])Params;
            else
            {
                lparams = new object[1];
                lparams[0] = Params;
            }

            try
            {
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                // The client always gets "" back in Params, and the parameter array returned by
                // the service is discarded.
                Params = "";
                return Result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // This retry uses the same lparams and OwnerData as the failed attempt.
                InicializaServer();
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                Params = "";
                return Result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                Params = "";
                return Result;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }



        /// <summary>
        /// Data must be an object[] or DBNull, where DBNull becomes {""}. The cast runs before the
        /// try, so any other type raises InvalidCastException without COM wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] lparams;
            if (!(Data is DBNull))
                lparams = (object[])Data;
            else
            {
                lparams = new object[1];
                lparams[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, lparams);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a CommunicationException causes a reconnect and retry. A timeout is
                // reported with the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lparams);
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
        /// Uses the same error handling as AS_DataRequest: a connection loss causes one retry, and
        /// a timeout becomes a COMException.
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
                throw new COMException(ex.GetType().FullName + Message);               
                
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }



        /// <summary>
        /// Passes OwnerData both ways unchanged. Error handling matches AS_DataRequest.
        /// </summary>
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
                throw new COMException(ex.GetType().FullName + Message); 
               
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Retries once only on CommunicationException, as AS_DataRequest does.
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
                throw new COMException(ex.GetType().FullName + Message);              
                
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }





        /// <summary>
        /// Never retries. A CommunicationException keeps its own message instead of the inactivity
        /// text.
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
                throw new COMException(ex.GetType().FullName + Message);                 
                
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }






        /// <summary>
        /// The input is stored before the cast, so even a failed login sets what InicializaServer
        /// will replay later. A non-array input throws InvalidCastException inside the try and
        /// becomes a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {

                g_data_in = p_data_in;
                object[] p_indata = (object[])p_data_in;
                object[] p_outdata;
                int result =com.ProgramLogin(p_indata, out p_outdata, out p_txtError);
                p_data_out = p_outdata;
                return result;


            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A lost connection or a timeout does not throw. It returns 0, sets the output to
                // the integer 0 and puts the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input is sent as {""}, as in AS_DataRequest, but here the cast and wrapping
        /// happen before the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p_indata;
            if (pDataIN is System.DBNull)
            {
                p_indata = new object[1];
                p_indata[0] = "";
            }
            else
                p_indata = (object[])pDataIN;

            try
            {
                object[] p_outdata;
                int result = com.Generic(p_indata, out p_outdata);
                pDataOUT = p_outdata;
                return result;
            }
          catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Both connection loss and timeout are reported with the inactivity message,
                // without reconnecting.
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
        /// Does not retry. A lost connection or timeout gives the type name, two spaces and the
        /// inactivity message. Other errors give the type name and their own message.
        /// ActualizarSalidas, BuscarPathProgramaArreglo, GenerarRMT and AsignaEmpresa follow the
        /// same pattern.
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {

                // The cast is inside the try, so a non-array pArrPrograma becomes a COMException
                // that names InvalidCastException.
                object[] p_indata = (object[])pArrPrograma;
                object[] p_outdata;
                com.BuscarPathProgramaArreglo(p_indata, pStParams, pStTipUsua, pStCodUsua, out p_outdata);
                pDataOUT = p_outdata;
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

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // DBNull is not converted here, unlike in Generic. The cast to object[] must
                // succeed.
                object[] p_indata = (object[])pDataIN;
                return com.GenerarRMT(p_indata);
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

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The service gets the array as it is. The COM client gets nothing back except
                // errors.
                object[] p_indata = (object[])pDataIN;
                com.AsignaEmpresa(p_indata);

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
        /// Retries once after a lost connection or timeout, like AS_ApplyUpdates. The pStError text
        /// from the service is returned as it is, not thrown.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] p_indata = (object[])pDataIN;
                object[] p_outdata;
                int result = com.EjecutarSQL(p_indata, out p_outdata, out pStError);
                pDataOUT = p_outdata;
                return result;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The variables declared in the try are out of scope here, so the input is cast
                // again before the retry.
                object[] p_indata = (object[])pDataIN;
                object[] p_outdata;
                int result = com.EjecutarSQL(p_indata, out p_outdata, out pStError);
                pDataOUT = p_outdata;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] p_indata = (object[])pDataIN;
                object[] p_outdata;
                int result = com.EjecutarSQL(p_indata, out p_outdata, out pStError);
                pDataOUT = p_outdata;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



     

        /// <summary>
        /// The endpoint values are stored before the channel is built, so InicializaServer can
        /// rebuild the channel with the same values. Each call aborts the previous channel and
        /// replaces com with a channel that has a new session.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKNmAntceWCF>(host, port).Channel;

        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully because Close would throw, so it is
        /// aborted. com is not reset, and a second Dispose runs the same check again.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }

}
