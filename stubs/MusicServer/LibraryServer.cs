// Replacement of the library server that the module talks to, which is not here: it answers the four requests
// of HttpParam from data.json, computing each answer, and serves the files it names (staff scores as MusicXML
// at .musicx, numbered scores as .zip, the default background picture), with URLs built from the request's host.
namespace MusicServer
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using System.Text.Unicode;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    public record Item(int id, string name);
    public record Catalog(int id, string name, int edition_id, int grade_id, int volume_id);
    public record Score(int id, string music_name, string composer, int music_type_id, int catalog_id, string[] parts, string notes);
    public record Category(int classify_id, string classify_name, Category[] child_list);
    public record Instrument(string name, int classify_id, string guid);
    public record Library(Item[] editions, Item[] grades, Item[] volumes, Item[] music_types, Catalog[] catalogs, Score[] scores, Category[] categories, Instrument[] instruments);
    public record Ask(string content, int page_index, int page_size, int edition_id, int grade_id, int volume_id, int music_type_id, int catalog_id, int classify_id);

    public static class LibraryServer
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };

        public static HttpListener Start(string url)
        {
            var library = JsonSerializer.Deserialize<Library>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    Answer(library, context.Request, context.Response);
                }
            });
            return listener;
        }

        private static void Answer(Library library, HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.TrimStart('/');
            var host = "http://" + request.Url.Authority + "/";
            var ask = request.HasEntityBody ? JsonSerializer.Deserialize<Ask>(new StreamReader(request.InputStream).ReadToEnd()) : null;
            var file = Path.GetFileNameWithoutExtension(path);
            var score = library.scores.FirstOrDefault(s => path.StartsWith("files/") && s.id.ToString() == file);
            byte[] body = null;
            if (ask != null && path == "music/filter")
            {
                body = Json(new
                {
                    book_version_list = library.editions,
                    grade_list = library.grades,
                    volume_list = library.volumes,
                    music_list = library.music_types,
                    catalog_list = library.catalogs.Where(c => Match(ask.edition_id, c.edition_id) && Match(ask.grade_id, c.grade_id) && Match(ask.volume_id, c.volume_id)),
                }, null);
            }
            else if (ask != null && path == "music/list")
            {
                var found = library.scores.Where(s => Found(library, ask, s)).ToList();
                var page = found.Skip(ask.page_index * ask.page_size).Take(ask.page_size).Select(s => new
                {
                    s.music_name,
                    s.composer,
                    type_name = library.music_types.First(t => t.id == s.music_type_id).name,
                    music_score = host + "files/" + s.id + ".musicx",
                    numbermusic_score = host + "files/" + s.id + ".zip",
                });
                body = Json(page, new { ask.page_index, ask.page_size, total_count = found.Count, total_pages = (found.Count + ask.page_size - 1) / ask.page_size });
            }
            else if (ask != null && path == "instrument/category")
            {
                body = Json(library.categories, null);
            }
            else if (ask != null && path == "instrument/list")
            {
                body = Json(library.instruments.Where(i => Match(ask.classify_id, i.classify_id) && (string.IsNullOrEmpty(ask.content) || i.name.Contains(ask.content)))
                    .Select(i => new { i.name, url = host + "instrument?guid=" + i.guid }), null);
            }
            else if (path == "files/background.png")
            {
                body = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "background.png"));
            }
            else if (score != null && path.EndsWith(".musicx"))
            {
                body = Encoding.UTF8.GetBytes(MusicXml(score));
            }
            else if (score != null && path.EndsWith(".zip"))
            {
                var zip = new MemoryStream();
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                {
                    // the same file at each request
                    var entry = archive.CreateEntry("score.musicxml");
                    entry.LastWriteTime = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (var writer = new StreamWriter(entry.Open()))
                    {
                        writer.Write(MusicXml(score));
                    }
                }
                body = zip.ToArray();
            }
            response.StatusCode = body == null ? 404 : 200;
            response.OutputStream.Write(body ?? Array.Empty<byte>());
            response.Close();
        }

        // 0 asks for any
        private static bool Match(int asked, int value)
        {
            return asked == 0 || asked == value;
        }

        private static bool Found(Library library, Ask ask, Score score)
        {
            var catalog = library.catalogs.First(c => c.id == score.catalog_id);
            return (string.IsNullOrEmpty(ask.content) || score.music_name.Contains(ask.content))
                && Match(ask.edition_id, catalog.edition_id) && Match(ask.grade_id, catalog.grade_id) && Match(ask.volume_id, catalog.volume_id)
                && Match(ask.music_type_id, score.music_type_id) && Match(ask.catalog_id, score.catalog_id);
        }

        private static byte[] Json(object data, object paginator)
        {
            return JsonSerializer.SerializeToUtf8Bytes(new { code = 0, msg = "", data, paginator }, options);
        }

        private static string MusicXml(Score score)
        {
            var parts = score.parts.Select((name, i) => (id: "P" + (i + 1), name)).ToList();
            return new XDocument(new XElement("score-partwise", new XAttribute("version", "3.1"),
                new XElement("work", new XElement("work-title", score.music_name)),
                new XElement("identification", new XElement("creator", new XAttribute("type", "composer"), score.composer)),
                new XElement("part-list", parts.Select(p => new XElement("score-part", new XAttribute("id", p.id), new XElement("part-name", p.name)))),
                parts.Select(p => new XElement("part", new XAttribute("id", p.id),
                    new XElement("measure", new XAttribute("number", 1),
                        new XElement("attributes", new XElement("divisions", 1)),
                        score.notes.Split(' ').Select(n => new XElement("note",
                            new XElement("pitch", new XElement("step", n[0]), new XElement("octave", n[1])),
                            new XElement("duration", 1), new XElement("type", "quarter")))))))).ToString();
        }
    }
}
