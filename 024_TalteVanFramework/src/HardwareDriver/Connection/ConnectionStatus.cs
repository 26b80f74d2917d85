/*
 * Holds a connection's state, signal strength and health as one immutable snapshot that compares
 * by value, so snapshots with equal fields count as the same status.
 */
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.HardwareDriver.Connection
{
    [Immutable]
    public class ConnectionStatus
    {
        /// <summary>
        /// Rssi defaults to NaN when no reading is given.
        /// </summary>
        public ConnectionStatus(ConnectionState state, double rssi = double.NaN, ConnectionHealth health = ConnectionHealth.NotAvailable)
        {
            State = state;
            Rssi = rssi;
            Health = health;
        }

        public ConnectionState State { get; }
        public double Rssi { get; }
        public ConnectionHealth Health { get; }

        public override bool Equals(object obj)
        {
            // Types must match exactly, so a subclass instance never equals a base instance.
            if ((obj == null) || !GetType().Equals(obj.GetType()))
                return false;
            return this == (ConnectionStatus)obj;
        }

        public override int GetHashCode()
        {
            return State.GetHashCode() ^ Rssi.GetHashCode() ^ Health.GetHashCode();
        }

        public static bool operator ==(ConnectionStatus a, ConnectionStatus b)
        {
            // The casts to object compare references; without them this check would call this
            // operator again and recurse.
            if ((object)a == null && (object)b == null)
                return true;
            if ((object)a == null || (object)b == null)
                return false;

            // double.Equals treats NaN as equal to NaN, so two statuses without a reading compare
            // equal, which == on doubles would not.
            return a.State == b.State && a.Rssi.Equals(b.Rssi) && a.Health == b.Health;
        }

        public static bool operator !=(ConnectionStatus a, ConnectionStatus b)
        {
            return !(a == b);
        }
    }
}
