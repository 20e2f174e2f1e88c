/*
 * Holds a fixed pair of display name and formatted value for one row of a PDF table. It is built
 * either from an IParameter or from plain strings.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using BusLink2.View.Controls;
using System.Windows;


namespace BusLink2.Logic
{
  public class PdfParameter
  {

    private string _name;
    private string _formattedValue;

    public string Name
    {
      get { return _name; }
    }

    public string FormattedValue
    {
      get { return _formattedValue; }
    }


    /// <summary>
    /// The values are read once here, so later changes to the parameter do not reach the report.
    /// </summary>
    public PdfParameter(IParameter parameter)
    {
      _name = parameter.Name;
      _formattedValue = parameter.FormattedValue;
    }

    //Additional constructor so file writter will be faster
    public PdfParameter(string name, string formattedValue)
    {
      _name = name;
      _formattedValue = formattedValue;
    }
  }
}
