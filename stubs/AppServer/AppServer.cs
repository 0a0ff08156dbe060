// Stand-in for the application server, which is a whole host program and is not rebuilt here. It
// serves the IKNmFanumWCF contract over net.tcp and answers each call from its input and the state
// of its session; it runs no SQL and keeps no data beyond the session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmFanumBD.ServiceReference;

namespace StandIn
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmFanumWCF
    {
        private string user;
        private object company;
        private string lastProgram;
        private readonly Dictionary<string, object> providers = new Dictionary<string, object>();

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer), new Uri("net.tcp://127.0.0.1:" + port + "/"));
            host.AddServiceEndpoint(typeof(IKNmFanumWCF), new NetTcpBinding(SecurityMode.None), "IKNmFanumWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Start(int.Parse(args[0]));
            Console.WriteLine("Servidor de aplicaciones (sustituto) escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        private object DataOf(string ProviderName)
        {
            object data;
            providers.TryGetValue(ProviderName, out data);
            return data;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            providers[ProviderName] = Delta;
            ErrorCount = 0;
            OwnerData = ProviderName;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object data = DataOf(ProviderName);
            RecsOut = data == null ? 0 : 1;
            Params = new object[] { CommandText };
            OwnerData = ProviderName;
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", providers.Where(p => p.Value != null).Select(p => p.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            OwnerData = ProviderName;
            return DataOf(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            OwnerData = ProviderName;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("El comando a ejecutar está vacío");
            Params = CommandText;
            OwnerData = ProviderName;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN != null && pDataIN.Length > 1 ? pDataIN[1] as string : null;
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o contraseña vacíos";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { user, company, lastProgram }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("El código del programa está vacío");
            lastProgram = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)("/" + pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = pDataIN[0] as string;
            if (string.IsNullOrEmpty(sql))
            {
                pDataOUT = new object[0];
                pStError = "El texto SQL está vacío";
                return 1;
            }
            pDataOUT = new object[] { sql, pDataIN.Length - 1 };
            pStError = "";
            return 0;
        }
    }
}
