namespace CALDAREX.Ydf
{
    /// <summary>
    /// CALDAREX.Ydf is the data manipulation backend namespace.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Reviewed. Suppression is OK here.")]
    class NamespaceDoc
    {
    }
}
