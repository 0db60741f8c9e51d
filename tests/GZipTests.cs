/*
 * Checks that GZip.check returns the raw body only when it is gzip data that the server did not
 * declare in Content-Encoding. Fetch serves one canned response from a local HttpListener and
 * reads it through WWW, and each fact builds its body with Gzipped and asserts on what check
 * returns.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class GZipTests
{
	static byte[] Gzipped(string text)
	{
		// ToArray is called only after the using block has disposed the GZipStream, because
		// disposing it flushes the gzip trailer, and a closed MemoryStream can still give its
		// bytes.
		var ms = new MemoryStream();
		using (var gz = new GZipStream(ms, CompressionMode.Compress)) gz.Write(Encoding.UTF8.GetBytes(text));
		return ms.ToArray();
	}

	// Serves one request with the body, declaring gzip in Content-Encoding when asked, and fetches it through WWW.
	static WWW Fetch(byte[] body, bool declareGzip)
	{
		// Binding port 0 lets the OS choose a free port, which is then released, because an
		// HttpListener prefix needs an explicit port.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		// GetContext blocks until the request arrives, so serving runs on another task while this
		// thread pumps the engine frames that WWW needs.
		Task serve = Task.Run(() =>
		{
			HttpListenerContext ctx = listener.GetContext();
			if (declareGzip) ctx.Response.AddHeader("Content-Encoding", "gzip");
			ctx.Response.OutputStream.Write(body);
			ctx.Response.Close();
		});
		Engine.Reset();
		var www = new WWW("http://127.0.0.1:" + port + "/data");
		// At most 300 frames are stepped, ending early once isDone; the assertion below fails if
		// the download never finished.
		for (int i = 0; i < 300 && !www.isDone; i++) Engine.Step();
		// The wait is capped at five seconds so that a request that never arrived cannot hang the
		// test.
		serve.Wait(5000);
		listener.Stop();
		Assert.True(www.isDone);
		return www;
	}

	[Fact]
	public void GzipBodyWithoutTheHeaderIsReturned()
	{
		byte[] body = Gzipped("{\"res\":0}");
		Assert.Equal(body, GZip.check(Fetch(body, false)));
	}

	[Fact]
	public void GzipBodyDeclaredInTheHeaderIsNotReturned()
	{
		Assert.Null(GZip.check(Fetch(Gzipped("{\"res\":0}"), true)));
	}

	[Fact]
	public void PlainBodyIsNotReturned()
	{
		Assert.Null(GZip.check(Fetch(Encoding.UTF8.GetBytes("{\"res\":0}"), false)));
	}
}
