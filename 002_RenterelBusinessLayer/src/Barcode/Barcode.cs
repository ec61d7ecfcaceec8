using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;

namespace Renterel.BusinessLayer.Barcode
{
  internal interface IBarcode
  {
    string Encoded_Value { get; }
    string RawData { get; }
    List<string> Errors { get; }
  }

  /// <summary>
  /// Zero is CENTER, so an unset alignment centers.
  /// </summary>
  public enum AlignmentPositions
  {
    CENTER = 0,
    LEFT = 1,
    RIGHT = 2
  }

  /// <summary>
  /// Used to define the position of a label around an 
  /// image that it will be paired with.
  /// </summary>
  public enum LabelPositions
  {
    TOPLEFT = 0,
    TOPCENTER = 1,
    TOPRIGHT = 2,
    BOTTOMLEFT = 3,
    BOTTOMCENTER = 4,
    BOTTOMRIGHT = 5
  }

  /// <summary>
  /// The image formats that the barcode can be saved as.
  /// </summary>
  public enum SaveTypes
  {
    JPG = 0,
    BMP = 1,
    PNG = 2,
    GIF = 3,
    TIFF = 4,
    /// <summary>
    /// UNSPECIFIED is 5, so an unset or default SaveTypes value is JPG, not UNSPECIFIED.
    /// </summary>
    UNSPECIFIED = 5
  }
}
