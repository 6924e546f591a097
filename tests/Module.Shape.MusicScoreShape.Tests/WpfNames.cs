namespace DalviTra.Tests
{
    using System.IO;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Runtime.CompilerServices;
    using System.Runtime.Loader;

    // WPF cannot be loaded on these machines. The shape managers implement IShapeManager, whose CreateShapeView
    // returns UserControl, and .NET looks that name up in PresentationFramework when it loads them. This gives the
    // test process an empty PresentationFramework that holds the name UserControl and nothing else, so the managers
    // load; no test uses any WPF type.
    internal static class WpfNames
    {
        [ModuleInitializer]
        internal static void Register()
        {
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                if (name.Name != "PresentationFramework")
                {
                    // Returning null leaves every other assembly to the normal lookup.
                    return null;
                }
                // The requested version is copied so that the loaded assembly matches the
                // reference.
                var assembly = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
                // The type has no members, which is enough for the name to resolve.
                assembly.DefineDynamicModule(name.Name).DefineType("System.Windows.Controls.UserControl", TypeAttributes.Public).CreateType();
                var image = new MemoryStream();
                assembly.Save(image);
                // The stream is rewound so that loading reads the image from its start.
                image.Position = 0;
                return context.LoadFromStream(image);
            };
        }
    }
}
