/*
 * Answers a desktop request for a file's contents. It resolves the requested path, checks an
 * optional start offset, reads at most 11850 bytes from that offset and sends them back. A segment
 * header goes first whenever an offset was given or the reply does not reach the end of the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

using TalteVan.Globals;


namespace TalteVan.Framework.Communication.Desktop.Commands
{
	public static class GetCommand
	{
		public static void ProcessCommand(DesktopCommunicator communicator, String[] parameters)
		{
			// Valid range checks
			if(parameters.Length < 1 || parameters.Length > 2)
				throw new ArgumentException("Invalid parameters");

			var requestedFilepath = CommunicationUtilities.GetFinalPath(parameters[0], communicator.IsAdminModeOn);
			if(File.Exists(requestedFilepath) == false)
				throw new ArgumentException("Invalid file");

			using(var fileStream = File.OpenRead(requestedFilepath))
			{
				var fileLen = fileStream.Length;

				// Process start_offset, if present
				var startOffset = 0;
				var requestedOffset = false;
				if(parameters.Length == 2)
				{
					// The offset must lie inside the file. An offset equal to the length is
					// accepted only for an empty file, so a 0-byte file still answers offset 0,
					// while a 100-byte file rejects offset 100.
					if(GlobalUtilities.Int32TryParse(parameters[1], NumberFormatInfo.InvariantInfo, out startOffset) == false || startOffset < 0 || startOffset > fileLen || (startOffset == fileLen && fileLen > 0))
						throw new ArgumentException("Invalid start_offset");
					requestedOffset = true;
				}

				// Read 11.5K max as expected from the protocol upon specified start_offset or fill file bytes
				var maxBytesToRead = fileLen - startOffset;
				if(maxBytesToRead > 11850)
					maxBytesToRead = 11850;
				
				fileStream.Seek(startOffset, SeekOrigin.Begin);
				var readBytes = new Byte[maxBytesToRead];
				fileStream.Read(readBytes, 0, readBytes.Length);
				
				var responses = new List<Object>();
				// Example: a 30000-byte file with no offset reads 11850 bytes and sends
				// SEGMENT:0/11850/30000 first, so the caller knows to ask again from offset 11850.
				if(requestedOffset || startOffset + maxBytesToRead < fileLen)
				{
					// Send the segment message as well.
					responses.Add(String.Format(CultureInfo.InvariantCulture, "SEGMENT:{0}/{1}/{2}", startOffset, maxBytesToRead, fileLen));
				}
				responses.Add(readBytes);

				communicator.SendResponse(responses.ToArray());
			}
			
		}
	}
}
