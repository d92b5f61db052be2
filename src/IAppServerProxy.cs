/*
 * Declares the COM interface through which callers set the service address, log in, make generic
 * and SQL calls and reach the other service operations; AppServerProxy implements it, and the
 * fixed Guid keeps its interface identity stable.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerClient
{

    [Guid("F45F1F5C-CCFA-48A3-8DDC-357BF2D92234")]
    
    [ComVisible(true)]
    public interface IAppServerProxy
    {
        void Set_Appserver(string host, string port);

        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
