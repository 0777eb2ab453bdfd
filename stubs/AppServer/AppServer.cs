// Stand-in for the Kactus application server: serves IKSlRccomWCF over net.tcp, answering from the call
// and the session in memory, so that KSlRccom can run here. Not the real ERP server.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KSlRccomBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKSlRccomWCF
    {
        static readonly ConcurrentDictionary<string, object> Packets = new ConcurrentDictionary<string, object>();
        static readonly ConcurrentDictionary<string, string> Ini = new ConcurrentDictionary<string, string>();

        string user;
        string company;

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKSlRccomWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/" + typeof(IKSlRccomWCF).Name);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        static string Show(object value)
        {
            object[] items = value as object[];
            byte[] bytes = value as byte[];
            if (items != null) return "[" + string.Join(",", items.Select(Show)) + "]";
            if (bytes != null) return "byte[" + bytes.Length + "]";
            return Convert.ToString(value);
        }

        void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + " " + user + " " + string.Join(" ", args.Select(Show)));
        }

        void Call(string operation, params object[] args)
        {
            Log(operation, args);
            if (user == null) throw new FaultException("No hay una sesion abierta: ingrese primero con ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            pStError = "";
            if (name == "")
            {
                pStError = "Usuario no indicado";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Packets[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object packet;
            if (!Packets.TryGetValue(ProviderName, out packet)) throw new FaultException("Proveedor sin datos: " + ProviderName);
            RecsOut = ((byte[])packet).Length;
            return packet;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", Packets.Keys.OrderBy(k => k));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            string statement = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (statement == "")
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { company, statement };
            return 0;
        }

        public int AdministrarIni(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("AdministrarIni", (object)pDataIn);
            string key = pDataIn[1] + "/" + pDataIn[2];
            string value;
            pDataOut = null;
            pStError = "";
            if (Convert.ToString(pDataIn[0]) == "W")
            {
                Ini[key] = Convert.ToString(pDataIn[3]);
                return 0;
            }
            if (!Ini.TryGetValue(key, out value))
            {
                pStError = "Clave no escrita: " + key;
                return 1;
            }
            pDataOut = new object[] { value };
            return 0;
        }
    }
}
