using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Starts the property data stand-in server (stubs/PropertyApi, copied beside the tests by the
	/// project reference) on a free loopback port and makes it this process's HTTP proxy, so the
	/// app's unchanged http://propertyapi.example URLs reach it.
	/// </summary>
	public class ServerFixture : IDisposable
	{
		readonly Process server;

		public int Port { get; }
		public string Url => "http://127.0.0.1:" + Port;

		public ServerFixture()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();

			string dll = Path.Combine(AppContext.BaseDirectory, "PropertyApi.dll");
			string host = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
			server = Process.Start(new ProcessStartInfo(host) { ArgumentList = { dll, "--urls", Url }, UseShellExecute = false });

			using (var client = new HttpClient(new HttpClientHandler { UseProxy = false }))
			{
				for (int i = 0; ; i++)
				{
					try
					{
						client.GetAsync(Url + "/photos/1.png").Result.EnsureSuccessStatusCode();
						break;
					}
					catch (Exception) when (i < 300 && !server.HasExited)
					{
						Thread.Sleep(100);
					}
				}
			}

			var proxy = new WebProxy(Url);
			HttpClient.DefaultProxy = proxy;
			WebRequest.DefaultWebProxy = proxy;
		}

		public void Dispose()
		{
			server.Kill(true);
			server.WaitForExit();
		}
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<ServerFixture>
	{
	}
}
