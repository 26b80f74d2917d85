/*
 * A disposable timer that exposes only a Tick event, created by
 * IPlatformUtilities.NewDispatcherTimer.
 */
using System;

namespace TalteVan.Globals.Tools
{
  public interface IDispatcherTimer : IDisposable
  {
    event EventHandler Tick;
  }
}
