using System;
using System.Threading;
using Briteza.Vyb.Imports;

namespace Colibri.Vybrid
{
  /// <summary>
  /// Scans a 5x4 key matrix in software, debounces it and pends key events to Mainboard.
  /// </summary>
  class Keypad
  {
    private const int minPressTimeMs = 40;
    private const int maxBounceTimeMs = 20;

    /// <summary>
    /// After a release, interrupts within 150 ms are ignored as electrical repeats rather than new
    /// presses.
    /// </summary>
    private const int minRepeatTimeMs = 150; 

    internal Keypad()
    {
      Thread interruptThread = new Thread(InterruptThread);
      interruptThread.IsBackground = true;
      interruptThread.Priority = ThreadPriority.Highest;

      interruptThread.Start();
    }

    private volatile bool shouldStop = false;

    internal void Stop()
    {
      shouldStop = true;
      while (shouldStop)
        Thread.Sleep(1);
    }

    private GpioPin pinKeypadInterrupt = GpioPin.FromSodimmPin(SodimmPins.KEYPAD_WAKEUP, PinDirection.Input);

    private GpioPin[] keypadColumnPins = new GpioPin[]
      {
        GpioPin.FromSodimmPin(SodimmPins.KEY_COL1, PinDirection.Input),
        GpioPin.FromSodimmPin(SodimmPins.KEY_COL2, PinDirection.Input),
        GpioPin.FromSodimmPin(SodimmPins.KEY_COL3, PinDirection.Input),
        GpioPin.FromSodimmPin(SodimmPins.KEY_COL4, PinDirection.Input),
        GpioPin.FromSodimmPin(SodimmPins.KEY_COL5, PinDirection.Input)
      };

    private GpioPin[] keypadRowPins = new GpioPin[]
      {
        GpioPin.FromSodimmPin(SodimmPins.KEY_ROW1, PinDirection.Input),
        GpioPin.FromSodimmPin(SodimmPins.KEY_ROW2, PinDirection.Input),
        GpioPin.FromSodimmPin(SodimmPins.KEY_ROW3, PinDirection.Input),
        GpioPin.FromSodimmPin(SodimmPins.KEY_ROW4, PinDirection.Input),
      };

    /// <summary>
    /// Keypad must wake up from STOP mode when any key is pressed.
    /// This is possible only on certain fast pins, however keypad is scanned in software
    /// and the matrix has card edge connector on one side and keypad on other, so GPIO is the only practical way.
    /// But we have a dedicated pin, KEYPAD_WAKEUP. This is *not* matrix-connected pin!
    /// It has hardware pull down, when keypad is completely relesed.
    /// And we configure all keypad pins as inputs with pull-down, when not scanning (as set up in Mainboard)
    /// So pressing any key activates WAKEUP pin
    /// Although this is not really OR iterrupt, because if two keys are pressed, pulling one
    /// column-pin high might also simultaneously pull up another rowpin of another key.
    /// Then we will get rising edge interrupt for that pin and wake up from STOP mode even if already second key is pressed.
    /// </summary>
    internal int GetKeyDown()
    {
      // -1 means no key; a hit gives column*10+row, e.g. column 2, row 3 gives 23.
      int keyCode = -1;

      // set sense on the column pins
      for (int i = 0; i < keypadColumnPins.Length; i++)
      {
        GpioPin colPin = keypadColumnPins[i];
        // Only a column still reading low is driven; one already high is assumed pulled up through
        // a pressed key of another column.
        if (!colPin.Value) // is low
        {
          colPin.Direction = PinDirection.Output;
          colPin.Value = true;        // drive hi

          keyCode = -1;

          // read the row pins
          for (int j = 0; j < keypadRowPins.Length; j++)
          {
            GpioPin rowPin = keypadRowPins[j];
            if (rowPin.Value)           // if the row is hi (has active on the this column line)
            {
              keyCode = i * 10 + j;
              break;
            }
          }
          colPin.Value = false;        // back to low
          colPin.Direction = PinDirection.Input;
          // Scanning stops at the first column with a key, so with several keys held one code is returned.
          if (keyCode >= 0)
            break;
        }
      }
      return keyCode;
    }

    internal struct KeyPress
    {
      internal int key;
      internal int pressTimeMs;
      internal int releaseTimeMs;
      internal bool keydownEventRaised;

      internal KeyPress(int key, int tickCount)
      {
        this.key = key;
        this.pressTimeMs = tickCount;
        // Release time one tick before press time encodes "pressed, not yet released".
        this.releaseTimeMs = this.pressTimeMs - 1;
        this.keydownEventRaised = false;
      }
      internal bool IsKey()
      {
        return key >= 0;
      }
      internal bool IsPressed()
      {
        // The signed difference keeps the comparison valid across tick wraparound.
        return key >= 0 && (pressTimeMs - releaseTimeMs) > 0;
      }
      internal bool IsReleased()
      {
        return key >= 0 && (releaseTimeMs - pressTimeMs) > 0;
      }
    }

    private KeyPress currentKey = new KeyPress(-1, -1);

    internal void OnKeyPress(int tck)
    {
      Mainboard.PendButtonEvent((ButtonCode)currentKey.key, tck - currentKey.pressTimeMs);
      // The key is cleared after the press event so a later scan starts a fresh KeyPress.
      currentKey.key = -1;
    }
    internal void OnKeyDown(int tck)
    {
      Mainboard.PendButtonEvent((ButtonCode)currentKey.key, 0);
    }

    internal void ClearState()
    {
      currentKey.key = -1;
      currentKey.keydownEventRaised = false;
    }

    internal void OnInterrupt()
    {
      int newKeyCode = GetKeyDown();
      int tickCountMs = Environment.TickCount;

      // releaseTimeMs is kept after the key is cleared, so this window runs from the last real
      // release.
      if (currentKey.key < 0 && tickCountMs - currentKey.releaseTimeMs < minRepeatTimeMs)
        return;    // very fast repeat = not physical keypress = ignore

      if (newKeyCode == currentKey.key)     // new key can be no key = -1
      {
        if (currentKey.IsPressed())         // waiting for key release (still pressed)
        {
          if (!currentKey.keydownEventRaised)
          {
            // this is the very first raisng of KeyDown event
            if (tickCountMs - currentKey.pressTimeMs >= maxBounceTimeMs)
            {
              currentKey.keydownEventRaised = true;
              OnKeyDown(tickCountMs);
            }
            // else we wait for debounce time
          }
          // don't change the read here, just wait for key release  
          // this can tak way more than debounce time
          return;
        }
        else if (currentKey.IsReleased())
        {
          int sinceRelease = tickCountMs - currentKey.releaseTimeMs;
          // A same-key read within 20 ms of release folds the release back into the press.
          if (sinceRelease >= 0 && sinceRelease < maxBounceTimeMs)
          {
            // was fluttering (release + maybe some stray presses within small time)
            // delete all flutters and move keyup time so we have clear keydonw-keyup-press-wait-down sequence
            currentKey.releaseTimeMs = currentKey.pressTimeMs - 1;      // release time always before press time <- resetting empty key state
            return;
          }
        }
        if (newKeyCode < 0)
        {
          return; // spurious and we had no press
        }
      }

      //
      // every other key event fallthroughs to here except repeat press of the same key
      //

      if (newKeyCode < 0 && currentKey.key >= 0) // key released
      {
        // A release already seen keeps its time, so a press of 40 ms or less stays that short on
        // later scans and is dropped without any event.
        if (!currentKey.IsReleased())
          currentKey.releaseTimeMs = tickCountMs;
        if (currentKey.releaseTimeMs - currentKey.pressTimeMs > minPressTimeMs)
        {
          // was real key press of long enough time 

          if (!currentKey.keydownEventRaised)
          {
            //   raise down event if not done already
            currentKey.keydownEventRaised = true;
            OnKeyDown(tickCountMs);
          }

          //   raise key press event (which is "KeyDown" + "KeyPress")
          OnKeyPress(tickCountMs);
        }
        else
        {
          // the key is dropped once it has stayed released past the bounce time
          if (tickCountMs - currentKey.releaseTimeMs >= maxBounceTimeMs)
            currentKey.key = -1;
          return;   // we had some fluttering, we can just ignore this previous key at all and wait for the new key to be debounced
        }

        currentKey.key = -1;  // no key anymore
        return;
      }

      // new key, no matter if we had some previous pressed key without release so far
      currentKey = new KeyPress(newKeyCode, tickCountMs);
    }

    internal ButtonCode CurrentKeyDown
    {
      get
      {
        if (currentKey.IsKey())
          return (ButtonCode)currentKey.key;
        else
          return ButtonCode.Invalid;
      }
    }

    private void InterruptThread()
    {
      KernelEvent evt = new KernelEvent();
      pinKeypadInterrupt.SetupIrq(EdgeDetection.Both, evt);

      // An initial scan picks up a key already held when the thread starts.
      OnInterrupt();
      do
      {
        uint timeoutMs = maxBounceTimeMs;
        // The timeouts are so short that the timeout branch acts as a 20 to 21 ms polling scan for
        // debounce.
        if (currentKey.IsKey())
        {
          // if key is pressed, then this press will certainly send either an interrupt
          // (for press and release) or it was just a bounce and we timeout here
          timeoutMs = maxBounceTimeMs + 1;
        }

        WaitResult result = pinKeypadInterrupt.WaitInterrupt(timeoutMs);
        if (result == WaitResult.ObjectSignaled)
        {
          OnInterrupt();
          pinKeypadInterrupt.DoneInterrupt();
        }
        else
        {
          // Timeouts also scan, because debounce and KeyDown timing advance only inside
          // OnInterrupt.
          OnInterrupt();
        }

      } while (!shouldStop);

      pinKeypadInterrupt.DisableIrq();
      shouldStop = false;
    }

    /// <summary>
    /// Returns false for Brightness and unmapped codes, true after a virtual key was sent.
    /// </summary>
    internal static bool SendWindowsKeyPress(ButtonCode code)
    {
      // constants from <winuser.h>

      if (code == 0)                                // K23
        CoreDll.SendKey((byte)0x09, true); // VK_TAB
      else if (code == ButtonCode.SoftRight)        // K07 Options
        CoreDll.SendKey((byte)0x09, false);  // VK_TAB
      else if (code == ButtonCode.Up)               // K27 Operate
        CoreDll.SendKey((byte)0x26, false); // VK_UP
      else if (code == ButtonCode.Left)             // K06 Zero
        CoreDll.SendKey((byte)0x25, false); // VK_LEFT
      else if (code == ButtonCode.Select)           // K26 Enter
        CoreDll.SendKey((byte)0x0D, false); // VK_ENTER
      else if (code == ButtonCode.Right)            // K03 Max
        CoreDll.SendKey((byte)0x27, false); // VK_RIGHT
      else if (code == ButtonCode.Brightness)       // K00
        return false;
      else if (code == ButtonCode.Down)             // K20 Start/Store
        CoreDll.SendKey((byte)0x28, false); // VK_DOWN
      else if (code == ButtonCode.Button1)          // K01
        CoreDll.SendKey((byte)0x31, false); // VK_1
      else if (code == ButtonCode.Button2)          // K47
        CoreDll.SendKey((byte)0x32, false); // VK_2
      else if (code == ButtonCode.Button3)          // K46
        CoreDll.SendKey((byte)0x33, false); // VK_3
      else if (code == ButtonCode.Button4)          // K45
        CoreDll.SendKey((byte)0x34, false); // VK_4
      else if (code == ButtonCode.Button5)          // K42
        CoreDll.SendKey((byte)0x35, false); // VK_5
      else if (code == ButtonCode.Button6)          // K21
        CoreDll.SendKey((byte)0x36, false); // VK_6
      else if (code == ButtonCode.Button7)          // K24
        CoreDll.SendKey((byte)0x37, false); // VK_7
      else if (code == ButtonCode.Button8)          // K44
        CoreDll.SendKey((byte)0x38, false); // VK_8
      else if (code == ButtonCode.Button9)          // K22
        CoreDll.SendKey((byte)0x39, false); // VK_9
      else if (code == ButtonCode.Button0)          // K25
        CoreDll.SendKey((byte)0x30, false); // VK_0
      else if (code == ButtonCode.ButtonDot)        // K43   no VK_ definition for ".", workaround, this is OEM_PERIOD
        CoreDll.SendKey((byte)0xBE, false);
      else if (code == ButtonCode.ButtonBackspace)
        CoreDll.SendKey((byte)0x08, false); // VK_BACK
      else if (code == ButtonCode.Power)            // K12
        CoreDll.SendKey((byte)0x5f, false); // VK_SLEEP
      else
        return false;
      return true;
    }
  }
}
