/*
 * Checks the order of stations across a section by feeding each station, in list order, as an
 * event into a table-driven state machine. Run classifies every station as bank, island edge,
 * depth-only or velocity, and ProcessEvent looks up and invokes the action for the current state
 * and that event. Actions move State and set CanComputeDischarge. Only the EndEdge transition,
 * reached by a bank after a velocity or depth-only series, sets the flag true. Neither State nor
 * the flag is reset by Run, so a second call continues from wherever the first left off.
 */
namespace TalteVan.Framework.FlowCalculations
{
  using System;
  using System.Collections.Generic;
  using Data;

  public class JapaneseWideSectionVerificationFiniteStateMachine
  {
    public enum States
    {
      Init = 0,
      StartEdge = 1,
      VdSeries = 2,
      DdSeries = 3,
      OnIsland = 4,
      EndEdge = 5,
      Failed = 6
    }

    public enum Events
    {
      Bank = 0,
      Island = 1,
      DepthOnly = 2,
      Velocity = 3
    }

    private Action[,] fsm;

    public States State { get; set; }

    public bool CanComputeDischarge { get; private set; }

    public JapaneseWideSectionVerificationFiniteStateMachine()
    {
      CanComputeDischarge = false;
      State = States.Init;
      // The table is sized from the last enum members, so indexing relies on States and Events
      // running from 0 without gaps; adding a member after Failed or Velocity needs this size
      // expression changed.
      fsm = new Action[(int)States.Failed + 1, (int)Events.Velocity + 1];
      fsm[(int)States.Init, (int)Events.Bank] = ToStartEdge;
      fsm[(int)States.Init, (int)Events.Island] = NoDischarge;
      fsm[(int)States.Init, (int)Events.DepthOnly] = NoDischarge;
      fsm[(int)States.Init, (int)Events.Velocity] = NoDischarge;

      fsm[(int)States.StartEdge, (int)Events.Bank] = NoDischarge;
      fsm[(int)States.StartEdge, (int)Events.Island] = NoDischarge;
      fsm[(int)States.StartEdge, (int)Events.DepthOnly] = ToDdSeries;
      fsm[(int)States.StartEdge, (int)Events.Velocity] = ToVdSeries;

      fsm[(int)States.VdSeries, (int)Events.Bank] = ToEndEdge;
      fsm[(int)States.VdSeries, (int)Events.Island] = ToOnIsland;
      fsm[(int)States.VdSeries, (int)Events.DepthOnly] = ToDdSeries;
      fsm[(int)States.VdSeries, (int)Events.Velocity] = NoDischarge;

      fsm[(int)States.DdSeries, (int)Events.Bank] = ToEndEdge;
      fsm[(int)States.DdSeries, (int)Events.Island] = ToOnIsland;
      fsm[(int)States.DdSeries, (int)Events.DepthOnly] = ToDdSeries;
      fsm[(int)States.DdSeries, (int)Events.Velocity] = ToVdSeries;

      // An island edge seen during a series enters OnIsland, and only a second island edge leaves
      // it, restarting at StartEdge for the far side of the island.
      fsm[(int)States.OnIsland, (int)Events.Bank] = NoDischarge;
      fsm[(int)States.OnIsland, (int)Events.Island] = ToStartEdge;
      fsm[(int)States.OnIsland, (int)Events.DepthOnly] = NoDischarge;
      fsm[(int)States.OnIsland, (int)Events.Velocity] = NoDischarge;

      // Any station after the closing bank fails the run, clearing the flag that ToEndEdge set.
      fsm[(int)States.EndEdge, (int)Events.Bank] = NoDischarge;
      fsm[(int)States.EndEdge, (int)Events.Island] = NoDischarge;
      fsm[(int)States.EndEdge, (int)Events.DepthOnly] = NoDischarge;
      fsm[(int)States.EndEdge, (int)Events.Velocity] = NoDischarge;

      // Failed absorbs every event, so one out-of-order station fails the whole run and the flag
      // stays false.
      fsm[(int)States.Failed, (int)Events.Bank] = NoAction;
      fsm[(int)States.Failed, (int)Events.Island] = NoAction;
      fsm[(int)States.Failed, (int)Events.DepthOnly] = NoAction;
      fsm[(int)States.Failed, (int)Events.Velocity] = NoAction;
    }

    private void NoAction()
    {
    }

    private void NoDischarge()
    {
      CanComputeDischarge = false;
      State = States.Failed;
    }

    private void ToEndEdge()
    {
      CanComputeDischarge = true;
      State = States.EndEdge;
    }

    private void ToDdSeries()
    {
      State = States.DdSeries;
    }

    private void ToOnIsland()
    {
      State = States.OnIsland;
    }

    private void ToStartEdge()
    {
      // The flag is set only when the end edge is reached; an empty or null list leaves it false, and a
      // layout that stops before its end edge reports false.
      CanComputeDischarge = false;
      State = States.StartEdge;
    }

    private void ToVdSeries()
    {
      State = States.VdSeries;
    }

    public void ProcessEvent(Events theEvent)
    {
      // The lookup is unchecked: a State set outside the enum range through the public setter
      // throws IndexOutOfRangeException.
      fsm[(int)State, (int)theEvent].Invoke();
    }

    public void Run(List<Station> stations)
    {
      if (stations == null)
      {
        return;
      }

      foreach (Station station in stations)
      {
        // Bank is tested first, then island edge, then depth-only; every other station counts as a
        // velocity event.
        if (station.StationType.IsBank())
        {
          ProcessEvent(Events.Bank);
        }
        else if (station.StationType == StationType.IslandEdge)
        {
          ProcessEvent(Events.Island);
        }
        else if (station.VelocityMethod == VelocityMethod.DepthOnly)
        {
          ProcessEvent(Events.DepthOnly);
        }
        else
        {
          ProcessEvent(Events.Velocity);
        }
      }
    }
  }
}
