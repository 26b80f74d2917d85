/*
 * Base class for chart layers that draw through a renderer and report the data range they cover.
 * Draw and ForceUpdateKnownRange both hand the work to the subclass's
 * InternalDrawAndKnownRangeProcessing. Each stores the range it reports and marks the content as
 * changed when that range differs from the stored one. Changes are not published at once: every
 * layer subscribes to one static dispatcher timer, and on each tick a marked layer increments
 * ContentVersion and clears its mark. A burst of changes within one 250 ms interval therefore
 * yields a single version increment.
 */
using System;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;
using TalteVan.Globals.Tools;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.Framework.UI.Charting.Layers
{
  public abstract class LayerBase : ModelBase, IDisposable
  {
    private static readonly TimeSpan MinChartRefreshIntervalOnDataChange = TimeSpan.FromMilliseconds(250);
    /// <summary>
    /// Shared by all instances; each constructor adds a handler, so this static event holds a
    /// reference to every layer until Dispose removes it.
    /// </summary>
    private static readonly IDispatcherTimer DataChangeRefreshTimer = PlatformUtilities.NewDispatcherTimer(MinChartRefreshIntervalOnDataChange);
    private bool _isVisible = true;
    private volatile XyRange _lastKnownRange = XyRange.Undefined;

    protected LayerBase(string label, VerticalAxisSide verticalAxis, bool containsPolygons = false)
    {
      Label = label ?? throw new ArgumentException();
      VerticalAxis = verticalAxis;
      ContainsPolygons = containsPolygons;

      DataChangeRefreshTimer.Tick += OnRefreshTimerTick;
    }

    public string Label { get; }
    public VerticalAxisSide VerticalAxis { get; }
    public bool ContainsPolygons { get; }

    public bool IsVisible
    {
      get => _isVisible;
      set => SetProperty(ref _isVisible, value, nameof(IsVisible));
    }

    private long _contentVersion;
    private bool _dataChangedAfterContentVersionUpdated;
    public long ContentVersion
    {
      get => _contentVersion;
      protected set => SetProperty(ref _contentVersion, value, nameof(ContentVersion));
    }

    public XyRange GetLastKnownDataRange()
    {
      return _lastKnownRange;
    }

    public void ForceUpdateKnownRange()
    {
      // The renderer and context are null because the true flag asks only for the range to be
      // computed, with nothing drawn.
      InternalDrawAndKnownRangeProcessing(null, null, out var knownRangeFromDrawing, true);
      if (_lastKnownRange != knownRangeFromDrawing)
      {
        _lastKnownRange = knownRangeFromDrawing;
        SetContentChanged();
      }
    }

    public void Draw(IGraphicRenderer renderer, VerticalAxisConfiguration context)
    {
      InternalDrawAndKnownRangeProcessing(renderer, context, out var knownRangeFromDrawing, false);
      if (_lastKnownRange != knownRangeFromDrawing)
      {
        _lastKnownRange = knownRangeFromDrawing;
        SetContentChanged();
      }
    }

    public abstract void InternalDrawAndKnownRangeProcessing(IGraphicRenderer renderer, VerticalAxisConfiguration context,
      out XyRange lastKnowRange, bool doNotDrawJustUpdateLastKnownRange);
    public abstract LegendRenderingInfo GetLegendInfo(IGraphicRenderer renderer, int itemIndex);
    public abstract void DrawLegend(IGraphicRenderer renderer, int itemIndex, int left, int top,
      int labelWidth, int dataWidth, int height);

    public virtual int GetLegendItemCount()
    {
      return 1;
    }

    protected void SetContentChanged()
    {
      _dataChangedAfterContentVersionUpdated = true;
    }

    private void OnRefreshTimerTick(object sender, EventArgs eventArgs)
    {
      // Ticks with no pending change leave ContentVersion untouched.
      if (!_dataChangedAfterContentVersionUpdated)
        return;

      ContentVersion++;
      _dataChangedAfterContentVersionUpdated = false;
    }

    protected bool IsDisposed;
    protected virtual void Dispose(bool isDisposing)
    {
      // Only the explicit Dispose path unsubscribes; a repeated call returns early at the
      // IsDisposed check, so the handler is removed once.
      if (!isDisposing)
        return;

      if (IsDisposed)
        return;
      IsDisposed = true;

      DataChangeRefreshTimer.Tick -= OnRefreshTimerTick;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
