/*
 * Holds the name, host, port, user name and password for one caster login, and converts them to
 * and from a PropertyBag. Serialize writes five fixed keys, and the PropertyBag constructor, which
 * Deserialize calls, reads the same keys back. Renaming a key in only one place would break round
 * trips of saved logins. ToString returns DisplayName, so controls that list these objects show
 * that name.
 */
using TalteVan.Globals.Persistence;

namespace TalteVan.Clients.Wpf.Screens.NetworkRtk
{
    public class CasterLoginInfo : IPropertyBagSerializable
    {
        public string DisplayName { get; set; }
        public string CasterHost { get; set; }
        public int CasterPort { get; set; }
        public string CasterUserName { get; set; }
        public string CasterPassword { get; set; }

        public CasterLoginInfo() { }
        
        public CasterLoginInfo(string displayName, string casterHost, int casterPort, string casterUserName, string casterPassword)
        {
            DisplayName = displayName;
            CasterHost = casterHost;
            CasterPort = casterPort;
            CasterUserName = casterUserName;
            CasterPassword = casterPassword;
        }

        /// <summary>
        /// Reads each key and passes the values to the main constructor. The key strings must stay
        /// identical to those written in Serialize.
        /// </summary>
        public CasterLoginInfo(PropertyBag propertyBag) : this(propertyBag.GetString("DisplayName"), propertyBag.GetString("CasterHost"), propertyBag.GetInt("CasterPort"), propertyBag.GetString("CasterUserName"), propertyBag.GetString("CasterPassword"))
        { }

        /// <summary>
        /// Writes a new bag on each call, with CasterPort stored through SetInt and the other four
        /// values stored as strings.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetString("DisplayName", DisplayName);
            propertyBag.SetString("CasterHost", CasterHost);
            propertyBag.SetInt("CasterPort", CasterPort);
            propertyBag.SetString("CasterUserName", CasterUserName);
            propertyBag.SetString("CasterPassword", CasterPassword);

            return propertyBag;
        }

        public static CasterLoginInfo Deserialize(PropertyBag propertyBag)
        {
            return new CasterLoginInfo(propertyBag);
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
