using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.Communication.Handheld.Commands;
using WinUsbNet;

namespace TalteVan.Framework.Communication.Handheld
{
	/// <summary>This is the delegate used to update connection status, such as during a Bluetooth or USB connection attempt.</summary>
	/// <param name="message">The status message.</param>
	/// <param name="progressPercent">Progress value.</param>
	public delegate void HandheldConnectionManagerProgressCallbackDelegate(string message, int? progressPercent);

	/// <summary>
	/// Manages the connection to FlowTracker 2. The HandheldCommunicator class performs the low level commands and responses.
	/// </summary>
	/// <remarks>
	/// The connection classes are NOT DEVICE dependent. The purpose of this class so that both desktop and FlowTracker 2 can use it.
	/// </remarks>
	public static class HandheldConnectionManager
	{
		#region Member variables

		/// <summary>Synchronization object, specific for caching related.</summary>
		private static readonly object SyncLock = new object();

		/// <summary>Bluetooth cache file path.</summary>
		private static readonly string BluetoothCachePath = Path.Combine(GlobalConstants.ApplicationSettingsFolder, "BluetoothCache.dat");

		#endregion

		#region Methods

		/// <summary>
		/// Create handheld connection to FlowTracker 2 over SERIAL/UART.
		/// Throws on device connection error.
		/// </summary>
		/// <param name="serialPortName">Serial port, typically "COM1" etc.</param>
		/// <param name="progressCallback">Callback to give progress; may be null.</param>
		/// <returns>New communicator.</returns>
		public static HandheldCommunicator ConnectToSerialPort(string serialPortName, HandheldConnectionManagerProgressCallbackDelegate progressCallback = null)
		{
			// The outer catch reports failure instructions for any error, including a failed
			// device check, and then rethrows.
			try
			{
				// Show progress
				progressCallback.Call(Localization.Lang.PC_HandheldCommunication_OpeningPort, 30);

				// Create port
				var serialPort = new SerialPort(serialPortName, 115200)
				{
					ReadTimeout = (int)CommunicationUtilities.MaxTimeForHandheldResponse.TotalMilliseconds,
					WriteTimeout = (int)CommunicationUtilities.MaxTimeForHandheldResponse.TotalMilliseconds
				};
				try
				{
					// A port that is missing or in use fails here; the error is wrapped in an
					// IOException with the original as inner exception.
					serialPort.Open();
				}
				catch (Exception ex)
				{
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Serial_FailedToOpenPort, 100);
					throw new IOException("Could not open port", ex);
				}

				// Create handheld
				var comm = new HandheldCommunicator(serialPort.BaseStream, serialPort.BaseStream,
					() => // Close function
					{
						try
						{
							// Disposal errors are swallowed so that closing the communicator never
							// throws.
							serialPort.Dispose();
						}
						catch
						{
						}
					});

				// Check communication, if fail, call close on communicator (otherwise it won't get called)
				try
				{
					// If the device check fails, the communicator is disposed here, which also
					// closes the port through the close function.
					VerifyDeviceTalking(comm, progressCallback);
				}
				catch
				{
					comm.Dispose();
					throw;
				}

				// Done
				return comm;
			}
			catch
			{
				progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Serial_FailureInstructions, null);
				progressCallback.Call(Localization.Lang.PC_HandheldCommunication_ConnectionFailure, 100);
				throw;
			}
		}

		/// <summary>
		/// Create handheld connection to FlowTracker 2 over Bluetooth.
		/// Throws on device connection error.
		/// </summary>
		/// <param name="serialNumber">FlowTracker 2 serial number.</param>
		/// <param name="progressCallback">Callback to give progress; may be null.</param>
		/// <param name="deviceFoundCallback">Callback set if or when the BT device is found; may be null; Helps app determine if device is there or not.</param>
		/// <returns>New communicator.</returns>
		public static HandheldCommunicator ConnectToBluetooth(string serialNumber, HandheldConnectionManagerProgressCallbackDelegate progressCallback, Action deviceFoundCallback)
		{
			try
			{
				// Check Bluetooth
				if (!BluetoothRadio.IsSupported)
				{
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Bluetooth_AdapterNotDetectedOrNotSupported, null);
					throw new IOException(Localization.Lang.PC_HandheldCommunication_Bluetooth_AdapterNotDetectedOrNotSupported);
				}

				// Serial number is required
				serialNumber = serialNumber.Trim().ToUpperInvariant();
				if (string.IsNullOrWhiteSpace(serialNumber))
				{
					throw new ArgumentException("Invalid serial number");
				}

				// Device name, ex: TALTEVAN:FT2H-000008
				var deviceName = ("TalteVan:" + serialNumber.Trim()).ToUpperInvariant();

				// Client Bluetooth API
				var bluetoothClient = new InTheHand.Net.Sockets.BluetoothClient();

				// Look up a cached version first
				long? deviceAddress = BluetoothCacheGetDevice(serialNumber);
				// A cached address skips discovery entirely. If the device has since changed,
				// connecting fails and the caller can call RemoveDeviceFromCache to force a
				// rescan.
				if (deviceAddress.HasValue)
				{
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Bluetooth_DeviceKnownSkippingScan, 10);
				}
				else
				{
					BluetoothDeviceInfo device = null;
					int deviceCount = 0;

					// Scan for BT devices
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Bluetooth_ScanStarted, 10);
					// Two discovery passes at most. Progress goes 10, then 15.
					for (var i = 0; i < 2; i++) // Try several times
					{
						progressCallback.Call(null, 10 + (5 * i));
						var devices = bluetoothClient.DiscoverDevicesInRange();
						device = devices.FirstOrDefault(d => d.DeviceName.Equals(deviceName, StringComparison.OrdinalIgnoreCase));
						// Counts the other devices of this brand in range, so the failure message
						// can say that some were seen, just not this one.
						deviceCount = devices.Count(d => d.DeviceName.StartsWith("TalteVan:", StringComparison.OrdinalIgnoreCase));
						if (device != null)
						{
							break; // Got it
						}
					}

					// See if the device was discovered
					if (device != null)
					{
						// Have a handle to the device
						deviceAddress = device.DeviceAddress.ToInt64();

						// Only FT2H devices are cached
						if (serialNumber.StartsWith("FT2H", StringComparison.OrdinalIgnoreCase))
						{
							BluetoothCacheSaveDevice(serialNumber, deviceAddress.Value);
						}

						progressCallback.Call(Localization.Lang.PC_HandheldCommunication_DeviceFound, 20);
					}
					else
					{
						progressCallback.Call(Localization.Lang.PC_HandheldCommunication_DeviceNotFound, 100);
						if (deviceCount > 0)
						{
							progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Bluetooth_OtherDevicesInRange, null);
						}
					}
				}

				// Can't connect if no address
				if (deviceAddress.HasValue)
				{
					// Perhaps notify caller the device has been found.
					if (deviceFoundCallback != null)
					{
						deviceFoundCallback();
					}

					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_OpeningPort, 30);
					NetworkStream stream;
					try
					{
						bluetoothClient.Connect(new BluetoothAddress(deviceAddress.Value), BluetoothService.SerialPort);
						// The socket timeouts are set right after Connect, so reads and writes
						// cannot block forever during the device check.
						bluetoothClient.Client.ReceiveTimeout = (int) CommunicationUtilities.MaxTimeForHandheldResponse.TotalMilliseconds;
						bluetoothClient.Client.SendTimeout = (int) CommunicationUtilities.MaxTimeForHandheldResponse.TotalMilliseconds;
						stream = bluetoothClient.GetStream();
					}
					catch (Exception)
					{
						progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Bluetooth_FailedToOpenPort, 100);
						throw;
					}
					stream.ReadTimeout = (int)CommunicationUtilities.MaxTimeForHandheldResponse.TotalMilliseconds;
					stream.WriteTimeout = (int)CommunicationUtilities.MaxTimeForHandheldResponse.TotalMilliseconds;
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_PortOpened, 40);

					// Create handheld
					var comm = new HandheldCommunicator(stream, stream,
						() => // Close function
						{
							// The close function disposes the stream before the client that owns
							// it.
							stream.Dispose();
							bluetoothClient.Dispose();
						});

					// Check communication, if fail, call close on communicator (otherwise it won't get called)
					try
					{
						VerifyDeviceTalking(comm, progressCallback);
					}
					catch
					{
						comm.Dispose();
						throw;
					}

					// Done
					return comm;
				}
			}
			catch (Exception ex)
			{
				progressCallback.Call(Localization.Lang.PC_HandheldCommunication_ConnectionFailure, null);
				// All failures inside the try, including argument errors and failed device checks,
				// are rethrown as one IOException with the cause as inner exception.
				throw new IOException("Connection error", ex);
			}

			// Failed
			progressCallback.Call(Localization.Lang.PC_HandheldCommunication_ConnectionFailure, null);
			throw new IOException("Device not found");
		}

		/// <summary>Create handheld connection to FlowTracker 2 over USB.
		/// Throws on device connection error.
		/// </summary>
		/// <param name="progressCallback">Callback to give progress; may be null.</param>
		/// <returns>New communicator.</returns>
		public static HandheldCommunicator ConnectToUsb(HandheldConnectionManagerProgressCallbackDelegate progressCallback = null)
		{
			try
			{
				// Scan through USB devices
				progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Usb_ScanStarted, 10);
				// Device interface class GUID passed to the USB manager for enumeration.
				var guid = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
				const string usbDeviceId = "VID_168D&PID_A003";
				var udm = new WinUsbManager(guid);
				var devices = udm.UsbDevices.ToArray().Where(d => d.DeviceName.ToUpperInvariant().Contains(usbDeviceId)).ToArray();
				// More than one matching device is rejected, because there is no way to choose
				// between them.
				if (devices.Length > 1)
				{
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Usb_MultipleDevicesDetected, 100);
					throw new IOException();
				}
				var device = devices.FirstOrDefault();
				if (device == null)
				{
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_DeviceNotFound, 100);
					throw new IOException();
				}

				// Open device and get pipes
				PipeStream inStream;
				PipeStream outStream;
				try
				{
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_OpeningPort, 20);
					device.Open();
					// The first readable pipe and the first writable pipe are used. First throws
					// if either is absent, which is reported as a failed port open.
					inStream = device.PipeStreams.First(s => s != null && s.CanRead);
					inStream.ReadTimeout = (int)CommunicationUtilities.MaxTimeForHandheldResponse.TotalMilliseconds;
					outStream = device.PipeStreams.First(s => s != null && s.CanWrite);
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_PortOpened, 50);
				}
				catch
				{
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_Usb_FailedToOpenPort, 30);
					throw;
				}
				
				// Create handheld communicator
				var comm = new HandheldCommunicator(inStream, outStream,
					() => // Close function
					{
						// Disposal errors are swallowed so that closing the communicator never
						// throws.
						try
						{
							inStream.Dispose();
							outStream.Dispose();
							device.Close();
						}
						catch
						{
						}
					});

				// Check communication, if fail, call close on communicator (otherwise it won't get called)
				try
				{
					VerifyDeviceTalking(comm, progressCallback);
				}
				catch
				{
					comm.Dispose();
					throw;
				}

				// Done
				return comm;
			}
			catch (Exception)
			{
				progressCallback.Call(Localization.Lang.PC_HandheldCommunication_ConnectionFailure, 100);
				throw;
			}
		}

		/// <summary>
		/// Issue the info command repeatedly until successful or max tries has been reached.
		/// </summary>
		private static void VerifyDeviceTalking(HandheldCommunicator communicator, HandheldConnectionManagerProgressCallbackDelegate progressCallback)
		{
			// The device status is initially in an unknown state. A command response moves it to either Ready
			// or Busy status. Because we just opened the port we may need to repeat this command for a few seconds
			// before we get a response and know the device status. A busy device should still respond to this command.
			progressCallback.Call(Localization.Lang.PC_HandheldCommunication_EstablishingCommunication, 50);
			// Polls up to 5 times, one second apart, so a device that stays silent costs about 5
			// seconds. Progress goes 60, 65 and so on up to 80.
			for (var i = 0; i < 5; i++)
			{
				if (communicator.DeviceStatus != DeviceStatus.None && communicator.DeviceInfo != null)
				{
					break; // Got it
				}
				Thread.Sleep(1000);
				progressCallback.Call(null, 60 + (i * 5));
			}

			// Something connected, assume it is a FlowTracker 2 until it chats
			var status = communicator.DeviceStatus;
			// Only a Ready device whose info names a FlowTracker2 application or loader returns
			// normally. Every other outcome falls through to the throw below.
			if (status == DeviceStatus.Ready)
			{
				// If the app is FlowTracker 2 we're good
				if (communicator.DeviceInfo != null && communicator.DeviceInfo.IsFlowTracker2ApplicationOrLoader)
				{
					progressCallback.Call(Localization.Lang.PC_HandheldCommunication_ConnectionSuccess, 100);
					return;
				}

				// Communication successful. If app is unknown it might be for a different product. Enough dependencies to just throw.
				progressCallback.Call(Localization.Lang.PC_HandheldCommunication_CommunicationFailedUnrecognizedDeviceType, 100);
			}
			else if (status == DeviceStatus.None || communicator.DeviceStatus == DeviceStatus.NotResponding)
			{
				progressCallback.Call(Localization.Lang.PC_HandheldCommunication_CommunicationFailedNoResponce, 100);
			}
			else if (status == DeviceStatus.Busy)
			{
				progressCallback.Call(Localization.Lang.PC_HandheldCommunication_CommunicationFailedDeviceBusy, 100);
			}
			throw new IOException("Connection failed");
		}

		/// <summary>
		/// Helper to call progress callback with null checking.
		/// </summary>
		private static void Call(this HandheldConnectionManagerProgressCallbackDelegate callback, string message, int? progressPercent)
		{
			// An extension method, so a null callback can be called without a null check at every
			// use.
			if (callback != null)
			{
				callback(message, progressPercent);
			}
		}

		/// <summary>Populates variable with cached Bluetooth address value if known, otherwise null.</summary>
		/// <param name="serialNumber">Device serial number.</param>
		/// <returns>Bluetooth address ID for device number from cache or null if not known.</returns>
		private static long? BluetoothCacheGetDevice(string serialNumber)
		{
			if (string.IsNullOrWhiteSpace(serialNumber))
			{
				return null;
			}
			try
			{
				// Lock data
				lock (SyncLock)
				{
					// The cache file is reread on every lookup. Common errors such as a missing or
					// unreadable file are treated as a cache miss.
					var bag = new PropertyBag(BluetoothCachePath);
					return bag.GetLong(serialNumber);
				}
			}
			catch (Exception ex)
			{
				if (!GlobalUtilities.IsCommonException(ex))
				{
					throw;
				}
			}
			return null;
		}

		/// <summary>Set cached specified serial number with Bluetooth hardware (device) ID.</summary>
		/// <param name="serialNumber">Device serial number.</param>
		/// <param name="bluetoothDeviceAddress">Bluetooth device hardware identifier integer.</param>
		private static void BluetoothCacheSaveDevice(string serialNumber, long bluetoothDeviceAddress)
		{
			if (string.IsNullOrWhiteSpace(serialNumber))
			{
				return;
			}
			try
			{
				// Lock data
				lock (SyncLock)
				{
					PropertyBag bag;
					try
					{
						// A missing or unreadable cache file is replaced with an empty bag, so the
						// next save rewrites the file with just this entry.
						bag = new PropertyBag(BluetoothCachePath);
					}
					catch (Exception ex)
					{
						if (!GlobalUtilities.IsCommonException(ex))
						{
							throw;
						}
						bag = new PropertyBag();
					}
					bag.SetLong(serialNumber, bluetoothDeviceAddress);
					bag.Save(BluetoothCachePath);
				}
			}
			catch (Exception ex)
			{
				// Common errors while saving are ignored, because caching is only an optimization
				// for later connections.
				if (!GlobalUtilities.IsCommonException(ex))
				{
					throw;
				}
			}
		}

		/// <summary>Remove cached Bluetooth hardware address from cache for specified device serial number so that it will rescan next connection attempt.</summary>
		/// <param name="serialNumber">Device serial number.</param>
		public static void RemoveDeviceFromCache(string serialNumber)
		{
			if (string.IsNullOrWhiteSpace(serialNumber))
			{
				return;
			}
			try
			{
				// Lock data
				lock (SyncLock)
				{
					// Get current data
					var bag = new PropertyBag(BluetoothCachePath);

					// Skip if key does not exist
					if (!bag.Contains(serialNumber))
					{
						return;
					}

					// Remove and save
					bag.Remove(serialNumber);
					bag.Save(BluetoothCachePath);
				}
			}
			catch (Exception ex)
			{
				if (!GlobalUtilities.IsCommonException(ex))
				{
					throw;
				}
			}
		}

		#endregion
	}
}
