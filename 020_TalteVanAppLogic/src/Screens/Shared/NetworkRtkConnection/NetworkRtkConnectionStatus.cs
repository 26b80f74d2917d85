/*
 * Wraps a network RTK connection state in an immutable object. Equality, hashing and the == and !=
 * operators compare only that state, and ToString gives the translated state.
 */
using TalteVan.Globals.Tools;

namespace TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection
{
    /// <summary>
    /// State of the correction-network connection; two statuses with the same state are equal.
    /// </summary>
    [Immutable]
    public class NetworkRtkConnectionStatus
    {
        public NetworkRtkConnectionStatus(NetworkRtkConnectionState state)
        {
            State = state;
        }

        public NetworkRtkConnectionState State { get; }

        public override bool Equals(object obj)
        {
            // The exact-type comparison keeps an instance of a derived type from ever being equal
            // to a base instance, even with the same state.
            if ((obj == null) || !GetType().Equals(obj.GetType()))
                return false;
            return this == (NetworkRtkConnectionStatus)obj;
        }

        public override int GetHashCode()
        {
            // The hash uses only State, which matches the equality rule.
            return State.GetHashCode();
        }

        public override string ToString()
        {
            return State.Translate();
        }

        public static bool operator ==(NetworkRtkConnectionStatus a, NetworkRtkConnectionStatus b)
        {
            // The casts to object compare references directly, so this test does not call the
            // overloaded == again. Two nulls are equal, and one null is unequal to anything.
            if ((object)a == null && (object)b == null)
                return true;
            if ((object)a == null || (object)b == null)
                return false;
            return a.State == b.State;
        }

        public static bool operator !=(NetworkRtkConnectionStatus a, NetworkRtkConnectionStatus b)
        {
            return !(a == b);
        }
    }
}
