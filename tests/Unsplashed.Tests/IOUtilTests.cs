using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Android.Runtime;
using Xunit;
using Uri = Android.Net.Uri;

namespace Unsplashed.Tests
{
	/// <summary>Through the stand-in ContentResolver: content://AUTHORITY/PATH is the file DATA/content/AUTHORITY/PATH.</summary>
	public class IOUtilTests
	{
		/// <summary>
		/// xUnit builds the class anew for each test, so every test gets its own temporary data
		/// folder.
		/// </summary>
		readonly string data = Directory.CreateTempSubdirectory("content").FullName;
		readonly byte[] bytes = Encoding.UTF8.GetBytes("picture bytes");

		public IOUtilTests()
		{
			// Built only for what its constructor sets up; the instance is not kept.
			new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
			StandIn.DataDir = data;
		}

		[Fact]
		public async Task WritesCopiesAndReadsFilesThroughContentUris()
		{
			await IOUtil.WriteToUrl(bytes, Uri.Parse("content://docs/a/photo.jpg"));
			Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(data, "content", "docs", "a", "photo.jpg")));
			Assert.Equal("photo", IOUtil.GetFileName(Uri.Parse("content://docs/a/photo.jpg"), out var extension));
			Assert.Equal(".jpg", extension);

			var source = Path.Combine(data, "source.jpg");
			File.WriteAllBytes(source, bytes);
			foreach (var uri in new[] { "content://com.google.android.apps.docs.storage/b.jpg", "content://docs/c.jpg", "content://virtual/d.jpg" })
			{
				await IOUtil.WriteToUrl(source, Uri.Parse(uri));
				Assert.Equal(bytes, await IOUtil.ReadPickedFile(Uri.Parse(uri)));
			}

			foreach (var uri in new[] { "content://docs/c.jpg", "content://virtual/d.jpg", "file://" + source })
			{
				var copy = Path.Combine(data, Guid.NewGuid() + ".jpg");
				await IOUtil.CopyPickedFile(Uri.Parse(uri), copy);
				Assert.Equal(bytes, File.ReadAllBytes(copy));
			}
		}

		[Fact]
		public async Task ReadPickedFileRefusesAFileOverMaxSizeWhereItCanSeeTheSize()
		{
			var source = Path.Combine(data, "source.jpg");
			File.WriteAllBytes(source, bytes);
			await IOUtil.WriteToUrl(bytes, Uri.Parse("content://docs/e.jpg"));
			await IOUtil.WriteToUrl(bytes, Uri.Parse("content://virtual/e.jpg"));

			foreach (var uri in new[] { "content://docs/e.jpg", "file://" + source })
			{
				// bytes holds 13 bytes: a limit of 12 must throw, and a limit of 13 must read them
				// whole.
				await Assert.ThrowsAsync<InsufficientMemoryException>(() => IOUtil.ReadPickedFile(Uri.Parse(uri), bytes.Length - 1));
				Assert.Equal(bytes, await IOUtil.ReadPickedFile(Uri.Parse(uri), bytes.Length));
			}
			// Under the virtual authority the size is not checked, so even a limit of 1 reads all
			// 13 bytes.
			Assert.Equal(bytes, await IOUtil.ReadPickedFile(Uri.Parse("content://virtual/e.jpg"), 1));
		}

		[Theory]
		[InlineData("file:///pictures/README", "README", "")]
		[InlineData("file:///pictures/.hidden", ".hidden", ".hidden")]
		[InlineData("file:///pictures/archive.tar.gz", "archive.tar", ".gz")]
		public void FileNamesWithoutAnExtensionOrStartingWithADot(string uri, string name, string extension)
		{
			Assert.Equal(name, IOUtil.GetFileName(Uri.Parse(uri), out var actual));
			Assert.Equal(extension, actual);
		}
	}
}
