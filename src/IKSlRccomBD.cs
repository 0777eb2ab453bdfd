/*
 * Declares the COM-visible contract for the application calls: server setup, login, generic
 * requests, server date, program paths, company assignment, SQL execution and ini administration.
 * Parameters typed object carry the arrays that the implementation casts to object[].
 */
using System;
using System.Runtime.InteropServices;

namespace KSlRccomBD
{
    [ComVisible(true)]
    [Guid("FA52057F-AA43-474E-AD7F-C1D4BD5394FB")]
    public interface IKSlRccom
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
        int AdministrarIni(object pDataIn, out object pDataOut, out string pStError);
    }
}
