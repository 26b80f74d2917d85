/*
 * Flashes a firmware image through the STM32 serial boot loader over an RS-232 stream and then
 * starts it. ProgramVerifyAndRun reads the file, optionally calls the caller's bootloader entry
 * and sets the port options. It then chains synchronize, erase, write, verify and go with
 * short-circuit &&, so the first step that fails ends the run. Every step sends through
 * SendCommand, SendAddress and SendBytes, and waits through WaitAck. Every failure goes through
 * Fail, which reports the message and returns false. Progress over the write and verify steps is
 * reported against twice the image length.
 */
using System;
using System.IO;
using File = System.IO.File;
using System.Linq;
using Components3;
using Taltevan.C3.Extensions;

namespace Taltevan.C3.DeviceDrivers.Stm32
{
    /// <summary>
    /// Programs a binary image into an STM32 microcontroller through its built-in serial boot
    /// loader (8 data bits, even parity; every command is a byte and its complement, answered by
    /// ACK 0x79 or NACK 0x1F; addresses go most significant byte first with an XOR checksum).
    /// </summary>
    public static class Stm32Programmer
    {
        /// <summary>
        /// There is no NACK constant: WaitAck treats any byte other than Ack, and a timeout, as a
        /// refusal.
        /// </summary>
        private const byte Ack = 0x79;
        private const byte Sync = 0x7F;
        private const byte GetCommand = 0x00;
        private const byte ReadMemoryCommand = 0x11;
        private const byte GoCommand = 0x21;
        private const byte WriteMemoryCommand = 0x31;
        private const byte EraseCommand = 0x43;
        private const byte ExtendedEraseCommand = 0x44;
        /// <summary>
        /// The block size keeps the length byte (block length minus 1) within 0 to 255.
        /// </summary>
        private const int BlockSize = 256;
        private const uint ReplyTimeoutMs = 1000;
        /// <summary>
        /// A global erase can take far longer than a normal reply, so only the erase ACK waits up
        /// to 40 s.
        /// </summary>
        private const uint EraseTimeoutMs = 40000;

        /// <summary>
        /// Erases the flash, writes the file's image at the address, reads it back to compare and
        /// starts it. enterBootloader, when given, is called first to put the target into its
        /// loader. False (with the reason reported to the status handler) on any failure.
        /// </summary>
        public static bool ProgramVerifyAndRun(ICommunicationStreamRS232 port, Action enterBootloader, string filePath, uint address, IStatusHandler statusHandler)
        {
            // The whole image is read first, so a missing file throws before the status handler is
            // started.
            var image = File.ReadAllBytes(filePath);
            if (statusHandler != null)
            {
                statusHandler.StartOperation(Path.GetFileName(filePath));
            }

            if (enterBootloader != null)
            {
                enterBootloader();
            }

            // The options are set after enterBootloader runs, so this call overrides any port
            // options that call may have changed.
            port.SetCommOptions(Parity.Parity_Even, 8, 1);
            // Stale bytes left in the buffer would otherwise be read as the loader's replies.
            port.ClearReadBuffer();
            var ok = Synchronize(port, statusHandler)
                     && Erase(port, statusHandler)
                     && Write(port, image, address, statusHandler)
                     && Verify(port, image, address, statusHandler)
                     && Go(port, address, statusHandler);
            if (statusHandler != null)
            {
                statusHandler.Done(ok);
            }

            return ok;
        }

        /// <summary>
        /// Up to three tries, each waiting up to ReplyTimeoutMs, so a silent loader fails after
        /// about 3 s.
        /// </summary>
        private static bool Synchronize(ICommunicationStreamRS232 port, IStatusHandler statusHandler)
        {
            // The loader measures the baud rate from the first 0x7F; an already synchronized
            // loader answers it with NACK, so any answer will do.
            for (var attempt = 0; attempt < 3; attempt++)
            {
                port.WriteByte(Sync);
                // A negative result means the read timed out with no byte.
                if (port.ReadByte(ReplyTimeoutMs, statusHandler) >= 0)
                {
                    return true;
                }
            }

            return Fail(statusHandler, "The flow display's boot loader does not answer.");
        }

        private static bool Erase(ICommunicationStreamRS232 port, IStatusHandler statusHandler)
        {
            if (!SendCommand(port, GetCommand, statusHandler))
            {
                return false;
            }

            // Answer: count N, loader version, then N command codes, then ACK.
            var count = port.ReadByte(ReplyTimeoutMs, statusHandler);
            // A timeout gives a count of -1, so Range gets zero elements and no further bytes are
            // read before the check below fails.
            var reply = Enumerable.Range(0, count + 1).Select(i => port.ReadByte(ReplyTimeoutMs, statusHandler)).ToArray();
            if (count < 0 || port.ReadByte(ReplyTimeoutMs, statusHandler) != Ack)
            {
                return Fail(statusHandler, "The flow display's boot loader gave no command list.");
            }

            // Skip(1) passes over the version byte, so a version that happens to equal the
            // extended erase code is not mistaken for the command.
            var extended = reply.Skip(1).Contains(ExtendedEraseCommand);
            if (!SendCommand(port, extended ? ExtendedEraseCommand : EraseCommand, statusHandler))
            {
                return false;
            }

            // Global erase: 0xFFFF for the extended command, 0xFF for the plain one.
            SendBytes(port, extended ? new byte[] { 0xFF, 0xFF, 0x00 } : new byte[] { 0xFF, 0x00 });
            return WaitAck(port, EraseTimeoutMs, statusHandler) || Fail(statusHandler, "The flow display's flash could not be erased.");
        }

        private static bool Write(ICommunicationStreamRS232 port, byte[] image, uint address, IStatusHandler statusHandler)
        {
            for (var offset = 0; offset < image.Length; offset += BlockSize)
            {
                // The last block may be shorter. A 600-byte image is sent as 256, 256 and 88 bytes
                // at offsets 0, 256 and 512.
                var block = image.Skip(offset).Take(BlockSize).ToArray();
                if (!SendCommand(port, WriteMemoryCommand, statusHandler) || !SendAddress(port, address + (uint)offset, statusHandler))
                {
                    return false;
                }

                // The frame is the length byte followed by the data, and the XOR checksum covers
                // both.
                var frame = new[] { (byte)(block.Length - 1) }.Concat(block).ToArray();
                SendBytes(port, frame.Concat(new[] { Checksum(frame) }).ToArray());
                if (!WaitAck(port, ReplyTimeoutMs, statusHandler))
                {
                    return Fail(statusHandler, "Writing the flow display's flash failed at 0x" + (address + offset).ToString("X8"));
                }

                // Writing fills the first half of the progress range: a 1000-byte image reaches
                // 1000 of 2000.
                Progress(statusHandler, offset + block.Length, image.Length * 2);
            }

            return true;
        }

        private static bool Verify(ICommunicationStreamRS232 port, byte[] image, uint address, IStatusHandler statusHandler)
        {
            for (var offset = 0; offset < image.Length; offset += BlockSize)
            {
                var length = Math.Min(BlockSize, image.Length - offset);
                if (!SendCommand(port, ReadMemoryCommand, statusHandler) || !SendAddress(port, address + (uint)offset, statusHandler))
                {
                    return false;
                }

                // The byte count minus 1 and its complement: a 256-byte read sends 0xFF and 0x00.
                SendBytes(port, new[] { (byte)(length - 1), (byte)~(length - 1) });
                if (!WaitAck(port, ReplyTimeoutMs, statusHandler))
                {
                    return Fail(statusHandler, "Reading back the flow display's flash failed.");
                }

                for (var i = 0; i < length; i++)
                {
                    // A timeout returns a negative value, which never equals a byte, so it stops
                    // verification like a mismatch does.
                    if (port.ReadByte(ReplyTimeoutMs, statusHandler) != image[offset + i])
                    {
                        return Fail(statusHandler, "The flow display's flash differs from the file at 0x" + (address + offset + i).ToString("X8"));
                    }
                }

                // Verification fills the second half of the progress range, from image.Length up
                // to image.Length * 2.
                Progress(statusHandler, image.Length + offset + length, image.Length * 2);
            }

            return true;
        }

        private static bool Go(ICommunicationStreamRS232 port, uint address, IStatusHandler statusHandler)
        {
            // Only the ACKs for the command and the address are awaited; nothing is read after the
            // jump.
            return SendCommand(port, GoCommand, statusHandler) && SendAddress(port, address, statusHandler);
        }

        private static bool SendCommand(ICommunicationStreamRS232 port, byte command, IStatusHandler statusHandler)
        {
            SendBytes(port, new[] { command, (byte)~command });
            // Fail always returns false, so the || both reports the error and yields false.
            return WaitAck(port, ReplyTimeoutMs, statusHandler) || Fail(statusHandler, "The flow display's boot loader refused command 0x" + command.ToString("X2"));
        }

        private static bool SendAddress(ICommunicationStreamRS232 port, uint address, IStatusHandler statusHandler)
        {
            // The most significant byte goes first: 0x08000000 is sent as 08 00 00 00 with
            // checksum 08.
            var bytes = new[] { (byte)(address >> 24), (byte)(address >> 16), (byte)(address >> 8), (byte)address };
            SendBytes(port, bytes.Concat(new[] { Checksum(bytes) }).ToArray());
            return WaitAck(port, ReplyTimeoutMs, statusHandler) || Fail(statusHandler, "The flow display's boot loader refused address 0x" + address.ToString("X8"));
        }

        private static void SendBytes(ICommunicationStreamRS232 port, byte[] bytes)
        {
            foreach (var b in bytes)
            {
                port.WriteByte(b);
            }

            port.FlushWriteBuffer();
        }

        private static bool WaitAck(ICommunicationStreamRS232 port, uint timeoutMs, IStatusHandler statusHandler)
        {
            // Both a NACK and a timeout give false here.
            return port.ReadByte(timeoutMs, statusHandler) == Ack;
        }

        private static byte Checksum(byte[] bytes)
        {
            // Starting from 0, each byte is XORed in: 0xFF and 0xFF give 0x00, which is the
            // trailing byte of the extended erase.
            return bytes.Aggregate((byte)0, (x, b) => (byte)(x ^ b));
        }

        private static void Progress(IStatusHandler statusHandler, int done, int total)
        {
            if (statusHandler != null)
            {
                statusHandler.Progress(done, total);
            }
        }

        private static bool Fail(IStatusHandler statusHandler, string message)
        {
            if (statusHandler != null && statusHandler.ErrorHandler != null)
            {
                // Every failure is reported with the same code, 1; only the message tells them
                // apart.
                statusHandler.ErrorHandler.Error(1, message);
            }

            return false;
        }
    }
}
