// The COM caller's part, as a Delphi MIDAS client does it:
// mono KNmComcaExample.exe HOST PORT USER PASSWORD
using System;
using System.Text;
using KNmComcaBD;

/// <summary>
/// Runs a sample client session through KNmComca against the application server named by the first
/// two arguments, signing in with the third and fourth, so all four must be given. Only when
/// ProgramLogin answers 0 does it set company 01, print the server date, run a query, store a UTF-8
/// packet for provider Empleados, read records and provider names, and report that program KNmComca
/// exited. The casts require EjecutarSQL's output to be an object array and AS_GetRecords to answer
/// a byte array. Dispose runs after either path, but not if a call throws.
/// </summary>
class KNmComcaExample
{
    static void Main(string[] args)
    {
        KNmComca comca = new KNmComca();
        comca.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int code = comca.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + code + " " + error);
        if (code == 0)
        {
            comca.AsignaEmpresa(new object[] { "01" });
            Console.WriteLine("AsignaEmpresa: 01");
            Console.WriteLine("BuscarFechaServidor: " + comca.BuscarFechaServidor());
            code = comca.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + code + " " + string.Join(" | ", (object[])dataOut) + " " + error);
            int errors, records;
            object owner = null, parameters = DBNull.Value;
            comca.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("packet"), 0, out errors, ref owner);
            Console.WriteLine("AS_ApplyUpdates: " + errors + " errors");
            object packet = comca.AS_GetRecords("Empleados", -1, out records, 0, "", ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + records + " " + Encoding.UTF8.GetString((byte[])packet));
            Console.WriteLine("AS_GetProviderNames: " + comca.AS_GetProviderNames());
            comca.ActualizarSalidas("KNmComca");
            Console.WriteLine("ActualizarSalidas: KNmComca");
        }
        comca.Dispose();
    }
}
