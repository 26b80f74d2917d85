/*
 * Debounces the active-low power switch on a background thread that waits for edge interrupts on
 * its pin. Each signalled edge compares the pin level with the stored State: a press pends a Power
 * event with duration 0, and a release held longer than 50 ms pends one carrying the held time.
 * Stop sets a flag and spins until the thread disables the IRQ and clears the flag.
 */
using System;
using System.Threading;

namespace Colibri.Vybrid
{
  class PowerButton
  {
    private const int minPressTimeMs = 50;

    internal struct State
    {
      internal bool pressed;
      internal int pressTimeMs;
    }

    /// <summary>
    /// pressed mirrors the last accepted level, and pressTimeMs is the tick count at which that
    /// level was taken.
    /// </summary>
    private State state;

    private GpioPin pinPowerButton = GpioPin.FromSodimmPin(SodimmPins.PWR_SW_CPU_N, PinDirection.Input);

    internal PowerButton()
    {
      state.pressed = false;
      state.pressTimeMs = 0;

      Thread interruptThread =  new Thread(InterruptThread);
      interruptThread.IsBackground = true;
      interruptThread.Priority = ThreadPriority.AboveNormal;

      interruptThread.Start();
    }

    private volatile bool shouldStop = false;

    internal void Stop()
    {
      shouldStop = true;
      while (shouldStop)
        Thread.Sleep(1);
    }

    private bool IsPressed()
    {
      return !pinPowerButton.Value; // low means pressed
    }

    internal void ClearState()
    {
      state.pressed = false;
      state.pressTimeMs = 0;
    }

    private void OnInterrupt()
    {
      bool pressed = IsPressed();     // low means pressed
      int tickCount = Environment.TickCount;

      if (!pressed && state.pressed)
      {
        // Int subtraction of tick counts still gives the right difference when
        // Environment.TickCount wraps.
        int pressTimeMs = tickCount - state.pressTimeMs;
        // A release 50 ms or less after the press is treated as bounce: no event is pended.
        if (pressTimeMs > minPressTimeMs)
        {
          Mainboard.PendButtonEvent(ButtonCode.Power, pressTimeMs);
          state.pressed = false;
          // After this, state.pressed equals pressed (both false), so the change check below pends
          // no second event. Example: press at 1000, release at 1200 gives one event of 200 ms.
          state.pressTimeMs = tickCount;
        }
        else
        {
          state.pressed = false;
          return;
        }
      }
      if (pressed != state.pressed)
      {
        state.pressed = pressed;
        state.pressTimeMs = tickCount;
        // Only a press reaches here, because both release branches above leave state.pressed
        // false.
        Mainboard.PendButtonEvent(ButtonCode.Power, 0);
      }
    }

    private void InterruptThread()
    {
      KernelEvent evt = new KernelEvent();

      pinPowerButton.SetupIrq(EdgeDetection.Both, evt);

      do
      {
        // Poll more often while the button is held down.
        uint timeoutMs = 200;   
        if (IsPressed())
          timeoutMs = minPressTimeMs;

        // On a timeout nothing is handled; the loop only rechecks shouldStop and recomputes the
        // wait.
        WaitResult result = pinPowerButton.WaitInterrupt(timeoutMs);
        if (result == WaitResult.ObjectSignaled)
        {
          OnInterrupt();
          pinPowerButton.DoneInterrupt();
        }
      } while (!shouldStop);

      pinPowerButton.DisableIrq();
      shouldStop = false;
    }

  }
}
