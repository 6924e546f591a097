// The editor's part, and no more: composes the module's shape managers with MEF, opens its two libraries,
// and shows on a page each shape that a library adds.
namespace DalviTra.Example
{
    using System;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using US.EG;

    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // AssemblyCatalog scans only the assembly that holds MusicScoreShapeManager, and
            // exports are matched by the contract name "IShapeManager", so managers exported
            // elsewhere or under another name never reach this list.
            var catalog = new AssemblyCatalog(typeof(MusicScoreShapeManager).Assembly);
            var managers = new CompositionContainer(catalog).GetExportedValues<IShapeManager>("IShapeManager").ToList();
            // First() throws InvalidOperationException if no composed manager also implements
            // IShapeSolution, so the window is never built in that case.
            var solution = managers.OfType<IShapeSolution>().First();

            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            var library = new ContentControl { Width = 600 };
            var page = new Canvas { Width = 1000, Height = 600, ClipToBounds = true };
            // Each button keeps its own library name because a C# foreach variable is fresh on
            // every pass. That name goes to both GetSolutionView and GetSolutionVM, so view and
            // view model belong to the same library.
            foreach (var name in new[] { "乐谱库", "乐器库" })
            {
                var button = new Button { Content = name };
                button.Click += (sender, e) =>
                {
                    library.Content = solution.GetSolutionView(name);
                    solution.GetSolutionVM(name).Show();
                };
                buttons.Children.Add(button);
            }

            ShapesEditParams.PrepareEditorVM.ShapeAdded += (shape, select) =>
            {
                // The manager is picked by shape type. If no manager's ShapeType matches, First
                // throws inside the event handler.
                var manager = managers.First(m => m.ShapeType == shape.shapeType);
                var vm = manager.CreateShapeVM();
                // Shape is assigned before OnDataLoaded, so the view model already holds its shape
                // when it loads.
                vm.Shape = shape;
                vm.OnDataLoaded();
                var view = manager.CreateShapeView();
                view.DataContext = vm;
                view.Width = shape.shapeStyle.width;
                view.Height = shape.shapeStyle.height;
                // Style x and y are offsets from the page centre to the view's top-left corner.
                // For example, x = -100 on the 1000-wide page gives a left of 400.
                Canvas.SetLeft(view, page.Width / 2 + shape.shapeStyle.x);
                Canvas.SetTop(view, page.Height / 2 + shape.shapeStyle.y);
                page.Children.Add(view);
            };

            // DockPanel fills the leftover space with its last child, so page must be added after
            // buttons and library to take the rest of the window.
            var root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            DockPanel.SetDock(library, Dock.Left);
            root.Children.Add(buttons);
            root.Children.Add(library);
            root.Children.Add(page);
            // Run blocks until the window closes. WPF needs the STAThread thread that Main is
            // marked with.
            new Application().Run(new Window { Title = "MusicScoreShape", Content = root });
        }
    }
}
