using System.Collections.Generic;
using System;

namespace CALDAREX.Ycp
{
	/// <summary>
	/// A YCP packet filter.
	/// <para>
	/// Use this to install an anonymous callback handler, which will be invoked
	/// when a certain packet arrives
	/// </para>
	/// </summary>
	public class YcpPacketFilter
	{
		/// <summary>
		/// Gets the packet type to filter on
		/// </summary>
		public Byte PacketType => packetType;
		/// <summary>
		/// Zero here matches any packet type, as the reader's matching loop shows.
		/// </summary>
		internal readonly Byte packetType;
		/// <summary>
		/// Zero matches any subtype, so a filter cannot single out subtype zero on its own.
		/// </summary>
		internal readonly Byte packetSubType;
		/// <summary>
		/// When set, the first matching filter with this flag stops delivery to later filters, the
		/// packet callback and the incoming queue.
		/// </summary>
		internal bool remove;

		/// <summary>
		/// Handler that is invoked when a matching packet arrives
		/// </summary>
		public delegate void PacketHandler(YcpPacket packet);
		/// <summary>
		/// Event fired when a matching packet arrives
		/// </summary>
		public event PacketHandler OnPacket;

		private Queue<YcpPacket> queue = new Queue<YcpPacket>();

		/// <summary>
		/// Creates a YCP packet filter
		/// </summary>
		/// <param name="packetType">The packet type to wait for</param>
		/// <param name="packetSubType">
		/// The packet sub type to catch, or zero to catch any packet sub type</param>
		/// <param name="remove">
		/// Whether to remove the catched packet or not. Removing the package will prevent
		/// any further callbacks. Returning the packet will give any other callbacks
		/// posibility to catch the same packet</param>
		public YcpPacketFilter(YcpPacketType packetType, byte packetSubType = 0, bool remove = false)
		{
			this.packetType = (byte)packetType;
			this.packetSubType = packetSubType;
			this.remove = remove;
		}

		/// <summary>
		/// Raises the OnPacket event
		/// </summary>
		internal void RaiseOnPacket(YcpPacket packet)
		{
			OnPacket?.Invoke(packet);
		}

		private YcpPacket Dequeue()
		{
			// Returns null on an empty queue instead of throwing.
			lock (queue)
				return queue.Count == 0 ? null : queue.Dequeue();
		}

		private YcpPacket[] DequeueAll()
		{
			lock (queue)
			{
				var count = queue.Count;
				var packets = new YcpPacket[count];
				for (var i = 0; i < count; i++)
					packets[i] = queue.Dequeue();
				return packets;
			}
		}

		/// <summary>
		/// Gets or sets whether the catched packet should be removed or not
		/// </summary>
		public bool RemovePacketsOnArrival
		{
			get => remove;
			set => remove = value;
		}

		bool IsEmpty
		{
			get { lock (queue) return queue.Count == 0; }
		}
	}
}
