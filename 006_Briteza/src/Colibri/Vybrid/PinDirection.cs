namespace Colibri.Vybrid
{
  /// <summary>
  /// Same values as gpio.tIoDirection, so the two convert by cast.
  /// </summary>
  enum PinDirection
  {
    Input = 0,
    Output = 1,
  }
}
