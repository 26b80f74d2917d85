// The handheld code was written for a framework without System.AppContext; its AppContext is this
// program's.
global using AppContext = TalteVan.UI.Core.AppContext;
