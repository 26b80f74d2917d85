using System;
using System.Collections.Generic;

namespace CALDAREX
{
    /// <summary>
    /// Simple named object..we put this here becuase we have more then one place
    /// where we need to share named object code.
    /// </summary>
    public class NamedObject : INamedObject
    {
        /// <summary>
        /// The name is stored as given; null is not rejected.
        /// </summary>
        public NamedObject(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Name of the object.
        /// </summary>
        internal string name;
    }

    /// <summary>
    /// Name lookups set up as extension methods on arrays of INamedObject
    /// </summary>
    public static class NamedObjectArrayExtensions
    {
        /// <summary>
        /// Locates an object by given name in the array, returns null if not found
        /// </summary>
        /// <param name="name">The name of the object</param>
        /// <returns>The object, null if not found</returns>
        public static T GetByNameOrNull<T>(this T[] array, string name) where T : INamedObject
        {
            // Returns the first match in array order, comparing names ordinal and ignoring case.
            // With duplicate names, later entries are never returned.
            int count = array.Length;

            for (int loop = 0; loop < count; loop++)
            {
                if (string.Compare(array[loop].Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return array[loop];
                }
            }

            // For a reference type T this is null; for a value type T it is a default instance,
            // not a "not found" marker.
            return default(T);
        }

        /// <summary>
        /// Locates an object by given name in the array, throws exception if not found
        /// </summary>
        /// <param name="name">The name of the object</param>
        /// <returns>The object</returns>
        public static T GetByName<T>(this T[] array, string name) where T : INamedObject
        {
            int count = array.Length;

            for (int loop = 0; loop < count; loop++)
            {
                if (string.Compare(array[loop].Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return array[loop];
                }
            }
            // Same ordinal, case-insensitive matching as GetByNameOrNull, but a missing name
            // throws instead.
            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Locates the index of an object by given name in the array
        /// </summary>
        /// <param name="name">The name of the object</param>
        /// <returns>The index of the object, -1 if not found</returns>
        public static int IndexOfName<T>(this T[] array, string name) where T : INamedObject
        {
            // Uses the same matching as GetByName, so the index returned points at the element
            // GetByName would return.
            int count = array.Length;

            for (int loop = 0; loop < count; loop++)
            {
                if (string.Compare(array[loop].Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return loop;
                }
            }
            return -1;
        }
    }
}
