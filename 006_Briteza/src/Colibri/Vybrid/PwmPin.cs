/*
 * Drives a PWM channel through the pwm imports. The constructor stores the channel, frequency and
 * scaled duty, then Init gets a handle, opens it and applies both settings. The property setters
 * push changes to hardware only while a handle exists. DeInit releases the handle and is also
 * called by the finalizer, and ReInit either reapplies the settings or runs Init again.
 */
using System;
using System.IO;
using Briteza.Vyb.Imports;

namespace Colibri.Vybrid
{
  class PwmPinConstants
  {
    public const string CHANNEL1 = "PWM1";
    public const string CHANNEL2 = "PWM2";
    public const string CHANNEL3 = "PWM3";
    public const string CHANNEL4 = "PWM4";

    public const uint MIN_FREQ = 1000;
    public const uint MAX_FREQ = 10000;
    public const uint MAX_DUTYCYCLE = 65536;
  }

  class PwmPin
  {
    private string pwmChannel = string.Empty;
    private IntPtr hPwm = IntPtr.Zero;

    private uint pwmFreq;
    private uint pwmDutyCycle;

    private bool enabled = true;

    internal PwmPin(string channel, uint frequency, uint dutyCyclePercent, SodimmPins sodimmPinNumber, int altFn) :
      this(channel, frequency, dutyCyclePercent)
    {
    }

    internal PwmPin(string channel, uint frequency, uint dutyCyclePercent)
    {
      this.pwmChannel = channel;
      this.pwmFreq = frequency;
      // This must run before Init, so that Init's Pwm_SetPwm gets the scaled duty rather than
      // zero.
      this.SetDutyCycle(dutyCyclePercent);
      this.Init();
    }
    private void Init()
    {
      this.hPwm = pwm.Pwm_Init(this.pwmChannel);
      if (this.hPwm == System.IntPtr.Zero)
        throw new IOException("PWM Init Failed for Channel " + this.pwmChannel);

      if (!pwm.Pwm_Open(this.hPwm))
        throw new IOException("Could not initialize beeper (Pwm_Open)");

      pwm.Pwm_SetPwm(this.hPwm, pwmFreq, pwmDutyCycle);
    }
    ~PwmPin()
    {
      this.DeInit();
    }

    private void SetDutyCycle(uint dutyCyclePercent)
    {
      // Scales a percentage to the 0..65536 range: 50 gives 0.5*65536 = 32768. Convert.ToUInt32
      // rounds to nearest, so 33 gives 21626.88, which becomes 21627.
      this.pwmDutyCycle = Convert.ToUInt32((dutyCyclePercent / 100.00) * PwmPinConstants.MAX_DUTYCYCLE);
    }

    private uint GetDutyCyclePercentage()
    {
      // Inverse of SetDutyCycle: 21627/65536*100 = 33.0006, which rounds back to 33.
      return Convert.ToUInt32(((double)pwmDutyCycle / Convert.ToDouble(PwmPinConstants.MAX_DUTYCYCLE)) * 100.00);
    }

    internal void DeInit()
    {
      if (this.hPwm != IntPtr.Zero)
      {
        pwm.Pwm_Close(this.hPwm);
        pwm.Pwm_Deinit(this.hPwm);
        // Zeroing the handle lets an explicit DeInit and the later finalizer run without closing
        // twice.
        this.hPwm = IntPtr.Zero;
      }
    }

    internal void ReInit()
    {
      if (this.hPwm != IntPtr.Zero)
      {
        // With a live handle, only the stored frequency and duty are reapplied. After DeInit, the
        // full Init runs and can throw.
        pwm.Pwm_SetPwm(this.hPwm, pwmFreq, pwmDutyCycle);
      }
      else
      {
        this.Init();
      }
    }

    internal bool Enabled
    {
      get
      {
        return this.enabled;
      }
      set
      {
        // Only the flag is stored; no PWM call is made.
        this.enabled = value;
      }
    }

    internal uint Frequency
    {
      get
      {
        return this.pwmFreq;
      }
      set
      {
        this.pwmFreq = value;
        // A frequency of 0 is stored but never sent, and the duty setter also skips hardware while
        // it stays 0.
        if (this.pwmFreq <= 0)
          return;
        if (this.hPwm != IntPtr.Zero && this.pwmFreq > 0)
        {
          pwm.Pwm_SetPwm(this.hPwm, this.pwmFreq, this.pwmDutyCycle);
        }
      }
    }

    internal uint DutyCyclePercentage
    {
      get
      {
        return GetDutyCyclePercentage();

      }
      set
      {
        uint temp = value;
        // Values above 100 are clamped, so 150 becomes 100 and scales to 65536.
        if (temp > 100)
        temp = 100;
        else if (temp < 0)
          temp = 0;

        SetDutyCycle(temp);

        if (this.hPwm != IntPtr.Zero && this.pwmFreq > 0)
        {
          pwm.Pwm_SetPwm(this.hPwm, this.pwmFreq, this.pwmDutyCycle);
        }
      }
    }
  }
}
