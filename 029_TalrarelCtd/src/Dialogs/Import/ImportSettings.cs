namespace Talrarel.Ctd.Dialogs.Import
{
    /// <summary>
    /// Merge status of a file being imported.
    /// </summary>
    public enum FileMergeStatus
    {
        /// <summary>
        /// Merge status not yet worked out.
        /// </summary>
        Undetermined,
        New,
        Existing,
        /// <summary>
        /// File already exists, but its raw data differs from the imported file's.
        /// </summary>
        ExistingWithDifferentRaw
    }

    /// <summary>
    /// Options for merging imported files with existing ones.
    /// </summary>
    public enum ImportMergeSetting
    {
        KeepExistingVersion,
        /// <summary>
        /// The imported file replaces the existing one.
        /// </summary>
        OverwriteWithImported
    }

    /// <summary>
    /// Options for assigning imported files to a project.
    /// </summary>
    public enum ImportProjectSetting
    {
        ImportProjectInformation,
        AssignToExistingProject,
        AssignToNewProject
    }
}
