/*
 * COM-visible contract under a fixed interface GUID for the service wrapper. Set_Appserver chooses
 * the server host and port, ProgramLogin opens the session, and the other calls pass loosely typed
 * object values to the server and back.
 */
using System;
using System.Runtime.InteropServices;


namespace KNmFanumBD
{

     [ComVisible(true), 
       GuidAttribute("7FE2C7F3-8659-46A6-9689-28316455A545")]
    public interface IKNmFanum
    {
         
            
         void Set_Appserver(String host, String port);

        Int32 ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime  BuscarFechaServidor();
         void ActualizarSalidas(String pStCodProg);
        void    BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        Int32  GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32  EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);
    }
}
