/*
 * Builds an encrypted A4 PDF report in steps. The constructor creates the file, sets encryption
 * and the background page event, opens the document and writes a date line. Callers then add
 * parameter tables, name=value metadata and snapshot pages in any order. savePdfFile must come
 * last, because closing the document is what finishes the file.
 */
using System.Collections.Generic;
using System.IO;
using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Windows.Media;
using BusLink2.View.Controls;
using System.Text;
using System.Windows;

namespace BusLink2.Logic
{
  public class PDFReport
  {

    private string fileName;
    private Document document;
    private PdfWriter writer;

    private readonly Font HEAD_LINE_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 16);
    private readonly Font HEADER_CELL_FONT = FontFactory.GetFont(FontFactory.HELVETICA, 16, new BaseColor(255, 255, 255));
    private readonly BaseColor HEADER_CELL_COLOR = new BaseColor(49, 47, 45);

    private readonly Font IMAGE_TITLE_FONT = FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 24);

    /// <summary>
    /// Index into CELL_BACKGROUND_COLORS, flipped between 0 and 1 after each row; as a field it
    /// carries on across tables, so the shading does not restart with each group.
    /// </summary>
    private byte alternationValue = 0;
    private readonly BaseColor[] CELL_BACKGROUND_COLORS = new[] { new BaseColor(238, 238, 238), new BaseColor(204, 204, 204) };

    public PDFReport(string fileName)
    {
      this.fileName = fileName;
      document = new Document(PageSize.A4);
      writer = PdfWriter.GetInstance(document, new FileStream(fileName, FileMode.Create));
      // There is no user password, so the file opens without one, and only printing and copying
      // are allowed; this and the page event are set before Open so they apply from the first
      // page.
      writer.SetEncryption(null, System.Text.Encoding.UTF8.GetBytes("ownerPassword"), PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_COPY, PdfWriter.ENCRYPTION_AES_128);
      writer.PageEvent = new BackgroundImageHelper();

      document.Open();
      String dateStamp = String.Format("{0} {1}", DateTime.Now.ToString("D"), DateTime.Now.ToString("hh:mm"));

      Phrase phrase = new Phrase("Report Date: " + dateStamp, HEAD_LINE_FONT);
      document.Add(phrase);
      document.Add(new Phrase(""));
    }

    public void addPdfReportData(PdfReportData pdfReportData)
    {
      if (!string.IsNullOrEmpty(pdfReportData.Headline))
      {
        document.Add(new Paragraph(pdfReportData.Headline, HEAD_LINE_FONT));
      }
      document.Add(new Phrase(""));

      // Each group becomes a one-column dark header table followed by a two-column table whose
      // widths 66:33 give the name about two thirds and the value one third.
      foreach (var item in pdfReportData.Data) 
      {
        addTableHeader(item.Key);

        PdfPTable table = new PdfPTable(2);
        table.SetWidths(new float[] { 66, 33 });
        // WPF HorizontalAlignment.Center has the value 1, which matches iTextSharp's
        // Element.ALIGN_CENTER, so the cast centres the table.
        table.HorizontalAlignment = (int)HorizontalAlignment.Center;

        foreach (var param in item.Value)
        {
          addTableRow(table, param);
        }

        document.Add(table);
      }
    }

    public void addExpertParameters(List<IParameter> parameters)
    {
      StringBuilder stringBuilder = new StringBuilder();
      foreach (IParameter parameter in parameters)
      {
        // Each parameter becomes one line, for example a parameter "Speed" with value 5 gives
        // "Speed=5", and the joined text is stored as the writer's XMP metadata.
        stringBuilder.Append(parameter.InternalName);
        stringBuilder.Append("=");
        stringBuilder.Append(parameter.Value.ToString());
        stringBuilder.Append("\n");
      }

      byte[] metadata = Encoding.ASCII.GetBytes(stringBuilder.ToString());
      writer.XmpMetadata = metadata;
    }

    public void addSnapshots(List<Snapshot> snapshots)
    {
      foreach (Snapshot snapshot in snapshots)
      {
        // Each snapshot starts on a fresh page with a centred title above its image.
        document.NewPage();
        Paragraph paragraph = new Paragraph(snapshot.Title, IMAGE_TITLE_FONT);
        paragraph.Alignment = Element.ALIGN_CENTER;
        document.Add(paragraph);

        document.Add(getImage(snapshot));
      }
    }

    public void savePdfFile()
    {
      writer.Flush();
      document.Close();
    }

    private void addTableHeader(string name)
    {
      PdfPTable table = new PdfPTable(1);
      table.HorizontalAlignment = (int)HorizontalAlignment.Center;

      // Header row cell
      PdfPCell cell = new PdfPCell(new Phrase(name, HEADER_CELL_FONT));
      cell.BackgroundColor = HEADER_CELL_COLOR;
      table.AddCell(cell);

      document.Add(table);
    }

    private void addTableRow(PdfPTable table, PdfParameter parameter)
    {
      // Left cell
      PdfPCell cell = new PdfPCell(new Phrase(parameter.Name));
      // Both cells of a row share a colour, and the index flips after the row: the first row is
      // light grey (238), the second darker (204), the third light again.
      cell.BackgroundColor = CELL_BACKGROUND_COLORS[alternationValue];
      table.AddCell(cell);

      // Right cell
      cell = new PdfPCell(new Phrase(parameter.FormattedValue));
      cell.BackgroundColor = CELL_BACKGROUND_COLORS[alternationValue];
      alternationValue ^= 1;
      table.AddCell(cell);
    }

    private iTextSharp.text.Image getImage(Snapshot snapshot)
    {
      iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(snapshot.getImage());
      img.Alignment = Element.ALIGN_CENTER;
      img.Border = iTextSharp.text.Rectangle.BOX;
      img.BorderColor = iTextSharp.text.BaseColor.Black;
      img.BorderWidth = 3f;
      // The image is turned a quarter turn before being scaled to fit.
      img.RotationDegrees = 90;

      // With A4 (595 x 842 points) and 36-point margins, this gives w = 595 - 72 - 25 = 498 and h
      // = 842 - 72 - 100 = 670; the extra 100 in height leaves room for the title.
      float w = document.PageSize.Width - (document.LeftMargin + document.RightMargin) - 25;
      float h = document.PageSize.Height - (document.TopMargin + document.BottomMargin) - 100;


      img.ScaleToFit(w, h);
      return img;
    }

  }
}
