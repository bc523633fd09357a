// Stand-in for the application server's service: one instance per client session, holding that
// session's user and company, over server-wide providers of text records. It is not the real
// service and runs no SQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmAntceBD.ServiceReference;

namespace KNmAntceServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class StandInService : IKNmAntceWCF
    {
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();

        string user;
        string company;

        string RequireLogin()
        {
            if (user == null)
                throw new FaultException("Sesión no iniciada");
            return user;
        }

        static void Add(string provider, IEnumerable<string> records)
        {
            lock (Providers)
            {
                List<string> list;
                if (!Providers.TryGetValue(provider, out list))
                    Providers[provider] = list = new List<string>();
                list.AddRange(records);
            }
        }

        static List<string> Read(string provider)
        {
            lock (Providers)
            {
                List<string> list;
                return Providers.TryGetValue(provider, out list) ? new List<string>(list) : new List<string>();
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = Convert.ToString(pDataIN[0]);
            if (name == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { RequireLogin(), company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string statement = Convert.ToString(pDataIN[0]);
            string current = RequireLogin();
            if (statement == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { statement, current, company };
            pStError = "";
            return 0;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Add("SALIDAS", new[] { RequireLogin() + ";" + pStCodProg });
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin();
            Add("RMT", pDataIN.Select(Convert.ToString));
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin();
            pDataOUT = pArrPrograma.Select(program => (object)(program + ".exe")).ToArray();
        }

        public object AS_GetProviderNames()
        {
            RequireLogin();
            lock (Providers)
                return string.Join(",", Providers.Keys.OrderBy(name => name, StringComparer.Ordinal));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin();
            Add(ProviderName, Convert.ToString(Delta).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin();
            List<string> records = Read(ProviderName);
            if (Count != -1)
                records = records.Take(Count).ToList();
            RecsOut = records.Count;
            return string.Join("\n", records);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin();
            return Read(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin();
            return Read(ProviderName).FirstOrDefault(record => record.StartsWith(Convert.ToString(Row), StringComparison.Ordinal));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin();
            return string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin();
            int removed = 0;
            lock (Providers)
            {
                List<string> list;
                if (Providers.TryGetValue(ProviderName, out list))
                    removed = list.RemoveAll(record => record == CommandText);
            }
            Params = removed;
        }
    }
}
