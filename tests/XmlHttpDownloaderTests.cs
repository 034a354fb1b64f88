using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using lorreBex;
using Xunit;

/// <summary>
/// Each test serves its own answers from an HttpListener on 127.0.0.1 and pumps the message loop
/// so that the control's timer runs.
/// </summary>
public class XmlHttpDownloaderTests : IDisposable
{
	readonly HttpListener m_listener = new HttpListener();
	readonly string m_url;
	readonly XmlHttpDownloader m_downloader = new XmlHttpDownloader();
	Action<HttpListenerContext> m_handle;
	int m_changes, m_arrived, m_errors;

	public XmlHttpDownloaderTests()
	{
		// Port 0 lets the OS pick a free port, which is released again for HttpListener to take;
		// another process could grab it in between.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		m_url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
		probe.Stop();
		m_listener.Prefixes.Add(m_url);
		m_listener.Start();
		Task.Run(() =>
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context = m_listener.GetContext();
				// Each request runs on its own task, so a handler held back on release does not
				// block the accept loop. Closing the listener makes GetContext throw, which ends
				// this task.
				Task.Run(() => { m_handle(context); context.Response.Close(); });
			}
		});
		m_downloader.OnReadyStateChange += (s, e) => m_changes++;
		m_downloader.OnDateArrived += (s, e) => m_arrived++;
		m_downloader.OnDateErr += (s, e) => m_errors++;
	}

	public void Dispose()
	{
		m_listener.Close();
		m_downloader.Dispose();
	}

	static void Reply(HttpListenerContext context, byte[] body, string contentType = "text/plain")
	{
		context.Response.ContentType = contentType;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
	}

	/// <summary>
	/// DoEvents lets the downloader's timer messages run on the test thread. The result is checked
	/// once more after the loop, so success in the last slice still counts.
	/// </summary>
	static bool Pump(Func<bool> until, int milliseconds = 10000)
	{
		var clock = Stopwatch.StartNew();
		while (!until() && clock.ElapsedMilliseconds < milliseconds)
		{
			Application.DoEvents();
			Thread.Sleep(10);
		}
		return until();
	}

	[Fact]
	public void GetRaisesStateChangesAndArrivesWithTheBody()
	{
		// Non-ASCII text makes byte and character counts differ: 12 bytes against 8 characters, so
		// the Content-Length check is a byte count.
		byte[] body = Encoding.UTF8.GetBytes("hello 世界");
		m_handle = context => Reply(context, body, "text/plain; charset=utf-8");
		m_downloader.Open("GET", m_url);
		m_downloader.Send();
		Assert.True(Pump(() => m_arrived == 1));
		Assert.True(m_changes > 0);
		Assert.Equal(0, m_errors);
		Assert.True(m_downloader.DownOK);
		Assert.Equal("hello 世界", m_downloader.ResponseText);
		Assert.Equal(200, m_downloader.StatusNow);
		Assert.Equal(body.Length.ToString(), m_downloader.getResponseHeaderNowContent_Length);
		Assert.Null(m_downloader.getResponseHeaderNowContent_Disposition);
		Assert.Equal(body, m_downloader.ResponseBodyNow);
	}

	[Fact]
	public void PostSendsTheHeaderAndTheBody()
	{
		string received = null;
		m_handle = context =>
		{
			received = $"{context.Request.HttpMethod} {context.Request.ContentType} {new StreamReader(context.Request.InputStream).ReadToEnd()}";
			Reply(context, new byte[0]);
		};
		m_downloader.Open("POST", m_url);
		m_downloader.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
		m_downloader.Send("a=1&b=2");
		Assert.True(Pump(() => m_arrived == 1));
		Assert.Equal("POST application/x-www-form-urlencoded a=1&b=2", received);
	}

	[Fact]
	public void NotFoundEmptyUrlAndUnwritableSaveFileEndInOnDateErr()
	{
		m_handle = context => context.Response.StatusCode = 404;
		m_downloader.Open("GET", m_url);
		m_downloader.Send();
		Assert.True(Pump(() => m_errors == 1));
		Assert.StartsWith("404", m_downloader.DownStatusInfo);
		Assert.False(m_downloader.DownOK);

		// An empty URL raises OnDateErr inside Open itself, with no Send and no pumping.
		m_downloader.Open("GET", "");
		Assert.Equal(2, m_errors);
		Assert.False(m_downloader.DownOK);

		m_handle = context => Reply(context, new byte[] { 1 });
		// The GUID directory is never created, so the body downloads but cannot be saved.
		m_downloader.Open("GET", m_url, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "file"));
		m_downloader.Send();
		Assert.True(Pump(() => m_errors == 3));
		Assert.False(m_downloader.DownOK);
		Assert.Equal(0, m_arrived);
	}

	[Fact]
	public void CloseOrDisposeDuringAHeldBackResponseRaisesNoOnDateArrived()
	{
		var release = new ManualResetEventSlim();
		m_handle = context =>
		{
			// The 5 second cap keeps a handler from hanging if release is never set.
			release.Wait(5000);
			Reply(context, new byte[] { 1 });
		};
		foreach (Action stop in new Action[] { m_downloader.Close, m_downloader.Dispose })
		{
			release.Reset();
			m_downloader.Open("GET", m_url);
			m_downloader.Send();
			// Gives the request time to reach the held-back handler before stopping.
			Pump(() => false, 300);
			stop();
			release.Set();
			// Leaves a late OnDateArrived a full second to show up.
			Pump(() => false, 1000);
			Assert.Equal(0, m_arrived);
			Assert.False(m_downloader.DownOK);
		}
	}

	[Fact]
	public void WebCodeDecodesAGb2312Body()
	{
		// No charset is sent, so only WebCode can tell the decoder the body is gb2312.
		m_handle = context => Reply(context, Encoding.GetEncoding("gb2312").GetBytes("你好，世界"));
		m_downloader.WebCode = "gb2312";
		m_downloader.Open("GET", m_url);
		m_downloader.Send();
		Assert.True(Pump(() => m_arrived == 1));
		Assert.Equal("你好，世界", m_downloader.ResponseText);
	}

	[Fact]
	public void SaveFileHoldsTheBodyAndASecondDownloadReplacesIt()
	{
		// Bytes 0, 255 and CR LF show the file is written unchanged rather than as text. The
		// one-byte second body shows the file is replaced, not overwritten in place.
		byte[][] bodies = { new byte[] { 0, 1, 2, 255, 254, 13, 10 }, new byte[] { 42 } };
		string path = Path.GetTempFileName();
		for (int i = 0; i < bodies.Length; i++)
		{
			// This captures i itself, not a copy; it holds because each request is served before
			// the loop advances.
			m_handle = context => Reply(context, bodies[i]);
			m_downloader.Open("GET", m_url, path);
			m_downloader.Send();
			Assert.True(Pump(() => m_arrived == i + 1));
			Assert.Equal(bodies[i], File.ReadAllBytes(path));
		}
		File.Delete(path);
	}
}
