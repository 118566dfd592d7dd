// Stand-in for the Kactus application server, which can't be had here: it hosts the contract
// IKNmComcaWCF of the library at net.tcp://localhost:PORT/KNmComcaWCF, one instance per session,
// and answers each call from its input and the session's state. No database, no real sign-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmComcaBD.ServiceReference;

namespace KNmComcaServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmComcaWCF : IKNmComcaWCF
    {
        // One data packet per provider name, for every session.
        private static readonly Dictionary<string, byte[]> packets = new Dictionary<string, byte[]>();
        private string user;
        private string company = "";

        private void RequireLogin()
        {
            if (user == null)
                throw new FaultException("No session: log in with ProgramLogin first");
        }

        // The items received, followed by the session's user and company.
        private object[] Answer(params object[] items)
        {
            return items.Concat(new object[] { user, company }).ToArray();
        }

        private static string Received(object[] items)
        {
            return items.Length + ":" + string.Join(",", items);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[0];
            if (name == "")
            {
                pStError = "User is empty";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin();
            Console.WriteLine("Program " + pStCodProg + " exited, user " + user);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = Answer(pDataIN);
            return 0;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma.Select(p => (object)(company + "/" + p + "?" + pStParams + "&" + pStTipUsua + "&" + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin();
            pDataOUT = Answer(pDataIN);
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            lock (packets)
                packets[ProviderName] = (byte[])Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin();
            byte[] packet;
            lock (packets)
                packets.TryGetValue(ProviderName, out packet);
            RecsOut = packet == null ? 0 : 1;
            OwnerData = Received(Params);
            return packet;
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            lock (packets)
                return string.Join(",", packets.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin();
            return ProviderName + ":" + OwnerData;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin();
            return Received(Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin();
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin();
            OwnerData = ProviderName + ":" + CommandText + ":" + Params;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(KNmComcaWCF));
            host.AddServiceEndpoint(typeof(IKNmComcaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/KNmComcaWCF");
            host.Open();
            Console.WriteLine("KNmComcaServer listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
