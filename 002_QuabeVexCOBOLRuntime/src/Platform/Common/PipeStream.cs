/*
 * Runs a command named after a one-character prefix and exposes the child process's redirected
 * standard input and output as a non-seekable byte stream. The prefix chooses the direction: '>'
 * writes to the child, '<' reads from it and '|' does both. The process starts inside the
 * constructor. Reads take raw bytes from the child's output, writes encode text with the current
 * code page, and Close ends the streams and then waits for the child to exit.
 */
using System.IO;
using System.Diagnostics;
using QuabeVex.COBOL.Runtime.Common;
using System;
namespace QuabeVex.COBOL.Runtime.Platform.Common {
	/// <summary>
	/// Summary description for PipeStream.
	/// </summary>
	internal class PipeStream : Stream {
		FileMode mode;
		FileAccess access;
		FileShare share;
		TextWriter Out = System.Console.Out;
		TextReader In = System.Console.In;
		bool canRead,canWrite;
		Process pipeProcess;

		public PipeStream(string path, FileMode mode, FileAccess access, FileShare share) {
			this.mode = mode;
			this.access = access;
			this.share = share;
			// CompareTo tests for exactly Read, so a '>' pipe opened ReadWrite is still accepted
			// as write-only.
			if (path[0] == '>') {
				if (access.CompareTo(FileAccess.Read) == 0) {
					throw new FileNotFoundException("Unable to open " + path + " for read access");
				}
				canWrite = true;
			}
			else if (path[0] == '<') {
				if (access.CompareTo(FileAccess.Write) == 0) {
					throw new FileNotFoundException("Unable to open " + path + " for write access");
				}
				canRead = true;
			}
			else if (path[0] == '|') {
				canRead = true;
				canWrite = true;
			}
			else {
				throw new FileNotFoundException("Sorry unknown pipe device (" + path + ")");
			}
	
			// Text after the prefix is split at the first space, so "< ls -l" gives executable
			// "ls" and arguments "-l", and with no space arguments stays null.
			string	executable = path.Substring(1).TrimStart();
			string	arguments = null;
			int argPos = executable.IndexOf(' ');
			if (argPos != -1) {
				arguments = executable.Substring(1 + argPos);
				executable = executable.Substring(0, argPos);
			}
			ProcessStartInfo piped = new ProcessStartInfo();
			piped.UseShellExecute = false;
			piped.FileName = executable;
			piped.Arguments = arguments;
			if (canRead) {
				piped.RedirectStandardOutput = true;
			}
			if (canWrite) {
				piped.RedirectStandardInput = true;
			}
			pipeProcess = new Process();
			pipeProcess.StartInfo = piped;
			pipeProcess.Start();

			// Out and In keep their console defaults unless this pipe's direction replaces them
			// here.
			if (canWrite) {
				Out = new StreamWriter(pipeProcess.StandardInput.BaseStream, CodePage.GetCurrent());
			}
			if (canRead) {
				In = new StreamReader(pipeProcess.StandardOutput.BaseStream, CodePage.GetCurrent(), false);
			}
		}

		public override bool CanRead { 
			get { return canRead; }
		}

		public override bool CanWrite {
			get { return canWrite; }
		}

		public override bool CanSeek {
			get { return false; }
		}

		public override long Length {
			get { return 0; }
		}

		public override long Position {
			set { }
			get { return 0;  }
		}

		public override void Close() {
			if(canRead)
				In.Close();
			if(canWrite)
				Out.Close();
			// Blocks until the child exits, and the redirected streams are closed first so a child
			// reading its input sees that input end.
			pipeProcess.WaitForExit();
		}

		public override void Flush() {
			Out.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count) {
			if (buffer == null) {
				throw new ArgumentNullException("buffer");
			}

			// Reads the child's output one byte at a time, as the current code page encodes it, so
			// every byte of a multi-byte character is kept.
			for (int i = 0; i < count; i++) {
				// Reading the reader's base stream skips its decoding buffer, and a -1 returns the
				// count read so far, so 0 means the child's output ended.
				int	ret = ((StreamReader)In).BaseStream.ReadByte();
				if (ret != -1) {
					buffer[offset + i] = (byte)ret;
				}
				else {
					return i;
				}
			}
			return count;
		}

		public override void Write(byte[] buffer, int offset, int count) {
			if (buffer == null) {
				throw new ArgumentNullException("buffer");
			}

			Out.Write(CodePage.GetCurrent().GetString(buffer, offset, count));
		}

		public override long Seek(long offset, SeekOrigin origin) { return 0; }

		public override void SetLength(long length) { }
	}
}
