// The library's example: Example.exe HOST PORT USER PASSWORD does what a COM client of
// AppServerProxy does, against the application server at HOST:PORT.
using System;
using System.Text;
using AppServerClient;

/// <summary>
/// Opens a proxy to HOST:PORT, logs in, and rebuilds a two-column table through SQL and a delta
/// packet. It then prints the table's rows and the server's date, and disposes the proxy.
/// </summary>
class Example
{
    static int Main(string[] args)
    {
        AppServerProxy proxy = new AppServerProxy();
        proxy.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        // A result of 1 is a failed login, and error then holds its reason; the calls below rely
        // on this login.
        if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
        {
            Console.WriteLine(error);
            return 1;
        }

        // The results of these three calls are not checked; in the last one the second value,
        // "Ana", is bound as @p1.
        proxy.EjecutarSQL(new object[] { "DROP TABLE IF EXISTS clientes" }, out dataOut, out error);
        proxy.EjecutarSQL(new object[] { "CREATE TABLE clientes(codigo, nombre)" }, out dataOut, out error);
        proxy.EjecutarSQL(new object[] { "INSERT INTO clientes VALUES (1, @p1)", "Ana" }, out dataOut, out error);

        int errorCount;
        object ownerData = "";
        // The delta is UTF-8 text with one row a line and fields split by tabs; here it holds the
        // rows 2 Luis and 3 Marta.
        proxy.AS_ApplyUpdates("clientes", Encoding.UTF8.GetBytes("2\tLuis\n3\tMarta"), 0, out errorCount, ref ownerData);

        int recsOut;
        object parameters = DBNull.Value;
        // A Count of -1 and empty command text ask for every row of the table.
        object records = proxy.AS_GetRecords("clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData);
        Console.WriteLine("RecsOut: " + recsOut);
        Console.WriteLine(Encoding.UTF8.GetString((byte[])records));

        Console.WriteLine("Server date: " + proxy.BuscarFechaServidor());
        proxy.Dispose();
        return 0;
    }
}
