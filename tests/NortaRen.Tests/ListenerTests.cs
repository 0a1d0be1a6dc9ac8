/*
 * Starts one listener on a free loopback port before any test in the class, stops it after all of
 * them, and reaches it only through real HTTP. The tests cover origin filtering, the printer list
 * drawn from the spooler's queues, text and image printing into the spooler, reported print
 * failures and 404 replies for undefined routes. Print posts a serialized request to PrintDocument
 * and requires HTTP 200 even when printing fails, so each outcome is read from the returned result
 * model.
 */
using Newtonsoft.Json;
using NortaRen.Enum;
using NortaRen.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace NortaRen.Tests
{
    /// <summary>
    /// One ManagementSocet on a free loopback port for the whole class, as the service runs it.
    /// </summary>
    public class ListenerFixture : IDisposable
    {
        public readonly int Port;
        private readonly ManagementSocet socet;

        public ListenerFixture()
        {
            // Port 0 lets the system choose a free port; the probe is stopped so the listener can
            // bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listening = new ManualResetEventSlim();
            // The Connected log entry signals that the listener is up, so the fixture waits on it
            // rather than sleeping for a fixed time.
            socet = new ManagementSocet("127.0.0.1", Port, log => { if (log.LogType == HttpListenerLogTypeEnum.Connected) listening.Set(); });
            socet.RunService();
            // Without that entry within 10 seconds, the constructor throws and every test in the
            // class fails.
            if (!listening.Wait(10000))
                throw new TimeoutException("the listener did not start on port " + Port);
        }

        public void Dispose()
        {
            socet.StopService();
        }
    }

    /// <summary>
    /// Needs the CUPS queues that .ci/run creates: NortaRen-Receipt (enabled), NortaRen-Receipt-Off
    /// (disabled) and NortaRen-PDF, NortaRen-Fax, NortaRen-xps and NortaRen-OffIce, all on
    /// file:///dev/null.
    /// </summary>
    public class ListenerTests : IClassFixture<ListenerFixture>
    {
        private const string Pos = "https://pos.shop.example";
        private const string Receipt = "NortaRen-Receipt";
        private readonly int port;

        public ListenerTests(ListenerFixture fixture)
        {
            port = fixture.Port;
        }

        /// <summary>
        /// Subdomains of shop.example, with or without a numeric port and in any letter case, are
        /// served; a missing, blank or bare-domain origin, or one with a non-numeric port, is
        /// refused.
        /// </summary>
        [Theory]
        [InlineData(null, 403)]
        [InlineData("  ", 403)]
        [InlineData("https://shop.example", 403)]
        [InlineData("https://kiosk-b.shop.example:8443", 200)]
        [InlineData("https://pos.shop.example:84a3", 403)]
        [InlineData("HTTPS://POS-D.SHOP.EXAMPLE", 200)]
        public void OnlyApprovedOriginsAreServed(string origin, int status)
        {
            var reply = Http.Send(port, "Getprinters", origin, null);
            Assert.Equal(status, reply.Status);
            if (status == 403)
                Assert.Equal("Error 403 Access Denied", reply.Body);
        }

        [Fact]
        public void GetprintersListsTheSpoolerQueuesButPdfFaxXpsAndOffice()
        {
            var reply = Http.Send(port, "Getprinters", Pos, null);

            Assert.Equal(200, reply.Status);
            var printers = JsonConvert.DeserializeObject<List<PrinterModel>>(reply.Body);
            // An enabled queue must come back Active with its device URI as PortName, and a
            // disabled one Inactive.
            Assert.Contains(printers, p => p.PrinterName == Receipt && p.PortName == "file:///dev/null" && p.PrinterStatus == PrinterStatusTypeEnum.Active);
            Assert.Contains(printers, p => p.PrinterName == "NortaRen-Receipt-Off" && p.PrinterStatus == PrinterStatusTypeEnum.Inactive);
            // Each queue appears as "printer NAME "; the trailing space stops "NortaRen-Receipt"
            // from matching "NortaRen-Receipt-Off". The skipped queues must exist in the spooler
            // yet be missing from the reply.
            string queues = Http.Lpstat("-p");
            foreach (var skipped in new[] { "NortaRen-PDF", "NortaRen-Fax", "NortaRen-xps", "NortaRen-OffIce" })
            {
                Assert.Contains("printer " + skipped + " ", queues);
                Assert.DoesNotContain(printers, p => p.PrinterName == skipped);
            }
        }

        [Fact]
        public void PrintTextAndImageLeaveJobsInTheSpooler()
        {
            // Earlier tests also leave jobs on this queue, so only the increase of two is checked.
            int jobsBefore = Jobs();

            // The name carries a ":extra" suffix and must still print to the Receipt queue.
            var text = Print(new RequestModel { IdRequest = 41, CommandTypeEnum = CommandTypeEnum.PrintText, PrinterName = Receipt + ":extra", PrinterData = "Receipt 41\nTotal 12.50" });
            var image = Print(new RequestModel { IdRequest = 42, CommandTypeEnum = CommandTypeEnum.PrintImage, PrinterName = Receipt, PrinterData = Png() });

            Assert.Equal((41, ResultStatusTypeEnum.Printed, "Printed"), (text.IdRequest, text.ResultStatusType, text.ResultData));
            Assert.Equal((42, ResultStatusTypeEnum.Printed, "Printed"), (image.IdRequest, image.ResultStatusType, image.ResultData));
            Assert.Equal(jobsBefore + 2, Jobs());
        }

        [Fact]
        public void TextLinesWiderThanTheReceiptWrapOntoMoreLines()
        {
            Print(new RequestModel { IdRequest = 43, CommandTypeEnum = CommandTypeEnum.PrintText, PrinterName = Receipt, PrinterData = "Receipt 43\nTotal 12.50" });
            // Two short lines give the baseline height; the single long line that follows must
            // give a taller page.
            int twoLines = Http.NewestPageHeight(Receipt);
            Print(new RequestModel { IdRequest = 44, CommandTypeEnum = CommandTypeEnum.PrintText, PrinterName = Receipt, PrinterData = "Receipt 44: two coffees, one large cake and a bottle of water, total 12.50" });

            Assert.True(Http.NewestPageHeight(Receipt) > twoLines, "a line wider than 284 px was clipped to one line");
        }

        [Theory]
        [InlineData(CommandTypeEnum.PrintText, "NortaRen-Receipt-Off", "text", ResultStatusTypeEnum.PrinterDeviceOff)]
        [InlineData(CommandTypeEnum.PrintText, "NoSuchQueue", "text", ResultStatusTypeEnum.PrintNotFound)]
        [InlineData(CommandTypeEnum.PrintImage, Receipt, "not base64!", ResultStatusTypeEnum.UnknownError)]
        public void PrintFailuresAreReported(CommandTypeEnum command, string printer, string data, ResultStatusTypeEnum expected)
        {
            // Each failure still gets HTTP 200, with ResultData equal to the status name: a
            // disabled queue gives PrinterDeviceOff, an unknown queue PrintNotFound and invalid
            // base64 UnknownError.
            var result = Print(new RequestModel { IdRequest = 7, CommandTypeEnum = command, PrinterName = printer, PrinterData = data });

            Assert.Equal((7, expected, expected.ToString()), (result.IdRequest, result.ResultStatusType, result.ResultData));
        }

        [Theory]
        [InlineData("PrintDocument", "this is no request")]
        [InlineData("Unknown", null)]
        public void UndefinedRequestsGet404(string path, string body)
        {
            // A non-JSON body posted to PrintDocument gets the same 404 reply as an unknown path.
            Assert.Equal((404, "Error Request not defined"), Http.Send(port, path, Pos, body));
        }

        private ResultPrintModel Print(RequestModel request)
        {
            var reply = Http.Send(port, "PrintDocument", Pos, JsonConvert.SerializeObject(request));
            Assert.Equal(200, reply.Status);
            return JsonConvert.DeserializeObject<ResultPrintModel>(reply.Body);
        }

        private static int Jobs()
        {
            // With "-W all", lpstat lists completed jobs too, one per line, so the count only
            // grows as jobs are sent.
            return Http.Lpstat("-W all -o " + Receipt).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        private static string Png()
        {
            // A 40x20 PNG, white with a black bar, base64-encoded as PrintImage expects in
            // PrinterData.
            using (var bitmap = new Bitmap(40, 20))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.FillRectangle(Brushes.Black, 5, 5, 30, 10);
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
