// Plays the Delphi host's part: creates KNmPrisarel as COM would and calls it through its two interfaces.
using System;
using System.Text;
using KNmPrisarelBD;

class Example
{
    /// <summary>
    /// Expects four arguments: the application server's host and port, then the user name and
    /// password. Fewer than four throw IndexOutOfRangeException before anything is sent.
    /// </summary>
    static void Main(string[] args)
    {
        KNmPrisarel server = new KNmPrisarel();
        // Both interfaces reach the same object, so the login made through kactus also covers the
        // AS_ calls made through appServer.
        IKNmPrisarel kactus = server;
        Midas.IAppServer appServer = server;

        kactus.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        // A result of 1 means the login was refused and error holds the server's text. The program
        // stops there because every later call needs a logged-in session.
        if (kactus.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
        {
            Console.WriteLine("ProgramLogin: " + error);
            return;
        }
        Console.WriteLine("ProgramLogin: " + ((object[])dataOut)[0]);

        int errorCount, recsOut;
        object ownerData = null, parameters = DBNull.Value;
        // The delta is stored under dspEmpleados, and AS_GetRecords below reads it back, so these
        // two calls must keep this order.
        object applied = appServer.AS_ApplyUpdates("dspEmpleados", Encoding.UTF8.GetBytes("1;Ana;Gerente"), -1, out errorCount, ref ownerData);
        Console.WriteLine("AS_ApplyUpdates: " + (applied is DBNull ? "DBNull" : applied) + ", ErrorCount " + errorCount);
        byte[] records = (byte[])appServer.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parameters, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(records) + ", RecsOut " + recsOut);
        Console.WriteLine("AS_GetProviderNames: " + appServer.AS_GetProviderNames());
        Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
        int result = kactus.EjecutarSQL(new object[] { "UPDATE empleados SET cargo = 'Gerente'" }, out dataOut, out error);
        Console.WriteLine("EjecutarSQL: " + result + ", {" + string.Join(", ", (object[])dataOut) + "}" + error);
        server.Dispose();
        Console.WriteLine("Dispose: done");
    }
}
