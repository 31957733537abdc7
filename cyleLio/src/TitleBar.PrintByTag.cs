/*
 * Maps a culture tag to one of five report printers. PrintReport, PrintLandscapeReport and
 * PrintTextReport each build a System.Drawing PrintDocument on VM.PageSettings and show a Windows
 * Forms print dialog with print-to-file turned off. They print only when that dialog returns OK.
 * The pages themselves are drawn in the PrintPage handlers, which the document raises once for
 * each page.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Controls;
using cymeTo.Core.Helpers;
using PrintDialog = System.Windows.Forms.PrintDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace cyleLio
{
    // Left out of the build (see README): called by nothing, and the page printers it calls
    // (PrintReportPage, PrintLandscapeReportPage, PrintTextReportPage, PrintFourthReport,
    // PrintFifthReport) exist nowhere. Moved here from TitleBar.xaml.cs unchanged.
    public partial class TitleBar : UserControl
    {
        private void PrintByTag(string tag)
        {
            switch (tag)
            {
                case "zh-CN":
                    PrintReport();
                    return;
                case "en-US":
                    PrintLandscapeReport();
                    return;
                case "de-DE":
                    PrintTextReport();
                    return;
                case "es-ES":
                    PrintFourthReport();
                    return;
                case "it-IT":
                    PrintFifthReport();
                    return;
                default:
                    // Any tag other than the five listed throws, including the same language with
                    // another region, such as en-GB.
                    throw new Exception(ExceptionInfoHelper.GetExceptionInfo("Don't support this culture. TitleBar.ChangeCulture"));
            }
        }

        private void PrintReport()
        {
            PrintDialog printDialog = new PrintDialog();
            printDialog.AllowPrintToFile = false;
            PrintDocument document = new PrintDocument();
            document.DefaultPageSettings = VM.PageSettings;
            document.PrintPage += (s, e) => PrintReportPage(document, e);
            printDialog.Document = document;
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                document.Print();
            }
        }

        private void PrintLandscapeReport()
        {
            PrintDialog printDialog = new PrintDialog();
            printDialog.AllowPrintToFile = false;
            PrintDocument document = new PrintDocument();
            document.DefaultPageSettings = VM.PageSettings;
            // DefaultPageSettings now holds the very object VM.PageSettings returned, so setting
            // Landscape here changes that object for anything else that reads it.
            document.DefaultPageSettings.Landscape = true;
            document.PrintPage += (s, e) => PrintLandscapeReportPage(document, e);
            printDialog.Document = document;
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                document.Print();
            }
        }

        private void PrintTextReport()
        {
            PrintDialog printDialog = new PrintDialog();
            printDialog.AllowPrintToFile = false;
            PrintDocument document = new PrintDocument();
            document.DefaultPageSettings = VM.PageSettings;
            // Set explicitly for the same reason: the shared settings object may still be
            // landscape from an earlier landscape report.
            document.DefaultPageSettings.Landscape = false;
            List<Tuple<string, bool>> rows = new List<Tuple<string, bool>>();
            bool firstPage = true;
            int rowIndex = 0;
            // rows, firstPage and rowIndex live in the lambda's closure, so they persist across
            // the PrintPage calls for successive pages. Passing them by ref lets the page printer
            // carry its position from one page to the next.
            document.PrintPage += (s, e) => PrintTextReportPage(document, e, rows, ref firstPage, ref rowIndex);
            printDialog.Document = document;
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                document.Print();
            }
        }
    }
}
