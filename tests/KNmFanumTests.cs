/*
 * Runs the AppServer class inside the test process and checks KNmFanum's calls against what its
 * methods answer. The constructor picks a free loopback port and starts the host there, and
 * Dispose aborts it; xUnit builds and disposes a new instance for each test. LoggedIn gives a
 * client that has already sent ProgramLogin, and DropSession swaps in a new host on the same port
 * to end every open session. GenericOut reads the session back through Generic, whose reply starts
 * with the server's user, company and last program, in that order.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmFanumBD;
using StandIn;
using Xunit;

namespace KNmFanumBD.Tests
{
    /// <summary>
    /// Each test starts the stand-in application server on a free loopback port and logs in
    /// through KNmFanum as the Delphi client does.
    /// </summary>
    public class KNmFanumTests : IDisposable
    {
        /// <summary>
        /// Fixed for the life of the instance, so DropSession can start the new host on the port
        /// that existing clients already point at.
        /// </summary>
        private readonly int port;
        /// <summary>
        /// Not readonly, because DropSession replaces it.
        /// </summary>
        private ServiceHost host;

        public KNmFanumTests()
        {
            // Port 0 lets the operating system choose a free port; the listener is stopped at once
            // so AppServer.Start can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Start(port);
        }

        public void Dispose()
        {
            // Abort shuts the host down without waiting for connected clients to close their
            // channels.
            host.Abort();
        }

        private KNmFanum LoggedIn(string password)
        {
            KNmFanum fanum = new KNmFanum();
            fanum.Set_Appserver("127.0.0.1", port.ToString());
            object dataOut;
            string error;
            // The result is ignored, so LoggedIn("") returns a client whose login was refused;
            // AFailedLoginAgainReachesTheReconnectingCall relies on this.
            fanum.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
            return fanum;
        }

        /// <summary>The server's session ends: a new host takes the port, as after a restart.</summary>
        private void DropSession()
        {
            // AppServer keeps user, company, last program and providers in instance fields, so
            // sessions on the new host start with all of them null and no providers.
            host.Abort();
            host = AppServer.Start(port);
        }

        private static object[] GenericOut(KNmFanum fanum)
        {
            object dataOut;
            // Sending DBNull.Value makes the reply the three session values followed by a single
            // "": index 0 is the user, 1 the company and 2 the last program.
            fanum.Generic(DBNull.Value, out dataOut);
            return (object[])dataOut;
        }

        [Fact]
        public void ProgramLoginAnswersTheServersDataOrTheReason()
        {
            KNmFanum fanum = new KNmFanum();
            fanum.Set_Appserver("127.0.0.1", port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, fanum.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal("", error);

            // An empty password fails the server's IsNullOrEmpty check, which returns 1 with this
            // text.
            Assert.Equal(1, fanum.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Usuario o contraseña vacíos", error);
        }

        [Fact]
        public void GenericSendsItsInputAndDbNullAsEmptyString()
        {
            KNmFanum fanum = LoggedIn("secreto");
            object dataOut;
            Assert.Equal(2, fanum.Generic(new object[] { "a", 7 }, out dataOut));
            // The server puts user, company and lastProgram ahead of the input; company and
            // lastProgram are still null because nothing has set them.
            Assert.Equal(new object[] { "ana", null, null, "a", 7 }, (object[])dataOut);
            // The expected count of 1 and the trailing "" show that DBNull.Value is sent as a
            // single empty string.
            Assert.Equal(1, fanum.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", null, null, "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidorAnswersTheServersDate()
        {
            DateTime date = LoggedIn("secreto").BuscarFechaServidor();
            // The server reads DateTime.Now on the same machine, so a one-minute window on either
            // side is enough.
            Assert.InRange(date, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasIsKeptInTheSession()
        {
            KNmFanum fanum = LoggedIn("secreto");
            fanum.ActualizarSalidas("NOM001");
            Assert.Equal("NOM001", GenericOut(fanum)[2]);
        }

        [Fact]
        public void AsignaEmpresaIsKeptInTheSession()
        {
            KNmFanum fanum = LoggedIn("secreto");
            fanum.AsignaEmpresa(new object[] { "420" });
            Assert.Equal("420", GenericOut(fanum)[1]);
        }

        [Fact]
        public void BuscarPathProgramaArregloAnswersOnePathAProgram()
        {
            object dataOut;
            LoggedIn("secreto").BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "p=1", "A", "ana", out dataOut);
            // Each program becomes "/" + user type + "/" + user code + "/" + program + "?" +
            // params, for example "/A/ana/NOM001?p=1".
            Assert.Equal(new object[] { "/A/ana/NOM001?p=1", "/A/ana/NOM002?p=1" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMTAnswersTheServersCount()
        {
            // The server answers with the length of its input, so three items give 3.
            Assert.Equal(3, LoggedIn("secreto").GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLAnswersTheResultOrTheReason()
        {
            KNmFanum fanum = LoggedIn("secreto");
            object dataOut;
            string error;
            Assert.Equal(0, fanum.EjecutarSQL(new object[] { "SELECT 1", "x" }, out dataOut, out error));
            // The reply is the SQL text followed by the count of the remaining items: two inputs
            // give { "SELECT 1", 1 }.
            Assert.Equal(new object[] { "SELECT 1", 1 }, (object[])dataOut);
            Assert.Equal(1, fanum.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("El texto SQL está vacío", error);
        }

        [Fact]
        public void AppliedUpdatesComeBackFromGetRecordsGetParamsAndProviderNames()
        {
            KNmFanum fanum = LoggedIn("secreto");
            int errors, recsOut;
            object owner = null;
            // The server stores the delta under the provider name and returns null; the assertion
            // expects that null to arrive as DBNull.Value.
            Assert.Same(DBNull.Value, fanum.AS_ApplyUpdates("dspEmpleados", new byte[] { 1, 2 }, 0, out errors, ref owner));
            Assert.Equal("dspEmpleados", owner);
            object parameters = DBNull.Value;
            // GetRecords answers with the stored delta and sets RecsOut to 1 because data exists;
            // with no stored data it would give 0.
            Assert.Equal(new byte[] { 1, 2 }, fanum.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            // The server puts the null CommandText into Params, and the test expects the client to
            // hand it back as "".
            Assert.Equal("", parameters);
            Assert.Equal(new byte[] { 1, 2 }, fanum.AS_GetParams("dspEmpleados", ref owner));
            // Only providers with a non-null stored value are listed, joined with commas, so the
            // single provider stored above gives "dspEmpleados".
            Assert.Equal("dspEmpleados", fanum.AS_GetProviderNames());
        }

        [Fact]
        public void AS_DataRequestSendsItsDataAndDbNullAsOneItem()
        {
            KNmFanum fanum = LoggedIn("secreto");
            Assert.Equal(2, fanum.AS_DataRequest("dsp", new object[] { "a", "b" }));
            // The server answers with the number of items it received, so the expected 1 shows
            // that DBNull.Value goes out as a single item.
            Assert.Equal(1, fanum.AS_DataRequest("dsp", DBNull.Value));
        }

        [Fact]
        public void AS_RowRequestAnswersTheRow()
        {
            object owner = null;
            Assert.Equal("fila", LoggedIn("secreto").AS_RowRequest("dsp", "fila", 1, ref owner));
            Assert.Equal("dsp", owner);
        }

        [Fact]
        public void AS_ExecuteAnswersInParams()
        {
            object parameters = null, owner = null;
            LoggedIn("secreto").AS_Execute("dsp", "UPDATE t", ref parameters, ref owner);
            // The server's AS_Execute writes the command text back into Params.
            Assert.Equal("UPDATE t", parameters);
        }

        [Fact]
        public void ServerFaultsArriveAsComExceptionsWithTheServersText()
        {
            KNmFanum fanum = LoggedIn("secreto");
            // The server throws a FaultException for an empty program code, and the test expects
            // it as a COMException carrying the same message.
            Assert.Equal("El código del programa está vacío",
                Assert.Throws<COMException>(() => fanum.ActualizarSalidas("")).Message);
            object parameters = null, owner = null;
            Assert.Equal("El comando a ejecutar está vacío",
                Assert.Throws<COMException>(() => fanum.AS_Execute("dsp", "", ref parameters, ref owner)).Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KNmFanum fanum = LoggedIn("secreto");
            fanum.Dispose();
            // Only the word "Disposed" is checked, not the full message.
            Assert.Contains("Disposed", Assert.Throws<COMException>(() => fanum.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ReconnectingCallsLogInAgainAfterADroppedSession()
        {
            KNmFanum fanum = LoggedIn("secreto");
            int recsOut;
            object owner = null, parameters = "";
            DropSession();
            // The new host has no providers, so GetRecords returns null rather than throwing.
            Assert.Null(fanum.AS_GetRecords("dsp", -1, out recsOut, 0, "", ref parameters, ref owner));
            // A user of "ana" on the new session shows that the client sent ProgramLogin again,
            // since a fresh AppServer starts with user set to null.
            Assert.Equal("ana", GenericOut(fanum)[0]);
        }

        /// <summary>
        /// Here the first call after a dropped session times out. Updates and SQL the server may
        /// already have run are not sent again.
        /// </summary>
        [Fact]
        public void OtherCallsReportTheInactivityMessageAfterADroppedSession()
        {
            KNmFanum fanum = LoggedIn("secreto");
            object dataOut, owner = null;
            string error;
            int errors;
            DropSession();
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => fanum.Generic(DBNull.Value, out dataOut)).Message);
            // Each client drops only its own session, so each of the four calls is the first call
            // after its own drop.
            KNmFanum other = LoggedIn("secreto");
            DropSession();
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => other.BuscarFechaServidor()).Message);
            KNmFanum updating = LoggedIn("secreto");
            DropSession();
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => updating.AS_ApplyUpdates("dsp", "delta", 0, out errors, ref owner)).Message);
            KNmFanum sql = LoggedIn("secreto");
            DropSession();
            Assert.EndsWith("ingrese nuevamente", Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
        }

        [Fact]
        public void AFailedLoginAgainReachesTheReconnectingCall()
        {
            // The server refuses this login, and the same refusal comes back when the client logs
            // in again after the drop.
            KNmFanum fanum = LoggedIn("");
            int recsOut;
            object owner = null, parameters = "";
            DropSession();
            // The refusal reaches the caller as a COMException carrying the server's text instead
            // of the GetRecords result.
            Assert.Equal("Usuario o contraseña vacíos",
                Assert.Throws<COMException>(() => fanum.AS_GetRecords("dsp", -1, out recsOut, 0, "", ref parameters, ref owner)).Message);
        }
    }
}
