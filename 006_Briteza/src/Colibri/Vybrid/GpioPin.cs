/*
 * Wraps the native GPIO and interrupt calls for pins numbered by SODIMM pin. Two static handles
 * are set by InitGPIO, which Common.Initialize calls, and are shared by every instance. The static
 * helpers do nothing or return fixed defaults while the GPIO handle is zero. Instances come from
 * FromSodimmPin, and interrupts run in a cycle: SetupIrq, then WaitInterrupt, then DoneInterrupt.
 */
using System;
using System.IO;
using Briteza.Vyb.Imports;

namespace Colibri.Vybrid
{
class GpioPin
{
	static IntPtr _gpioHandle = IntPtr.Zero;
	static IntPtr _interruptHandle = IntPtr.Zero;

	public static void InitGPIO()
	{
		// Opens the interrupt handle first, then the GPIO handle. Any failure throws IOException
		// and leaves the later handles unopened.
		_interruptHandle = Int.Int_Init();
		if (_interruptHandle == IntPtr.Zero)
			throw new IOException("Int_Init failed");

		_gpioHandle = gpio_vyb.VybGpio_Init(null);
		if (_gpioHandle == IntPtr.Zero)
			throw new IOException("Gpio_Init failed");

		if (!gpio_vyb.VybGpio_Open(_gpioHandle))
		    throw new IOException("Gpio_Open failed");
	}

	public static void ConfigureAsGPIO(gpio.uIo pin)
	{
		if (_gpioHandle != IntPtr.Zero)
			gpio.Gpio_ConfigureAsGpio(_gpioHandle, pin);
	}

	public static void SetGPIOLevel(gpio.uIo pin, bool level)
	{
		if (_gpioHandle != IntPtr.Zero)
	    	gpio.Gpio_SetLevel(_gpioHandle, pin, (gpio.tIoLevel)(level?1:0));
	}

	public static bool GetGPIOLevel(gpio.uIo pin)
	{
		// Any level other than Low reads as true.
		if (_gpioHandle != IntPtr.Zero)
		    return (gpio.Gpio_GetLevel(_gpioHandle, pin) != gpio.tIoLevel.Low);
		else
			return false;
	}

	/// <summary>
	/// Casts PinDirection directly to tIoDirection, so the two enums must share numeric values.
	/// </summary>
	public static void SetGPIODir(gpio.uIo pin, PinDirection direction)
	{
	    if (_gpioHandle != IntPtr.Zero)
	    	gpio.Gpio_SetDir(_gpioHandle, pin, (gpio.tIoDirection)direction);
	}

	/// <summary>
	/// With no handle, this reports Output.
	/// </summary>
	public static PinDirection GetGPIODir(gpio.uIo pin)
	{
		if (_gpioHandle != IntPtr.Zero)
	    	return (PinDirection)gpio.Gpio_GetDir(_gpioHandle, pin);
		else
			return PinDirection.Output;
	}
	public static void DeInitGPIO()
	{
		if (_gpioHandle != IntPtr.Zero)
		{
		    gpio_vyb.VybGpio_Close(_gpioHandle);
			gpio_vyb.VybGpio_Deinit(_gpioHandle);
		}
		if (_interruptHandle != IntPtr.Zero)
			Int.Int_Deinit(_interruptHandle);
	}

	private gpio.uIo gpioPinNum;
    KernelEvent irqEvent;
	uint systemInterrupt;

	private GpioPin(gpio.uIo gpioNum)
	{
	    this.gpioPinNum = gpioNum;
	}

	override public string ToString()
	{
	    return string.Format("GPIO({0})={1}", this.gpioPinNum.number, this.Value ? "1" : "0");
	}
	internal PinDirection Direction
	{
	    get { return GetGPIODir(gpioPinNum); }
	    set { SetGPIODir(gpioPinNum, value); }
	}
	internal bool Value
	{
	    get { return GetGPIOLevel(gpioPinNum); }
	    set { SetGPIOLevel(gpioPinNum, value); }
	}
	internal void SetupIrq(EdgeDetection edgeDetection, KernelEvent kernelEvent)
	{
		// Turns off an interrupt left from an earlier setup before requesting a new one.
		this.DisableIrq();
		// The pin number selects the system interrupt, which is then bound to the kernel event's
		// handle.
		this.systemInterrupt = Int.Int_RequestSysInterrupt(GpioPin._interruptHandle, (uint)gpioPinNum.number);
		Int.Int_InterruptInitialize(_interruptHandle, systemInterrupt, kernelEvent.Handle, IntPtr.Zero, 0);
	   		
	    this.irqEvent = kernelEvent;
	}
	internal void DisableIrq()
	{
	    // irqEvent is null until SetupIrq has run, so a pin never set up is left alone.
	    if (this.irqEvent == null)
	         return;
		Int.Int_InterruptDisable(_interruptHandle, this.systemInterrupt);
	}
	internal WaitResult WaitInterrupt(uint timeoutMs)
	{
		uint result = CoreDll.WaitForSingleObject(this.irqEvent.UintHandle, timeoutMs);
		const uint WAIT_OBJECT_0 = 0;
		const uint WAIT_TIMEOUT = 0x102;

		// A signaled wait masks the interrupt, and it stays masked until DoneInterrupt.
		if(result == WAIT_OBJECT_0)
		{
			CoreDll.InterruptMask(this.systemInterrupt, true);
			return WaitResult.ObjectSignaled;
		}

		if(result == WAIT_TIMEOUT)
			return WaitResult.Timeout;

		return WaitResult.Failed;
	}
	/// <summary>
	/// Call after each ObjectSignaled: resets the event, unmasks the interrupt and reports
	/// completion, so the next wait can catch a new signal.
	/// </summary>
	internal void DoneInterrupt()
	{
		CoreDll.ResetEvent(this.irqEvent.UintHandle);
		CoreDll.InterruptMask(this.systemInterrupt, false);
		Int.Int_InterruptDone(_interruptHandle, this.systemInterrupt);
	}

	internal static GpioPin FromSodimmPin(SodimmPins sodimmPinNumber)
	{
	    // Defaults to Input with level false.
	    return GpioPin.FromSodimmPin(sodimmPinNumber, PinDirection.Input, false);
	}
	internal static GpioPin FromSodimmPin(SodimmPins sodimmPinNumber, PinDirection direction)
	{
	    return GpioPin.FromSodimmPin(sodimmPinNumber, direction, false);
	}
	internal static GpioPin FromSodimmPin(SodimmPins sodimmPinNumber, PinDirection direction, bool outputState)
	{
        gpio.uIo uio = new gpio.uIo();
        uio.type = 32;
        uio.number = (ushort)sodimmPinNumber;

	    ConfigureAsGPIO(uio);
	    GpioPin pin = new GpioPin(uio);
	    // The level is written before the direction, so the output level is already in place when
	    // the direction is applied.
	    pin.Value = outputState;
	    pin.Direction = direction;
	    return pin;
	}
}//GpioPin
}//namespace Colibri.Vybrid
