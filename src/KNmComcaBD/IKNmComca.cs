/*
 * Declares the COM-visible contract for the client wrapper. Callers set the service host and port,
 * log in, and then invoke the remaining operations. Array arguments are typed as plain object so
 * COM variants can pass through.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmComcaBD
{
    [ComVisible(true)]
    [GuidAttribute("FFE7C7E4-45B7-4D75-9FE8-8E68806E551A")]
    public interface IKNmComca
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
