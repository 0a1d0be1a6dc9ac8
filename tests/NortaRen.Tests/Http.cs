using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace NortaRen.Tests
{
    /// <summary>
    /// Real HTTP requests to the listener, and the CUPS command-line tools for what the spooler holds.
    /// </summary>
    internal static class Http
    {
        public static (int Status, string Body) Send(int port, string path, string origin, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/" + path);
            request.Proxy = null;
            request.Timeout = 15000;
            if (origin != null)
                request.Headers["Origin"] = origin;
            if (body != null)
            {
                request.Method = "POST";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return ((int)response.StatusCode, reader.ReadToEnd());
        }

        public static string Lpstat(string arguments)
        {
            var start = new ProcessStartInfo("lpstat", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["LC_ALL"] = "C";
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
