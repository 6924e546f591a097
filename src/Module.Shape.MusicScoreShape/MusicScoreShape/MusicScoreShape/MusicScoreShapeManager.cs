/*
 * Shape manager exported for discovery under the "IShapeManager" contract for the staff-notation
 * music score shape. It also acts as a solution provider that picks between an instrument library
 * and a score library dialog by name. MusicScoreShape checks the model, builds a blank 800×450
 * shape centred on the origin, and stores a DeepCopy of the model in the extension style. It then
 * fills in the local score file by download, or keeps the one already on the model, before calling
 * finish.
 */
namespace DalviTra
{
    using ISolution = ISolutionVM;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using US.EG;

    [Export("IShapeManager", typeof(IShapeManager))]
    public class MusicScoreShapeManager : IShapeManager, IShapeNeedShapeBackConfig, IShapeSolution
    {
        public ShapeType ShapeType
        {
            get
            {
                return ShapeType.MusicScoreShape;
            }
        }

        public List<string> GetUsedResources(US.EG.Shape shape)
        {
            var fileList = new List<string>();
            var backInfo = (MusicScoreShapeExtStyle)shape.extensionStyle;

            // Both the local score file and the background image count as resources. Each is added
            // only when non-empty, so the list holds zero, one or two entries.
            if (!string.IsNullOrEmpty(backInfo.MusicScoreData.music_score_local))
            {
                fileList.Add(backInfo.MusicScoreData.music_score_local);
            }
            if (!string.IsNullOrEmpty(backInfo.BackgroundImage))
            {
                fileList.Add(backInfo.BackgroundImage);
            }
            return fileList;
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
            return new MusicScoreShapeVM();
        }

        public UserControl CreateShapeView()
        {
            return new MusicScoreShapeView();
        }
        public ISolution GetSolutionVM(string name)
        {
            // The name "乐器库" selects the instrument library; every other name falls through to the
            // score library singleton. A null name throws, because Equals is called on it.
            if (name.Equals("乐器库"))
            {
                return  MILibraryDialogVM.Instance;
            }
            return Singleton<MusicScoreLibraryDialogVM>.Instance;
        }

        public UserControl GetSolutionView(string name)
        {
            if (name.Equals("乐器库"))
            {
                return new MILibraryDialogView();
            }
            return new MusicScoreLibraryDialogView();
        }

		static public void MusicScoreShape(MusicScoreItem model, Action<US.EG.Shape> finish = null, Action<int, int> progress = null)
		{
			if (model == null)
			{
				TipManager.Tips("乐谱不能为空");
				return;
			}
			if (string.IsNullOrEmpty(model.music_score))
			{
				TipManager.Tips("乐谱不能为空");
				return;
			}
			// The URL must end with "musicx" (case-sensitive); otherwise the same tip is shown and
			// nothing else happens.
			if (!model.music_score.EndsWith("musicx"))
			{
				TipManager.Tips("乐谱不能为空");
				return;
			}

			if (progress != null)
				progress(0, 100);

			var shape = US.EG.Shape.BlankShape(ShapeType.MusicScoreShape, -1);
			double width = 800;
			double height = 450;
			// Centring on the origin: x = -400, y = -225.
			double x = width/-2;
			double y = height/-2;
			shape.shapeStyle.SetRect (x,y,width, height);

			// The extension style holds fastJSON's DeepCopy of the model, so the download callback
			// below writes music_score_local on that stored object, not on the model passed in.
			var extStyle = new MusicScoreShapeExtStyle {MusicScoreData = fastJSON.JSON.DeepCopy(model), BackgroundImage = MusicScoreShapeConfig.DefaultImage};
			shape.extensionStyle = extStyle;

			if (progress != null)
				progress(15, 100);

			string ext = "musicxml";
			string http_uri = model.music_score;
			bool isDownload = !MusicScoreShapeHelper.HasFilePath(model.music_score_local);

			if (progress != null)
				progress(25, 100);
			if (isDownload)
			{
				if (progress != null)
					progress(50, 100);

				HttpDownloadHelper.DownloadFileToPresentation(http_uri, (fileName, res) =>
				{
					if (progress != null)
						progress(75, 100);
					// The result flag is not checked; the received file name is stored as the
					// local score path.
					extStyle.MusicScoreData.music_score_local = fileName;

					if (progress != null)
						progress(100, 100);
					if (finish != null) finish(shape);
				}, null, ext);
			}
			else
			{
				// No assignment is needed here, because MusicScoreData was copied from a model
				// whose music_score_local already passed HasFilePath.
				if (progress != null)
					progress(100, 100);
				if (finish != null) finish(shape);
			}
		}
    }
}
