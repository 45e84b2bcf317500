using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Starts a stand-in server of stubs/ (an ASP.NET .asmx/.aspx app folder) with stubs/serve.sh on
/// 127.0.0.1:port, waits until it answers, and stops it on Dispose.
/// </summary>
public sealed class StandInServer : IDisposable
{
    private readonly Process process;
    private readonly StringBuilder output = new StringBuilder();

    /// <param name="appFolder">the app folder, absolute or relative to the repo root, e.g. "stubs/UpdateServer"</param>
    /// <param name="probePath">a page whose answer shows the server is ready, e.g. "ZXGXInterface.asmx"</param>
    public StandInServer(string appFolder, int port, string probePath = "")
    {
        BaseUrl = "http://127.0.0.1:" + port + "/";
        if (IsListening(port))
            throw new InvalidOperationException("port " + port + " is already in use");
        ProcessStartInfo info = new ProcessStartInfo("bash", Quote(Path.Combine(RepoRoot, "stubs", "serve.sh")) + " "
            + Quote(Path.GetFullPath(Path.Combine(RepoRoot, appFolder))) + " " + port);
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        DateTime until = DateTime.Now.AddSeconds(120);
        while (!Answers(BaseUrl + probePath))
        {
            if (process.HasExited || DateTime.Now > until)
            {
                Dispose();
                throw new InvalidOperationException("the stand-in server for " + appFolder + " did not start:\n" + Output);
            }
            Thread.Sleep(300);
        }
    }

    public string BaseUrl { get; private set; }

    public string Output
    {
        get { lock (output) return output.ToString(); }
    }

    /// <summary>The folder holding Security.sln, found upwards from the test assembly's folder.</summary>
    public static string RepoRoot
    {
        get
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Security.sln")))
            {
                dir = Path.GetDirectoryName(dir);
                if (dir == null)
                    throw new InvalidOperationException("Security.sln not found above the test assembly");
            }
            return dir;
        }
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            // serve.sh stops nginx and fastcgi-mono-server4 on SIGTERM (a plain Kill would leave them running).
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            if (!process.WaitForExit(20000))
                process.Kill();
        }
        process.WaitForExit();
        process.Dispose();
    }

    private static bool Answers(string url)
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 60000;
            using (request.GetResponse())
                return true;
        }
        catch (WebException ex)
        {
            // Until fastcgi-mono-server4 is up, nginx answers 502.
            using (HttpWebResponse response = ex.Response as HttpWebResponse)
                return response != null && (int)response.StatusCode < 500;
        }
    }

    private static bool IsListening(int port)
    {
        try
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
                return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    private static string Quote(string s)
    {
        return "\"" + s + "\"";
    }
}
