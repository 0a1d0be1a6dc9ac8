/*
 * Turns a RequestModel into a printed page and reports the outcome as a ResultPrintModel.
 * RequestPrint dispatches on the command type; PrintImage and PrintText first look up the printer
 * through RequestPrinters by the part of PrinterName before any colon, and only an Active printer
 * is sent a job. printImage decodes base64 into a bitmap and printText renders wrapped text into
 * one; both then threshold it to black and white, set a custom paper 284 units wide and call
 * Print, which raises pd_PrintPage.
 */
using NortaRen.Enum;
using NortaRen.Model;
using System;
using System.IO;
using System.Drawing.Printing;

namespace NortaRen
{
    public class RequestPrintDocument
    {
        public RequestPrintDocument()
        {
        }
        /// <summary>
        /// Returns a result carrying the request's IdRequest for every command value; a null
        /// requestModel throws at the switch.
        /// </summary>
        public ResultPrintModel RequestPrint(RequestModel requestModel)
        {
            ResultPrintModel resultPrintModel = new ResultPrintModel();
            switch (requestModel.CommandTypeEnum)
            {
                case CommandTypeEnum.PrintImage:
                    resultPrintModel = PrintImage(requestModel);
                    break;
                case CommandTypeEnum.PrintText:
                    resultPrintModel = PrintText(requestModel);
                    break;
                // Reached for numeric command values outside the enum, such as 7 sent in the JSON.
                default:
                    resultPrintModel.ResultStatusType = ResultStatusTypeEnum.UnknownPrinterFileType;
                    resultPrintModel.ResultData = ResultStatusTypeEnum.UnknownPrinterFileType.ToString();
                    break;

            }
            // Set after dispatch because the helpers build fresh models without the id.
            resultPrintModel.IdRequest = requestModel.IdRequest;
            return resultPrintModel;
        }
        /// <summary>
        /// The printer status is checked before PrinterData is touched, so an offline or missing
        /// printer is reported without decoding anything.
        /// </summary>
        private ResultPrintModel PrintImage(RequestModel requestModel)
        {
            ResultPrintModel resultPrintModel = new ResultPrintModel();
            RequestPrinters requestPrinters = new RequestPrinters();
            // "Receipt:USB001" looks up "Receipt"; anything after the first colon is ignored, and
            // the lookup is case-insensitive. A null PrinterName throws here, outside any try, and
            // reaches the listener's catch.
            PrinterModel printer = requestPrinters.CheckStatusPrinter(requestModel.PrinterName.Split(':')[0].Trim());
            switch (printer.PrinterStatus)
            {
                case PrinterStatusTypeEnum.Inactive:
                    resultPrintModel.ResultStatusType = ResultStatusTypeEnum.PrinterDeviceOff;
                    resultPrintModel.ResultData = ResultStatusTypeEnum.PrinterDeviceOff.ToString();
                    return resultPrintModel;

                case PrinterStatusTypeEnum.NotFound:
                    resultPrintModel.ResultStatusType = ResultStatusTypeEnum.PrintNotFound;
                    resultPrintModel.ResultData = ResultStatusTypeEnum.PrintNotFound.ToString();
                    return resultPrintModel;
                default: //(PrinterStatusTypeEnum.Active)
                    return printImage(requestModel.PrinterData.Trim(), printer);
            }
        }
        private ResultPrintModel PrintText(RequestModel requestModel)
        {
            ResultPrintModel resultPrintModel = new ResultPrintModel();
            RequestPrinters requestPrinters = new RequestPrinters();
            // Same lookup and status mapping as PrintImage.
            PrinterModel printer = requestPrinters.CheckStatusPrinter(requestModel.PrinterName.Split(':')[0].Trim());
            switch (printer.PrinterStatus)
            {
                case PrinterStatusTypeEnum.Inactive:
                    resultPrintModel.ResultStatusType = ResultStatusTypeEnum.PrinterDeviceOff;
                    resultPrintModel.ResultData = ResultStatusTypeEnum.PrinterDeviceOff.ToString();
                    return resultPrintModel;

                case PrinterStatusTypeEnum.NotFound:
                    resultPrintModel.ResultStatusType = ResultStatusTypeEnum.PrintNotFound;
                    resultPrintModel.ResultData = ResultStatusTypeEnum.PrintNotFound.ToString();
                    return resultPrintModel;
                default: //(PrinterStatusTypeEnum.Active)
                    return printText(requestModel.PrinterData.Trim(), printer);
            }
        }

        #region private

        /// <summary>
        /// Any exception, from bad base64, an unreadable image or the print call, becomes
        /// UnknownError; Printed only means Print returned without throwing.
        /// </summary>
        private ResultPrintModel printImage(string imgBase64, PrinterModel printer)
        {
            ResultPrintModel resultPrintModel = new ResultPrintModel();
            try
            {
                byte[] bytes = Convert.FromBase64String(imgBase64);
                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    // Copying into a new Bitmap keeps the image usable after the MemoryStream is
                    // disposed, since an image read by Image.FromStream needs its stream open.
                    myBitmap = new System.Drawing.Bitmap(System.Drawing.Image.FromStream(ms));
                }

                // PaperSize takes hundredths of an inch, so the page is 2.84 inches wide.
                pageWidth = 284;
                // Keeps the aspect ratio, with the long cast avoiding int overflow in the
                // multiply; a 568x1000 image gives 1000 * 284 / 568 = 500.
                pageHeight = (int)((long)myBitmap.Height * pageWidth / myBitmap.Width);
                myBitmap = make_bw(myBitmap);

                var pd = new PrintDocument();
                pd.PrinterSettings.PrinterName = printer.PrinterName;
                // The page is drawn later by pd_PrintPage from the myBitmap, pageWidth and
                // pageHeight fields, so these must be set before Print and one instance must not
                // print two jobs at once.
                pd.PrintPage += pd_PrintPage;

                // StandardPrintController prints without the default progress dialog.
                pd.PrintController = new System.Drawing.Printing.StandardPrintController();
                // Paper height follows the image so the whole picture fits on one page.
                pd.DefaultPageSettings.PaperSize = new PaperSize("custom", pageWidth, pageHeight);

                // Zero margins so drawing at 0,0 starts at the page edge.
                pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                pd.PrinterSettings.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                // Runs pd_PrintPage during this call; HasMorePages is left false, so exactly one
                // page is printed.
                pd.Print();
                resultPrintModel.ResultStatusType = ResultStatusTypeEnum.Printed;
                resultPrintModel.ResultData = ResultStatusTypeEnum.Printed.ToString();

            }
            catch (Exception)
            {
                resultPrintModel.ResultStatusType = ResultStatusTypeEnum.UnknownError;
                resultPrintModel.ResultData = ResultStatusTypeEnum.UnknownError.ToString();
            }
            return resultPrintModel;
        }

        private ResultPrintModel printText(string text, PrinterModel printer)
        {
            ResultPrintModel resultPrintModel = new ResultPrintModel();
            try
            {
                // Adds a newline after every 284th character; DrawString also wraps at the
                // 284-pixel width.
                string textToPrint = FormatString(text);
                myBitmap = CreateBitmapImage(textToPrint);

                pageWidth = 284;
                // CreateBitmapImage always returns a bitmap 284 wide, so the divisor is 1 and the
                // page height equals the bitmap height.
                pageHeight = myBitmap.Height / (myBitmap.Width / pageWidth);
                myBitmap = make_bw(myBitmap);

                var pd = new PrintDocument();
                pd.PrinterSettings.PrinterName = printer.PrinterName;
                pd.PrintPage += pd_PrintPage;

                pd.PrintController = new System.Drawing.Printing.StandardPrintController();

                pd.DefaultPageSettings.PaperSize = new PaperSize("custom", pageWidth, pageHeight);

                pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                pd.PrinterSettings.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                pd.Print();
                resultPrintModel.ResultStatusType = ResultStatusTypeEnum.Printed;
                resultPrintModel.ResultData = ResultStatusTypeEnum.Printed.ToString();
            }
            catch (Exception)
            {
                resultPrintModel.ResultStatusType = ResultStatusTypeEnum.UnknownError;
                resultPrintModel.ResultData = ResultStatusTypeEnum.UnknownError.ToString();
            }
            return resultPrintModel;
        }

        /// <summary>
        /// Stretches myBitmap into a pageWidth by pageHeight rectangle at the top-left, matching
        /// the custom paper set before Print.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {

            System.Drawing.Rectangle origin = new System.Drawing.Rectangle(0, 0, pageWidth, pageHeight);
            e.Graphics.DrawImage(myBitmap, origin);
        }

        /// <summary>
        /// Per-job state written by printImage or printText and read by pd_PrintPage.
        /// </summary>
        private System.Drawing.Bitmap myBitmap;
        private int pageWidth;
        private int pageHeight;

        /// <summary>
        /// A pixel turns black when the average of R, G and B is below 200, else white:
        /// (190,200,210) averages 200 and stays white, while the text gray 102 turns black. Alpha
        /// is ignored, so a transparent pixel with dark RGB prints black.
        /// </summary>
        private System.Drawing.Bitmap make_bw(System.Drawing.Bitmap original)
        {
            var grayScaled = new System.Drawing.Bitmap(original.Width, original.Height);
            for (var x = 0; x < original.Width; x++)
            {
                for (var y = 0; y < original.Height; y++)
                {
                    var pixelColor = original.GetPixel(x, y);
                    var g = (pixelColor.R + pixelColor.B + pixelColor.G) / 3;
                    if (g < 200)
                        grayScaled.SetPixel(x, y, System.Drawing.Color.Black);
                    else
                        grayScaled.SetPixel(x, y, System.Drawing.Color.White);
                }
            }
            return grayScaled;
        }
        /// <summary>
        /// For 300 characters, characters 1 to 283 are copied, the 284th is followed by a newline
        /// and count resets, then 285 to 300 follow; existing newlines do not reset the count.
        /// </summary>
        private string FormatString(string text)
        {
            int count = 0;
            string Print = "";
            for (int i = 0; i < text.Length; i++)
            {
                ++count;
                if (count < 284)
                {
                    Print = Print + text[i];
                }
                else
                {
                    Print = Print + text[i] + '\n';
                    count = 0;
                }
            }
            return Print;
        }

        private System.Drawing.Bitmap CreateBitmapImage(string sImageText)
        {
            // The 1x1 bitmap exists only to obtain a Graphics for MeasureString.
            System.Drawing.Bitmap objBmpImage = new System.Drawing.Bitmap(1, 1);


            int Width = 0;
            int Height = 0;
            System.Drawing.Font objFont = new System.Drawing.Font("Arial", 20,
                                                  System.Drawing.FontStyle.Bold,
                                                  System.Drawing.GraphicsUnit.Pixel);

            System.Drawing.Graphics objGraphics =
                          System.Drawing.Graphics.FromImage(objBmpImage);

            Width = 284;
            // Width is fixed at 284 pixels and height comes from measuring the text in 20 pixel
            // bold Arial wrapped to that width, so longer text gives a taller page.
            Height = (int)objGraphics.MeasureString(sImageText, objFont, Width).Height;

            // Resizes the placeholder to the measured size; its old pixel is wiped by Clear below.
            objBmpImage = new System.Drawing.Bitmap(objBmpImage, new System.Drawing.Size(Width, Height));
            objGraphics = System.Drawing.Graphics.FromImage(objBmpImage);
            objGraphics.Clear(System.Drawing.Color.White);

            // Gray text, which make_bw later turns black, is drawn into the same 284-wide box used
            // for measuring, so the wrapping matches the measured height.
            objGraphics.DrawString(sImageText, objFont,
                                  new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(102, 102, 102)),
                                  new System.Drawing.RectangleF(0f, 0f, Width, Height));
            objGraphics.Flush();


            return objBmpImage;
        }

        #endregion private
    }
}
