namespace Talrarel.Globals.Data
{
    /// <summary>
    /// Unit names as the instrument's data files and the Components3 server spell them.
    /// </summary>
    public static class UnitString
    {
        public const string Radians = "rad";
    }
}
