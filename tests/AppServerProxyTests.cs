/*
 * Drives each AppServerProxy member over net.tcp against the server that AppServer.Program.Open
 * starts in this process, and checks what a COM caller gets back. xUnit builds a new instance for
 * every test, so each test gets a fresh host on its own port, accepting usuario and clave.
 * Connect, LoggedIn, Sql and WithTable build on one another: a proxy aimed at that port, then
 * logged in, then running SQL that must succeed, then given a three-row table. Rows come back
 * tab-joined, either in an object array or as UTF-8 packets that Text decodes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using Xunit;

namespace AppServerClient.Tests
{
    /// <summary>
    /// Calls AppServerProxy as a COM client does, against the stand-in server opened in-process on
    /// a free port for each test. The stand-in's database lives as long as the process, so each
    /// test uses tables of its own.
    /// </summary>
    public class AppServerProxyTests : IDisposable
    {
        readonly int port;
        ServiceHost host;

        public AppServerProxyTests()
        {
            // Port 0 makes the system pick a free port. The listener is stopped at once so the
            // host can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.Open(port, "usuario", "clave");
        }

        public void Dispose()
        {
            // Abort ends whatever host the field holds, which is the reopened one after the
            // restart test.
            host.Abort();
        }

        AppServerProxy Connect()
        {
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver("localhost", port.ToString());
            return proxy;
        }

        AppServerProxy LoggedIn()
        {
            AppServerProxy proxy = Connect();
            object dataOut;
            string error;
            // The pair must match the one given to Open in the constructor, or every test built on
            // LoggedIn fails here.
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
            return proxy;
        }

        static object[] Sql(AppServerProxy proxy, params object[] sqlAndValues)
        {
            object dataOut;
            string error;
            // The answer is one string per result row, e.g. "x\t7" for a row with x and 7.
            Assert.Equal(0, proxy.EjecutarSQL(sqlAndValues, out dataOut, out error));
            return (object[])dataOut;
        }

        static AppServerProxy WithTable(AppServerProxy proxy, string table)
        {
            Sql(proxy, "CREATE TABLE " + table + "(codigo, nombre)");
            // Two rows share the name Ana, so a filter by value must return more than one row.
            Sql(proxy, "INSERT INTO " + table + " VALUES (1, 'Ana'), (2, 'Luis'), (3, 'Ana')");
            return proxy;
        }

        static string Text(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void ProgramLoginAnswersZeroWithTheUserOrOneWithTheError()
        {
            object dataOut;
            string error;
            // A good login answers 0 and echoes the user as the first item of dataOut.
            Assert.Equal(0, Connect().ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
            Assert.Equal("usuario", ((object[])dataOut)[0]);
            Assert.Equal(1, Connect().ProgramLogin(new object[] { "usuario", "mala" }, out dataOut, out error));
            Assert.Equal("Wrong user or password", error);
            AppServerProxy dropped = LoggedIn();
            // After the host is aborted, the test expects the proxy to report a failed login with
            // 1 rather than throw.
            host.Abort();
            Assert.Equal(1, dropped.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
        }

        [Fact]
        public void EjecutarSQLRunsStatementsWithValuesAndReportsBadSql()
        {
            AppServerProxy proxy = LoggedIn();
            Sql(proxy, "CREATE TABLE sql_t(a, b)");
            // "x" and 7 are bound as @p1 and @p2, and the read-back turns 7 into text.
            Sql(proxy, "INSERT INTO sql_t VALUES (@p1, @p2)", "x", 7);
            Assert.Equal(new object[] { "x\t7" }, Sql(proxy, "SELECT * FROM sql_t"));
            object dataOut;
            string error;
            // Bad SQL is expected to give 1, with SQLite's own message in error.
            Assert.Equal(1, proxy.EjecutarSQL(new object[] { "SELEC 1" }, out dataOut, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void AS_ApplyUpdatesInsertsThePacketsRows()
        {
            AppServerProxy proxy = LoggedIn();
            Sql(proxy, "CREATE TABLE apply_t(codigo, nombre)");
            int errorCount;
            object ownerData = "";
            // The server answers null when no row fails, and the test expects the proxy to hand
            // that on as DBNull.Value.
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("apply_t", Encoding.UTF8.GetBytes("1\tAna\n2\tLuis"), 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal(new object[] { "1\tAna", "2\tLuis" }, Sql(proxy, "SELECT * FROM apply_t"));
        }

        [Fact]
        public void AS_GetRecordsSendsNullTextAsEmptyLimitsTheRowsAndClearsParams()
        {
            AppServerProxy proxy = WithTable(LoggedIn(), "records_t");
            int recsOut;
            object parameters = DBNull.Value;
            object ownerData = "";
            // The command text is null here, and the server reads the whole table only for empty
            // text, so the proxy is expected to send "". Count 2 cuts the three rows to two.
            // Params is expected to come back as "".
            Assert.Equal("1\tAna\n2\tLuis", Text(proxy.AS_GetRecords("records_t", 2, out recsOut, 0, null, ref parameters, ref ownerData)));
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_GetProviderNamesListsTheTables()
        {
            AppServerProxy proxy = WithTable(LoggedIn(), "names_t");
            // Contains is used because the list also holds salidas, programas, rmt and the tables
            // of other tests.
            Assert.Contains("names_t", ((string)proxy.AS_GetProviderNames()).Split('\n'));
        }

        [Fact]
        public void AS_GetParamsListsTheProvidersColumns()
        {
            AppServerProxy proxy = WithTable(LoggedIn(), "params_t");
            object ownerData = "";
            Assert.Equal("codigo\nnombre", proxy.AS_GetParams("params_t", ref ownerData));
        }

        [Fact]
        public void AS_DataRequestSendsDBNullAsEmptyAndFiltersByAValue()
        {
            AppServerProxy proxy = WithTable(LoggedIn(), "data_t");
            // DBNull.Value is expected to reach the server as an empty key, which means no filter.
            // A key of Ana matches any field equal to it, so it keeps rows 1 and 3.
            Assert.Equal("1\tAna\n2\tLuis\n3\tAna", Text(proxy.AS_DataRequest("data_t", DBNull.Value)));
            Assert.Equal("1\tAna\n3\tAna", Text(proxy.AS_DataRequest("data_t", new object[] { "Ana" })));
        }

        [Fact]
        public void AS_RowRequestAnswersTheRow()
        {
            AppServerProxy proxy = WithTable(LoggedIn(), "row_t");
            object ownerData = "";
            // The key "2" is compared as text with each row's first field only.
            Assert.Equal("2\tLuis", Text(proxy.AS_RowRequest("row_t", "2", 0, ref ownerData)));
        }

        [Fact]
        public void AS_ExecuteAnswersTheRowsChangedInParams()
        {
            AppServerProxy proxy = WithTable(LoggedIn(), "execute_t");
            object parameters = "Ana";
            object ownerData = "";
            // The DELETE removes the two Ana rows, and the count from ExecuteNonQuery comes back
            // in parameters.
            proxy.AS_Execute("execute_t", "DELETE FROM execute_t WHERE nombre = @p1", ref parameters, ref ownerData);
            Assert.Equal(2, parameters);
        }

        [Fact]
        public void GenericAnswersTheCountAndTheDataBack()
        {
            object dataOut;
            // Generic answers the length of the array and returns the same items.
            Assert.Equal(2, LoggedIn().Generic(new object[] { "a", 1 }, out dataOut));
            Assert.Equal(new object[] { "a", 1 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorAnswersTheServersDate()
        {
            // The server and the test read the clock at different moments, so a minute either way
            // is allowed.
            Assert.InRange(LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasRecordsTheExitWithTheAssignedCompany()
        {
            AppServerProxy proxy = LoggedIn();
            // The company is kept per session, so both calls must go through the same proxy for
            // salidas to record EMP9.
            proxy.AsignaEmpresa(new object[] { "EMP9" });
            proxy.ActualizarSalidas("PRG9");
            Assert.Equal(new object[] { "PRG9\tEMP9" }, Sql(proxy, "SELECT * FROM salidas WHERE programa = 'PRG9'"));
        }

        [Fact]
        public void BuscarPathProgramaArregloAnswersEachCodesPath()
        {
            AppServerProxy proxy = LoggedIn();
            Sql(proxy, "INSERT INTO programas VALUES ('P1', '/bin/p1')");
            object paths;
            // NONE has no row in programas, so its path is expected to be "".
            proxy.BuscarPathProgramaArreglo(new object[] { "P1", "NONE" }, "", "", "usuario", out paths);
            Assert.Equal(new object[] { "/bin/p1", "" }, paths);
        }

        [Fact]
        public void GenerarRMTStoresTheItemsAndAnswersTheirRow()
        {
            AppServerProxy proxy = LoggedIn();
            // The items are stored as one tab-joined string, and the answer is the new rowid.
            int row = proxy.GenerarRMT(new object[] { "a", "b" });
            Assert.Equal(new object[] { "a\tb" }, Sql(proxy, "SELECT datos FROM rmt WHERE rowid = @p1", row));
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            AppServerProxy proxy = LoggedIn();
            proxy.Dispose();
            // After Dispose, any call is expected to raise a COMException.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        [Fact]
        public void MembersCalledBeforeLoginGetTheServersFaultText()
        {
            AppServerProxy proxy = Connect();
            // The server refuses calls before login with a fault naming ProgramLogin, and that
            // text is expected in the COMException message.
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => proxy.AS_GetProviderNames()).Message);
            Assert.Contains("ProgramLogin", Assert.Throws<COMException>(() => proxy.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void InputOfTheWrongTypeIsACOMException()
        {
            AppServerProxy proxy = LoggedIn();
            // A string is passed where the server takes an object array, and each call is expected
            // to fail as a COMException.
            Assert.Throws<COMException>(() => proxy.AS_DataRequest("salidas", "x"));
            Assert.Throws<COMException>(() => proxy.AsignaEmpresa("x"));
        }

        [Fact]
        public void AS_GetRecordsReconnectsAndLogsInAgainAfterTheServerRestarts()
        {
            AppServerProxy proxy = WithTable(LoggedIn(), "restart_t");
            // The in-memory database is static, so it outlives the host and restart_t keeps its
            // rows. A session on the new host starts logged out, so the full answer shows that the
            // proxy connected and logged in again.
            host.Close();
            host = AppServer.Program.Open(port, "usuario", "clave");
            int recsOut;
            object parameters = DBNull.Value;
            object ownerData = "";
            Assert.Equal("1\tAna\n2\tLuis\n3\tAna", Text(proxy.AS_GetRecords("restart_t", -1, out recsOut, 0, "", ref parameters, ref ownerData)));
        }
    }
}
