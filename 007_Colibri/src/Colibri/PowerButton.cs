namespace Colibri
{
	using System;
	using System.Threading;

	using Colibri.PXA;


	/// <summary>
	/// Watches the power button on its own thread and pends a Power button event to Mainboard on
	/// press (duration 0) and on release (the time it was held).
	/// </summary>
	internal class PowerButton
	{
		/// <summary>
		/// A release within 50 ms of the press is bounce.
		/// </summary>
		private const int minPressTimeMs = 50;

		private bool pressed = false;
		private int pressTimeMs = 0;

		private GpioPin pinPowerButton = GpioPin.FromSodimmPin(SodimmPins.PWR_SW_CPU_N, PinDirection.Input);


		internal PowerButton()
		{
			Thread t = new Thread(InterruptThread);
			t.IsBackground = true;
			t.Priority = ThreadPriority.AboveNormal;
			t.Start();
		}


		private volatile bool shouldStop = false;

		internal void Stop()
		{
			shouldStop = true;
			while (shouldStop)
			{
				Thread.Sleep(1);
			}
		}

		internal void ClearState()
		{
			pressed = false;
			pressTimeMs = 0;
		}

		private void OnInterrupt()
		{
			// The line is active-low.
			bool isPressed = !pinPowerButton.Value;
			int tck = Environment.TickCount;

			if (!isPressed && pressed && tck - pressTimeMs > minPressTimeMs)
			{
				Mainboard.PendButtonEvent(ButtonCode.Power, tck - pressTimeMs);
				pressed = false;
				pressTimeMs = tck;
			}
			if (isPressed != pressed)
			{
				pressed = isPressed;
				pressTimeMs = tck;
				// Only a press pends the down event; a release within 50 ms of the press is
				// bounce and pends none.
				if (isPressed) Mainboard.PendButtonEvent(ButtonCode.Power, 0);
			}
		}

		private void InterruptThread()
		{
			KernelEvent eventObject = new KernelEvent();
			pinPowerButton.SetupIrq(EdgeDetection.Both, eventObject);
			do
			{
				// While the button is held the line is polled every 50 ms instead of every 200 ms.
				uint timeout = 200;
				if (!pinPowerButton.Value) timeout = minPressTimeMs;
				if (pinPowerButton.WaitInterrupt(timeout) == WaitResult.Normal)
				{
					OnInterrupt();
					pinPowerButton.DoneInterrupt();
				}
			} while (shouldStop == false);

			pinPowerButton.DisableIrq();
			shouldStop = false;
		}
	}
}
