namespace Colibri.Vybrid
{
  /// <summary>
  /// How GpioPin.WaitInterrupt ended.
  /// </summary>
  enum WaitResult
  {
    ObjectSignaled,
    Timeout,
    Failed,
  }
}
