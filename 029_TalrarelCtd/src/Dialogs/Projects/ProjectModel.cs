/*
 * Takes a project's id and name when constructed and keeps them read-only; ToString returns the
 * name, so a list showing the model shows that name.
 */
using System;
using Talrarel.Ctd.Data;

namespace Talrarel.Ctd.Dialogs.Projects
{
    /// <summary>A project as the project dialogs list it.</summary>
    public sealed class ProjectModel
    {
        public ProjectModel(Project project)
        {
            Id = project.Id;
            Name = project.Name;
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
