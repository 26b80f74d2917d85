using System;
using CALDAREX;
using CALDAREX.Collections;

namespace CALDAREX.Ydf
{
    /// <summary>
    /// Interface for classes that consume YDF Header items.
    /// </summary>
    public interface IYdfObject : INamedObject
    {
        /// <summary>
        /// Sixteen-bit value, so it ranges from 0 to 65535.
        /// </summary>
        UInt16 Sin { get; }
    }

    public delegate void YdfSampleHandler(YdfSample sample);
}
