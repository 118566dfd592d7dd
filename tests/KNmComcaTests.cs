using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace KNmComcaBD.Tests
{
    public class KNmComcaTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the server is already listening
        /// and Port is known when Set_Appserver uses it.
        /// </summary>
        private readonly StandIn server = new StandIn();
        private readonly KNmComca comca = new KNmComca();

        public KNmComcaTests()
        {
            comca.Set_Appserver("localhost", server.Port);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        private void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, comca.ProgramLogin(new object[] { "admin", "secret" }, out dataOut, out error));
        }

        [Fact]
        public void ProgramLogin_AnswersTheUser_OrAnErrorForAnEmptyUserOrALostServer()
        {
            object dataOut;
            string error;
            Assert.Equal(1, comca.ProgramLogin(new object[] { "", "secret" }, out dataOut, out error));
            Assert.Equal("User is empty", error);
            Assert.Equal(0, comca.ProgramLogin(new object[] { "admin", "secret" }, out dataOut, out error));
            Assert.Equal(new object[] { "admin" }, (object[])dataOut);
            // With the server killed, login is expected to answer 1 with a non-empty error instead
            // of throwing; Start then brings a server back on the same port so the class's Dispose
            // has a running process to kill.
            server.Dispose();
            Assert.Equal(1, comca.ProgramLogin(new object[] { "admin", "secret" }, out dataOut, out error));
            Assert.NotEmpty(error);
            server.Start();
        }

        [Fact]
        public void SessionLost_ReconnectsLogsInAgainAndAnswersAsBefore()
        {
            Login();
            object before, after;
            string error;
            comca.EjecutarSQL(new object[] { "SELECT 1" }, out before, out error);
            // The restarted process has no session and no user, so the second call only gets the
            // same answer, SELECT 1 then admin then an empty company, if the client connects and
            // logs in again as admin.
            server.Dispose();
            server.Start();
            Assert.Equal(0, comca.EjecutarSQL(new object[] { "SELECT 1" }, out after, out error));
            Assert.Equal((object[])before, (object[])after);
        }

        [Fact]
        public void AsignaEmpresa_IsTheCompanyOfLaterAnswers()
        {
            Login();
            comca.AsignaEmpresa(new object[] { "01" });
            object dataOut;
            comca.Generic(new object[] { "x" }, out dataOut);
            // The company set by AsignaEmpresa follows the user: x, admin, 01.
            Assert.Equal(new object[] { "x", "admin", "01" }, (object[])dataOut);
        }

        [Fact]
        public void Generic_AnswersTheServersData()
        {
            Login();
            object dataOut;
            Assert.Equal(0, comca.Generic(new object[] { "a", 2 }, out dataOut));
            // Without AsignaEmpresa the company keeps its initial empty value, so the tail is
            // admin and an empty string.
            Assert.Equal(new object[] { "a", 2, "admin", "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_IsTheServersDate()
        {
            Assert.InRange(comca.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            Login();
            comca.ActualizarSalidas("NM001");
            // The server prints this line on its own output, which StandIn's background thread
            // queues, so the test polls up to 50 times 100 ms, five seconds, before asserting.
            for (int i = 0; i < 50 && !server.Lines.Contains("Program NM001 exited, user admin"); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Contains("Program NM001 exited, user admin", server.Lines);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_AnswersAPathEachProgram()
        {
            Login();
            object dataOut;
            comca.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", "admin", out dataOut);
            // With no company set each path starts with a slash: empty company, /, NM001, ?p=1,
            // &A, &admin.
            Assert.Equal(new object[] { "/NM001?p=1&A&admin", "/NM002?p=1&A&admin" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_AnswersTheServersCode()
        {
            Login();
            Assert.Equal(3, comca.GenerarRMT(new object[] { "2026", "11", "01" }));
        }

        [Fact]
        public void EjecutarSQL_AnswersTheServersData()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, comca.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", "admin", "" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ApplyUpdates_ThenGetRecordsAndProviderNames()
        {
            Login();
            byte[] packet = Encoding.UTF8.GetBytes("packet");
            object owner = null, parameters = new object[] { "p" };
            int errors, records;
            Assert.Equal(DBNull.Value, comca.AS_ApplyUpdates("Empleados", packet, 0, out errors, ref owner));
            Assert.Equal(0, errors);
            // The packet stored under Empleados comes back unchanged, RecsOut is 1 because a
            // packet exists, and owner becomes Received of the one parameter p, giving 1:p.
            Assert.Equal(packet, comca.AS_GetRecords("Empleados", -1, out records, 0, "", ref parameters, ref owner));
            Assert.Equal(1, records);
            Assert.Equal("1:p", owner);
            // Only Empleados is listed because this test's server process started with no packets.
            Assert.Equal("Empleados", comca.AS_GetProviderNames());
        }

        [Fact]
        public void GetParams_DataRequest_RowRequest_Execute()
        {
            Login();
            object owner = "o", parameters = "1";
            // GetParams joins name and owner (Empleados:o), DataRequest gives 2:a,b, RowRequest
            // echoes the row and sets owner to the request type 3, and Execute joins name, command
            // and parameters.
            Assert.Equal("Empleados:o", comca.AS_GetParams("Empleados", ref owner));
            Assert.Equal("2:a,b", comca.AS_DataRequest("Empleados", new object[] { "a", "b" }));
            Assert.Equal("row", comca.AS_RowRequest("Empleados", "row", 3, ref owner));
            Assert.Equal(3, owner);
            comca.AS_Execute("Empleados", "DELETE", ref parameters, ref owner);
            Assert.Equal("Empleados:DELETE:1", owner);
        }

        [Fact]
        public void Dispose_ClosesTheSession()
        {
            Login();
            comca.Dispose();
            object dataOut;
            // After Dispose the client is expected to throw COMException on any further call.
            Assert.Throws<COMException>(() => comca.Generic(new object[] { "x" }, out dataOut));
        }

        [Fact]
        public void ServerFault_ReachesTheCallerAsCOMExceptionWithItsMessage()
        {
            COMException ex = Assert.Throws<COMException>(() => comca.AsignaEmpresa(new object[] { "01" }));
            Assert.Equal("No session: log in with ProgramLogin first", ex.Message);
        }

        [Fact]
        public void DBNullInput_IsSentAsOneEmptyString()
        {
            Login();
            object dataOut, owner = null, parameters = DBNull.Value;
            int records;
            comca.Generic(DBNull.Value, out dataOut);
            // A DBNull input arrives as one empty string, so Answer gives an empty string, admin
            // and an empty company.
            Assert.Equal(new object[] { "", "admin", "" }, (object[])dataOut);
            // One empty item gives Received as 1 followed by a colon and nothing after it.
            Assert.Equal("1:", comca.AS_DataRequest("Empleados", DBNull.Value));
            comca.AS_GetRecords("Empleados", -1, out records, 0, null, ref parameters, ref owner);
            Assert.Equal("1:", owner);
            // Parameters sent as DBNull come back as an empty string, and owner is again 1
            // followed by a colon.
            Assert.Equal("", parameters);
        }
    }
}
