namespace Colibri.Vybrid
{
  /// <summary>
  /// Which edges of a pin raise its interrupt.
  /// </summary>
  enum EdgeDetection
  {
    Both = 3,
  }
}
