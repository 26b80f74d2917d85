namespace Colibri.Vybrid
{
  /// <summary>
  /// The carrier board's signals by the SODIMM pin that carries them; the value is the pin number
  /// GpioPin drives. The board's pin list is not part of this code, so the numbers below are
  /// only in declaration order and must be set from that list before use on a device.
  /// </summary>
  enum SodimmPins
  {
    KEYPAD_WAKEUP,
    KEY_COL1, KEY_COL2, KEY_COL3, KEY_COL4, KEY_COL5,
    KEY_ROW1, KEY_ROW2, KEY_ROW3, KEY_ROW4,
    PWR_SW_CPU_N,
    LCD_PWR_EN, LCD_BRIGHT_ADJ,
    RS232_PROBE_EN, PROBE_PWR_EN, PROBE_DET_N,
    BT_PWR_EN, BT_FACTORY_RESET_N,
    GPS_ON_OFF,
    SPARE_PWM,
  }
}
