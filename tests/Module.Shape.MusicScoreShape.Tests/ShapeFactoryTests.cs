/*
 * Turns off parallel runs for the whole assembly. These tests and LibraryDownloadTests set the
 * static FileManager.PresentationFolder and the process-wide MUSIC_SERVER_URL, so running them in
 * parallel would let one test's values leak into another. The tests below call both factories
 * directly with hand-built items and no server. They check that bad items produce no callback and
 * that an item's existing local file is used as it is.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DalviTra.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using US.EG;
    using Xunit;

    // the two shape factories, as the music score library's add buttons call them
    public class ShapeFactoryTests
    {
        public ShapeFactoryTests()
        {
            // Each test gets a new directory, so a file written by one test cannot be found by
            // another.
            FileManager.PresentationFolder = Directory.CreateTempSubdirectory("presentation").FullName;
        }

        [Fact]
        public void InvalidItemsGiveNoShape()
        {
            // The items are null, empty URLs, and URLs with endings other than the .musicx and
            // .zip the library serves. Each item is tried with both factories, and neither
            // callback may be called.
            var items = new[]
            {
                null,
                new MusicScoreItem { music_score = "", numbermusic_score = "" },
                new MusicScoreItem { music_score = "http://host/a.musicxml", numbermusic_score = "http://host/a.rar" },
            };
            foreach (var item in items)
            {
                Action<Shape> finish = shape => Assert.Fail("a shape was made");
                Action<int, int> progress = (current, total) => Assert.Fail("progress was reported");
                MusicScoreShapeManager.MusicScoreShape(item, finish, progress);
                MusicNumberedShapeManager.MusicNotationShape(item, finish, progress);
            }
        }

        [Fact]
        public void StaffItemWithLocalFileGivesShapeWithoutDownload()
        {
            File.WriteAllText(FileManager.GetPresentationPath("local.musicxml"), "<score-partwise/>");
            // This URL's host is never started here, so a shape can only come from the local file.
            var item = new MusicScoreItem { music_name = "小星星", music_score = "http://library/none.musicx", music_score_local = "local.musicxml" };
            Shape made = null;
            var progress = new List<int>();

            // No await follows this call, so the factory has to call finish before it returns for
            // made to be set.
            MusicScoreShapeManager.MusicScoreShape(item, shape => made = shape, (current, total) => progress.Add(current * 100 / total));

            Assert.Equal(ShapeType.MusicScoreShape, made.shapeType);
            // An 800 by 450 shape centred on the origin: x is -800/2 and y is -450/2.
            Assert.Equal(new[] { -400d, -225d, 800d, 450d }, new[] { made.shapeStyle.x, made.shapeStyle.y, made.shapeStyle.width, made.shapeStyle.height });
            var data = ((MusicScoreShapeExtStyle)made.extensionStyle).MusicScoreData;
            // The shape holds a copy of the item, not the item object itself.
            Assert.NotSame(item, data);
            Assert.Equal(("小星星", "local.musicxml"), (data.music_name, data.music_score_local));
            Assert.Equal(100, progress[progress.Count - 1]);
            // List equality also checks order: the local score comes first, then the default
            // picture.
            Assert.Equal(new List<string> { "local.musicxml", MusicScoreShapeConfig.DefaultImage }, new MusicScoreShapeManager().GetUsedResources(made));
        }

        [Fact]
        public void NumberedItemWithLocalFileGivesShapeWithThatFile()
        {
            File.WriteAllText(FileManager.GetPresentationPath("local.zip"), "zip");
            var item = new MusicScoreItem { numbermusic_score = "http://library/none.zip", numbermusic_score_local = "local.zip" };
            Shape made = null;

            // This is the overload without a progress callback.
            MusicNumberedShapeManager.MusicNotationShape(item, shape => made = shape);

            Assert.Equal(new List<string> { "local.zip" }, new MusicNumberedShapeManager().GetUsedResources(made));
        }
    }
}
