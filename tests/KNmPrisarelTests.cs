/*
 * Drives KNmPrisarel against an in-process KactusService listening on a free loopback port, and
 * checks each call's reply and how failures reach the client. The constructor picks the port,
 * opens the host and points the client at it, while Dispose aborts the host. LoggedIn must come
 * before other calls, since the service faults every operation on a session without ProgramLogin,
 * and those faults surface as COMException. Reopen restarts the host on the same port so a test
 * can lose its session and watch the client recover.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusServer;
using KNmPrisarelBD;
using Xunit;

public class KNmPrisarelTests : IDisposable
{
    readonly int port;
    ServiceHost host;
    readonly KNmPrisarel server = new KNmPrisarel();

    public KNmPrisarelTests()
    {
        // Port 0 lets the system choose a free port. The listener stops at once so that
        // KactusService.Open can bind the same number, which stays in port for Reopen.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KactusService.Open(port);
        server.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // Abort drops open sessions without waiting for them to close.
        host.Abort();
    }

    [Fact]
    public void LogsInOrReturnsTheServersError()
    {
        object dataOut;
        string error;
        // An empty password is refused with 1 and the server's text in error. A second login on
        // the same session then succeeds and returns the user name.
        Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
        Assert.Equal("Usuario o clave vacios", error);
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, dataOut);
    }

    KNmPrisarel LoggedIn()
    {
        object dataOut;
        string error;
        // The success is asserted so that a failed login stops the test here rather than as a
        // fault on a later call.
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        return server;
    }

    void Reopen()
    {
        // Closing the host ends the server side of every session, so the client's next call on its
        // old channel fails. The new host listens on the same port, so the client can connect
        // again.
        host.Close();
        host = KactusService.Open(port);
    }

    [Fact]
    public void ReadsDataAndMetadataWithNullAndSingleParams()
    {
        int recsOut;
        object parameters = DBNull.Value, ownerData = null;
        // dspVacio holds no data, so the reply is null with zero records. DBNull parameters come
        // back as an empty string, and owner data is ":" because the null CommandText reaches the
        // service as empty text.
        Assert.Null(LoggedIn().AS_GetRecords("dspVacio", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal(0, recsOut);
        Assert.Equal("", parameters);
        Assert.Equal(":", ownerData);
        // A single value rather than an array is sent as one parameter, so the owner data below
        // ends in ":5".
        parameters = 5;
        server.AS_GetRecords("dspVacio", -1, out recsOut, 0, "WHERE id = :id", ref parameters, ref ownerData);
        Assert.Equal("", parameters);
        Assert.Equal("WHERE id = :id:5", ownerData);
        ownerData = "o";
        // AS_GetParams echoes the provider name and owner data. AS_RowRequest returns the row and
        // sets owner data to the request type, 3.
        Assert.Equal("dspVacio:o", server.AS_GetParams("dspVacio", ref ownerData));
        Assert.Equal("fila", server.AS_RowRequest("dspVacio", "fila", 3, ref ownerData));
        Assert.Equal(3, ownerData);
    }

    [Fact]
    public void AppliesUpdatesAndReadsThemBack()
    {
        int errorCount, recsOut;
        object parameters = DBNull.Value, ownerData = null;
        byte[] delta = { 1, 2, 3 };
        // The service returns null, and the client hands it back as DBNull.Value with no errors
        // counted.
        Assert.Equal(DBNull.Value, LoggedIn().AS_ApplyUpdates("dspNomina", delta, -1, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        // The delta comes back byte for byte as one record. The service keeps providers in a
        // static dictionary, so dspNomina also appears in AS_GetProviderNames and outlasts this
        // test.
        Assert.Equal(delta, server.AS_GetRecords("dspNomina", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        Assert.Equal(1, recsOut);
        Assert.Contains("dspNomina", ((string)server.AS_GetProviderNames()).Split(','));
    }

    [Fact]
    public void ExecutesAndSendsDBNullDataAsEmptyString()
    {
        object parameters = "p", ownerData = null;
        LoggedIn().AS_Execute("dspNomina", "DELETE", ref parameters, ref ownerData);
        Assert.Equal("dspNomina:DELETE:p", ownerData);
        // DBNull data reaches the service as an array holding one empty string, which gives the
        // count 1 and nothing after the last colon.
        Assert.Equal("dspNomina:1:", server.AS_DataRequest("dspNomina", DBNull.Value));
        Assert.Equal("dspNomina:2:a,b", server.AS_DataRequest("dspNomina", new object[] { "a", "b" }));
    }

    [Fact]
    public void GenericSendsDBNullAsEmptyString()
    {
        object dataOut;
        // DBNull.Value goes out as { "" }, so Generic counts one item. For { "a", 7 } it returns 2
        // and the items reversed, with 7 still an integer.
        Assert.Equal(1, LoggedIn().Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
        Assert.Equal(2, server.Generic(new object[] { "a", 7 }, out dataOut));
        Assert.Equal(new object[] { 7, "a" }, dataOut);
    }

    [Fact]
    public void AsksTheServersDate()
    {
        // A minute is allowed either way because the service reads its own clock when the call
        // arrives.
        Assert.InRange(LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void RunsSqlInTheSessionsCompany()
    {
        object dataOut;
        string error;
        // The company is stored in this session's service instance, and EjecutarSQL returns it
        // along with the SQL text. Empty SQL gives 1 and the error text.
        LoggedIn().AsignaEmpresa(new object[] { "EMP01" });
        Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "EMP01", "SELECT 1" }, dataOut);
        Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Equal("Texto SQL vacio", error);
    }

    [Fact]
    public void FindsPathsRecordsExitAndGeneratesRmt()
    {
        object dataOut;
        LoggedIn().BuscarPathProgramaArreglo(new object[] { "nomina", "personal" }, "-p", "A", "ana", out dataOut);
        // Each program becomes Kactus/, then the user type, then the program with .exe, followed
        // by the parameters: with A and -p, "nomina" gives "Kactus/A/nomina.exe -p".
        Assert.Equal(new object[] { "Kactus/A/nomina.exe -p", "Kactus/A/personal.exe -p" }, dataOut);
        server.ActualizarSalidas("nomina");
        Assert.Equal(0, server.GenerarRMT(new object[] { "2026", "12" }));
    }

    [Fact]
    public void ServerFaultsReachTheClientAsComExceptions()
    {
        // Without LoggedIn the session is new, so each of the fourteen calls must surface the
        // fault's own message through a COMException.
        object data = null, parameters = "", dataOut;
        int count;
        string error;
        Action[] calls =
        {
            () => server.AS_ApplyUpdates("p", "d", -1, out count, ref data),
            () => server.AS_GetRecords("p", -1, out count, 0, "", ref parameters, ref data),
            () => server.AS_DataRequest("p", DBNull.Value),
            () => server.AS_GetProviderNames(),
            () => server.AS_GetParams("p", ref data),
            () => server.AS_RowRequest("p", "r", 0, ref data),
            () => server.AS_Execute("p", "", ref parameters, ref data),
            () => server.Generic(DBNull.Value, out dataOut),
            () => server.BuscarFechaServidor(),
            () => server.ActualizarSalidas("nomina"),
            () => server.BuscarPathProgramaArreglo(new object[] { "nomina" }, "", "", "", out dataOut),
            () => server.GenerarRMT(new object[] { "1" }),
            () => server.AsignaEmpresa(new object[] { "EMP01" }),
            () => server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error),
        };
        foreach (Action call in calls)
            Assert.Equal("La sesion no ha ingresado a Kactus", Assert.Throws<COMException>(call).Message);
    }

    [Fact]
    public void ReconnectsAfterALostConnectionAndReleasesIt()
    {
        int recsOut;
        object parameters = DBNull.Value, ownerData = null, dataOut;
        string error;
        LoggedIn();
        Reopen();
        // The first call after the restart fails with the client's inactivity message. The next
        // call succeeds and finds zero records for dspVacio on the new connection.
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => server.Generic(DBNull.Value, out dataOut)).Message);
        server.AS_GetRecords("dspVacio", -1, out recsOut, 0, "", ref parameters, ref ownerData);
        Assert.Equal(0, recsOut);
        Reopen();
        Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        server.Dispose();
        // A disposed client reports ObjectDisposedException inside a COMException. Calling
        // Set_Appserver and logging in again makes it usable.
        Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.Generic(DBNull.Value, out dataOut)).Message);
        server.Set_Appserver("localhost", port.ToString());
        LoggedIn();
        Reopen();
        // Here the test requires only a COMException, whatever its message.
        Assert.Throws<COMException>(() => server.Generic(DBNull.Value, out dataOut));
        host.Close();
        // A bare listener on the closed host's port accepts one connection and closes it, so the
        // client meets a dropped socket and must still report a COMException.
        TcpListener closing = new TcpListener(IPAddress.Loopback, port);
        closing.Start();
        closing.BeginAcceptTcpClient(result => closing.EndAcceptTcpClient(result).Close(), null);
        Assert.Throws<COMException>(() => server.AS_GetProviderNames());
        closing.Stop();
        // The test disposes the client itself, because the class's Dispose only aborts the host.
        server.Dispose();
    }
}
