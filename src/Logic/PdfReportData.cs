/*
 * Headline plus named parameter groups, each group rendered as one table.
 */
using System.Collections.Generic;

namespace BusLink2.Logic
{
  public class PdfReportData
  {

    public string Headline { get; set; }
    public Dictionary<string, IList<PdfParameter>> Data { get; set; }

  }
}
