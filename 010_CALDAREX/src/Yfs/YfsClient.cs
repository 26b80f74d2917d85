/*
 * Lists a remote folder over the Ycp command channel. EnumFiles sends one command and expects a
 * first result packet, which may carry a count hint. Then come one CustomData packet per file and
 * a last packet with the file count and the total and free space. The cached results stay null or
 * zero until the whole exchange succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using CALDAREX.Peldetro;
using CALDAREX.Yss;
using CALDAREX.Ycp;

namespace CALDAREX.Yfs {
	class FileInfo {
		public string Name { get; private set; }
		public DateTime Time { get; private set; }
		public UInt64 Size { get; private set; }
		public FileFlags Flags { get; private set; }
		internal FileInfo(string name, DateTime time, UInt64 size, FileFlags flags) {
			this.Name = name;
			this.Time = time;
			this.Size = size;
			this.Flags = flags;
		}
	}
	class YfsMaster {
		YcpMaster ycp;
		UInt64 freeSpace;
		UInt64 totalSpace;
		FileInfo[] files;
		string[] folderNames;
		public YfsMaster(YcpMaster ycp) {
			this.ycp = ycp;
		}
		public UInt64 TotalSpace { get { return totalSpace; } }
		public UInt64 FreeSpace { get { return freeSpace; } }
		/// <summary>
		/// Unsigned difference: a total of 100 with 40 free gives 60.
		/// </summary>
		public UInt64 UsedSpace { get { return totalSpace - freeSpace; } }
		public FileInfo[] Files { get { return files; } }
		public string[] FolderNames { get { return folderNames; } }
		public void EnumFiles(string folder, WaitHandle abortEvent) {
			// Resets the state before talking to the device, so if the exchange throws, Files and
			// FolderNames read null and both space values read 0.
			this.files = null;
			folderNames = null;

			this.totalSpace = this.freeSpace = 0;
			ycp.ClearReadBuffer();
			ycp.SendCommand("YfsEnumFiles", folder);
			YcpPacket p = ycp.WaitForResultPacket(PeldetroDataType.NoData, YfsConstants.TimeoutMs, abortEvent);
			// The opening packet must begin the result and must not also end it, because the file
			// records and the summary still have to follow.
			if (!p.IsResultFirst || p.IsResultLast)
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
			uint fileCountHint = 0;
			if (p.ResultDataType == PeldetroDataType.DWord)
				fileCountHint = p.Data.Read<uint>();

			List<FileInfo> files = new List<FileInfo>();
			uint actualFileCount = 0;
			for (; ;) {
				p = ycp.WaitForResultPacket(PeldetroDataType.CustomData, YfsConstants.TimeoutMs, abortEvent);
				if (p.IsResultLast) {
					actualFileCount = p.Data.Read<uint>();
					this.totalSpace = p.Data.Read<UInt64>();
					this.freeSpace = p.Data.Read<UInt64>();
					// Cross-checks the summary count against the records actually received, so a
					// dropped record packet raises Yfs_IncompleteResponse instead of returning a
					// short list.
					if (actualFileCount != files.Count)
						throw new C4Exception(ErrorCode.Yfs_IncompleteResponse);
					break;
				}
				else {
					string name = p.Data.Read<string>();
					DateTime time = p.Data.Read<DateTime>();
					UInt64 size = p.Data.Read<UInt64>();
					uint flags = 0;
					// The flags word is optional: a record with fewer than 4 bytes left gets flags
					// 0.
					if (p.Data.BytesLeft >= 4) {
						flags = p.Data.Read<uint>();
					}
					files.Add(new FileInfo(name, time, size, (FileFlags)flags));
				}
			}
			this.files = files.ToArray();
		}
	}

	internal class NamespaceDoc {
	}
}
