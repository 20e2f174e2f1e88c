/*
 * Keeps a process-wide static list of reportable sources. WriteToReport appends each source's data
 * to the report in registration order. Adding a source twice writes it twice, and Remove drops
 * only the first match.
 */
using System.Collections.Generic;

namespace BusLink2.Logic
{
  public class PdfReportableManager
  {

    private static List<IPdfReportable> pdfReportables = new List<IPdfReportable>();

    public static void AddPdfReportable(IPdfReportable pdfReportable)
    {
      pdfReportables.Add(pdfReportable);
    }

    public static void RemovePdfReportable(IPdfReportable pdfReportable)
    {
      pdfReportables.Remove(pdfReportable);
    }

    public static void WriteToReport(PDFReport pdfReport)
    {
      foreach (IPdfReportable item in pdfReportables)
      {
        pdfReport.addPdfReportData(item.GetPdfReportData());
      }
    }

  }
}
