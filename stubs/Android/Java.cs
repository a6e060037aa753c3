// Stand-in for the Java types that Xamarin.Android binds: Java.Lang, Java.IO, Java.Nio.Channels, Java.Security.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		object value;
		public static implicit operator Object(long value) => new Object { value = value };
		public static explicit operator long(Object value) => Convert.ToInt64(value.value);
		public virtual void Dispose() { }
	}

	public class Class : Object
	{
		internal System.Type Type;
		public static Class FromType(System.Type type) => new Class { Type = type };
	}

	public interface ICharSequence { }

	internal class CharSequence : ICharSequence
	{
		readonly string text;
		internal CharSequence(string text) { this.text = text; }
		public override string ToString() => text;
	}

	public class Exception : System.Exception
	{
		public Exception(string message = null) : base(message) { }
	}
}

namespace Java.IO
{
	public class IOException : Java.Lang.Exception
	{
		public IOException(string message = null) : base(message) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException(string message = null) : base(message) { }
	}

	public class File : Java.Lang.Object
	{
		public File(string pathname) { Path = pathname; }
		public File(File parent, string child) { Path = System.IO.Path.Combine(parent.Path, child); }
		public string Path { get; }
		/// <summary>
		/// Always returns true here; Java returns false when the file could not be deleted.
		/// </summary>
		public bool Delete() { System.IO.File.Delete(Path); return true; }
		public Task<string[]> ListAsync() => Task.Run(() => Directory.GetFileSystemEntries(Path).Select(System.IO.Path.GetFileName).ToArray());
	}

	public class FileDescriptor : Java.Lang.Object
	{
		internal string Path;
	}

	public class FileInputStream : Java.Lang.Object
	{
		public FileInputStream(string name) { Channel = new Java.Nio.Channels.FileChannel(System.IO.File.OpenRead(name)); }
		public FileInputStream(FileDescriptor fdObj) : this(fdObj.Path) { }
		public Java.Nio.Channels.FileChannel Channel { get; }
		public override void Dispose() => Channel.Close();
	}

	public class FileOutputStream : Java.Lang.Object
	{
		public FileOutputStream(string name) { Channel = new Java.Nio.Channels.FileChannel(new FileStream(name, FileMode.Create)); }
		public FileOutputStream(FileDescriptor fdObj) : this(fdObj.Path) { }
		public Java.Nio.Channels.FileChannel Channel { get; }
		public override void Dispose() => Channel.Close();
	}

	public class BufferedOutputStream : Java.Lang.Object
	{
		readonly BufferedStream stream;
		public BufferedOutputStream(Stream @out) { stream = new BufferedStream(@out); }
		public Task WriteAsync(byte[] buffer) => stream.WriteAsync(buffer, 0, buffer.Length);
		public Task WriteAsync(byte[] buffer, int offset, int length) => stream.WriteAsync(buffer, offset, length);
		public void Flush() => stream.Flush();
		public void Close() => stream.Dispose();
		public override void Dispose() => stream.Dispose();
	}

	public class RandomAccessFile : Java.Lang.Object
	{
		readonly FileStream stream;
		/// <summary>
		/// mode is ignored and the file is opened read-only, so "rw" gives no write access as it
		/// would in Java.
		/// </summary>
		public RandomAccessFile(File file, string mode) { stream = System.IO.File.OpenRead(file.Path); }
		public long Length() => stream.Length;
		public Task ReadFullyAsync(byte[] b) => stream.ReadExactlyAsync(b).AsTask();
		public void Close() => stream.Dispose();
	}
}

namespace Java.Nio.Channels
{
	public class FileChannel : Java.Lang.Object
	{
		readonly Stream stream;
		internal FileChannel(Stream stream) { this.stream = stream; }
		public long Size() => stream.Length;
		public void Close() => stream.Dispose();

		public async Task<long> TransferToAsync(long position, long count, FileChannel target)
		{
			var buffer = new byte[count];
			stream.Position = position;
			// Throws at end of stream when fewer than count bytes remain; Java's transferTo copies
			// what is there and returns that number.
			await stream.ReadExactlyAsync(buffer);
			await target.stream.WriteAsync(buffer);
			await target.stream.FlushAsync();
			return count;
		}
	}
}

namespace Java.Security
{
	public class MessageDigest : Java.Lang.Object { }
}
