namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession
{
    /// <summary>
    /// One sidebar row: a group header (no parameter index) or a parameter with its label.
    /// </summary>
    public partial class MovingBoatSidebarItemModel
    {
        public MovingBoatSidebarItemModel(string name, int parameterIndex = -1)
        {
            Name = name;
            ParameterIndex = parameterIndex;
        }

        public string Name { get; }
        public int ParameterIndex { get; }
        public bool IsHeader => ParameterIndex == -1;
    }
}
