/*
 * Runs each shape factory against a live library server. The constructor starts LibraryServer on a
 * free loopback port, points MUSIC_SERVER_URL at it and gives the presentation folder a new
 * temporary directory. ListedScore then fetches the first listed score through HttpHelper.Post,
 * and Made runs a factory on that score. Each test compares the file written to the presentation
 * folder with the bytes the server serves at the item's URL. TaskCompletionSource turns the
 * callbacks into tasks with a ten-second limit, so a factory that never calls back ends in a
 * TimeoutException instead of a hung test.
 */
namespace DalviTra.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using US.EG;
    using Xunit;

    // a score listed by the library server, added as either shape: the factory downloads its file
    public class LibraryDownloadTests : IDisposable
    {
        private readonly HttpListener server;

        public LibraryDownloadTests()
        {
            // Binding to port 0 lets the system pick an unused port. The port is read back from
            // LocalEndpoint and then released so the HttpListener can take it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            server = MusicServer.LibraryServer.Start(url);
            // HttpHelper.ServerUrl reads this process-wide variable on every request, so from here
            // on every Post goes to this test's server.
            Environment.SetEnvironmentVariable("MUSIC_SERVER_URL", url);
            FileManager.PresentationFolder = Directory.CreateTempSubdirectory("presentation").FullName;
        }

        public void Dispose()
        {
            server.Stop();
            // With the variable cleared, ServerUrl falls back to its default address.
            Environment.SetEnvironmentVariable("MUSIC_SERVER_URL", null);
        }

        // the first score of the list, as the music score library gets it
        private static Task<MusicScoreItem> ListedScore()
        {
            var listed = new TaskCompletionSource<MusicScoreItem>();
            // Filters of 0 and empty content match everything on the library server, so the result
            // is the first score in data.json order. The test needs at least one score there.
            HttpHelper.Post(HttpParam.GetAudioMusicList("", 0, 16, 0, 0, 0, 0, 0),
                (string msg, ResponseModel res) => listed.SetResult(new MusicScoreItem(res.GetListData<MusicScoreModel>()[0])),
                (string msg, ResponseModel res) => listed.SetException(new Exception(msg)));
            return listed.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        private static Task<Shape> Made(Action<MusicScoreItem, Action<Shape>, Action<int, int>> factory, MusicScoreItem item, List<int> progress)
        {
            var made = new TaskCompletionSource<Shape>();
            // The progress is an integer percent: a report of 512 of 2048 adds 25. The last entry
            // is 100 only when the final report has current equal to total.
            factory(item, shape => made.SetResult(shape), (current, total) => progress.Add(current * 100 / total));
            return made.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        [Fact]
        public async Task StaffFactoryDownloadsListedScore()
        {
            var item = await ListedScore();
            var progress = new List<int>();

            var shape = await Made(MusicScoreShapeManager.MusicScoreShape, item, progress);

            var local = ((MusicScoreShapeExtStyle)shape.extensionStyle).MusicScoreData.music_score_local;
            // This is a second download of the same URL. The byte comparison holds because, for a
            // given score, the server builds the same MusicXML on every request, and also a zip
            // whose entry time is fixed.
            var served = await new HttpClient().GetByteArrayAsync(item.music_score);
            Assert.Equal(served, File.ReadAllBytes(FileManager.GetPresentationPath(local)));
            Assert.Equal(100, progress[progress.Count - 1]);
        }

        [Fact]
        public async Task NumberedFactoryDownloadsListedZip()
        {
            var item = await ListedScore();
            var progress = new List<int>();

            var shape = await Made(MusicNumberedShapeManager.MusicNotationShape, item, progress);

            var local = ((MusicNumberedShapeExtStyle)shape.extensionStyle).file_local_path;
            var served = await new HttpClient().GetByteArrayAsync(item.numbermusic_score);
            Assert.Equal(served, File.ReadAllBytes(FileManager.GetPresentationPath(local)));
            // An 800 by 440 shape centred on the origin: x is -800/2 and y is -440/2.
            Assert.Equal(new[] { -400d, -220d, 800d, 440d }, new[] { shape.shapeStyle.x, shape.shapeStyle.y, shape.shapeStyle.width, shape.shapeStyle.height });
            Assert.Equal(100, progress[progress.Count - 1]);
            Assert.Equal(new List<string> { local }, new MusicNumberedShapeManager().GetUsedResources(shape));
        }
    }
}
