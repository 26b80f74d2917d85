/*
 * Exposes the program's localized text as typed static properties, each of which looks up one
 * fixed key in the embedded DRAROVIO.Messages resources. All lookups go through one shared
 * ResourceManager, which is created on the first read of any string property and reused after
 * that. Every lookup passes the shared resourceCulture. While that culture is null, the reading
 * thread's UI culture picks the satellite resources, and assigning Culture redirects every later
 * read in the process. No string is cached here, so each property read is a fresh lookup that
 * reflects the culture in force at that moment.
 */
namespace DRAROVIO {
    using System.Reflection;
    using System.Resources;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.Versioning;


    /// <summary>
    /// The generator attribute marks this class as built by the strongly typed resource builder
    /// from the matching .resx file. Entries are therefore added or changed in the .resx and the
    /// class is regenerated, and edits made directly here are replaced on the next regeneration.
    /// The property list mirrors the .resx keys as they stood at generation time. A key added to
    /// the .resx without regenerating can only be reached through ResourceManager.GetString with
    /// its literal name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        /// <summary>
        /// Holds the one ResourceManager shared by every property below. It stays null until the
        /// first read of ResourceManager, and nothing in this class clears it afterwards, so the
        /// same instance serves all lookups for the rest of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call in this class. It starts as null, and GetString
        /// treats a null culture as CultureInfo.CurrentUICulture, so by default each lookup follows
        /// the UI culture of whichever thread performs it. The field is static, so once a non-null
        /// value is set it applies to all threads at once.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The class is meant to be used only through its static members. An instance made with
        /// this constructor has no state of its own, and the suppression stops code analysis from
        /// flagging the constructor when nothing calls it.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        /// Hidden from IntelliSense by default. It exposes the shared manager so a caller can fetch
        /// a key that has no wrapper property, or a non-string entry through GetObject, with the
        /// same culture fallback the typed properties get.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created on the first read of any string property rather than when
                // the type loads, so merely referring to Messages does not open the assembly's
                // resources.
                if ((resourceMan == null)) {
                    // "DRAROVIO.Messages" must equal the manifest name of the embedded resources, which
                    // is built from the default namespace plus the .resx file name. If the class,
                    // namespace or file is renamed without regenerating, this constructor still
                    // succeeds. The failure only appears as a MissingManifestResourceException on
                    // the first GetString call.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DRAROVIO.Messages", typeof(Messages).Assembly);
                    // Storing the instance in the static field makes every later call return this
                    // same manager. This matters because a ResourceManager keeps the resource sets
                    // it has loaded for each culture. A new manager per call would reload them on
                    // every lookup.
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Setting this overrides the culture for every property in the class until it is set
        /// again, and assigning null restores the default of following CurrentUICulture. No value
        /// is checked: a culture with no satellite resources is accepted, and lookups then fall
        /// back through its parent cultures to the neutral resources.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns null, not CurrentUICulture, while no override has been set. A caller
                // therefore cannot read this to learn which language lookups will actually use.
                return resourceCulture;
            }
            set {
                // Strings already fetched are not updated. Text that was read and stored, for
                // example in a control, keeps its old language until it is read again after this
                // assignment.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Every property from here to the end follows one pattern. It reads the shared manager and
        /// asks for the key whose literal matches the property name, passing resourceCulture. The
        /// string literal, not the property name, decides what is fetched. Renaming only the
        /// property therefore still works, while editing only the literal changes which entry is
        /// read.
        /// </summary>
        internal static string IDS_ALLFILEFILTER {
            get {
                // GetString returns null, not an exception, when the key exists in no culture
                // along the fallback chain, as long as the neutral resources themselves load. An
                // entry whose value is empty comes back as an empty string, so a caller can only
                // tell "missing" from "blank" by testing for null.
                return ResourceManager.GetString("IDS_ALLFILEFILTER", resourceCulture);
            }
        }
        
        internal static string IDS_ANNOTATIONMODE {
            get {
                // Keys match case-sensitively, because the manager's IgnoreCase setting stays at
                // its default of false. A .resx key that differs from this literal only in letter
                // case therefore yields null.
                return ResourceManager.GetString("IDS_ANNOTATIONMODE", resourceCulture);
            }
        }
        
        internal static string IDS_AUTOSETTINGS {
            get {
                // Fallback example: with Culture set to fr-CA, this lookup tries the fr-CA
                // resources, then fr, then the neutral resources embedded in the main assembly,
                // and returns the first value found. A satellite that omits this key therefore
                // shows the neutral text rather than null.
                return ResourceManager.GetString("IDS_AUTOSETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        /// The numbered keys IDS_BADFREQ1 to IDS_BADFREQ3 are independent entries, and nothing here
        /// relates one to another. A fourth entry added to the .resx needs its own property or a
        /// direct GetString call.
        /// </summary>
        internal static string IDS_BADFREQ1 {
            get {
                return ResourceManager.GetString("IDS_BADFREQ1", resourceCulture);
            }
        }
        
        internal static string IDS_BADFREQ2 {
            get {
                return ResourceManager.GetString("IDS_BADFREQ2", resourceCulture);
            }
        }
        
        internal static string IDS_BADFREQ3 {
            get {
                return ResourceManager.GetString("IDS_BADFREQ3", resourceCulture);
            }
        }
        
        internal static string IDS_BADSPACING {
            get {
                return ResourceManager.GetString("IDS_BADSPACING", resourceCulture);
            }
        }
        
        internal static string IDS_BADSVP {
            get {
                return ResourceManager.GetString("IDS_BADSVP", resourceCulture);
            }
        }
        
        /// <summary>
        /// IDS_BADSVP and IDS_BADSVP1 are unrelated keys as far as lookup goes. If this entry is
        /// missing, GetString returns null rather than falling back to the unnumbered one.
        /// </summary>
        internal static string IDS_BADSVP1 {
            get {
                return ResourceManager.GetString("IDS_BADSVP1", resourceCulture);
            }
        }
        
        internal static string IDS_BADTOWDEPTH {
            get {
                return ResourceManager.GetString("IDS_BADTOWDEPTH", resourceCulture);
            }
        }
        
        internal static string IDS_BADTOWDIMS {
            get {
                return ResourceManager.GetString("IDS_BADTOWDIMS", resourceCulture);
            }
        }
        
        internal static string IDS_BADTOWGPS {
            get {
                return ResourceManager.GetString("IDS_BADTOWGPS", resourceCulture);
            }
        }
        
        internal static string IDS_BADTOWLENGTH {
            get {
                return ResourceManager.GetString("IDS_BADTOWLENGTH", resourceCulture);
            }
        }
        
        internal static string IDS_BADTREE {
            get {
                return ResourceManager.GetString("IDS_BADTREE", resourceCulture);
            }
        }
        
        internal static string IDS_BADTREE1 {
            get {
                return ResourceManager.GetString("IDS_BADTREE1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only string entries can back these properties. If the .resx holds a non-string value
        /// under this key, GetString throws InvalidOperationException at this read.
        /// </summary>
        internal static string IDS_BANGPULSEERR {
            get {
                return ResourceManager.GetString("IDS_BANGPULSEERR", resourceCulture);
            }
        }
        
        internal static string IDS_BMPFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_BMPFILEFILTER", resourceCulture);
            }
        }
        
        internal static string IDS_BRDFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_BRDFILEFILTER", resourceCulture);
            }
        }
        
        /// <summary>
        /// Each read repeats the full lookup, since nothing here caches the returned string. Code
        /// that needs this text many times, such as in a loop, can read it once into a local,
        /// accepting that the local will not follow later Culture changes.
        /// </summary>
        internal static string IDS_CHANNUM {
            get {
                return ResourceManager.GetString("IDS_CHANNUM", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIGFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_CONFIGFILEFILTER", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIGFILETITLE {
            get {
                return ResourceManager.GetString("IDS_CONFIGFILETITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// These are properties, not constants, so they cannot appear in switch case labels,
        /// attribute arguments or default parameter values. Any of those places needs a const
        /// string instead.
        /// </summary>
        internal static string IDS_CONFIGREADERR {
            get {
                return ResourceManager.GetString("IDS_CONFIGREADERR", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIGREADERRTITLE {
            get {
                return ResourceManager.GetString("IDS_CONFIGREADERRTITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The value is fetched at run time from the embedded resources. A misspelled key literal
        /// still compiles, and the mistake only shows up as a null result when this property is
        /// read.
        /// </summary>
        internal static string IDS_CONFIRMDELALL {
            get {
                return ResourceManager.GetString("IDS_CONFIRMDELALL", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMDELALLREFL {
            get {
                return ResourceManager.GetString("IDS_CONFIRMDELALLREFL", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMDELALLTGT {
            get {
                return ResourceManager.GetString("IDS_CONFIRMDELALLTGT", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMDELETE {
            get {
                return ResourceManager.GetString("IDS_CONFIRMDELETE", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMDELREFL {
            get {
                return ResourceManager.GetString("IDS_CONFIRMDELREFL", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMDELTGT {
            get {
                return ResourceManager.GetString("IDS_CONFIRMDELTGT", resourceCulture);
            }
        }
        
        /// <summary>
        /// ResourceManager.GetString may be called from several threads at once, so background work
        /// can read these properties too. Every thread, however, sees the same static Culture
        /// override.
        /// </summary>
        internal static string IDS_CONFIRMONEXPORTBORDER {
            get {
                return ResourceManager.GetString("IDS_CONFIRMONEXPORTBORDER", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMONEXPORTCAPTION {
            get {
                return ResourceManager.GetString("IDS_CONFIRMONEXPORTCAPTION", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMONEXPORTLATENCY {
            get {
                return ResourceManager.GetString("IDS_CONFIRMONEXPORTLATENCY", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMONEXPORTLAYBACK {
            get {
                return ResourceManager.GetString("IDS_CONFIRMONEXPORTLAYBACK", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMONEXPORTNOLAYBACK {
            get {
                return ResourceManager.GetString("IDS_CONFIRMONEXPORTNOLAYBACK", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMONEXPORTNOTIDE {
            get {
                return ResourceManager.GetString("IDS_CONFIRMONEXPORTNOTIDE", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMONEXPORTSV {
            get {
                return ResourceManager.GetString("IDS_CONFIRMONEXPORTSV", resourceCulture);
            }
        }
        
        internal static string IDS_CONFIRMONEXPORTTIDE {
            get {
                return ResourceManager.GetString("IDS_CONFIRMONEXPORTTIDE", resourceCulture);
            }
        }
        
        internal static string IDS_CORRUPTTRACKS {
            get {
                return ResourceManager.GetString("IDS_CORRUPTTRACKS", resourceCulture);
            }
        }
        
        /// <summary>
        /// With Culture left null and a thread whose CurrentUICulture is de-DE, this returns the
        /// de-DE or de satellite text if one exists, otherwise the neutral text. Another thread
        /// running under en-US at the same moment gets its own result from the same property.
        /// </summary>
        internal static string IDS_DATAMAX {
            get {
                return ResourceManager.GetString("IDS_DATAMAX", resourceCulture);
            }
        }
        
        internal static string IDS_DATAMIN {
            get {
                return ResourceManager.GetString("IDS_DATAMIN", resourceCulture);
            }
        }
        
        internal static string IDS_DATATYPE {
            get {
                return ResourceManager.GetString("IDS_DATATYPE", resourceCulture);
            }
        }
        
        internal static string IDS_DEPTH {
            get {
                return ResourceManager.GetString("IDS_DEPTH", resourceCulture);
            }
        }
        
        internal static string IDS_DEPTHLABEL {
            get {
                return ResourceManager.GetString("IDS_DEPTHLABEL", resourceCulture);
            }
        }
        
        /// <summary>
        /// A missing satellite assembly raises no error here, because lookups simply fall back.
        /// Only a missing neutral resource set makes GetString throw
        /// MissingManifestResourceException, so a failure on this read points at the main
        /// assembly's embedded resources rather than at a translation.
        /// </summary>
        internal static string IDS_DLLERROR {
            get {
                return ResourceManager.GetString("IDS_DLLERROR", resourceCulture);
            }
        }
        
        internal static string IDS_DLLERRORTITLE {
            get {
                return ResourceManager.GetString("IDS_DLLERRORTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_EASTING {
            get {
                return ResourceManager.GetString("IDS_EASTING", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORCOPY {
            get {
                return ResourceManager.GetString("IDS_ERRORCOPY", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORDELETE {
            get {
                return ResourceManager.GetString("IDS_ERRORDELETE", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORFINDFILE {
            get {
                return ResourceManager.GetString("IDS_ERRORFINDFILE", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORFINDFILE1 {
            get {
                return ResourceManager.GetString("IDS_ERRORFINDFILE1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Whether a lookup returns translated or neutral text depends only on which satellites
        /// ship and on the culture in force at the read. The property itself has no per-key
        /// language setting.
        /// </summary>
        internal static string IDS_ERRORINCONSISTENT {
            get {
                return ResourceManager.GetString("IDS_ERRORINCONSISTENT", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORLOCTGT {
            get {
                return ResourceManager.GetString("IDS_ERRORLOCTGT", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORMOVE {
            get {
                return ResourceManager.GetString("IDS_ERRORMOVE", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORPARSE {
            get {
                return ResourceManager.GetString("IDS_ERRORPARSE", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORREAD {
            get {
                return ResourceManager.GetString("IDS_ERRORREAD", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORREADPROJ {
            get {
                return ResourceManager.GetString("IDS_ERRORREADPROJ", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORREADTGT {
            get {
                return ResourceManager.GetString("IDS_ERRORREADTGT", resourceCulture);
            }
        }
        
        internal static string IDS_ERRORSAVE {
            get {
                return ResourceManager.GetString("IDS_ERRORSAVE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Culture applies per read. A title and its message read on either side of a Culture
        /// change can therefore come from different languages.
        /// </summary>
        internal static string IDS_EXITTITLE {
            get {
                return ResourceManager.GetString("IDS_EXITTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_EXITVERIFY {
            get {
                return ResourceManager.GetString("IDS_EXITVERIFY", resourceCulture);
            }
        }
        
        internal static string IDS_EXPORTINGFENCE {
            get {
                return ResourceManager.GetString("IDS_EXPORTINGFENCE", resourceCulture);
            }
        }
        
        internal static string IDS_EXPORTREFL {
            get {
                return ResourceManager.GetString("IDS_EXPORTREFL", resourceCulture);
            }
        }
        
        internal static string IDS_FEET {
            get {
                return ResourceManager.GetString("IDS_FEET", resourceCulture);
            }
        }
        
        internal static string IDS_FEETPERSECOND {
            get {
                return ResourceManager.GetString("IDS_FEETPERSECOND", resourceCulture);
            }
        }
        
        internal static string IDS_FILENOTFOUND {
            get {
                return ResourceManager.GetString("IDS_FILENOTFOUND", resourceCulture);
            }
        }
        
        internal static string IDS_FILETITLE {
            get {
                return ResourceManager.GetString("IDS_FILETITLE", resourceCulture);
            }
        }
        
        internal static string IDS_FILTERING {
            get {
                return ResourceManager.GetString("IDS_FILTERING", resourceCulture);
            }
        }
        
        internal static string IDS_FREQ {
            get {
                return ResourceManager.GetString("IDS_FREQ", resourceCulture);
            }
        }
        
        internal static string IDS_FULLRANGE {
            get {
                return ResourceManager.GetString("IDS_FULLRANGE", resourceCulture);
            }
        }
        
        internal static string IDS_GENIMAGE {
            get {
                return ResourceManager.GetString("IDS_GENIMAGE", resourceCulture);
            }
        }
        
        internal static string IDS_GENTRACKS {
            get {
                return ResourceManager.GetString("IDS_GENTRACKS", resourceCulture);
            }
        }
        
        /// <summary>
        /// IDS_GEODESYERROR1 to IDS_GEODESYERROR4 are four separate keys, each looked up on its
        /// own. A translation can supply some of them and not others, and the missing ones fall
        /// back to neutral text one by one.
        /// </summary>
        internal static string IDS_GEODESYERROR1 {
            get {
                return ResourceManager.GetString("IDS_GEODESYERROR1", resourceCulture);
            }
        }
        
        internal static string IDS_GEODESYERROR2 {
            get {
                return ResourceManager.GetString("IDS_GEODESYERROR2", resourceCulture);
            }
        }
        
        internal static string IDS_GEODESYERROR3 {
            get {
                return ResourceManager.GetString("IDS_GEODESYERROR3", resourceCulture);
            }
        }
        
        internal static string IDS_GEODESYERROR4 {
            get {
                return ResourceManager.GetString("IDS_GEODESYERROR4", resourceCulture);
            }
        }
        
        internal static string IDS_GEODESYUNITS1 {
            get {
                return ResourceManager.GetString("IDS_GEODESYUNITS1", resourceCulture);
            }
        }
        
        internal static string IDS_GEODESYUNITS2 {
            get {
                return ResourceManager.GetString("IDS_GEODESYUNITS2", resourceCulture);
            }
        }
        
        internal static string IDS_INSERTOFF {
            get {
                return ResourceManager.GetString("IDS_INSERTOFF", resourceCulture);
            }
        }
        
        internal static string IDS_INSERTON {
            get {
                return ResourceManager.GetString("IDS_INSERTON", resourceCulture);
            }
        }
        
        /// <summary>
        /// Two properties with similar names, such as this one and IDS_INVALIDVALUE, point to
        /// distinct entries. A change to one .resx value never affects the other.
        /// </summary>
        internal static string IDS_INVALIDENTRY {
            get {
                return ResourceManager.GetString("IDS_INVALIDENTRY", resourceCulture);
            }
        }
        
        internal static string IDS_INVALIDVALUE {
            get {
                return ResourceManager.GetString("IDS_INVALIDVALUE", resourceCulture);
            }
        }
        
        internal static string IDS_JPGFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_JPGFILEFILTER", resourceCulture);
            }
        }
        
        internal static string IDS_JSFFILES {
            get {
                return ResourceManager.GetString("IDS_JSFFILES", resourceCulture);
            }
        }
        
        internal static string IDS_KHZ {
            get {
                return ResourceManager.GetString("IDS_KHZ", resourceCulture);
            }
        }
        
        internal static string IDS_LASTPICK {
            get {
                return ResourceManager.GetString("IDS_LASTPICK", resourceCulture);
            }
        }
        
        internal static string IDS_LAT {
            get {
                return ResourceManager.GetString("IDS_LAT", resourceCulture);
            }
        }
        
        internal static string IDS_LATENCY {
            get {
                return ResourceManager.GetString("IDS_LATENCY", resourceCulture);
            }
        }
        
        internal static string IDS_LATENCYERR {
            get {
                return ResourceManager.GetString("IDS_LATENCYERR", resourceCulture);
            }
        }
        
        internal static string IDS_LATENCYERR1 {
            get {
                return ResourceManager.GetString("IDS_LATENCYERR1", resourceCulture);
            }
        }
        
        internal static string IDS_LAYBACKCORRECTED {
            get {
                return ResourceManager.GetString("IDS_LAYBACKCORRECTED", resourceCulture);
            }
        }
        
        internal static string IDS_LOGFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_LOGFILEFILTER", resourceCulture);
            }
        }
        
        internal static string IDS_LON {
            get {
                return ResourceManager.GetString("IDS_LON", resourceCulture);
            }
        }
        
        internal static string IDS_MENUBOTH {
            get {
                return ResourceManager.GetString("IDS_MENUBOTH", resourceCulture);
            }
        }
        
        internal static string IDS_MENUDEPTH {
            get {
                return ResourceManager.GetString("IDS_MENUDEPTH", resourceCulture);
            }
        }
        
        internal static string IDS_MENUISOPACH {
            get {
                return ResourceManager.GetString("IDS_MENUISOPACH", resourceCulture);
            }
        }
        
        internal static string IDS_METRES {
            get {
                return ResourceManager.GetString("IDS_METRES", resourceCulture);
            }
        }
        
        internal static string IDS_METRESPERSECOND {
            get {
                return ResourceManager.GetString("IDS_METRESPERSECOND", resourceCulture);
            }
        }
        
        internal static string IDS_MS {
            get {
                return ResourceManager.GetString("IDS_MS", resourceCulture);
            }
        }
        
        /// <summary>
        /// Properties are listed in ordinal order of their keys, which is why IDS_NO appears here
        /// and IDS_YES at the very end. The order carries no meaning for lookup, and regeneration
        /// places new entries by name.
        /// </summary>
        internal static string IDS_NO {
            get {
                return ResourceManager.GetString("IDS_NO", resourceCulture);
            }
        }
        
        internal static string IDS_NOFILESREMOVE {
            get {
                return ResourceManager.GetString("IDS_NOFILESREMOVE", resourceCulture);
            }
        }
        
        internal static string IDS_NOHARDLOCK {
            get {
                return ResourceManager.GetString("IDS_NOHARDLOCK", resourceCulture);
            }
        }
        
        internal static string IDS_NONEWFILES {
            get {
                return ResourceManager.GetString("IDS_NONEWFILES", resourceCulture);
            }
        }
        
        internal static string IDS_NONEWFILESTITLE {
            get {
                return ResourceManager.GetString("IDS_NONEWFILESTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_NORTHING {
            get {
                return ResourceManager.GetString("IDS_NORTHING", resourceCulture);
            }
        }
        
        internal static string IDS_NOSBPMATH {
            get {
                return ResourceManager.GetString("IDS_NOSBPMATH", resourceCulture);
            }
        }
        
        internal static string IDS_NOSEABED {
            get {
                return ResourceManager.GetString("IDS_NOSEABED", resourceCulture);
            }
        }
        
        internal static string IDS_NOSEABEDMULTIPLE1 {
            get {
                return ResourceManager.GetString("IDS_NOSEABEDMULTIPLE1", resourceCulture);
            }
        }
        
        internal static string IDS_NOSEABEDMULTIPLE2 {
            get {
                return ResourceManager.GetString("IDS_NOSEABEDMULTIPLE2", resourceCulture);
            }
        }
        
        internal static string IDS_NOSEABEDSINGLE {
            get {
                return ResourceManager.GetString("IDS_NOSEABEDSINGLE", resourceCulture);
            }
        }
        
        internal static string IDS_NOSEGYFILES {
            get {
                return ResourceManager.GetString("IDS_NOSEGYFILES", resourceCulture);
            }
        }
        
        internal static string IDS_NUMSAMPS {
            get {
                return ResourceManager.GetString("IDS_NUMSAMPS", resourceCulture);
            }
        }
        
        /// <summary>
        /// The underscore is part of the key and is matched character for character, so the .resx
        /// entry must contain it as well.
        /// </summary>
        internal static string IDS_ONLY_APPLIED {
            get {
                return ResourceManager.GetString("IDS_ONLY_APPLIED", resourceCulture);
            }
        }
        
        internal static string IDS_OPENTVG {
            get {
                return ResourceManager.GetString("IDS_OPENTVG", resourceCulture);
            }
        }
        
        internal static string IDS_PICKMODE {
            get {
                return ResourceManager.GetString("IDS_PICKMODE", resourceCulture);
            }
        }
        
        internal static string IDS_PNGFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_PNGFILEFILTER", resourceCulture);
            }
        }
        
        /// <summary>
        /// The returned text is passed on exactly as stored. Nothing here formats, trims or escapes
        /// it, so whatever characters the .resx value contains reach the caller unchanged.
        /// </summary>
        internal static string IDS_READCOUNT {
            get {
                return ResourceManager.GetString("IDS_READCOUNT", resourceCulture);
            }
        }
        
        internal static string IDS_READING {
            get {
                return ResourceManager.GetString("IDS_READING", resourceCulture);
            }
        }
        
        internal static string IDS_REFLECTORCLEAR {
            get {
                return ResourceManager.GetString("IDS_REFLECTORCLEAR", resourceCulture);
            }
        }
        
        internal static string IDS_REFLECTORLABEL {
            get {
                return ResourceManager.GetString("IDS_REFLECTORLABEL", resourceCulture);
            }
        }
        
        internal static string IDS_REFLECTORLABEL1 {
            get {
                return ResourceManager.GetString("IDS_REFLECTORLABEL1", resourceCulture);
            }
        }
        
        internal static string IDS_REFLECTORRENAME {
            get {
                return ResourceManager.GetString("IDS_REFLECTORRENAME", resourceCulture);
            }
        }
        
        internal static string IDS_SAVEIMG {
            get {
                return ResourceManager.GetString("IDS_SAVEIMG", resourceCulture);
            }
        }
        
        internal static string IDS_SAVETVG {
            get {
                return ResourceManager.GetString("IDS_SAVETVG", resourceCulture);
            }
        }
        
        internal static string IDS_SBPFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_SBPFILEFILTER", resourceCulture);
            }
        }
        
        internal static string IDS_SEABEDNOTCALC {
            get {
                return ResourceManager.GetString("IDS_SEABEDNOTCALC", resourceCulture);
            }
        }
        
        internal static string IDS_SECONDS {
            get {
                return ResourceManager.GetString("IDS_SECONDS", resourceCulture);
            }
        }
        
        internal static string IDS_SEGFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_SEGFILEFILTER", resourceCulture);
            }
        }
        
        internal static string IDS_SEGFILETITLE {
            get {
                return ResourceManager.GetString("IDS_SEGFILETITLE", resourceCulture);
            }
        }
        
        internal static string IDS_SEGYCHANERR {
            get {
                return ResourceManager.GetString("IDS_SEGYCHANERR", resourceCulture);
            }
        }
        
        internal static string IDS_SEGYCHANNELNUM {
            get {
                return ResourceManager.GetString("IDS_SEGYCHANNELNUM", resourceCulture);
            }
        }
        
        internal static string IDS_SEGYCORRUPT1 {
            get {
                return ResourceManager.GetString("IDS_SEGYCORRUPT1", resourceCulture);
            }
        }
        
        internal static string IDS_SEGYCORRUPT2 {
            get {
                return ResourceManager.GetString("IDS_SEGYCORRUPT2", resourceCulture);
            }
        }
        
        internal static string IDS_SEGYFILEMISSING {
            get {
                return ResourceManager.GetString("IDS_SEGYFILEMISSING", resourceCulture);
            }
        }
        
        internal static string IDS_SEGYINVALIDTYPE {
            get {
                return ResourceManager.GetString("IDS_SEGYINVALIDTYPE", resourceCulture);
            }
        }
        
        internal static string IDS_SEGYUNABLEREAD {
            get {
                return ResourceManager.GetString("IDS_SEGYUNABLEREAD", resourceCulture);
            }
        }
        
        internal static string IDS_SELCHANNEL {
            get {
                return ResourceManager.GetString("IDS_SELCHANNEL", resourceCulture);
            }
        }
        
        internal static string IDS_SHOTNUM {
            get {
                return ResourceManager.GetString("IDS_SHOTNUM", resourceCulture);
            }
        }
        
        internal static string IDS_SMOOTHWIDTHERR {
            get {
                return ResourceManager.GetString("IDS_SMOOTHWIDTHERR", resourceCulture);
            }
        }
        
        internal static string IDS_SVPFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_SVPFILEFILTER", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two-digit numbering keeps this run of thirteen keys, IDS_TGTERROR01 through
        /// IDS_TGTERROR13, in numeric order under the ordinal sort of the property list. The
        /// unpadded runs elsewhere in the class do not stay in numeric order.
        /// </summary>
        internal static string IDS_TGTERROR01 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR01", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR02 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR02", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR03 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR03", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR04 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR04", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR05 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR05", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR06 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR06", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR07 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR07", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR08 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR08", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR09 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR09", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR10 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR10", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR11 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR11", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR12 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR12", resourceCulture);
            }
        }
        
        internal static string IDS_TGTERROR13 {
            get {
                return ResourceManager.GetString("IDS_TGTERROR13", resourceCulture);
            }
        }
        
        internal static string IDS_TGTFAKE {
            get {
                return ResourceManager.GetString("IDS_TGTFAKE", resourceCulture);
            }
        }
        
        internal static string IDS_TGTMODE {
            get {
                return ResourceManager.GetString("IDS_TGTMODE", resourceCulture);
            }
        }
        
        internal static string IDS_TGTNOTALLOWED {
            get {
                return ResourceManager.GetString("IDS_TGTNOTALLOWED", resourceCulture);
            }
        }
        
        internal static string IDS_TGTNOTALLOWED1 {
            get {
                return ResourceManager.GetString("IDS_TGTNOTALLOWED1", resourceCulture);
            }
        }
        
        internal static string IDS_TGTNOTALLOWED2 {
            get {
                return ResourceManager.GetString("IDS_TGTNOTALLOWED2", resourceCulture);
            }
        }
        
        internal static string IDS_TGTNOTFOUND {
            get {
                return ResourceManager.GetString("IDS_TGTNOTFOUND", resourceCulture);
            }
        }
        
        internal static string IDS_TGTNOTRACK {
            get {
                return ResourceManager.GetString("IDS_TGTNOTRACK", resourceCulture);
            }
        }
        
        internal static string IDS_TGTUPDATE1 {
            get {
                return ResourceManager.GetString("IDS_TGTUPDATE1", resourceCulture);
            }
        }
        
        internal static string IDS_THICKNESS {
            get {
                return ResourceManager.GetString("IDS_THICKNESS", resourceCulture);
            }
        }
        
        internal static string IDS_THLDERR {
            get {
                return ResourceManager.GetString("IDS_THLDERR", resourceCulture);
            }
        }
        
        internal static string IDS_TIDEFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_TIDEFILEFILTER", resourceCulture);
            }
        }
        
        /// <summary>
        /// Setting Culture to CultureInfo.InvariantCulture makes this and every other read skip the
        /// satellites and return the neutral resources directly. That gives the same text on every
        /// machine, whatever its UI language.
        /// </summary>
        internal static string IDS_TIME {
            get {
                return ResourceManager.GetString("IDS_TIME", resourceCulture);
            }
        }
        
        internal static string IDS_TRACENUM {
            get {
                return ResourceManager.GetString("IDS_TRACENUM", resourceCulture);
            }
        }
        
        internal static string IDS_TRACKSCOMPLETE {
            get {
                return ResourceManager.GetString("IDS_TRACKSCOMPLETE", resourceCulture);
            }
        }
        
        internal static string IDS_TRACKSDONE {
            get {
                return ResourceManager.GetString("IDS_TRACKSDONE", resourceCulture);
            }
        }
        
        internal static string IDS_TRACKSLOADDEPTH {
            get {
                return ResourceManager.GetString("IDS_TRACKSLOADDEPTH", resourceCulture);
            }
        }
        
        internal static string IDS_TRACKSLOADDEPTH1 {
            get {
                return ResourceManager.GetString("IDS_TRACKSLOADDEPTH1", resourceCulture);
            }
        }
        
        internal static string IDS_TVGFILEFILTER {
            get {
                return ResourceManager.GetString("IDS_TVGFILEFILTER", resourceCulture);
            }
        }
        
        internal static string IDS_TYPE1 {
            get {
                return ResourceManager.GetString("IDS_TYPE1", resourceCulture);
            }
        }
        
        internal static string IDS_TYPE2 {
            get {
                return ResourceManager.GetString("IDS_TYPE2", resourceCulture);
            }
        }
        
        internal static string IDS_TYPE3 {
            get {
                return ResourceManager.GetString("IDS_TYPE3", resourceCulture);
            }
        }
        
        internal static string IDS_TYPE4 {
            get {
                return ResourceManager.GetString("IDS_TYPE4", resourceCulture);
            }
        }
        
        internal static string IDS_TYPE5 {
            get {
                return ResourceManager.GetString("IDS_TYPE5", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys with the IDS_UI_ prefix use exactly the same lookup as the rest. The prefix is just
        /// part of the key string and gets no special handling from the manager.
        /// </summary>
        internal static string IDS_UI_BORDER {
            get {
                return ResourceManager.GetString("IDS_UI_BORDER", resourceCulture);
            }
        }
        
        internal static string IDS_UI_BORDERDISPLAY {
            get {
                return ResourceManager.GetString("IDS_UI_BORDERDISPLAY", resourceCulture);
            }
        }
        
        internal static string IDS_UI_BORDEREDT {
            get {
                return ResourceManager.GetString("IDS_UI_BORDEREDT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_BORDERFENCE {
            get {
                return ResourceManager.GetString("IDS_UI_BORDERFENCE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_BORDERXYZ {
            get {
                return ResourceManager.GetString("IDS_UI_BORDERXYZ", resourceCulture);
            }
        }
        
        internal static string IDS_UI_CANCEL {
            get {
                return ResourceManager.GetString("IDS_UI_CANCEL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_CCLABEL {
            get {
                return ResourceManager.GetString("IDS_UI_CCLABEL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_CCTITLE {
            get {
                return ResourceManager.GetString("IDS_UI_CCTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_CPDLABEL {
            get {
                return ResourceManager.GetString("IDS_UI_CPDLABEL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_CPDTITLE {
            get {
                return ResourceManager.GetString("IDS_UI_CPDTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_DONTSAVE {
            get {
                return ResourceManager.GetString("IDS_UI_DONTSAVE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_DSTITLE {
            get {
                return ResourceManager.GetString("IDS_UI_DSTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_EXPORTFENCE {
            get {
                return ResourceManager.GetString("IDS_UI_EXPORTFENCE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_EXPORTFENCEALL {
            get {
                return ResourceManager.GetString("IDS_UI_EXPORTFENCEALL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_EXPORTFENCECURRENT {
            get {
                return ResourceManager.GetString("IDS_UI_EXPORTFENCECURRENT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCEALPHAFIXED {
            get {
                return ResourceManager.GetString("IDS_UI_FENCEALPHAFIXED", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCEALPHAVAR {
            get {
                return ResourceManager.GetString("IDS_UI_FENCEALPHAVAR", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCEBACKGROUND {
            get {
                return ResourceManager.GetString("IDS_UI_FENCEBACKGROUND", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCEDIAGRAM {
            get {
                return ResourceManager.GetString("IDS_UI_FENCEDIAGRAM", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCEDRAWSCALE {
            get {
                return ResourceManager.GetString("IDS_UI_FENCEDRAWSCALE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCELINESSHOW {
            get {
                return ResourceManager.GetString("IDS_UI_FENCELINESSHOW", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCEREFLECTORS {
            get {
                return ResourceManager.GetString("IDS_UI_FENCEREFLECTORS", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCERELOADDATA {
            get {
                return ResourceManager.GetString("IDS_UI_FENCERELOADDATA", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCETHICKNESS {
            get {
                return ResourceManager.GetString("IDS_UI_FENCETHICKNESS", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FENCETRANSPARENTWATER {
            get {
                return ResourceManager.GetString("IDS_UI_FENCETRANSPARENTWATER", resourceCulture);
            }
        }
        
        internal static string IDS_UI_FSTITLE {
            get {
                return ResourceManager.GetString("IDS_UI_FSTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_IMPORT_FILE {
            get {
                return ResourceManager.GetString("IDS_UI_IMPORT_FILE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_ISOPACHPOLYGON {
            get {
                return ResourceManager.GetString("IDS_UI_ISOPACHPOLYGON", resourceCulture);
            }
        }
        
        internal static string IDS_UI_ISOPACHPOLYGONADD {
            get {
                return ResourceManager.GetString("IDS_UI_ISOPACHPOLYGONADD", resourceCulture);
            }
        }
        
        internal static string IDS_UI_ISOPACHPOLYGONDEL {
            get {
                return ResourceManager.GetString("IDS_UI_ISOPACHPOLYGONDEL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MADDSEGY {
            get {
                return ResourceManager.GetString("IDS_UI_MADDSEGY", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MADDTGT {
            get {
                return ResourceManager.GetString("IDS_UI_MADDTGT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MALIGNTRACE {
            get {
                return ResourceManager.GetString("IDS_UI_MALIGNTRACE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MANNOTATE {
            get {
                return ResourceManager.GetString("IDS_UI_MANNOTATE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MCALCULATE {
            get {
                return ResourceManager.GetString("IDS_UI_MCALCULATE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MCLEARALLFILES {
            get {
                return ResourceManager.GetString("IDS_UI_MCLEARALLFILES", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MCLIPNEG {
            get {
                return ResourceManager.GetString("IDS_UI_MCLIPNEG", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MCLIPTRACE {
            get {
                return ResourceManager.GetString("IDS_UI_MCLIPTRACE", resourceCulture);
            }
        }
        
        /// <summary>
        /// IDS_UI_MCT1 through IDS_UI_MCT5 form one numbered run of five keys that sort in numeric
        /// order because none reaches two digits. Each is still fetched by its own GetString call.
        /// </summary>
        internal static string IDS_UI_MCT1 {
            get {
                return ResourceManager.GetString("IDS_UI_MCT1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MCT2 {
            get {
                return ResourceManager.GetString("IDS_UI_MCT2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MCT3 {
            get {
                return ResourceManager.GetString("IDS_UI_MCT3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MCT4 {
            get {
                return ResourceManager.GetString("IDS_UI_MCT4", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MCT5 {
            get {
                return ResourceManager.GetString("IDS_UI_MCT5", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MDELREFL {
            get {
                return ResourceManager.GetString("IDS_UI_MDELREFL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MDELREFL1 {
            get {
                return ResourceManager.GetString("IDS_UI_MDELREFL1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MDELREFL2 {
            get {
                return ResourceManager.GetString("IDS_UI_MDELREFL2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MDELTGT {
            get {
                return ResourceManager.GetString("IDS_UI_MDELTGT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MDELTGT1 {
            get {
                return ResourceManager.GetString("IDS_UI_MDELTGT1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MDELTGT2 {
            get {
                return ResourceManager.GetString("IDS_UI_MDELTGT2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MENDNODE {
            get {
                return ResourceManager.GetString("IDS_UI_MENDNODE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MEXIT {
            get {
                return ResourceManager.GetString("IDS_UI_MEXIT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MEXPORTEDT {
            get {
                return ResourceManager.GetString("IDS_UI_MEXPORTEDT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MEXPORTXYZ {
            get {
                return ResourceManager.GetString("IDS_UI_MEXPORTXYZ", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MEXPORTXYZ1 {
            get {
                return ResourceManager.GetString("IDS_UI_MEXPORTXYZ1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MEXPORTXYZ2 {
            get {
                return ResourceManager.GetString("IDS_UI_MEXPORTXYZ2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MEXPORTXYZ3 {
            get {
                return ResourceManager.GetString("IDS_UI_MEXPORTXYZ3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MEXPORTXYZ4 {
            get {
                return ResourceManager.GetString("IDS_UI_MEXPORTXYZ4", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MEXPORTXYZ5 {
            get {
                return ResourceManager.GetString("IDS_UI_MEXPORTXYZ5", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reading IDS_UI_MFFT1 through IDS_UI_MFFT5 in turn makes five independent GetString calls
        /// against the resource set the manager already holds for the active culture. Only the
        /// first read in a given culture pays the cost of loading that set.
        /// </summary>
        internal static string IDS_UI_MFFT1 {
            get {
                return ResourceManager.GetString("IDS_UI_MFFT1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFFT2 {
            get {
                return ResourceManager.GetString("IDS_UI_MFFT2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFFT3 {
            get {
                return ResourceManager.GetString("IDS_UI_MFFT3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFFT4 {
            get {
                return ResourceManager.GetString("IDS_UI_MFFT4", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFFT5 {
            get {
                return ResourceManager.GetString("IDS_UI_MFFT5", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFFTBADHIGH {
            get {
                return ResourceManager.GetString("IDS_UI_MFFTBADHIGH", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFFTBADLOW {
            get {
                return ResourceManager.GetString("IDS_UI_MFFTBADLOW", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFFTPS {
            get {
                return ResourceManager.GetString("IDS_UI_MFFTPS", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFILE {
            get {
                return ResourceManager.GetString("IDS_UI_MFILE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFITTRACE {
            get {
                return ResourceManager.GetString("IDS_UI_MFITTRACE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MFULLRANGE {
            get {
                return ResourceManager.GetString("IDS_UI_MFULLRANGE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MGAIN {
            get {
                return ResourceManager.GetString("IDS_UI_MGAIN", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MGEODESYUNITS {
            get {
                return ResourceManager.GetString("IDS_UI_MGEODESYUNITS", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MGRIDHEADING {
            get {
                return ResourceManager.GetString("IDS_UI_MGRIDHEADING", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with the other underscored keys, the literal must match the .resx name exactly. An
        /// entry saved without the underscore, or with a different one, returns null here.
        /// </summary>
        internal static string IDS_UI_MIGNORE_DELAY {
            get {
                return ResourceManager.GetString("IDS_UI_MIGNORE_DELAY", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MINVNEG {
            get {
                return ResourceManager.GetString("IDS_UI_MINVNEG", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLATENCY {
            get {
                return ResourceManager.GetString("IDS_UI_MLATENCY", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLATENCY1 {
            get {
                return ResourceManager.GetString("IDS_UI_MLATENCY1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLATENCY2 {
            get {
                return ResourceManager.GetString("IDS_UI_MLATENCY2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLATENCY3 {
            get {
                return ResourceManager.GetString("IDS_UI_MLATENCY3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLAYBACK {
            get {
                return ResourceManager.GetString("IDS_UI_MLAYBACK", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLAYBACK1 {
            get {
                return ResourceManager.GetString("IDS_UI_MLAYBACK1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLAYBACK2 {
            get {
                return ResourceManager.GetString("IDS_UI_MLAYBACK2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLAYBACK3 {
            get {
                return ResourceManager.GetString("IDS_UI_MLAYBACK3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLAYBACK4 {
            get {
                return ResourceManager.GetString("IDS_UI_MLAYBACK4", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MLINETHICK {
            get {
                return ResourceManager.GetString("IDS_UI_MLINETHICK", resourceCulture);
            }
        }
        
        /// <summary>
        /// Whichever property is read first in the process triggers creation of the shared manager.
        /// Which one that is makes no difference to the results that follow.
        /// </summary>
        internal static string IDS_UI_MLOADCONFIG {
            get {
                return ResourceManager.GetString("IDS_UI_MLOADCONFIG", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MNEWPROJECT {
            get {
                return ResourceManager.GetString("IDS_UI_MNEWPROJECT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MNORMAL {
            get {
                return ResourceManager.GetString("IDS_UI_MNORMAL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MOPENPROJECT {
            get {
                return ResourceManager.GetString("IDS_UI_MOPENPROJECT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MRANGESHOW {
            get {
                return ResourceManager.GetString("IDS_UI_MRANGESHOW", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MREFCOLOUR {
            get {
                return ResourceManager.GetString("IDS_UI_MREFCOLOUR", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MREFL {
            get {
                return ResourceManager.GetString("IDS_UI_MREFL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MREFLCLEAR {
            get {
                return ResourceManager.GetString("IDS_UI_MREFLCLEAR", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MREFLCLEARALL {
            get {
                return ResourceManager.GetString("IDS_UI_MREFLCLEARALL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MREFLREN {
            get {
                return ResourceManager.GetString("IDS_UI_MREFLREN", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MREFRESH {
            get {
                return ResourceManager.GetString("IDS_UI_MREFRESH", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MREMOVESEGY {
            get {
                return ResourceManager.GetString("IDS_UI_MREMOVESEGY", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSAVECONFIG {
            get {
                return ResourceManager.GetString("IDS_UI_MSAVECONFIG", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSBP {
            get {
                return ResourceManager.GetString("IDS_UI_MSBP", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSCREENSHOT {
            get {
                return ResourceManager.GetString("IDS_UI_MSCREENSHOT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSCREENSHOT1 {
            get {
                return ResourceManager.GetString("IDS_UI_MSCREENSHOT1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSCREENSHOTFULL {
            get {
                return ResourceManager.GetString("IDS_UI_MSCREENSHOTFULL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSCREENSHOTFULL1 {
            get {
                return ResourceManager.GetString("IDS_UI_MSCREENSHOTFULL1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Ordinal sorting places this key before IDS_UI_MSCROLL80, because the character 1 sorts
        /// before 8. The position says nothing about the numbers in the names.
        /// </summary>
        internal static string IDS_UI_MSCROLL100 {
            get {
                return ResourceManager.GetString("IDS_UI_MSCROLL100", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSCROLL80 {
            get {
                return ResourceManager.GetString("IDS_UI_MSCROLL80", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED1 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Ordinal ordering puts keys 10 to 14 between IDS_UI_MSEABED1 and IDS_UI_MSEABED2. To find
        /// a numbered entry, search by its full name rather than by its position.
        /// </summary>
        internal static string IDS_UI_MSEABED10 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED10", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED11 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED11", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED12 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED12", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED13 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED13", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED14 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED14", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED2 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED3 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED4 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED4", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED5 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED5", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED6 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED6", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED7 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED7", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED8 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED8", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABED9 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABED9", resourceCulture);
            }
        }
        
        /// <summary>
        /// The three IDS_UI_MSEABEDMETHOD keys are separate from the IDS_UI_MSEABED numbered run
        /// despite the shared prefix. The manager matches whole keys only and never treats one key
        /// as a prefix of another.
        /// </summary>
        internal static string IDS_UI_MSEABEDMETHOD1 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABEDMETHOD1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABEDMETHOD2 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABEDMETHOD2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABEDMETHOD3 {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABEDMETHOD3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABEDMODE {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABEDMODE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABEDREFL {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABEDREFL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEABEDSHOW {
            get {
                return ResourceManager.GetString("IDS_UI_MSEABEDSHOW", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSEGY {
            get {
                return ResourceManager.GetString("IDS_UI_MSEGY", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSPACING {
            get {
                return ResourceManager.GetString("IDS_UI_MSPACING", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSTATUS1 {
            get {
                return ResourceManager.GetString("IDS_UI_MSTATUS1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSVP {
            get {
                return ResourceManager.GetString("IDS_UI_MSVP", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSVP1 {
            get {
                return ResourceManager.GetString("IDS_UI_MSVP1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSVP2 {
            get {
                return ResourceManager.GetString("IDS_UI_MSVP2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSVP3 {
            get {
                return ResourceManager.GetString("IDS_UI_MSVP3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MSWELLSHOW {
            get {
                return ResourceManager.GetString("IDS_UI_MSWELLSHOW", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTABHEADING0 {
            get {
                return ResourceManager.GetString("IDS_UI_MTABHEADING0", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTABHEADING1 {
            get {
                return ResourceManager.GetString("IDS_UI_MTABHEADING1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTABHEADING2 {
            get {
                return ResourceManager.GetString("IDS_UI_MTABHEADING2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTABHEADING3 {
            get {
                return ResourceManager.GetString("IDS_UI_MTABHEADING3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTABHEADING4 {
            get {
                return ResourceManager.GetString("IDS_UI_MTABHEADING4", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTABHEADING5 {
            get {
                return ResourceManager.GetString("IDS_UI_MTABHEADING5", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTABHEADING6 {
            get {
                return ResourceManager.GetString("IDS_UI_MTABHEADING6", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTABHEADING7 {
            get {
                return ResourceManager.GetString("IDS_UI_MTABHEADING7", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTABHEADING8 {
            get {
                return ResourceManager.GetString("IDS_UI_MTABHEADING8", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTGTMODE {
            get {
                return ResourceManager.GetString("IDS_UI_MTGTMODE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTGTSHOW {
            get {
                return ResourceManager.GetString("IDS_UI_MTGTSHOW", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTGTVIS {
            get {
                return ResourceManager.GetString("IDS_UI_MTGTVIS", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTIDE {
            get {
                return ResourceManager.GetString("IDS_UI_MTIDE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTOOLTIPLEFT {
            get {
                return ResourceManager.GetString("IDS_UI_MTOOLTIPLEFT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTOOLTIPRIGHT {
            get {
                return ResourceManager.GetString("IDS_UI_MTOOLTIPRIGHT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTVG {
            get {
                return ResourceManager.GetString("IDS_UI_MTVG", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTVG1 {
            get {
                return ResourceManager.GetString("IDS_UI_MTVG1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTVG2 {
            get {
                return ResourceManager.GetString("IDS_UI_MTVG2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTVG3 {
            get {
                return ResourceManager.GetString("IDS_UI_MTVG3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTVG4 {
            get {
                return ResourceManager.GetString("IDS_UI_MTVG4", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MTVG5 {
            get {
                return ResourceManager.GetString("IDS_UI_MTVG5", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEW {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEW", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS1 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS1", resourceCulture);
            }
        }
        
        /// <summary>
        /// As with the seabed run, the ordinal sort places key 10 right after IDS_UI_MVIEWTRACKS1.
        /// The ten numbered keys and the unnumbered IDS_UI_MVIEWTRACKS are eleven distinct entries.
        /// </summary>
        internal static string IDS_UI_MVIEWTRACKS10 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS10", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS2 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS2", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS3 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS3", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS4 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS4", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS5 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS5", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS6 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS6", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS7 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS7", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS8 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS8", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MVIEWTRACKS9 {
            get {
                return ResourceManager.GetString("IDS_UI_MVIEWTRACKS9", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MZOOMHEIGHT {
            get {
                return ResourceManager.GetString("IDS_UI_MZOOMHEIGHT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MZOOMWIDTH {
            get {
                return ResourceManager.GetString("IDS_UI_MZOOMWIDTH", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MZOOMX {
            get {
                return ResourceManager.GetString("IDS_UI_MZOOMX", resourceCulture);
            }
        }
        
        internal static string IDS_UI_MZOOMY {
            get {
                return ResourceManager.GetString("IDS_UI_MZOOMY", resourceCulture);
            }
        }
        
        internal static string IDS_UI_NAVDEVICE {
            get {
                return ResourceManager.GetString("IDS_UI_NAVDEVICE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_NAVTITLE {
            get {
                return ResourceManager.GetString("IDS_UI_NAVTITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// A property read while a satellite is only partly translated can mix languages across a
        /// single dialog. Keys the satellite lacks fall back to neutral text, while its other keys
        /// return the translation.
        /// </summary>
        internal static string IDS_UI_OK {
            get {
                return ResourceManager.GetString("IDS_UI_OK", resourceCulture);
            }
        }
        
        internal static string IDS_UI_POINTSIZE {
            get {
                return ResourceManager.GetString("IDS_UI_POINTSIZE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_SAVE {
            get {
                return ResourceManager.GetString("IDS_UI_SAVE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_SCLABEL {
            get {
                return ResourceManager.GetString("IDS_UI_SCLABEL", resourceCulture);
            }
        }
        
        internal static string IDS_UI_SCTITLE {
            get {
                return ResourceManager.GetString("IDS_UI_SCTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_SETTINGS {
            get {
                return ResourceManager.GetString("IDS_UI_SETTINGS", resourceCulture);
            }
        }
        
        internal static string IDS_UI_SHOWFENCEDIAGRAM {
            get {
                return ResourceManager.GetString("IDS_UI_SHOWFENCEDIAGRAM", resourceCulture);
            }
        }
        
        internal static string IDS_UI_TGINDEX {
            get {
                return ResourceManager.GetString("IDS_UI_TGINDEX", resourceCulture);
            }
        }
        
        internal static string IDS_UI_TGTITLE {
            get {
                return ResourceManager.GetString("IDS_UI_TGTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_TGTITLE1 {
            get {
                return ResourceManager.GetString("IDS_UI_TGTITLE1", resourceCulture);
            }
        }
        
        internal static string IDS_UI_TGVISIBLEDISP {
            get {
                return ResourceManager.GetString("IDS_UI_TGVISIBLEDISP", resourceCulture);
            }
        }
        
        internal static string IDS_UI_TGVISIBLETRACKS {
            get {
                return ResourceManager.GetString("IDS_UI_TGVISIBLETRACKS", resourceCulture);
            }
        }
        
        internal static string IDS_UI_TRANSPARENCY {
            get {
                return ResourceManager.GetString("IDS_UI_TRANSPARENCY", resourceCulture);
            }
        }
        
        internal static string IDS_UI_TRTITLE {
            get {
                return ResourceManager.GetString("IDS_UI_TRTITLE", resourceCulture);
            }
        }
        
        internal static string IDS_UI_TVGEXPORT {
            get {
                return ResourceManager.GetString("IDS_UI_TVGEXPORT", resourceCulture);
            }
        }
        
        internal static string IDS_UI_TVGIMPORT {
            get {
                return ResourceManager.GetString("IDS_UI_TVGIMPORT", resourceCulture);
            }
        }
        
        /// <summary>
        /// This returns whatever value the .resx stores for this key. No property in the class
        /// substitutes a default for a missing key; that case surfaces as null.
        /// </summary>
        internal static string IDS_UI_UNKNOWN {
            get {
                return ResourceManager.GetString("IDS_UI_UNKNOWN", resourceCulture);
            }
        }
        
        internal static string IDS_UNABLECOPY {
            get {
                return ResourceManager.GetString("IDS_UNABLECOPY", resourceCulture);
            }
        }
        
        internal static string IDS_UNABLEDELETE {
            get {
                return ResourceManager.GetString("IDS_UNABLEDELETE", resourceCulture);
            }
        }
        
        internal static string IDS_UNABLEDELETEBAK {
            get {
                return ResourceManager.GetString("IDS_UNABLEDELETEBAK", resourceCulture);
            }
        }
        
        internal static string IDS_UNABLEMOVE {
            get {
                return ResourceManager.GetString("IDS_UNABLEMOVE", resourceCulture);
            }
        }
        
        internal static string IDS_UNABLEREAD {
            get {
                return ResourceManager.GetString("IDS_UNABLEREAD", resourceCulture);
            }
        }
        
        internal static string IDS_UNABLEREADPROJ {
            get {
                return ResourceManager.GetString("IDS_UNABLEREADPROJ", resourceCulture);
            }
        }
        
        internal static string IDS_UNABLESAVE {
            get {
                return ResourceManager.GetString("IDS_UNABLESAVE", resourceCulture);
            }
        }
        
        internal static string IDS_UNITS1 {
            get {
                return ResourceManager.GetString("IDS_UNITS1", resourceCulture);
            }
        }
        
        internal static string IDS_UNITS2 {
            get {
                return ResourceManager.GetString("IDS_UNITS2", resourceCulture);
            }
        }
        
        internal static string IDS_USEEXISTING {
            get {
                return ResourceManager.GetString("IDS_USEEXISTING", resourceCulture);
            }
        }
        
        internal static string IDS_USEEXISTING1 {
            get {
                return ResourceManager.GetString("IDS_USEEXISTING1", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF1 {
            get {
                return ResourceManager.GetString("IDS_XYZREF1", resourceCulture);
            }
        }
        
        /// <summary>
        /// Seventeen numbered keys, IDS_XYZREF1 through IDS_XYZREF17, appear in ordinal order, so
        /// 10 to 17 sit between 1 and 2. Each is looked up on its own and can be translated
        /// independently.
        /// </summary>
        internal static string IDS_XYZREF10 {
            get {
                return ResourceManager.GetString("IDS_XYZREF10", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF11 {
            get {
                return ResourceManager.GetString("IDS_XYZREF11", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF12 {
            get {
                return ResourceManager.GetString("IDS_XYZREF12", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF13 {
            get {
                return ResourceManager.GetString("IDS_XYZREF13", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF14 {
            get {
                return ResourceManager.GetString("IDS_XYZREF14", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF15 {
            get {
                return ResourceManager.GetString("IDS_XYZREF15", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF16 {
            get {
                return ResourceManager.GetString("IDS_XYZREF16", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF17 {
            get {
                return ResourceManager.GetString("IDS_XYZREF17", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF2 {
            get {
                return ResourceManager.GetString("IDS_XYZREF2", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF3 {
            get {
                return ResourceManager.GetString("IDS_XYZREF3", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF4 {
            get {
                return ResourceManager.GetString("IDS_XYZREF4", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF5 {
            get {
                return ResourceManager.GetString("IDS_XYZREF5", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF6 {
            get {
                return ResourceManager.GetString("IDS_XYZREF6", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF7 {
            get {
                return ResourceManager.GetString("IDS_XYZREF7", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF8 {
            get {
                return ResourceManager.GetString("IDS_XYZREF8", resourceCulture);
            }
        }
        
        internal static string IDS_XYZREF9 {
            get {
                return ResourceManager.GetString("IDS_XYZREF9", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last wrapped key. As with every property above, if this entry is removed from the .resx
        /// but the class is not regenerated, the property still compiles and returns null at run
        /// time.
        /// </summary>
        internal static string IDS_YES {
            get {
                return ResourceManager.GetString("IDS_YES", resourceCulture);
            }
        }
    }
}
