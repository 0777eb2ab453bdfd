/*
 * Runs one pass of a MIDAS client through KSlRccom: connect to args[0]:args[1], log in as args[2],
 * choose company "01", send an update packet for "dspClientes" and read its records back, then
 * fetch the server date and call ActualizarSalidas. A failed login or any COMException ends with
 * exit code 1, and the finally block disposes the instance on every way out once it is
 * constructed.
 */
using System;
using System.Runtime.InteropServices;
using KSlRccomBD;

namespace Example
{
    // Does a MIDAS client's part: creates KSlRccom as the COM client would and calls it.
    // Arguments: host, port, user.
    static class Program
    {
        static int Main(string[] args)
        {
            KSlRccom com = new KSlRccom();
            try
            {
                com.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                // ProgramLogin reports failure as a return of 1 with the reason in error, not as
                // an exception.
                if (com.ProgramLogin(new object[] { args[2] }, out dataOut, out error) == 1)
                {
                    Console.WriteLine("ProgramLogin: " + error);
                    return 1;
                }
                Console.WriteLine("ProgramLogin: " + string.Join(",", (object[])dataOut));

                com.AsignaEmpresa(new object[] { "01" });
                Console.WriteLine("AsignaEmpresa: 01");

                byte[] packet = { 0x96, 0x19, 0xE0, 0xBD, 0x01, 0x00 };
                int errorCount;
                object ownerData = "";
                object errors = com.AS_ApplyUpdates("dspClientes", packet, -1, out errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + BitConverter.ToString(packet) + " errors " + errorCount + (errors is DBNull ? " (no error packet)" : ""));

                int recsOut;
                object parameters = DBNull.Value;
                // The result is cast to byte[]; a reply of another type throws
                // InvalidCastException, which the COMException handler lets through.
                byte[] records = (byte[])com.AS_GetRecords("dspClientes", -1, out recsOut, 0, "", ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + BitConverter.ToString(records) + " RecsOut " + recsOut);

                Console.WriteLine("BuscarFechaServidor: " + com.BuscarFechaServidor());

                com.ActualizarSalidas("Example");
                Console.WriteLine("ActualizarSalidas: Example");
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
                return 1;
            }
            finally
            {
                com.Dispose();
            }
            return 0;
        }
    }
}
