namespace Colibri.Vybrid
{
  /// <summary>
  /// The keypad's buttons by their scan code, column * 10 + row; Power is the power button and
  /// Invalid means no button.
  /// </summary>
  public enum ButtonCode
  {
    Invalid = -1,
    SoftLeft = 0,
    Right = 1,
    Button3 = 2,
    Button8 = 3,
    Up = 10,
    Brightness = 11,
    Button4 = 12,
    Button9 = 13,
    SoftRight = 20,
    Down = 21,
    Button5 = 22,
    Button0 = 23,
    Left = 30,
    Button1 = 31,
    Button6 = 32,
    ButtonDot = 33,
    Select = 40,
    Button2 = 41,
    Button7 = 42,
    ButtonBackspace = 43,
    Power = 200,
  }
}
