/*
 * Collects pins that are switched together by the Enabled property. AddPin and AddPin2 only record
 * pins, and no hardware changes until Enabled is set. Each set rewrites every pin, even when the
 * value is unchanged. All writes go through GpioPin's static helpers, so they do nothing before
 * GPIO is initialized.
 */
using System.Collections.Generic;
using Briteza.Vyb.Imports;

namespace Colibri.Vybrid
{
class PinPowerGroup
{
	struct OnePin
	{
		internal gpio.uIo gpioPin;
		internal PinDirection regularDirection;
		internal PinDirection offDirection;
		internal bool offValue;
	}
	internal void AddPin(int sodimmPin, PinDirection offDirection, bool offValue)
	{
                    
                    
                    // AddPin leaves regularDirection at PinDirection's default value, and setting
                    // Enabled to true then applies that value.
                    gpio.uIo uio = new gpio.uIo();
                    uio.type = 32;
                    uio.number = (ushort)sodimmPin;
                    
                    OnePin pin = new OnePin();
                    pin.gpioPin = uio;
                    pin.offDirection = offDirection;
                    pin.offValue = offValue;
                    this.pins.Add(pin);
	}
	internal void AddPin2(int sodimmPin, int regularAltFn, PinDirection regularDirection, PinDirection offDirection, bool offValue)
	{
                    
                    
                    gpio.uIo uio = new gpio.uIo();
                    uio.type = 32;
                    uio.number = (ushort)sodimmPin;
                    
                    OnePin pin = new OnePin();
                    pin.gpioPin = uio;
                    pin.regularDirection = regularDirection;
                    pin.offDirection = offDirection;
                    pin.offValue = offValue;
                    this.pins.Add(pin);
	}

    private List<OnePin> pins = new List<OnePin>();
    /// <summary>
    /// Starts true even though no pin has been driven yet.
    /// </summary>
    private bool enabled = true;

    internal bool Enabled
	{
		get
		{ 
			return this.enabled; 
		}
	    set
	    {
	        this.enabled = value;
	        if(this.enabled)
	        {
	            // On enable, each pin gets its regular direction and the inverse of its off level;
	            // for example, offValue false drives the pin true.
	            foreach (OnePin pin in this.pins)
	            {
	                GpioPin.SetGPIODir(pin.gpioPin, pin.regularDirection);
	                GpioPin.SetGPIOLevel(pin.gpioPin, !pin.offValue);
	            }
	        }
	        else
	        {
	            foreach (OnePin pin in this.pins)
	            {
	                GpioPin.SetGPIODir(pin.gpioPin, pin.offDirection);
	                GpioPin.SetGPIOLevel(pin.gpioPin, pin.offValue);
	            }
	        
	        }
	    }
	}
}//PinPowerGroup
}//namespace Colibri.Vybrid
