namespace TalteVan.Framework.Reports
{
    /// <summary>
    /// Indicates the status of a report item with regards to the standard definition of the data.
    /// If no status is defined, then the default status of the <see cref="ISectionItem"/> should
    /// be <see cref="ReportItemStatus"/>.
    /// </summary>
    public interface IItemWithStatus
    {
        /// <summary>
        /// Status of this item against the standard definition of the data.
        /// </summary>
        ReportItemStatus Status { get; }
    }

    /// <summary>
    /// Contains data of ReportItem Type.
    /// </summary>
    public interface ISectionItem : IItemWithStatus
    {
        string Name { get; }
        string Value { get; }
    }

    /// <summary>
    /// Format to display the Data Collection Report Layout.
    /// Single Column Layout here refers to viewing one section returned by the
    /// report and iterating through the items in them.
    /// Dual Column Interleaved refers to viewing two sections side by side and 
    /// every item in those columns will be side by side.
    /// </summary>
    public enum ReportFormat
    { SingleColumn, DualColumnInterleaved }

    /// <summary>
    /// Represents the status of a report item (not to be confused with <see cref="ItemStatus"/>, 
    /// which reflects whether a sample is tagged for use in a discharge measurement or not).
    /// </summary>
    public enum ReportItemStatus
    {
        NotApplicable,
        Ok,
        Warning,
        Error
    }
}
