/*
 * A plain settable pair: an attempt count and a success flag.
 */
using AASW15.Models;

namespace AASW15.Interfaces;

public class UIDialogPermissionResult
{
  public int Attempts { get; set; }

  public bool Success { get; set; }
}
