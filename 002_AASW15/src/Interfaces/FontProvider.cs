/*
 * Gives PdfSharpCore its fonts from four TTF files embedded in the assembly. ResolveTypeface picks
 * one of the four file names from the bold and italic flags, and GetFont reads the embedded
 * resource of that name into a byte array.
 */
namespace AASW15.Interfaces;

using System;
using System.Linq;
using PdfSharpCore.Fonts;
using System.IO;

public class FontProvider : IFontResolver
{
  public string DefaultFontName => "OpenSans";

  public static readonly string[] DefaultFontFiles = new string[4]
  {
    "OpenSans-Regular.ttf",
    "OpenSans-Bold.ttf",
    "OpenSans-LightItalic.ttf",
    "OpenSans-SemiBold.ttf"
  };

  public byte[] GetFont(string faceName)
  {
    // A face name that is not one of the four files returns null before any resource is opened.
    if (!FontProvider.DefaultFontFiles.Contains(faceName))
      return null;
    using (StreamReader streamReader = new StreamReader(this.GetType().Assembly.GetManifestResourceStream($"AASW15_VM.Assets.{faceName}")))
    {
      byte[] array = null;
      using (MemoryStream destination = new MemoryStream())
      {
        streamReader.BaseStream.CopyTo(destination);
        array = destination.ToArray();
      }
      return array;
    }
  }

  public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
  {
    // The index is bold + 2 × italic. Regular maps to 0, bold to 1, italic alone to 2
    // (LightItalic) and bold italic to 3 (SemiBold); the family name plays no part.
    return new FontResolverInfo(FontProvider.DefaultFontFiles[Convert.ToInt32(isBold) + 2 * Convert.ToInt32(isItalic)]);
  }
}
