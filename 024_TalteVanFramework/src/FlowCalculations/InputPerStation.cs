/*
 * Holds a public array of Guid identifiers and a public array of double locations, with no logic.
 */
using System;
using TalteVan.Framework.Data;
using System.Diagnostics.CodeAnalysis;
using CALDAREX;

namespace TalteVan.Framework.FlowCalculations
{
    public class InputPerStation
    {
        public Guid[] Id;
        public double[] Location;
    }
}
