using System;
using System.IO;

namespace QuabeVex.COBOL.Runtime.Platform.Common {
	/// <summary>
	/// What a device name stands for once it is opened.
	/// </summary>
	public enum DeviceId {
		StdIn,
		StdOut,
		StdErr,
		Stream,
		File,
	}

	public enum FileSystemInfoStatus {
		/// <summary>
		/// OK is 0, so a default-initialized status reads as OK.
		/// </summary>
		OK = 0,
		NotFound,
		FileNotReady,
		FileNetworkError,
		FileNetworkNameError,
	}

	/// <summary>
	/// The space and kind of the drive that holds a path.
	/// </summary>
	public interface ILogicalDrive {
		long BytesAvailable { get; }
		long BytesOnDisk { get; }
		long FreeBytesOnDisk { get; }
		FileSystemInfoStatus Status { get; }
		bool CanWrite { get; }
		bool IsRemote { get; }
	}

	/// <summary>
	/// A device's stream, limited to the operations that its device allows.
	/// </summary>
	internal class DeviceStream : Stream {
		readonly Stream device;
		readonly bool canRead, canWrite, canSeek, canFlush;

		public DeviceStream(Stream device, bool canRead, bool canWrite, bool canSeek, bool canFlush) {
			this.device = device;
			this.canRead = canRead;
			this.canWrite = canWrite;
			this.canSeek = canSeek;
			this.canFlush = canFlush;
		}

		/// <summary>
		/// The flag and the wrapped stream must both allow the operation.
		/// </summary>
		public override bool CanRead => canRead && device.CanRead;
		public override bool CanWrite => canWrite && device.CanWrite;
		public override bool CanSeek => canSeek && device.CanSeek;
		/// <summary>
		/// Length and reading Position go to the device whatever canSeek is. Setting Position goes
		/// through Seek and is checked there.
		/// </summary>
		public override long Length => device.Length;
		public override long Position {
			get => device.Position;
			set => Seek(value, SeekOrigin.Begin);
		}

		public override void Flush() {
			// When the device can't flush, Flush does nothing rather than throw.
			if (canFlush)
				device.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count) {
			if (!CanRead)
				throw new NotSupportedException();
			return device.Read(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count) {
			if (!CanWrite)
				throw new NotSupportedException();
			device.Write(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin) {
			if (!CanSeek)
				throw new NotSupportedException();
			return device.Seek(offset, origin);
		}

		public override void SetLength(long value) {
			device.SetLength(value);
		}

		protected override void Dispose(bool disposing) {
			// The wrapper owns the device stream, so disposing it disposes the device too.
			if (disposing)
				device.Dispose();
			base.Dispose(disposing);
		}
	}
}
