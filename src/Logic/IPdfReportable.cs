/*
 * Declares one method that returns PdfReportData for the implementing object.
 */
namespace BusLink2.Logic
{
    public interface IPdfReportable
    {
        PdfReportData GetPdfReportData();
    }
}
