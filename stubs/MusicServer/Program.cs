namespace MusicServer
{
    using System;
    using System.Threading;

    public static class Program
    {
        // dotnet run --project stubs/MusicServer [url], by default on http://127.0.0.1:5180/
        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5180/";
            LibraryServer.Start(url);
            Console.WriteLine("乐谱库服务器: " + url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
