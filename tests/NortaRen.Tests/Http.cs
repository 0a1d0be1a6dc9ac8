/*
 * Sends real HTTP requests over loopback to the listener and runs the spooler's command-line tools
 * to read what it holds. Send returns the status and body for error statuses too, so callers can
 * check refusals. NewestPageHeight chains two tools: lpstat finds the queue's highest job number,
 * then ipptool fetches that job's attributes, from which the page height is parsed. Run sets the C
 * locale so the tools print the form the regular expressions match.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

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
            // With no proxy, the request goes straight to the loopback listener rather than
            // through any proxy configured on the machine.
            request.Proxy = null;
            request.Timeout = 15000;
            if (origin != null)
                request.Headers["Origin"] = origin;
            // A body makes the request a POST; null leaves the default GET.
            if (body != null)
            {
                request.Method = "POST";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            // GetResponse throws WebException for 4xx and 5xx statuses; the filter takes the
            // response carried by the exception, while errors with no response, such as a refused
            // connection, propagate to the caller.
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
            return Run("lpstat", arguments);
        }

        /// <summary>
        /// The page height in points that the newest job on the queue was sent with, from its
        /// PageSize attribute ("Custom.204x30").
        /// </summary>
        public static int NewestPageHeight(string queue)
        {
            int job = 0;
            // Matches lines like "NortaRen-Receipt-17 ..." and keeps the largest number; a line
            // "NortaRen-Receipt-Off-3" does not match because "Off" is not digits.
            foreach (Match line in Regex.Matches(Lpstat("-W all -o " + queue), "^" + queue + @"-(\d+) ", RegexOptions.Multiline))
                job = Math.Max(job, int.Parse(line.Groups[1].Value));
            string attributes = Run("ipptool", "-tv ipp://localhost/jobs/" + job + " get-job-attributes.test");
            // From "PageSize (keyword) = Custom.204x30", the group captures 30.
            return int.Parse(Regex.Match(attributes, @"PageSize \S+ = Custom\.\d+x(\d+)").Groups[1].Value);
        }

        private static string Run(string tool, string arguments)
        {
            var start = new ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["LC_ALL"] = "C";
            using (var process = Process.Start(start))
            {
                // Output is read to the end before waiting, since a process blocked on a full
                // output pipe would never exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
