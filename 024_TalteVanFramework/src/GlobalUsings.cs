// Many files call the PropertyBag unit extensions and name MeasurementTypeImplementations
// without importing their namespaces.
global using static TalteVan.Framework.Common.PropertyBagExtensions;
global using MeasurementTypeImplementations = TalteVan.Units.MeasurementTypeImplementations;
