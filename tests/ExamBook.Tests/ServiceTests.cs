using System;
using System.Net;
using System.Net.Sockets;
using ExamBook.Code;
using SerializeClient;
using WpfControlLibrary;
using Xunit;

namespace ExamBook.Tests
{
    /// <summary>
    /// Клиент сервиса разработчика против заглушки на loopback: копия не оплачена
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly ExamServer.Server server;

        public ServiceTests()
        {
            int port = FreePort();
            server = new ExamServer.Server(port, "2.0.0.0");
            server.Start();
            PointAt(port);
        }

        public void Dispose()
        {
            server.Stop();
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system choose an unused port, which is read back from
            // LocalEndpoint and then released for the server to use.
            TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return port;
        }

        private static void PointAt(int port)
        {
            Pathes.pathVersion = string.Format("http://127.0.0.1:{0}/", port);
            Pathes.pathTickets = string.Format("http://127.0.0.1:{0}/pdd/", port);
        }

        [Fact]
        public void PaymentAndCouponAreNotFound()
        {
            Assert.Equal(string.Empty, Computing.CheckPayment(Computing.User_id));
            Assert.Equal(string.Empty, Computing.CouponPayment(Computing.User_id, "0123456789ABCDE"));
        }

        [Fact]
        public void WithoutServerPaymentChecksComeBackNull()
        {
            // Points the client at a new port where nothing listens, so the requests fail and both
            // checks return null instead of an empty string.
            PointAt(FreePort());
            Assert.Null(Computing.CheckPayment(Computing.User_id));
            Assert.Null(Computing.CouponPayment(Computing.User_id, "0123456789ABCDE"));
        }

        [Fact]
        public void ClientReadsVersionFromService()
        {
            DataTransport data = new DataTransport();
            new Client().ExecutePHP(ref data);
            Assert.Equal("2.0.0.0", data.Version);
            Assert.Equal(Command.None, data.Command);
        }
    }
}
