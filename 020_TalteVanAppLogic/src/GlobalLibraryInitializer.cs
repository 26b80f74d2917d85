/*
 * Initializes the TalteVan libraries in a fixed order and remembers the arguments so the same
 * setup can be run again. InitializeAllLibraries increments a restart counter and stores the
 * platform utilities, design-mode flag and client callback in static fields. It then copies the
 * flag into AppLogicConstants and calls each library's initializer. ReinitializeAllLibraries needs
 * a prior InitializeAllLibraries call, repeats it with the stored values and then invokes the
 * callback. A debug-only method uses reflection to confirm that each LibraryInitializer class
 * reports IsInitialized as true.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

using TalteVan.Globals.Tools;

namespace TalteVan.AppLogic
{
    public static class GlobalLibraryInitializer
    {
        #region Static Fields

        private static IPlatformUtilities _platformUtilities;

        private static bool _isInDesignMode;

        private static Action _postReinitializeClientCallback;

        #endregion // Static Fields

        #region Properties

        /// <summary>
        /// Gets the current restart ID.
        /// </summary>
        /// <value>The restart ID.</value>
        public static int RestartId { get; private set; }

        #endregion // Properties

        #region Public Static Methods

        /// <summary>
        /// Initialize all libraries.
        /// </summary>
        /// <param name="platformUtilities">Platform-specific utilities (I/O and other lower-level functionality)</param>
        /// <param name="isInDesignMode">If true, run in design mode</param>
        /// <param name="postReinitializeClientCallback">A callback called after library initialization that allows the client to do any necessary re-initialization</param>
        public static void InitializeAllLibraries(IPlatformUtilities platformUtilities, bool isInDesignMode, Action postReinitializeClientCallback = null)
        {
            // Increases on every call, including each reinitialization: the first initialization
            // gives 1, and one reinitialization after it gives 2.
            RestartId++;

            // Stored so ReinitializeAllLibraries can repeat this call; if null is passed here, a
            // later reinitialization throws.
            _platformUtilities = platformUtilities;
            _isInDesignMode = isInDesignMode;

            _postReinitializeClientCallback = postReinitializeClientCallback;

            AppLogicConstants.IsInDesignMode = isInDesignMode;

            TalteVan.Globals.LibraryInitializer.Initialize(platformUtilities);
            TalteVan.Localization.LibraryInitializer.Initialize();
            TalteVan.Units.LibraryInitializer.Initialize();

            // This unqualified name is TalteVan.AppLogic.LibraryInitializer, which only sets its
            // own IsInitialized flag.
            LibraryInitializer.Initialize();
        }

        /// <summary>
        /// Re-initialize all libraries that have been initialized.
        /// </summary>
        public static void ReinitializeAllLibraries()
        {
            if (_platformUtilities == null)
                throw new InvalidOperationException("Not initialized before");

            // Passing the stored callback back in keeps it registered for later reinitializations.
            // InitializeAllLibraries never invokes the callback, so it runs only here, after all
            // libraries are set up again.
            InitializeAllLibraries(_platformUtilities, _isInDesignMode, _postReinitializeClientCallback);
            _postReinitializeClientCallback?.Invoke();
        }

        #endregion // Public Static Methods

        #region Private Static Methods

        /// <summary>
        /// Calls to this method are removed from builds where DEBUG is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        private static void VerifyAllLibrariesInitialized()
        {
            // Finds every static class in the TalteVan assemblies whose full name contains
            // ".LibraryInitializer".
            var allLibraryInitializers =
                ReflectionUtilities.GetStaticClasses(ReflectionUtilities.GetTalteVanAssemblies())
                    .Where(c => c.FullName.Contains(".LibraryInitializer"))
                    .ToArray();
            foreach (var libraryInitializer in allLibraryInitializers)
            {
                // Looks for a static, readable bool property named IsInitialized; a matching class
                // without one makes the check throw.
                var initializedProperty =
                    libraryInitializer.GetRuntimeProperties().FirstOrDefault(p => p.GetMethod.IsStatic
                                                                              && p.CanRead &&
                                                                              p.PropertyType == typeof(bool)
                                                                              && p.Name == nameof(LibraryInitializer.IsInitialized));
                if (initializedProperty == null)
                    throw new InvalidOperationException("Missing IsInitialized property for " +
                                                        libraryInitializer.FullName);

                // Invokes the static getter with no instance and treats false as an error.
                if (!(bool)initializedProperty.GetMethod.Invoke(null, new object[0]))
                    throw new InvalidOperationException("Library not initialized: " + libraryInitializer.FullName);
            }
        }
        #endregion // Private Static Methods
    }
}
