using System;
using System.Windows.Forms;
using lorreBex;

/// <summary>
/// Downloads URL with an XmlHttpDownloader: example URL [SAVEFILE] [WEBCODE]
/// </summary>
static class Program
{
	/// <summary>
	/// Application.Run below pumps Windows Forms messages on this thread, and Windows Forms expects
	/// a single-threaded apartment for that.
	/// </summary>
	[STAThread]
	static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.Error.WriteLine("usage: example URL [SAVEFILE] [WEBCODE]");
			return 2;
		}
		var downloader = new XmlHttpDownloader();
		if (args.Length > 2)
			downloader.WebCode = args[2];
		// -1 means neither event has fired yet; the process ends with 0 on arrival, 1 on error, 2
		// on bad usage.
		int exitCode = -1;
		downloader.OnReadyStateChange += (s, e) => Console.WriteLine(downloader.DownStatusInfo);
		downloader.OnDateArrived += (s, e) =>
		{
			Console.WriteLine($"{downloader.StatusNow} {downloader.StatusTextNow}");
			Console.WriteLine($"Content-Type: {downloader.getResponseHeaderNowContent_Type}");
			Console.WriteLine($"Content-Length: {downloader.getResponseHeaderNowContent_Length}");
			Console.WriteLine(string.IsNullOrEmpty(downloader.SaveFile) ? downloader.ResponseText : $"saved to {downloader.SaveFile}");
			exitCode = 0;
			Application.Exit();
		};
		downloader.OnDateErr += (s, e) =>
		{
			Console.WriteLine(downloader.DownStatusInfo);
			exitCode = 1;
			Application.Exit();
		};
		// An empty SAVEFILE prints the body instead, so WEBCODE can be given without a file.
		if (args.Length > 1 && args[1] != "")
			downloader.Open("GET", args[0], args[1]);
		else
			downloader.Open("GET", args[0]);
		// Open can already have raised OnDateErr, as it does for an empty URL in the tests, so
		// Send and the loop are skipped then.
		if (exitCode < 0)
			downloader.Send();
		if (exitCode < 0)
			Application.Run();
		return exitCode;
	}
}
