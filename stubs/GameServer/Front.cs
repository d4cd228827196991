// Part of the game server stand-in, not the server itself: the one port that the client reaches.
// The API comes over https (Constant.Protocol) and the files over http (the hosts the code names
// with http): a connection that begins with a TLS handshake is opened with the stand-in's own
// certificate, and every connection is then relayed to the HttpListener behind it.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public class Front
	{
		public readonly X509Certificate2 certificate;
		/// <summary>The prefix for the HttpListener behind the front, on a free port of 127.0.0.1.</summary>
		public readonly string listenerPrefix;
		readonly string host;
		readonly int listenerPort;
		readonly TcpListener tcp;

		public Front(int port)
		{
			host = "127.0.0.1:" + port;
			tcp = new TcpListener(IPAddress.Loopback, port);
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			listenerPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listenerPrefix = "http://127.0.0.1:" + listenerPort + "/";
			// A certificate of its own for 127.0.0.1, made at each start.
			var request = new CertificateRequest("CN=127.0.0.1", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			var names = new SubjectAlternativeNameBuilder();
			names.AddIpAddress(IPAddress.Loopback);
			request.CertificateExtensions.Add(names.Build());
			certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
		}

		/// <summary>Where the certificate of the stand-in at host:port is kept for the phone that trusts it.</summary>
		public static string CertificateFile(string host)
		{
			return Path.Combine(Path.GetTempPath(), "gameserver-" + host.Replace(':', '-') + ".pem");
		}

		public void Start()
		{
			tcp.Start();
			File.WriteAllText(CertificateFile(host), certificate.ExportCertificatePem());
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient client = tcp.AcceptTcpClient();
						Task.Run(() => Relay(client));
					}
				}
				catch (Exception) { }
			}) { IsBackground = true, Name = "GameServer front" }.Start();
		}

		public void Stop()
		{
			tcp.Stop();
		}

		void Relay(TcpClient client)
		{
			using (client)
			using (var inner = new TcpClient())
			{
				try
				{
					Stream outer = client.GetStream();
					var first = new byte[1];
					// 22: a TLS record that opens a handshake.
					if (client.Client.Receive(first, SocketFlags.Peek) == 1 && first[0] == 22)
					{
						var tls = new SslStream(outer);
						tls.AuthenticateAsServer(certificate);
						outer = tls;
					}
					inner.Connect(IPAddress.Loopback, listenerPort);
					NetworkStream listened = inner.GetStream();
					outer.CopyToAsync(listened);
					// The listener closes each connection after its answer.
					listened.CopyTo(outer);
				}
				catch (Exception) { }
			}
		}
	}
}
