/*
 * Wraps a DataSession and passes through its sensor structures, as Configuration, and its
 * instrument info. The constructor throws ArgumentNullException on null, so the getters read the
 * session without checking it.
 */
using System;
using CALDAREX.Peldetro;
using CALDAREX.SessionModel;

namespace CALDAREX.Systems.Base {
  /// <summary>
  /// Wrapper for DataSession.
  /// </summary>
  public class BaseDataSession {
    internal DataSession ydfDataSession;

    public BaseDataSession(DataSession dataSession) {
      if(dataSession == null)
        throw new ArgumentNullException();

      this.ydfDataSession = dataSession;     
    }

    public CALDAREX.Peldetro.PeldetroStructureList Configuration {
      get {
        return ydfDataSession.SensorStructures;
      }
    }

    public InstrumentInfo InstrumentInfo {
      get {
        return ydfDataSession.InstrumentInfo;
      }
    }
  }
}
