/*
 * Draws a fixed background picture under every page of a PDF. The constructor loads a JPEG from
 * the application's resources, re-encodes it to bytes with a WPF JPEG encoder, turns those bytes
 * into an iTextSharp image, and places it at the page origin scaled to fit A4.
 */
using System.IO;
using System.Windows.Media.Imaging;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace BusLink2.Logic
{
  internal class BackgroundImageHelper : PdfPageEventHelper
  {

    private iTextSharp.text.Image backgroundImage;

    public BackgroundImageHelper()
    {
      setBackgroundImage();
      backgroundImage.SetAbsolutePosition(0, 0);
      backgroundImage.ScaleToFit(PageSize.A4.Width, PageSize.A4.Height);
    }

    private void setBackgroundImage()
    {
      var encoder = new JpegBitmapEncoder();
      encoder.Frames.Add(BitmapFrame.Create(new BitmapImage(new System.Uri(@"pack://application:,,,/View/Images/PDFBackground.jpg"))));
      byte[] bitmapData;
      using (var memoryStream = new MemoryStream())
      {
        encoder.Save(memoryStream);
        bitmapData = memoryStream.ToArray();
      }

      backgroundImage = iTextSharp.text.Image.GetInstance(bitmapData);
    }

    public override void OnEndPage(PdfWriter writer, Document document)
    {
      // DirectContentUnder sits beneath the page's normal content, so text and tables print on top
      // of the picture.
      writer.DirectContentUnder.AddImage(backgroundImage);
    }

  }
}
