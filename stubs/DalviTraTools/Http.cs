// Stand-ins for the editor's HTTP tools (HttpParam, ResponseModel, HttpHelper, HttpDownloadHelper), which are
// not here: real HTTP to the library server named by the environment variable MUSIC_SERVER_URL (default
// http://127.0.0.1:5180/), JSON by Newtonsoft.Json. Callbacks come back on the caller's SynchronizationContext
// (the WPF dispatcher when an Application runs), else on the pool.
namespace DalviTra
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Net.NetworkInformation;
    using System.Text;

    public class HttpParam
    {
        public string path;
        public object data;

        public static HttpParam GetMusicFilter(int edition_id, int grade_id, int volume_id)
        {
            return new HttpParam { path = "music/filter", data = new { edition_id, grade_id, volume_id } };
        }

        public static HttpParam GetAudioMusicList(string content, int page_index, int page_size, int edition_id, int grade_id, int volume_id, int music_type_id, int catalog_id)
        {
            return new HttpParam { path = "music/list", data = new { content, page_index, page_size, edition_id, grade_id, volume_id, music_type_id, catalog_id } };
        }

        public static HttpParam GetMICategoryList()
        {
            return new HttpParam { path = "instrument/category", data = new { } };
        }

        public static HttpParam GetMIList(int classify_id, string content)
        {
            return new HttpParam { path = "instrument/list", data = new { classify_id, content } };
        }
    }

    public class ResponseModel
    {
        public int code;
        public string msg;
        public JToken data;
        public Dictionary<string, object> paginator;

        public T GetData<T>()
        {
            return data.ToObject<T>();
        }

        public List<T> GetListData<T>()
        {
            return data.ToObject<List<T>>();
        }

        public int GetDataCount()
        {
            return Paginator("total_count");
        }

        private int Paginator(string key)
        {
            object value;
            return paginator != null && paginator.TryGetValue(key, out value) ? Convert.ToInt32(value) : 0;
        }
    }

    public static class HttpHelper
    {
        internal static readonly HttpClient Client = new HttpClient();

        public static string ServerUrl
        {
            get { return Environment.GetEnvironmentVariable("MUSIC_SERVER_URL") ?? "http://127.0.0.1:5180/"; }
        }

        public static bool IfNetworkReachable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        public static void Post(HttpParam param, Action<string, ResponseModel> success, Action<string> fail)
        {
            Post(param, success, (msg, response) => fail?.Invoke(msg));
        }

        // success when the server answers code 0, else fail with its msg
        public static async void Post(HttpParam param, Action<string, ResponseModel> success, Action<string, ResponseModel> fail)
        {
            ResponseModel response;
            try
            {
                var body = new StringContent(JsonConvert.SerializeObject(param.data), Encoding.UTF8, "application/json");
                var answer = await Client.PostAsync(ServerUrl + param.path, body);
                response = JsonConvert.DeserializeObject<ResponseModel>(await answer.Content.ReadAsStringAsync());
            }
            catch (Exception e)
            {
                fail?.Invoke(e.Message, null);
                return;
            }
            if (response.code == 0)
            {
                success?.Invoke(response.msg, response);
            }
            else
            {
                fail?.Invoke(response.msg, response);
            }
        }
    }

    public static class HttpDownloadHelper
    {
        // downloads the url into a new file of the presentation folder; finish gets the file's name and success
        public static async void DownloadFileToPresentation(string url, Action<string, bool> finish, Action<long, long> progress, string ext)
        {
            var fileName = Guid.NewGuid().ToString("N") + "." + ext;
            byte[] bytes;
            try
            {
                bytes = await HttpHelper.Client.GetByteArrayAsync(url);
                Directory.CreateDirectory(FileManager.PresentationFolder);
                File.WriteAllBytes(FileManager.GetPresentationPath(fileName), bytes);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                finish?.Invoke(null, false);
                return;
            }
            progress?.Invoke(bytes.Length, bytes.Length);
            finish?.Invoke(fileName, true);
        }
    }
}
