using System;
using CALDAREX.Peldetro;
using CALDAREX.Collections;

namespace CALDAREX
{
    /// <summary>
    /// Defines the name of objects which can appear in browsable lists.
    /// </summary>
    public interface INamedObject
    {
        string Name { get; }
    }

    /// <summary>
    /// A child is addressed by index, and value goes to the item that index selects.
    /// </summary>
    public interface IBrowsable
    {
        // Used by the browsing engine to enumerate available children of a item (PELDETRO Structure's members, ...)
        void EnumChildren(BrowsableItem parent);

        // used by the browsing engine far overloaded items (such as PeldetroStructureItem) to set a value. (1st arg - PeldetroStructureItem; 2nd arg - a value).
        void SetChildValue(PeldetroVariant index, PeldetroVariant value);
    }

    public interface IStatusHandler
    {
        // Use these handlers when a user interface needs to display a status/progress bar (such as StatusHandlerPanel)
        void StartOperation(string name);
        void Progress(int current, int total);
        void Done(bool success);
        void StatusMessage(string message);

        /// <summary>
        /// Handlers receive the errors raised while an operation runs.
        /// </summary>
        ErrorHandler ErrorHandler { get; }
        /// <summary>
        /// When this handle is signalled, the operation in progress is expected to stop.
        /// </summary>
        System.Threading.WaitHandle AbortEvent { get; }
    }

    public delegate void ErrorHandler(ErrorInfo errorInfo);

}
