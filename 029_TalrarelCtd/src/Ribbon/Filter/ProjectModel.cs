/*
 * Immutable pair of a project's id and display name for the ribbon filter. ToString returns the
 * name, so controls that show items through ToString display it.
 */
using System;
using Talrarel.Ctd.Data;

namespace Talrarel.Ctd.Ribbon.Filter
{
    public class ProjectModel
    {
        /// <summary>
        /// Copies Id and Name from the project, which must not be null.
        /// </summary>
        public ProjectModel(Project project)
            : this(project.Id, project.Name)
        {
        }

        public ProjectModel(Guid id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public Guid Id { get; private set; }

        public string DisplayName { get; private set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
