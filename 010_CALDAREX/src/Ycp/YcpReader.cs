using System;
using System.Collections.Generic;
using System.Linq;
using CALDAREX.IO;
using CALDAREX.Collections;
using System.Threading;

namespace CALDAREX.Ycp
{
	/// <summary>
	/// A YCP packet reader.<para>
	/// Wraps a lowlevel YCP packet reader, and uses a seperate thread for the communication if needed.
	/// The class must be properly disposed when it is no longer needed.
	/// The object is thread-safe.</para>
	/// </summary>
	public class YcpReader : IDisposable
	{
		/// <summary>
		/// Gets the total number of received YCP packets
		/// </summary>
		public int ReceivedPacketCount => receivedPacketCount;
		private int receivedPacketCount;

		YcpLowLevelReader lowLevelReader = new YcpLowLevelReader();
		Queue<YcpPacket> incomingQueue = new Queue<YcpPacket>();
		IYcpPacketCallback packetCallback;

		// List of packet filters
		private List<YcpPacketFilter> packetFilters = new List<YcpPacketFilter>();

		// Thread variabler
		Thread readerThread;
		bool useBackgroundThread;
		ManualResetEvent threadStopEvent = new ManualResetEvent(false);
		ManualResetEvent packetEvent = new ManualResetEvent(false);

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="useBackgroundThread">
		/// Whether to use a background thread for packet reads or not. If false, packets can only be
		/// read by calling <see cref="GetPacket"/>, and if so this should be done frequently</param>
		public YcpReader(bool useBackgroundThread)
		{
			this.useBackgroundThread = useBackgroundThread;
		}

		internal bool UseBackgroundThread => useBackgroundThread;

		/// <summary>
		/// The communications stream used
		/// </summary>
		public ICommunicationStream Stream
		{
			get => lowLevelReader.Stream;
			set
			{
				var prevStream = lowLevelReader.Stream;
				// Keeps a local copy so the thread can be joined outside the lock; joining while
				// holding the lock could block against the reader.
				var newReaderThread = readerThread;
				// Clearing the stream stops the background thread first, so it never reads from a
				// stream that is being replaced.
				if (value == null && newReaderThread != null)
				{
					threadStopEvent.Set();
					// Waits up to 6 s for the thread to exit; if it is still running, this throws
					// and leaves the stream unchanged.
					if (newReaderThread.Join(6000) == false)
						throw new C4Exception(ErrorCode.C4_Ycp_Reader_Blocked);
					newReaderThread = null;
				}
				lock (this)
				{
					readerThread = newReaderThread;
					lowLevelReader.Stream = value;

					// Only starts a thread if none is running, so setting a new stream while one
					// already runs reuses the existing thread.
					if (value != null && useBackgroundThread && this.readerThread == null)
					{
						readerThread = new Thread(BackgroundReadThread);
						readerThread.Name = "YcpReader.BackgroundReadThread";
						readerThread.IsBackground = true;
						// Reset before Start, otherwise a stop signal left from an earlier
						// shutdown would end the new thread after one pass.
						threadStopEvent.Reset();
						readerThread.Start();
					}
				}
				// Data buffered from the previous stream is discarded, so it cannot be mistaken
				// for data from the new stream.
				if (prevStream != null)
					ClearReadBuffer();
			}
		}

		/// <summary>
		/// If an instance of IYcpPacketCallback is registered, all incoming YCP
		/// packets are offered to the instance</summary>
		public IYcpPacketCallback PacketCallback
		{
			get => packetCallback;
			set => packetCallback = value;
		}

		internal bool IgnoreYcpPackets
		{
			get => lowLevelReader.IgnoreYcpPackets;
			set => lowLevelReader.IgnoreYcpPackets = value;
		}

		/// <summary>
		/// Waits for the next packet, ie. a packet is avalible in the read buffers
		/// </summary>
		/// <param name="timeoutMs">
		/// The timeout in ms. Returns when the function has been waiting s.milliseconds</param>
		/// <param name="abortHandler">
		/// Handle asyncronous aborts (such as the user pressing a button or closing a window).
		/// May be null. If it is fired, a "C4_User_Abort" exception is thrown</param>
		/// <returns>
		/// True if a packet is avalible, false if the specified amount of time have passed</returns>
		public bool WaitForPacket(int timeoutMs, WaitHandle abortHandler = null)
		{
			// Reset before checking the queue, so a packet queued after the check still sets the
			// event and is seen.
			packetEvent.Reset();

			lock (incomingQueue)
				if (incomingQueue.Count > 0)
					return true;

			// A zero timeout only checks the queue and never reads from the stream.
			if (timeoutMs == 0)
				return false;

			var tick = Environment.TickCount;
			do
			{
				// If not running async read thread, we must do it this thread
				if (readerThread == null)
					InternaReadPacketsDirect();

				// Polls in 1 ms steps so the abort handle and the timeout are checked at least
				// once per millisecond.
				packetEvent.WaitOne(1);
				packetEvent.Reset();

				lock (incomingQueue)
					if (incomingQueue.Count > 0)
						return true;

				if (abortHandler != null)
					if (abortHandler.WaitOne(0))
						throw new C4Exception(ErrorCode.Aborted, "User abort");
			} while (Environment.TickCount - tick < timeoutMs);

			return false;
		}

		/// <summary>
		/// Reads all avaliable input data.
		/// Returns true if any packet is avaliable
		/// </summary>
		public bool Read()
		{
			// If not running async read thread, we must do it this thread
			if (readerThread == null)
				InternaReadPacketsDirect();

			lock (incomingQueue)
				return incomingQueue.Count > 0;
		}

		// Internal read
		private void InternaReadPacketsDirect()
		{
			while (true)
			{
				YcpPacket packet = null;
				// Returns as soon as the low-level reader reports no more input; every complete
				// packet is dispatched before returning.
				if (lowLevelReader.Read() == false)
					return;

				packet = lowLevelReader.GetPacket();
				if (packet != null)
					InternalHandlePacket(packet);
			}
		}

		private void InternalHandlePacket(YcpPacket packet)
		{
			if (packet == null)
				return;

			// Counts every packet, including ones later removed by a filter; this counter is not
			// locked.
			receivedPacketCount++;

			// Handle packet filters
			YcpPacketFilter firstMatch = null;
			List<YcpPacketFilter> otherMatches = null;

			// Matching runs under the lock, but the handlers are invoked after it is released, so
			// a handler can add or remove filters without deadlocking.
			lock (packetFilters)
				foreach (var f in packetFilters)
					if (f.packetType == packet.type || f.packetType == 0)
						if (f.packetSubType == 0 || f.packetSubType == packet.subType)
						{
							if (firstMatch == null)
								firstMatch = f;
							else
							{
								if (otherMatches == null)
									otherMatches = new List<YcpPacketFilter>();
								otherMatches.Add(f);
							}
							// Stops collecting at a removing filter; filters after it in the list
							// never see the packet.
							if (f.remove) break;
						}

			if (firstMatch != null)
			{
				firstMatch.RaiseOnPacket(packet);
				if (firstMatch.remove)
					return;
			}
			if (otherMatches != null)
				foreach (var f in otherMatches)
				{
					f.RaiseOnPacket(packet);
					if (f.remove)
						return;
				}

			// Copied to a local so a concurrent change of PacketCallback cannot cause a null call.
			var cb = packetCallback;
			if (cb != null)
				cb.OnReadPacket(packet);

			lock (incomingQueue)
				incomingQueue.Enqueue(packet);
			packetEvent.Set();
		}

		private void BackgroundReadThread()
		{
			do
			{
				// Reads until there is no more input, then sleeps up to 1 ms unless stop is
				// signalled.
				InternaReadPacketsDirect();
			} while (threadStopEvent.WaitOne(1) == false);
		}

		/// <summary>
		/// Returns the next avaliable packet.
		/// Use this to continously wait for NEW packets. For waiting for a packet with a given timeout, use <see cref="WaitForPacket"/>.
		/// </summary>
		public YcpPacket GetPacket()
		{
			// If not running async read thread, we must do it this thread
			if (readerThread == null)
				InternaReadPacketsDirect();

			lock (incomingQueue)
				return incomingQueue.Count == 0 ? null : incomingQueue.Dequeue();
		}

		/// <summary>
		/// Clears the internal read buffer
		/// </summary>
		public void ClearReadBuffer()
		{
			// With a background thread, the low-level buffer belongs to that thread and is not
			// touched here; only queued packets are dropped.
			if (readerThread == null)
				lowLevelReader.ClearReadBuffer();

			lock (incomingQueue)
				incomingQueue.Clear();
		}

		internal void AddPacketFilter(YcpPacketFilter filter)
		{
			// Filters only fire while the reader is running, so a reader without a background
			// thread rejects them.
			if (!UseBackgroundThread)
				throw new C4Exception(ErrorCode.C4_YCP_PacketFilterRequiresBackgroundReader);
			lock (packetFilters)
				packetFilters.Add(filter);
		}

		internal void RemovePacketFilter(YcpPacketFilter filter)
		{
			lock (packetFilters)
				packetFilters.Remove(filter);
		}

		/// <summary>
		/// Properly disposed the glocal instance
		/// </summary>
		public void Dispose()
		{
			// Force the background thread to stop
			Stream = null;
		}
	}
}
