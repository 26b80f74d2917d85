namespace Colibri
{
	using System;
	using System.Threading;

	using CALDAREX;

	using Colibri.PXA;
	using Colibri.PXA.Imports;


	internal class Keypad
	{
		/// <summary>
		/// A press must last longer than 40 ms to count, changes within 20 ms are treated as
		/// bounce, and a new press within 150 ms of a release is ignored.
		/// </summary>
		private const int minPressTimeMs = 40;
		private const int maxBounceTimeMs = 20;
		private const int minRepeatTimeMs = 150;


		internal Keypad()
		{
			Thread t = new Thread(InterruptThread);
			t.IsBackground = true;
			t.Priority = ThreadPriority.Highest;
			t.Start();
		}


		private volatile bool shouldStop = false;

		/// <summary>
		/// Blocks until the interrupt thread leaves its loop and clears the flag again; it never
		/// returns if that thread is not running.
		/// </summary>
		internal void Stop()
		{
			shouldStop = true;
			while (shouldStop)
			{
				Thread.Sleep(1);
			}
		}

		private GpioPin pinKeypadInterrupt = GpioPin.FromSodimmPin(SodimmPins.KEYPAD_WAKEUP, PinDirection.Input);
		private GpioPin[] keypadColumnPins = 
			{
				GpioPin.FromSodimmPin(SodimmPins.KEY_COL1, PinDirection.Input),
				GpioPin.FromSodimmPin(SodimmPins.KEY_COL2, PinDirection.Input),
				GpioPin.FromSodimmPin(SodimmPins.KEY_COL3, PinDirection.Input),
				GpioPin.FromSodimmPin(SodimmPins.KEY_COL4, PinDirection.Input),
				GpioPin.FromSodimmPin(SodimmPins.KEY_COL5, PinDirection.Input)
			};
		private GpioPin[] keypadRowPins = 
			{
				GpioPin.FromSodimmPin(SodimmPins.KEY_ROW1, PinDirection.Input),
				GpioPin.FromSodimmPin(SodimmPins.KEY_ROW2, PinDirection.Input),
				GpioPin.FromSodimmPin(SodimmPins.KEY_ROW3, PinDirection.Input),
				GpioPin.FromSodimmPin(SodimmPins.KEY_ROW4, PinDirection.Input),
				GpioPin.FromSodimmPin(SodimmPins.KEY_ROW5, PinDirection.Input)
			};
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
				// releaseTimeMs one tick before pressTimeMs marks the key as pressed and not yet
				// released.
				this.releaseTimeMs = this.pressTimeMs - 1;
				keydownEventRaised = false;
			}

			internal bool IsKey()
			{
				return (key >= 0);
			}

			internal bool IsPressed()
			{
				// The differences are compared instead of the raw values so the test still holds
				// when TickCount wraps around.
				return (key >= 0) && (pressTimeMs - releaseTimeMs > 0);
			}

			internal bool IsReleased()
			{
				return (key >= 0) && (releaseTimeMs - pressTimeMs > 0);
			}
		}
		private KeyPress currentKey = new KeyPress(-1, -1);

		internal int GetKeyDown()
		{
			int keyDown = -1;

			for (int i = 0; i < keypadColumnPins.Length; i++)
			{
				GpioPin col = keypadColumnPins[i];
				// Each column that reads low is driven high in turn, and the rows are read to find
				// which key it joins; the scan stops at the first key, so one key is reported at a time.
				if (col.Value == false)
				{
					col.Direction = PinDirection.Output;
					col.Value = true;
					keyDown = -1;
					for (int row = 0; row < keypadRowPins.Length; row++)
					{
						GpioPin rowPin = keypadRowPins[row];
						if (rowPin.Value == true)
						{
							// Key code is column * 10 + row, for example column 2, row 3 gives 23.
							keyDown = i * 10 + row;
							break;
						}
					}
					col.Value = false;
					// The column goes back to input so the matrix can raise the wakeup interrupt
					// again.
					col.Direction = PinDirection.Input;
					if (keyDown >= 0) break;
				}
			}

			return keyDown;
		}

		internal void OnKeyPress(int tck)
		{
			Mainboard.PendButtonEvent((ButtonCode)currentKey.key, tck - currentKey.pressTimeMs);
			// Clearing the key here marks the press as finished.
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
			int keyDown = GetKeyDown();
			int tck = Environment.TickCount;

			if (currentKey.key < 0)
			{	// no key currently pressed
				// releaseTimeMs starts at -2, so this holdoff also applies during the first 150 ms
				// of tick count.
				if (tck - currentKey.releaseTimeMs < minRepeatTimeMs)
				{	// ignore re-presses which are happening too quickly after releases
					return;
				}
			}

			if (keyDown == currentKey.key)
			{	// no change in key press state; hardware key bounce
				if (currentKey.IsPressed())
				{	// currently pending a key press
					if ((currentKey.keydownEventRaised == false) && (tck - currentKey.pressTimeMs >= maxBounceTimeMs))
					{
						currentKey.keydownEventRaised = true;
						OnKeyDown(tck);
					}
					return; // nothing to do any more for this key - signal went away just as early
				}
				if (currentKey.IsReleased())
				{   // currently pending a key releasation
					int delta = tck - currentKey.releaseTimeMs;
					if ((delta >= 0) && (delta < maxBounceTimeMs))
					{   // cancel the release event and go back to pressed state
						// A release that returns within the bounce window is undone, keeping the
						// original press time.
						currentKey.releaseTimeMs = currentKey.pressTimeMs - 1;
						return; // nothing to do any more for this key - signal went away just as early
					}
				}
				if (keyDown < 0)
				{   // sometimes we also get interrupts without any key down; ignore those
					return;
				}
			}

			if ((keyDown < 0) && (currentKey.key >= 0))
			{
				// A release already seen keeps its time, so a press of 40 ms or less stays that
				// short on later scans and is dropped without a keypress event.
				if (!currentKey.IsReleased()) currentKey.releaseTimeMs = tck;
				int pressDuration = currentKey.releaseTimeMs - currentKey.pressTimeMs;
				if (pressDuration > minPressTimeMs)
				{
					if (currentKey.keydownEventRaised == false)
					{
						currentKey.keydownEventRaised = true;
						OnKeyDown(tck);
					}
					OnKeyPress(tck);
				}
				else
				{   // keypresses which are too short shouldn't count at all
					// The key is cleared once it has stayed released past the bounce time, so a
					// bounce within that time is still folded back into the press above.
					if (tck - currentKey.releaseTimeMs >= maxBounceTimeMs) currentKey.key = -1;
					return;
				}
				currentKey.key = -1;
				return;
			}

			// Any other change starts a new press, or records no key when keyDown is -1.
			currentKey = new KeyPress(keyDown, tck);
		}

		internal ButtonCode CurrentKeyDown
		{
			get
			{
				if (currentKey.IsKey())
				{
					return (ButtonCode)currentKey.key;
				}
				return ButtonCode.Invalid;
			}
		}


		private void InterruptThread()
		{
			KernelEvent eventObject = new KernelEvent();
			pinKeypadInterrupt.SetupIrq(EdgeDetection.Both, eventObject);
			OnInterrupt();
			do
			{	// wait, but with a low-prio timeout to query the key matrix sometimes
				uint timeout = 20; // milliseconds
				// The timeout is 21 ms instead of 20 while a key is held, so the matrix is polled
				// during presses even without edges.
				if (currentKey.IsKey()) timeout = 21;
				WaitResult r = pinKeypadInterrupt.WaitInterrupt(timeout);
				if (r == WaitResult.Normal)
				{
					OnInterrupt();
					// The interrupt is acknowledged only after the matrix has been scanned.
					pinKeypadInterrupt.DoneInterrupt();
				}
				else
				{
					OnInterrupt();
				}
			} while (shouldStop == false);

			pinKeypadInterrupt.DisableIrq();
			// Clearing the flag tells Stop that the thread has left its loop.
			shouldStop = false;
		}


		internal static bool SendWindowsKeyPress(ButtonCode code)
		{
			switch (code)
			{
				// The second SendKey argument is true only for SoftLeft, which sends tab with that
				// flag set, unlike SoftRight.
				case ButtonCode.Power: CoreDll.SendKey((byte)0x5F, false); break; // 'sleep'

				case ButtonCode.SoftLeft: CoreDll.SendKey((byte)0x09, true); break; // 'tab'
				case ButtonCode.SoftRight: CoreDll.SendKey((byte)0x09, false); break; // 'tab'

				case ButtonCode.Up: CoreDll.SendKey((byte)0x26, false); break; // '^'
				case ButtonCode.Left: CoreDll.SendKey((byte)0x25, false); break; // '<'
				case ButtonCode.Select: CoreDll.SendKey((byte)0x0d, false); break; // 'return'
				case ButtonCode.Right: CoreDll.SendKey((byte)0x27, false); break; // '>'
				case ButtonCode.Brightness: return false; // not supported...
				case ButtonCode.Down: CoreDll.SendKey((byte)0x28, false); break; // 'V'

				case ButtonCode.Button1: CoreDll.SendKey((byte)'1', false); break;
				case ButtonCode.Button2: CoreDll.SendKey((byte)'2', false); break;
				case ButtonCode.Button3: CoreDll.SendKey((byte)'3', false); break;
				case ButtonCode.Button4: CoreDll.SendKey((byte)'4', false); break;
				case ButtonCode.Button5: CoreDll.SendKey((byte)'5', false); break;
				case ButtonCode.Button6: CoreDll.SendKey((byte)'6', false); break;
				case ButtonCode.Button7: CoreDll.SendKey((byte)'7', false); break;
				case ButtonCode.Button8: CoreDll.SendKey((byte)'8', false); break;
				case ButtonCode.Button9: CoreDll.SendKey((byte)'9', false); break;
				case ButtonCode.Button0: CoreDll.SendKey((byte)'0', false); break;

				case ButtonCode.ButtonDot: CoreDll.SendKey((byte)0xBE, false); break; // more like a VK_OEM_PERIOD, but fits into the scheme here
				case ButtonCode.ButtonBackspace: CoreDll.SendKey((byte)0x08, false); break; // 'backspace'

				default: return false;
			}
			return true;
		}
	}
}
