// Stand-in for the presentation editor (US.EG and its ShapesEditParams), which is not here: the shape model,
// the contracts a shape module fills, and the page that keeps the added shapes and tells the host.
namespace US.EG
{
    using DalviTra;
    using GalaSoft.MvvmLight;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public enum ShapeType
    {
        MusicScoreShape,
        MusicNumberedShape
    }

    public class ShapeStyle
    {
        public double x;
        public double y;
        public double width;
        public double height;

        public void SetRect(double x, double y, double width, double height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Shape
    {
        public ShapeType shapeType;
        public int index;
        public ShapeStyle shapeStyle = new ShapeStyle();
        public object extensionStyle;

        public static Shape BlankShape(ShapeType shapeType, int index)
        {
            return new Shape { shapeType = shapeType, index = index };
        }
    }

    public interface IShapeBackExtStyle
    {
        string BackgroundColor { get; set; }
        string BackgroundImage { get; set; }
        string DefaultImage { get; }
    }

    public interface IShapeWithBack
    {
        IShapeBackExtStyle ExtStyle { get; }
    }

    public interface IShapeBaseVM
    {
        Shape Shape { get; set; }
        void OnDataLoaded();
        void OnUnUsed();
    }

    public class ShapeBaseVM : ObservableObject, IShapeBaseVM
    {
        public Shape Shape { get; set; }

        public Visibility[] ThumbVisibilities { get; } = new Visibility[9];

        public virtual void OnDataLoaded()
        {
        }

        public virtual void OnUnUsed()
        {
        }
    }

    public interface IShapeManager
    {
        ShapeType ShapeType { get; }
        List<string> GetUsedResources(Shape shape);
        IShapeBaseVM CreateShapeVM();
        UserControl CreateShapeView();
    }

    public interface IShapeNeedShapeBackConfig
    {
        bool IfNeedShapeBackConfig { get; }
    }

    public interface IShapeSolution
    {
        ISolutionVM GetSolutionVM(string name);
        UserControl GetSolutionView(string name);
    }
}

namespace DalviTra
{
    using System;
    using System.Collections.Generic;
    using US.EG;

    public static class ShapesEditParams
    {
        public static PrepareEditorVM PrepareEditorVM { get; } = new PrepareEditorVM();
    }

    public class PrepareEditorVM
    {
        public List<Shape> Shapes { get; } = new List<Shape>();

        // the host shows each added shape
        public event Action<Shape, bool> ShapeAdded;

        public void AddNewShape(Shape shape, int index, bool select)
        {
            Shapes.Insert(index < 0 ? Shapes.Count : index, shape);
            ShapeAdded?.Invoke(shape, select);
        }

        // the editor fetches the outside part by its guid; the stand-in only accepts a guid
        public void AppendOutsideQjGuid(string guid, Action<bool> finish, Action<double> progress)
        {
            progress(1);
            finish(!string.IsNullOrEmpty(guid));
        }
    }
}
