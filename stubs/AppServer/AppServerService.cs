// Stand-in for the real application server, which can't be had. Each session logs in with the
// pair the host was opened with; every table of one in-memory SQLite database is a provider, and
// a data packet is UTF-8 text, one row a line, fields separated by tabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using AppServerClient.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerWcf
    {
        public static string User;
        public static string Password;

        static readonly SqliteConnection Db = CreateDatabase();

        bool loggedIn;
        object empresa;

        static SqliteConnection CreateDatabase()
        {
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            new SqliteCommand("CREATE TABLE salidas(programa, empresa); CREATE TABLE programas(codigo, ruta); CREATE TABLE rmt(datos)", db).ExecuteNonQuery();
            return db;
        }

        /// <summary>
        /// Runs work for a logged-in session, one session at a time, with database errors as faults.
        /// </summary>
        T Run<T>(Func<T> work)
        {
            if (!loggedIn)
                throw new FaultException("Not logged in: call ProgramLogin first");
            lock (Db)
            {
                try
                {
                    return work();
                }
                catch (SqliteException e)
                {
                    throw new FaultException(e.Message);
                }
            }
        }

        /// <summary>
        /// A command of sql with values bound as @p1, @p2...
        /// </summary>
        static SqliteCommand Command(string sql, IEnumerable<object> values)
        {
            SqliteCommand command = new SqliteCommand(sql, Db);
            int n = 0;
            foreach (object value in values)
                command.Parameters.AddWithValue("@p" + ++n, value);
            return command;
        }

        /// <summary>
        /// Runs sql with values bound as @p1, @p2...; returns each result row's fields joined by tabs.
        /// </summary>
        static List<string> Rows(string sql, IEnumerable<object> values)
        {
            List<string> rows = new List<string>();
            using (SqliteDataReader reader = Command(sql, values).ExecuteReader())
                while (reader.Read())
                    rows.Add(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i)))));
            return rows;
        }

        static string Table(string providerName)
        {
            return "\"" + providerName.Replace("\"", "\"\"") + "\"";
        }

        static List<string> TableRows(string providerName)
        {
            return Rows("SELECT * FROM " + Table(providerName), new object[0]);
        }

        static byte[] Packet(IEnumerable<string> rows)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", rows));
        }

        static string[] Lines(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            loggedIn = pDataIN.Length == 2 && User.Equals(pDataIN[0]) && Password.Equals(pDataIN[1]);
            pDataOUT = loggedIn ? new[] { pDataIN[0] } : null;
            pStError = loggedIn ? "" : "Wrong user or password";
            return loggedIn ? 0 : 1;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            object[] rows = null;
            string error = "";
            int result = Run(() =>
            {
                try
                {
                    rows = Rows((string)pDataIN[0], pDataIN.Skip(1)).ToArray<object>();
                    return 0;
                }
                catch (SqliteException e)
                {
                    error = e.Message;
                    return 1;
                }
            });
            pDataOUT = rows;
            pStError = error;
            return result;
        }

        public object AS_GetProviderNames()
        {
            return Run(() => string.Join("\n", Rows("SELECT name FROM sqlite_master WHERE type = 'table'", new object[0])));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Run(() => string.Join("\n", Rows("SELECT name FROM pragma_table_info(@p1)", new object[] { ProviderName })));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] values = Params;
            List<string> rows = Run(() => CommandText == "" ? TableRows(ProviderName) : Rows(CommandText, values));
            // A Count of 0 gives an empty packet in this stub, whereas Delphi's IAppServer takes 0
            // as a request for metadata only; -1 asks for all records in both.
            if (Count >= 0 && rows.Count > Count)
                rows.RemoveRange(Count, rows.Count - Count);
            RecsOut = rows.Count;
            return Packet(rows);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // MaxErrors is ignored here and every line is tried, whereas Delphi's IAppServer stops
            // applying the updates once the errors pass MaxErrors, with -1 meaning no limit.
            List<string> errors = Run(() =>
            {
                List<string> failed = new List<string>();
                foreach (string line in Lines(Delta))
                {
                    string[] fields = line.Split('\t');
                    try
                    {
                        Rows("INSERT INTO " + Table(ProviderName) + " VALUES (" + string.Join(", ", fields.Select((f, i) => "@p" + (i + 1))) + ")", fields);
                    }
                    catch (SqliteException e)
                    {
                        failed.Add(e.Message);
                    }
                }
                return failed;
            });
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : Packet(errors);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            string key = Convert.ToString(Data[0]);
            return Packet(Run(() => TableRows(ProviderName)).Where(row => key == "" || row.Split('\t').Contains(key)));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            string key = Convert.ToString(Row);
            return Packet(Run(() => TableRows(ProviderName)).Where(row => row.Split('\t')[0] == key));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            object value = Params;
            Params = Run(() => Command(CommandText, new[] { value }).ExecuteNonQuery());
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Run(() => pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return Run(() => DateTime.Now);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Run(() => pDataIN[0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Run(() => Rows("INSERT INTO salidas VALUES (@p1, @p2)", new[] { pStCodProg, empresa }));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Run(() => pArrPrograma.Select(code => (object)(Rows("SELECT ruta FROM programas WHERE codigo = @p1", new[] { code }).FirstOrDefault() ?? "")).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Run(() => int.Parse(Rows("INSERT INTO rmt VALUES (@p1); SELECT last_insert_rowid()", new object[] { string.Join("\t", pDataIN) })[0]));
        }
    }
}
