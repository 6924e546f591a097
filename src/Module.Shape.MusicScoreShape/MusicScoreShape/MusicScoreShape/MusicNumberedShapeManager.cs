/*
 * Shape manager exported for discovery under the "IShapeManager" contract for the numbered music
 * shape. It supplies the shape type, a new view model and a new view, and lists the local zip file
 * as the shape's resource. The static MusicNotationShape checks the model and builds a blank
 * 800×440 shape centred on the origin. It then takes the zip either from an existing local path or
 * from a download. It reports progress in fixed steps and hands the shape to finish once its
 * extension style has a file path.
 */
namespace DalviTra
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using US.EG;

    [Export("IShapeManager", typeof(IShapeManager))]
    public class MusicNumberedShapeManager : IShapeManager, IShapeNeedShapeBackConfig
    {
        public List<string> GetUsedResources(US.EG.Shape shape)
        {
            var fileList = new List<string>();
            // The cast assumes the shape carries a MusicNumberedShapeExtStyle; any other extension
            // style throws. An empty or null path yields an empty list.
            var backInfo = (MusicNumberedShapeExtStyle)shape.extensionStyle;

            if (!string.IsNullOrEmpty(backInfo.file_local_path))
            {
                fileList.Add(backInfo.file_local_path);
            }

            return fileList;
        }

        public ShapeType ShapeType
        {
            get
            {
                return ShapeType.MusicNumberedShape;
            }
        }

        public bool IfNeedShapeBackConfig
        {
            get
            {
                return true;
            }
        }

        public IShapeBaseVM CreateShapeVM()
        {
            return new MusicNumberedShapeVM();
        }

        public UserControl CreateShapeView()
        {
            MusicNumberedShapeView musicNumberedShapeView = new MusicNumberedShapeView();
            // The binding has no explicit source, so it reads MusicNumberedFile from the view's
            // DataContext, which is expected to be a MusicNumberedShapeVM.
            musicNumberedShapeView.SetBinding(MusicNumberedShapeView.MusicNumberedFileProperty, new System.Windows.Data.Binding("MusicNumberedFile"));
            return musicNumberedShapeView;
        }

		static public void MusicNotationShape(MusicScoreItem model, Action<US.EG.Shape> finish = null, Action<int, int> progress = null)
		{
			if (model == null)
			{
				TipManager.Tips("乐谱不能为空");
				return;
			}
			// Each failed check (null model, empty URL, URL not ending in "zip") shows the same
			// tip and returns without calling progress or finish. EndsWith here is case-sensitive,
			// so a URL ending ".ZIP" is rejected.
			if (string.IsNullOrEmpty(model.numbermusic_score))
			{
				TipManager.Tips("乐谱不能为空");
				return;
			}
			if (!model.numbermusic_score.EndsWith("zip"))
			{
				TipManager.Tips("乐谱不能为空");
				return;
			}

			if (progress != null)
				progress(0, 100);

			var shape = US.EG.Shape.BlankShape(ShapeType.MusicNumberedShape, -1);
			double width = 800;
			double height = 440;
			// The negative half-size offsets centre the rectangle on the origin: x = -400 and y =
			// -220.
			double x = width/-2;
			double y = height/-2;
			shape.shapeStyle.SetRect (x,y,width, height);

			var extStyle = new MusicNumberedShapeExtStyle {BackgroundImage = MusicScoreShapeConfig.DefaultImage};
			shape.extensionStyle = extStyle;

			if (progress != null)
				progress(15, 100);

			string ext = "zip";
			string http_uri = model.numbermusic_score;
			// A download happens only when the model has no usable local path. Progress then goes
			// 0, 15, 25, 50, 75, 100; the local-path branch goes 0, 15, 25, 100.
			bool isDownload = !MusicScoreShapeHelper.HasFilePath(model.numbermusic_score_local);

			if (progress != null)
				progress(25, 100);
			if (isDownload)
			{
				if (progress != null)
					progress(50, 100);

				// The callback ignores the result flag and stores whatever file name it receives
				// before reporting 100 and calling finish.
				HttpDownloadHelper.DownloadFileToPresentation(http_uri, (fileName, res) =>
				{
					if (progress != null)
						progress(75, 100);
					extStyle.file_local_path = fileName;

					if (progress != null)
						progress(100, 100);
					if (finish != null) finish(shape);
				}, null, ext);
			}
			else
			{
				extStyle.file_local_path = model.numbermusic_score_local;
				if (progress != null)
					progress(100, 100);
				if (finish != null) finish(shape);
			}
		}
    }
}
