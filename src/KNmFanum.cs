/*
 * Bridges COM callers to a session-based WCF service. Each IAppServer and IKNmFanum method
 * forwards its arguments over the channel held in com and turns failures into COMException.
 * Set_Appserver must run first to create that channel, and ProgramLogin then logs in and keeps its
 * input in g_data_in. On a lost connection several methods call InicializaServer, which builds a
 * new channel from the saved host and port, replays the saved login and retries the request once;
 * the rest report the loss. Every method passes a server fault on as a COMException carrying only
 * the fault message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmFanumBD.ServiceReference;
using KactusDiscovery;

namespace KNmFanumBD
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual),
       GuidAttribute("EF09B270-B327-4FE4-A4A7-6EF93DCCB63C"),
       ProgId("KNmFanumBD.KNmFanum")]
    public class KNmFanum : IKNmFanum, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel created by Set_Appserver and replaced on every reconnect, which aborts
        /// the old one. Dispose closes the current one.
        /// </summary>
        private IKNmFanumWCF com;
        /// <summary>
        /// Input of the latest ProgramLogin, replayed by InicializaServer so a new channel gets a
        /// logged-in session again.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login; it is not read anywhere else in this class.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of a replayed login, thrown by InicializaServer when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host and port saved by Set_Appserver, reused by InicializaServer to rebuild the channel.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Appended to the exception type name when a timeout, or in some methods a lost
        /// connection, is reported instead of retried.
        /// </summary>
        private String Message
            = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// com stays null until Set_Appserver runs, so a forwarding call made earlier fails with a
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        public KNmFanum()
        {}

        /// <summary>
        /// Builds a new channel and logs in again with the saved input. A login result of 1 becomes
        /// a COMException carrying its error text, the server's or that of a connection lost during
        /// the login. Any exception here reaches the caller without the retried call being made.
        /// </summary>
        private void InicializaServer()
        {
            // The service contract requires sessions, so a new channel starts without the login
            // state of the old one, and the saved login must be sent again on it.
            Set_Appserver(this.g_host, this.g_port);
            // ProgramLogin stores the same input in g_data_in again and reports a lost connection
            // as 1, so a dead server surfaces here as a COMException with the channel's message.
            if (ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                throw new COMException(this.g_Txterror);

            }

        }

        //Metodos implementados IAppServer

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object valor;
            // FaultException derives from CommunicationException, so its catch must stay ahead of
            // the connection catch; otherwise server faults would trigger a reconnect instead of
            // reporting the server's message.
            try
            {
                 valor = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                 // A null reply is returned as DBNull.Value, which COM receives as a Null variant
                 // rather than an empty one.
                 if (valor == null)
                 {
                     return DBNull.Value;
                 }
                 return valor;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnect and retry once. The retry runs inside the catch block, so its own
                // exceptions reach the caller unwrapped.
                InicializaServer(); 
                valor =  com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (valor == null)
                {
                    return DBNull.Value;
                }
                return valor;

            }
            catch (TimeoutException err)
            {
                // The server may already have applied the update, so it is not sent again.
                throw new COMException(err.GetType().FullName + Message);
            }


            catch (Exception err)
            {
                // The type name and message are joined with no separator, for example
                // "System.InvalidCastException" followed directly by its text.
                throw new COMException(err.GetType().FullName + err.Message);
            }

           
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
        
            
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull Params becomes "" and then a one-element array. For example DBNull gives
            // [""], the value 5 gives [5], and an object[] is sent as it is.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] pParams;
            if (Params is object[])
            {
                pParams = (object[])Params;
            }
            else
            {
                 pParams = new object[1];
                pParams[0] = Params;
            }

           object valor;
            
            try
            {

                valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // The caller's Params is set to an empty string after the call. The array the
                // server may update through ref pParams stays local.
                Params = "";
                return valor;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return valor;
            }
            catch (TimeoutException)
            {
                // Unlike the other methods, a timeout here also reconnects and retries, in the
                // same way as a lost connection.
                InicializaServer();
                valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return valor;
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
             }            
        }

       public object AS_DataRequest(string ProviderName, object Data)
       {
            object[]  pData;
            // The conversion runs before the try, so a Data that is neither DBNull nor object[]
            // throws InvalidCastException unwrapped. DBNull is sent as [""].
            if (!(Data is DBNull))
            {
                pData = (object[])Data;
            }
            else
            {
                pData = new object[1];
                pData[0] = "";
            }
          
           try
           {

               return com.AS_DataRequest(ProviderName, pData);
           }
           catch (FaultException err)
           {
               throw new COMException(err.Message);
           }
           catch (System.ServiceModel.CommunicationException)
           {
               // Reconnect and retry once; exceptions from the retry are not wrapped.
               InicializaServer();
               return com.AS_DataRequest(ProviderName, pData);
           }
           catch (TimeoutException err)
           {
               // A timeout is reported and not retried.
               throw new COMException(err.GetType().FullName + Message);


           }
           catch (Exception err)
           {
               throw new COMException(err.GetType().FullName + err.Message);
           }  
       }

        public object AS_GetProviderNames()
        {
            
            try
            {

                // No input to convert. A lost connection reconnects and retries the same call
                // once.
                return com.AS_GetProviderNames(); 
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);

            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }  
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData goes by ref, so the caller's value is replaced by whatever the server
                // returns.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Retried with the same OwnerData after the new login.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }  
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {

                // Row is passed through unconverted. A lost connection reconnects and retries
                // once.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); 
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);
            }

            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }  
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
     
              {
                 // This call is never retried. A lost connection is reported with the channel's
                 // own message and no type prefix.
                 com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
              }
             catch (FaultException err)
               {
                   throw new COMException(err.Message);
               }
                catch (System.ServiceModel.CommunicationException err)
               {
                   throw new COMException(err.Message);

               }
               catch (TimeoutException err)
               {
                   throw new COMException(err.GetType().FullName + Message);
               }

               catch (Exception err)
               {
                   throw new COMException(err.GetType().FullName + err.Message);
               }  
        }

        //Metodos implementados IKNmFanum

      
        public Int32  ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            // Returns the service result, where 1 means login failed. A connection loss or timeout
            // also returns 1, with the message in p_txtError.
            try
            {
                // Saved before the call, so InicializaServer replays this input even when this
                // login fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException inside the try, which the general
                // catch rethrows without a type prefix.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                Int32 valor = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT; 
                return valor;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            

            catch (System.ServiceModel.CommunicationException err)
            {
                // On connection loss or timeout, p_data_out is the boxed integer 0, not an array.
                p_data_out = 0;
                p_txtError = err.Message;
                return 1;
            }
            catch (TimeoutException err)
            {
                p_data_out =0;
                p_txtError = err.Message;
                return 1; 

            }

            catch (Exception err)
            {
                throw new COMException(err.Message);
            }  
        }
      
        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            // DBNull input becomes [""]. Any other value must be an object[], and the cast sits
            // outside the try, so a wrong type is not wrapped.
            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
            {
                pData = (object[])pDataIN;
            }

            try
            {
                object[] pDataout;
                Int32 valor = com.Generic(pData, out pDataout);
                pDataOUT = pDataout;
                return valor;
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }

            catch (System.ServiceModel.CommunicationException err)
            {
                // A lost connection is not retried here and is reported with the inactivity
                // message, the same as a timeout.
                throw new COMException(err.GetType().FullName + Message);
            }
            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + Message);

            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + err.Message);
            }  
            
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {

                // Returns the server's clock. Failures are not retried.
                return com.BuscarFechaServidor();

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }
            catch (System.ServiceModel.CommunicationException err)
            {

                // From here on, the messages put two spaces between the type name and the text,
                // unlike the IAppServer methods.
                throw new COMException(err.GetType().FullName + "  " + Message);
            } 
            catch (TimeoutException err)
        {
            throw new COMException(err.GetType().FullName + "  " + Message);

        }
        
        catch (Exception err)
        {
            throw new COMException(err.GetType().FullName + "  " + err.Message);
        }  
              

        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {

                // Sent once. A lost connection or a timeout is reported with the inactivity
                // message.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }


            catch (System.ServiceModel.CommunicationException err)
            {

                throw new COMException(err.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);

            }
        catch (Exception err)
        {
            throw new COMException(err.GetType().FullName + "  " + err.Message);
        }  



        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array input becomes a COMException whose
                // message starts with "System.InvalidCastException".
                object[] pDataIN = (object[])pArrPrograma;
                object[] pDataout;
                 // pDataOUT is only assigned when the call succeeds; every failure path throws.
                 com.BuscarPathProgramaArreglo(pDataIN, pStParams, pStTipUsua, pStCodUsua, out pDataout);
                 pDataOUT = pDataout;

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }

            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);

            }
        catch (Exception err)
        {
            throw new COMException(err.GetType().FullName + "  " + err.Message);
        }  
              
        }

        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                // Same cast-inside-try rule: a wrong input type surfaces as a prefixed
                // COMException.
                object[] pData = (object[])pDataIN;
                // The server's integer result is returned unchanged.
                return com.GenerarRMT(pData);
            }
              catch (FaultException err)
            {
                throw new COMException(err.Message);
            }

            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);

            }
        catch (Exception err)
        {
            throw new COMException(err.GetType().FullName + "  " + err.Message);
        }  

        }
        public void AsignaEmpresa(object pDataIN)
        {
        
            try
            {
                object[] pData = (object[])pDataIN;
                // No result. Any failure, including a lost connection, is thrown as a COMException
                // and not retried.
                com.AsignaEmpresa(pData);
                

            }
            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }

            catch (System.ServiceModel.CommunicationException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);
            }

            catch (TimeoutException err)
            {
                throw new COMException(err.GetType().FullName + "  " + Message);

            }
        catch (Exception err)
        {
            throw new COMException(err.GetType().FullName + "  " + err.Message);
        }  
        

        }
        /// <summary>
        /// Reconnects and retries once on connection loss; a timeout is reported with the inactivity
        /// message. The retry repeats the cast, and its exceptions are not wrapped.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                object[] pDataout;
                // pStError comes straight from the server. The exception paths throw and leave no
                // error text for the caller.
                Int32 valor = com.EjecutarSQL(pData, out pDataout, out pStError);
                pDataOUT = pDataout;
                return valor;

            }

            catch (FaultException err)
            {
                throw new COMException(err.Message);
            }

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pDataout;
                Int32 valor = com.EjecutarSQL(pData, out pDataout, out pStError);
                pDataOUT = pDataout;
                return valor;
            }

            catch (TimeoutException err)
            {
                // The server may already have run the SQL, so it is not sent again.
                throw new COMException(err.GetType().FullName + "  " + Message);
            }
            catch (Exception err)
            {
                throw new COMException(err.GetType().FullName + "  " + err.Message);
            }
        }

        // Implementacion de metodos 

        public void Set_Appserver(String host, String port)
        {
           
            // Saved before the new channel is built, so a later reconnect targets this same host
            // and port.
            this.g_host = host;
            this.g_port = port;

            //Realizar el descubrimiento de los servicios disponibles
            ServiceWrapper<IKNmFanumWCF> ch = new ServiceWrapper<IKNmFanumWCF>(host, port);

            //Obtenemos el canal de comunicaciones

            if (com != null)
                ((IClientChannel)com).Abort();
            // The previous channel was aborted above rather than closed: Abort returns at once and
            // does not throw on a faulted channel, which Close can.
            com = ch.Channel; 

         
           
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. com
                // is not cleared, so it still refers to the closed channel afterwards.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();

            }
            
        }
     
     

    }
}
