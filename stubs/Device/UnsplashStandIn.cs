// Stand-in for the Unsplash API and its image host, reached in process through the app's HttpClient:
// GET /photos/random from the photo list below, images drawn at the size asked for, and the download report.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Android.Runtime;
using Newtonsoft.Json;
using SkiaSharp;

namespace Device
{
	public class UnsplashStandIn : HttpMessageHandler
	{
		record Photo(string Id, string Description, string Location, string User, uint Color, uint Stripe, string Collection, bool Sensitive, string Words);

		static readonly Photo[] Photos =
		{
			new Photo("sea-waves", "Waves rolling onto a quiet beach", "Algarve, Portugal", "Ana Lima", 0xFF1E5AA8, 0xFFDCEBF5, "1065976", false, "sea beach waves ocean water"),
			new Photo("sea-cliffs", null, "Moher, Ireland", "Sean Byrne", 0xFF2F6F5E, 0xFF9AC8E0, "1065976", false, "sea cliffs coast green"),
			new Photo("forest-fog", "Pines in the morning fog", null, "Jonas Berg", 0xFF27402A, 0xFFB8C4B0, "3330445", false, "forest fog trees nature"),
			new Photo("city-night", "Lights of a city at night", "Tokyo, Japan", "Mei Sato", 0xFF101030, 0xFFF2C14E, "3330445", false, "city night lights street"),
			new Photo("desert-dune", null, null, null, 0xFFC98A4B, 0xFFF4E1C1, null, false, "desert sand dune"),
			new Photo("fight-scene", "Boxers in a fight", null, "Rick Stone", 0xFF8A1C1C, 0xFF202020, null, true, "boxing fight sport"),
		};

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			var uri = request.RequestUri;
			var query = HttpUtility.ParseQueryString(uri.Query);
			var response = new HttpResponseMessage(HttpStatusCode.NotFound);
			var segments = uri.AbsolutePath.Trim('/').Split('/');
			if (uri.Host == "images.unsplash.com" && Photos.FirstOrDefault(p => "photo-" + p.Id == segments[0]) is Photo image)
			{
				response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(Draw(image, int.Parse(query["w"]), int.Parse(query["h"]))) };
			}
			else if (uri.Host != "api.unsplash.com")
			{
			}
			else if (request.Headers.Authorization?.Scheme != "Client-ID")
			{
				response.StatusCode = HttpStatusCode.Unauthorized;
			}
			else if (uri.AbsolutePath == "/photos/random")
			{
				var words = (query["query"] ?? string.Empty).ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				var found = Photos.Where(p => !(p.Sensitive && query["content_filter"] == "high")
						&& (query["collections"] == null || query["collections"] == p.Collection)
						&& words.All(w => p.Words.Split(' ').Contains(w)))
					.OrderBy(p => Random.Shared.Next()).Take(int.Parse(query["count"] ?? "1")).Select(Json).ToList();
				if (found.Count > 0)
					response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(JsonConvert.SerializeObject(found)) };
			}
			else if (segments.Length == 3 && segments[2] == "download" && Photos.Any(p => p.Id == segments[1]))
			{
				response.StatusCode = HttpStatusCode.OK;
			}
			StandIn.Log($"unsplash: GET {uri.Host}{uri.AbsolutePath}{uri.Query} {(int)response.StatusCode}");
			if (segments.Last() == "download" && response.IsSuccessStatusCode)
				StandIn.Log("unsplash: download of " + segments[1] + " reported");
			return Task.FromResult(response);
		}

		static object Json(Photo p) => new
		{
			id = p.Id,
			description = p.Description,
			location = new { title = p.Location },
			urls = new { raw = $"https://images.unsplash.com/photo-{p.Id}?ixlib=rb-4.0.3" },
			links = new { html = "https://unsplash.com/photos/" + p.Id, download_location = $"https://api.unsplash.com/photos/{p.Id}/download?ixid=standin" },
			user = new { name = p.User, links = new { html = "https://unsplash.com/@" + p.User?.Replace(" ", "").ToLowerInvariant() } },
		};

		/// <summary>A JPEG of stripes in the photo's two colours.</summary>
		static byte[] Draw(Photo photo, int width, int height)
		{
			using var bitmap = new SKBitmap(width, height);
			using (var canvas = new SKCanvas(bitmap))
			using (var paint = new SKPaint { Color = photo.Stripe })
			{
				canvas.Clear(photo.Color);
				for (int x = 0; x < width; x += 80)
					canvas.DrawRect(x, 0, 40, height, paint);
			}
			using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90);
			return data.ToArray();
		}
	}
}
