/*
 * Runs a blocking HTTP listener on its own thread that serves two endpoints to browser pages from
 * a fixed set of allowed origins. RunService starts the thread, whose Run method builds the prefix
 * from ip and port, starts listening and handles one request at a time in an endless loop. Each
 * request gets CORS headers, is refused with 403 unless its Origin header passes IsApprovedOrigin
 * for a listed site, and is otherwise routed by exact URL to printer listing or document printing.
 * Every step is reported through the SocetLog callback supplied by the caller.
 */
using NortaRen.Enum;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace NortaRen.Model
{
    public class ManagementSocet
    {
        private SocetLog socetLog;
        private string ip;
        private int port;
        /// <summary>
        /// Created inside Run on the worker thread, so it stays null until that thread has started;
        /// StopService depends on it.
        /// </summary>
        private HttpListener listener;
        /// <summary>
        /// Set by Run and reused to build the exact URLs each route is matched against.
        /// </summary>
        private string urlListener = "";
        private Thread mainThread;

        /// <summary>
        /// Only stores settings; nothing listens until RunService is called.
        /// </summary>
        public ManagementSocet(string ip, int port, SocetLog socetLog)
        {
            this.ip = ip;
            this.port = port;
            this.socetLog = socetLog;
        }
        /// <summary>
        /// Starts Run on a new thread, which is a foreground thread by default, so it keeps running
        /// until StopService aborts it or Run ends.
        /// </summary>
        public void RunService()
        {
            mainThread = new Thread(Run);
            mainThread.Start();


        }
        /// <summary>
        /// Stops the listener, aborts the Run thread and logs a Disconnect entry; it must follow
        /// RunService once Run has created the listener.
        /// </summary>
        public void StopService()
        {
            listener.Stop();
            mainThread.Abort();
            socetLog(new HttpListenerLogModel { Description = "Stop Service  ", LogType = HttpListenerLogTypeEnum.Disconnect });
        }
        /// <summary>
        /// Invoked on the Run thread for every entry except the one StopService writes, which runs
        /// on the caller's thread.
        /// </summary>
        public delegate void SocetLog(HttpListenerLogModel data);

        private void Run()
        {

            urlListener = "http://" + ip + ":" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(urlListener);
            // Negotiate is accepted when a client offers it, but anonymous requests are also
            // allowed, so browser pages need no login.
            listener.AuthenticationSchemes = AuthenticationSchemes.Negotiate | AuthenticationSchemes.Anonymous;
            try
            {
                // If Start fails, for example because the port is taken or the prefix cannot be
                // registered, control goes to the outer catch and the thread ends after a
                // Disconnect log.
                listener.Start();
                socetLog(new HttpListenerLogModel { Description = "Port " + port + " : Listening... ", LogType = HttpListenerLogTypeEnum.Connected });

                while (true)
                {
                    // Blocks until a request arrives; requests are served one at a time, so a slow
                    // print delays every later caller.
                    var context = listener.GetContext();
                    var request = context.Request;
                    var response = context.Response;

                    // Added before the origin check, so 403 and 404 responses also carry CORS
                    // headers and a browser can read their body.
                    response.Headers.Add("Access-Control-Allow-Origin", "*");
                    response.Headers.Add("Access-Control-Allow-Headers", "Content-Type");
                    response.Headers.Add("Access-Control-Allow-Methods", "POST");


                    #region approved origins
                    // A missing or blank Origin, as from a non-browser client, is refused, as is
                    // any origin matching none of the six listed sites under IsApprovedOrigin's
                    // rule of exact scheme and host with an optional numeric port.
                    if (request.Headers.Get("Origin") == null || request.Headers.Get("Origin").Trim() == ""
                        || (request.Headers.Get("Origin") != "" && !IsApprovedOrigin(request.Headers.Get("Origin"), "https://pos-d.shop.example")
                        && !IsApprovedOrigin(request.Headers.Get("Origin"), "https://pos-b.shop.example")
                        && !IsApprovedOrigin(request.Headers.Get("Origin"), "https://pos.shop.example")
                        && !IsApprovedOrigin(request.Headers.Get("Origin"), "https://kiosk-d.shop.example")
                        && !IsApprovedOrigin(request.Headers.Get("Origin"), "https://kiosk-b.shop.example")
                        && !IsApprovedOrigin(request.Headers.Get("Origin"), "https://kiosk.shop.example")))
                    {
                        // Closing the output stream sends the response and frees the loop for the
                        // next request.
                        string responseString = "Error 403 Access Denied";
                        // Set the status code for the response
                        context.Response.StatusCode = 403;
                        context.Response.StatusDescription = "Error 403 Access Denied";
                        byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                        response.OutputStream.Write(buffer, 0, buffer.Length);
                        response.OutputStream.Close();
                        socetLog(new HttpListenerLogModel { Description = "Access Denied ", LogType = HttpListenerLogTypeEnum.Log });

                    }
                    #endregion


                    else
                    {


                        // Errors from either route are caught here, so one bad request does not
                        // end the loop.
                        try
                        {
                            //Get Printers
                            if (request.Url.ToString() == urlListener + RequestTypeEnum.Getprinters.ToString())
                            {
                                // Reached only when the whole URL string equals prefix plus
                                // Getprinters, so a query string or different path casing falls to
                                // the 404 branch.
                                RequestPrinters requestPrinters = new RequestPrinters();
                                // Newtonsoft writes PrinterStatus as its numeric enum value by
                                // default, e.g. 1 for Active.
                                string responseString = JsonConvert.SerializeObject(requestPrinters.GetPrinters());
                                // Set the status code for the response
                                context.Response.StatusCode = 200;
                                context.Response.StatusDescription = "OK";
                                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                response.OutputStream.Write(buffer, 0, buffer.Length);
                                response.OutputStream.Close();
                                socetLog(new HttpListenerLogModel { Description = "Request a printer list and Send printer list ", LogType = HttpListenerLogTypeEnum.Log });
                            }

                            // Print Document
                            else if (request.Url.ToString() == urlListener + RequestTypeEnum.PrintDocument.ToString())
                            {
                                socetLog(new HttpListenerLogModel { Description = "1 : ", LogType = HttpListenerLogTypeEnum.Log });
                                string text = "";
                                // Decodes the body with the charset the client declared, and reads
                                // it fully before parsing.
                                using (var body = new StreamReader(request.InputStream, request.ContentEncoding))
                                {
                                    text = body.ReadToEnd();
                                }
                                socetLog(new HttpListenerLogModel { Description = "text  " + text, LogType = HttpListenerLogTypeEnum.Log });

                                socetLog(new HttpListenerLogModel { Description = "text  Length : " + text.Length.ToString(), LogType = HttpListenerLogTypeEnum.Log });
                                // Expects JSON like
                                // {"IdRequest":5,"CommandTypeEnum":1,"PrinterName":"Receipt","PrinterData":"Hello"},
                                // where 1 is PrintText; malformed JSON throws, and an empty body
                                // yields null, which fails in RequestPrint, both handled by the
                                // catch below.
                                RequestModel requestModel = JsonConvert.DeserializeObject<RequestModel>(text);
                                RequestPrintDocument requestPrintDocument = new RequestPrintDocument();
                                // Synchronous, so the response is sent only after printing
                                // finishes or fails; print failures come back as a
                                // ResultPrintModel with status 200, not as an HTTP error.
                                var result = requestPrintDocument.RequestPrint(requestModel);
                                string responseString = JsonConvert.SerializeObject(result);
                                // Set the status code for the response
                                context.Response.StatusCode = 200;
                                context.Response.StatusDescription = "OK";
                                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                response.OutputStream.Write(buffer, 0, buffer.Length);
                                response.OutputStream.Close();
                                socetLog(new HttpListenerLogModel { Description = "Print request And file printing ", LogType = HttpListenerLogTypeEnum.Log });
                            }



                            else
                            {
                                // Any URL other than the two routes gets 404 with this text.
                                string responseString = "Error Request not defined";
                                // Set the status code for the response
                                context.Response.StatusCode = 404;
                                context.Response.StatusDescription = responseString;
                                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                response.OutputStream.Write(buffer, 0, buffer.Length);
                                response.OutputStream.Close();
                                socetLog(new HttpListenerLogModel { Description = "Incorrect request ", LogType = HttpListenerLogTypeEnum.Log });
                            }
                        }
                        catch (Exception ex)
                        {
                            // A ThreadAbortException from StopService is recognised by its type
                            // and is not logged.
                            if (!(ex is ThreadAbortException))
                            {
                                // Failures inside a route are answered with the same 404 text as
                                // an unknown URL; the exception message appears only in the log.
                                socetLog(new HttpListenerLogModel { Description = "Error Receiving Data : " + ex.Message, LogType = HttpListenerLogTypeEnum.Log });
                                string responseString = "Error Request not defined";
                                // Set the status code for the response
                                context.Response.StatusCode = 404;
                                context.Response.StatusDescription = responseString;
                                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                                response.OutputStream.Write(buffer, 0, buffer.Length);
                                response.OutputStream.Close();
                                socetLog(new HttpListenerLogModel { Description = "Bad Request ", LogType = HttpListenerLogTypeEnum.Log });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when Start fails or the loop itself throws; the thread then ends and
                // nothing listens until RunService is called again.
                if (!(ex is ThreadAbortException))
                {
                    socetLog(new HttpListenerLogModel { Description = "Difficulty listening to the connection : " + ex.Message, LogType = HttpListenerLogTypeEnum.Disconnect });
                }
            }
        }

        /// <summary>
        /// Accepts the origin when, after trimming and lowercasing, it equals site or is site
        /// followed by a colon and only digits: site + ":8443" passes, while site + ":", site +
        /// ":80x" and site + "x" fail.
        /// </summary>
        private static bool IsApprovedOrigin(string origin, string site)
        {
            // Only the origin is lowercased, so site must already be lowercase to ever match.
            string value = origin.Trim().ToLower();
            if (value == site)
                return true;
            if (!value.StartsWith(site + ":"))
                return false;
            // Text after the colon; e.g. ":8443" leaves "8443", checked digit by digit below.
            string portPart = value.Substring(site.Length + 1);
            if (portPart.Length == 0)
                return false;
            foreach (char c in portPart)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }


    }
}
