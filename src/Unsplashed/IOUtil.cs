/*
 * Moves file content between local paths and Android content URIs. A URI whose scheme starts with
 * "content" goes through the app ContentResolver. These transfers prefer file-descriptor channels
 * and fall back to plain streams when a descriptor cannot be opened or the transfer fails. Other
 * URIs are treated as local file paths. GetFileName splits a URI's display name, or its last path
 * segment, into a base name and an extension.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.OS;
using Java.IO;
using Java.Nio.Channels;
using System.IO;

namespace Unsplashed
{
	public class IOUtil
	{
		/// <summary>
		/// For content URIs the display-name column is queried. When the scheme differs or the
		/// query returns no row, the last path segment is used instead. The cursor is closed in
		/// finally even when reading throws.
		/// </summary>
		private static string GetName(Android.Net.Uri contentUri)
		{
			if (IsMediaStore(contentUri.Scheme))
			{
				Android.Database.ICursor cursor = null;
				try
				{
					string[] proj = { Android.Provider.IOpenableColumns.DisplayName };
					cursor = Android.App.Application.Context.ContentResolver.Query(contentUri, proj, null, null, null);
					if (cursor.MoveToFirst())
					{
						int columnIndex = cursor.GetColumnIndexOrThrow(Android.Provider.IOpenableColumns.DisplayName);
						return cursor.GetString(columnIndex);
					}
				}
				finally
				{
					cursor?.Close();
				}
			}
			return contentUri.LastPathSegment;
		}

		public static async Task WriteToUrl(byte[] bytes, Android.Net.Uri data)
		{
            using (var outStream = Android.App.Application.Context.ContentResolver.OpenOutputStream(data))
            {
				await outStream.WriteAsync(bytes, 0, bytes.Length);
			}
		}

		/// <summary>
		/// For one specific provider authority, the file is copied through a 20,000,000-byte buffer
		/// with a garbage collection after each chunk. Other targets get a channel transfer through
		/// a writable descriptor. If that throws, the whole file is read into memory and written
		/// through an output stream.
		/// </summary>
		public static async Task WriteToUrl(string path, Android.Net.Uri data)
		{
			if (data.Authority == "com.google.android.apps.docs.storage")
			{
				using var stream = Android.App.Application.Context.ContentResolver.OpenOutputStream(data, "w");
				using var javaStream = new BufferedOutputStream(stream);
				using var inStream = new FileStream(path, FileMode.Open);
				byte[] buffer = new byte[20000000];
				int length;
				while ((length = inStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					await javaStream.WriteAsync(buffer, 0, length);
					GC.Collect();
				}
				javaStream.Flush();
				javaStream.Close();
				return;
			}
			try
			{
                using var fd_out = Android.App.Application.Context.ContentResolver.OpenFileDescriptor(data, "w");
                using var outStream = new FileOutputStream(fd_out.FileDescriptor);
                using var inStream = new FileInputStream(path);
                // The whole file is requested from offset 0 in a single transfer call.
                var size = inStream.Channel.Size();
				await inStream.Channel.TransferToAsync(0, size, outStream.Channel);
				inStream.Channel.Close();
				outStream.Channel.Close();
			}
			catch
			{
                using var stream = Android.App.Application.Context.ContentResolver.OpenOutputStream(data, "w");
                using var javaStream = new BufferedOutputStream(stream);
                await javaStream.WriteAsync(System.IO.File.ReadAllBytes(path));
				javaStream.Flush();
				javaStream.Close();
			}
		}

		public static bool IsMediaStore(string scheme)
			=> scheme.StartsWith("content", StringComparison.OrdinalIgnoreCase);

		/// <summary>
		/// Content URIs are copied by a channel transfer of the descriptor's reported size. When no
		/// descriptor can be opened, the content is copied as a stream instead. Other URIs are
		/// copied from their path, overwriting any existing destination file.
		/// </summary>
		public static async Task CopyPickedFile(Android.Net.Uri data, string destination)
		{
			if (IsMediaStore(data.Scheme))
			{
				try
				{
					using var outStream = new FileOutputStream(destination);
					using var fd = Android.App.Application.Context.ContentResolver.OpenFileDescriptor(data, "r");
					using var inStream = new FileInputStream(fd.FileDescriptor);
					await inStream.Channel.TransferToAsync(0, fd.StatSize, outStream.Channel);
				}
				catch (Java.IO.FileNotFoundException)
				{
					using var inStream = Android.App.Application.Context.ContentResolver.OpenInputStream(data);
					using var outStream = new FileStream(destination, FileMode.Create, FileAccess.Write);
					await inStream.CopyToAsync(outStream);
				}
			}
			else
			{
				System.IO.File.Copy(data.Path, destination, true);
			}
		}

		/// <summary>
		/// A maxSize of -1 means no limit, and any larger size raises InsufficientMemoryException.
		/// For content URIs the size check is skipped when no descriptor is available. Running out
		/// of memory while buffering is also reported as InsufficientMemoryException.
		/// </summary>
		public static async Task<byte[]> ReadPickedFile(Android.Net.Uri uri, long maxSize = -1)
		{
			if (IsMediaStore(uri.Scheme))
			{
				try
				{
					using var fd = Android.App.Application.Context.ContentResolver.OpenFileDescriptor(uri, "r");
					if (maxSize != -1 && fd.StatSize > maxSize)
					{
						// The handler below catches only FileNotFoundException, so this exception
						// reaches the caller.
						throw new InsufficientMemoryException();
					}
				}
				catch (Java.IO.FileNotFoundException)
				{
					// if it's a virtual file we can't check the size
				}

				try
				{
					using var inStream = Android.App.Application.Context.ContentResolver.OpenInputStream(uri);
					using var ms = new MemoryStream();
					await inStream.CopyToAsync(ms);
					return ms.ToArray();
				}
				catch (OutOfMemoryException)
				{
					throw new InsufficientMemoryException();
				}
			}
			else
			{
				var f = new RandomAccessFile(new Java.IO.File(uri.Path), "r");
				try
				{
					var len = f.Length();
					// The length is narrowed to int for the array. A file of 3,000,000,000 bytes
					// narrows to -1,294,967,296, passes the maxSize test, and is then rejected by
					// the mismatch check with an IOException.
					var len2 = (int)len;
					if (maxSize != -1 && len2 > maxSize)
					{
						throw new InsufficientMemoryException();
					}
					if (len2 != len)
					{
						throw new Java.IO.IOException("Filesize exceeds allowed size");
					}
					byte[] data = new byte[len2];
					await f.ReadFullyAsync(data);
					return data;
				}
				finally
				{
					f.Close();
				}
			}
		}


		/// <summary>
		/// The extension keeps its dot and starts at the last dot: "photo.final.jpg" gives
		/// "photo.final" and ".jpg". A name without a dot gives an empty extension.
		/// </summary>
		public static string GetFileName(Android.Net.Uri uri, out string extension)
		{
			var fileName = GetName(uri);

			if (fileName.Contains("."))
			{
				extension = fileName[fileName.LastIndexOf(".")..];
			}
			else
			{
				extension = "";
			}

			fileName = GetFileNameWithoutExtension(fileName);

			return fileName;
		}

		public static string GetFileNameWithoutExtension(string name)
		{
			var index = name.LastIndexOf(".");
			// Requiring index > 0 leaves names whose only dot comes first, such as ".nomedia",
			// unchanged.
			if (index > 0)
			{
				name = name.Substring(0, index);
			}

			return name;
		}
	}
}
