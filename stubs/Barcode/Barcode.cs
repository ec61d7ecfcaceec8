// Replacement for the outside barcode library that IxviVio.GenerateBarcode calls; that library
// can't be had here. Written from its callers only: Encode(TYPE, text[, width, height]) gives an
// image of the bars (no text under them), and Dispose.
// EAN8, EAN13 and CODE128 are drawn by ZXing.Net; CODE128A/B/C force ZXing's code set A, B or C.
// ZXing has no Code 11 writer, so CODE11 is encoded here (digits and '-', check digit C, and K as
// well from 10 characters on; narrow = 1 module, wide = 3). Text an encoding can't take throws,
// and GenerateBarcode turns that into null.
using System;
using System.Drawing;
using ZXing;
using ZXing.OneD;

namespace Renterel.BusinessLayer.Barcode
{
  public enum TYPE { EAN8, EAN13, CODE11, CODE128, CODE128A, CODE128B, CODE128C }

  public class Barcode : IDisposable
  {
    /// <summary>
    /// Without a size the image is 300 x 100 pixels.
    /// </summary>
    public Image Encode(TYPE type, string text)
    {
      return Encode(type, text, 300, 100);
    }

    public Image Encode(TYPE type, string text, int width, int height)
    {
      if (type == TYPE.CODE11)
        return Draw(new Code11(text).Encoded_Value, width, height);

      // Code128EncodingOptions is plain EncodingOptions plus the forced code set, so it serves the
      // EAN formats as well.
      Code128EncodingOptions options = new Code128EncodingOptions();
      options.Width = width;
      options.Height = height;
      options.PureBarcode = true;
      BarcodeWriter writer = new BarcodeWriter();
      writer.Options = options;
      writer.Format = BarcodeFormat.CODE_128;
      switch (type)
      {
        case TYPE.EAN8: writer.Format = BarcodeFormat.EAN_8; break;
        case TYPE.EAN13: writer.Format = BarcodeFormat.EAN_13; break;
        case TYPE.CODE128A: options.ForceCodeset = Code128EncodingOptions.Codesets.A; break;
        case TYPE.CODE128B: options.ForceCodeset = Code128EncodingOptions.Codesets.B; break;
        case TYPE.CODE128C: options.ForceCodeset = Code128EncodingOptions.Codesets.C; break;
      }
      return writer.Write(text);
    }

    /// <summary>
    /// Draws a string of modules ('1' bar, '0' space) centred in a white image with a quiet zone
    /// of 10 modules on each side, each module as many whole pixels wide as fit.
    /// </summary>
    private static Image Draw(string modules, int width, int height)
    {
      modules = new string('0', 10) + modules + new string('0', 10);
      int scale = Math.Max(1, width / modules.Length);
      Bitmap image = new Bitmap(Math.Max(width, modules.Length), height);
      using (Graphics g = Graphics.FromImage(image))
      {
        g.Clear(Color.White);
        int x = (image.Width - modules.Length * scale) / 2;
        for (int i = 0; i < modules.Length; i++)
          if (modules[i] == '1')
            g.FillRectangle(Brushes.Black, x + i * scale, 0, scale, height);
      }
      return image;
    }

    /// <summary>
    /// The generator holds nothing between calls; the images belong to the caller.
    /// </summary>
    public void Dispose()
    {
    }
  }

  class Code11 : BarcodeCommon, IBarcode
  {
    private const string Chars = "0123456789-";
    // Bar, space, bar, space, bar for each of Chars; '1' is a wide element.
    private static readonly string[] Patterns = { "00001", "10001", "01001", "11000", "00101", "10100", "01100", "00011", "10010", "10000", "00100" };
    private const string StartStop = "00110";
    private string _Encoded = "";

    public Code11(string input)
    {
      Raw_Data = input;
      if (input.Length == 0)
        Error("Code 11: geen gegevens");
      foreach (char c in input)
        if (Chars.IndexOf(c) < 0)
          Error("Code 11: ongeldig teken '" + c + "'");

      string data = input + CheckDigit(input, 10);
      if (input.Length >= 10)
        data += CheckDigit(data, 9);

      _Encoded = Element(StartStop);
      foreach (char c in data)
        _Encoded += Element(Patterns[Chars.IndexOf(c)]);
      _Encoded += Element(StartStop).TrimEnd('0');
    }

    public string Encoded_Value
    {
      get { return _Encoded; }
    }

    /// <summary>
    /// Weights 1 to maxWeight, repeating, from the right; the sum modulo 11 ('-' stands for 10).
    /// </summary>
    private static char CheckDigit(string data, int maxWeight)
    {
      int sum = 0;
      for (int i = 0; i < data.Length; i++)
        sum += Chars.IndexOf(data[data.Length - 1 - i]) * (i % maxWeight + 1);
      return Chars[sum % 11];
    }

    /// <summary>
    /// Five elements as modules, followed by the narrow space between characters.
    /// </summary>
    private static string Element(string pattern)
    {
      string modules = "";
      for (int i = 0; i < pattern.Length; i++)
        modules += new string(i % 2 == 0 ? '1' : '0', pattern[i] == '1' ? 3 : 1);
      return modules + "0";
    }
  }
}
