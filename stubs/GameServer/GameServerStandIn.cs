// The game server stand-in: HTTP (Kestrel) on 127.0.0.1 only; the console program and the tests start
// it. Under /VegasSlots/ it answers the protobuf endpoints the client posts to (GameMsg, UserMsg,
// UserMsgBundle, CacheApi) and the sale theme images; as an HTTP proxy target it answers the packages
// JSON of the fixed package host, and 404 for anything else. Requests are parsed and answers built
// with the project's ProtocolBuffers.Data messages, handled in between in their protobuf JSON form.
// Users and cache live in memory for the life of the object.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ProtocolBuffers.Data;

namespace GameServer
{
    public class GameServerStandIn
    {
        private const string BasePath = "/VegasSlots/";

        // A 1x1 white PNG: what Themes/<id>.jpg answers.
        private static readonly byte[] BlankImage = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mP4DwQACfsD/Wj6HMwAAAAASUVORK5CYII=");

        private UserStore _users;
        private WebApplication _app;

        /// <summary>
        /// The port bound on 127.0.0.1 (the free port picked when Start was given 0).
        /// </summary>
        public int Port { get; private set; }

        public void Start(int port = 0)
        {
            this._users = new UserStore(Path.Combine(AppContext.BaseDirectory, "Data", "offers.json"));

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions());
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(options => options.Listen(IPAddress.Loopback, port));
            this._app = builder.Build();
            this._app.Run(this.HandleAsync);
            this._app.StartAsync().GetAwaiter().GetResult();
            this.Port = new Uri(this._app.Urls.First()).Port;
        }

        public void Stop()
        {
            this._app.StopAsync().GetAwaiter().GetResult();
            this._app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Blocks until the process is told to stop (Ctrl+C, SIGTERM).
        /// </summary>
        public void WaitForShutdown()
        {
            this._app.WaitForShutdown();
        }

        private async Task HandleAsync(HttpContext context)
        {
            HttpRequest request = context.Request;
            var body = new MemoryStream();
            await request.Body.CopyToAsync(body);

            string note;
            byte[] answer;
            string contentType = "application/octet-stream";
            try
            {
                answer = this.Answer(request, body.ToArray(), out note, ref contentType);
            }
            catch (Exception exception)
            {
                answer = null;
                note = "error: " + exception.Message;
                context.Response.StatusCode = 400;
            }

            if (answer == null && context.Response.StatusCode == 200)
            {
                context.Response.StatusCode = 404;
            }
            Console.WriteLine("{0} {1}://{2}{3} -> {4} {5}", request.Method, request.Scheme, request.Host, request.Path,
                context.Response.StatusCode, note);

            if (answer != null)
            {
                context.Response.ContentType = contentType;
                context.Response.ContentLength = answer.Length;
                await context.Response.Body.WriteAsync(answer);
            }
        }

        private byte[] Answer(HttpRequest request, byte[] body, out string note, ref string contentType)
        {
            note = string.Empty;
            string path = request.Path.Value ?? string.Empty;
            HostString host = request.Host;
            bool isOwnHost = (host.Host == "127.0.0.1" || host.Host == "localhost") && host.Port == this.Port;

            if (!isOwnHost)
            {
                // Proxied: only the package list of the fixed package host is known.
                string file = path.Substring(path.LastIndexOf('/') + 1);
                if (request.Method == "GET" && (file == "packages_android.json" || file == "packages_ios.json"))
                {
                    contentType = "application/json";
                    return File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "packages.json"));
                }
                return null;
            }

            if (!path.StartsWith(BasePath, StringComparison.Ordinal))
            {
                return null;
            }

            string endpoint = path.Substring(BasePath.Length);
            switch (endpoint)
            {
                case "GameMsg":
                {
                    string file = FindGameDataFile();
                    note = file ?? "no DataFiles/Game found";
                    var response = new JsonObject { ["success"] = file != null };
                    if (file != null)
                    {
                        response["game"] = JsonNode.Parse(File.ReadAllText(file));
                    }
                    return Write<GameServerMessageResponse>(response);
                }
                case "UserMsg":
                {
                    JsonObject message = Read<UserMessage>(body);
                    JsonObject response = this._users.Handle(message);
                    note = UserStore.Describe(message, response);
                    return Write<UserServerMessageResponse>(response);
                }
                case "UserMsgBundle":
                {
                    var responses = new JsonArray();
                    foreach (JsonNode message in Read<UserUpdateBundleMessage>(body)["messages"]?.AsArray() ?? new JsonArray())
                    {
                        JsonObject response = this._users.Handle(message.AsObject());
                        note += UserStore.Describe(message.AsObject(), response) + "; ";
                        responses.Add(response);
                    }
                    return Write<UserUpdateBundleResponse>(new JsonObject { ["time"] = UserStore.Now(), ["responses"] = responses });
                }
                case "CacheApi":
                {
                    JsonObject cache = Read<Cache>(body);
                    note = (string)cache["action"] + " " + (string)cache["key"];
                    return Write<Cache>(this._users.HandleCache(cache));
                }
            }

            if (endpoint.StartsWith("Themes/", StringComparison.Ordinal) && endpoint.EndsWith(".jpg", StringComparison.Ordinal))
            {
                contentType = "image/png";
                return BlankImage;
            }
            return null;
        }

        /// <summary>
        /// The client's default game data: Resources/DataFiles/Game[.*] beside the program (the build
        /// copies src/Assets/Resources there), else src/Assets/Resources/DataFiles in the repository.
        /// </summary>
        private static string FindGameDataFile()
        {
            for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
            {
                foreach (string dataFiles in new[] { Path.Combine(folder.FullName, "Resources", "DataFiles"),
                    Path.Combine(folder.FullName, "src", "Assets", "Resources", "DataFiles") })
                {
                    string file = Directory.Exists(dataFiles)
                        ? Directory.GetFiles(dataFiles, "Game*").FirstOrDefault(f =>
                            Path.GetFileNameWithoutExtension(f) == "Game" && !f.EndsWith(".meta", StringComparison.Ordinal))
                        : null;
                    if (file != null)
                    {
                        return file;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parses a request with the project's message type and hands it over in the protobuf JSON
        /// form (JsonFormatWriter: .proto field names, only the fields that are set).
        /// </summary>
        private static JsonObject Read<T>(byte[] bytes) where T : IMessageLite
        {
            IBuilderLite builder = MessageUtil.GetDefaultMessage(typeof(T)).WeakCreateBuilderForType();
            JsonFormatWriter writer = JsonFormatWriter.CreateInstance();
            writer.WriteMessage(builder.WeakMergeFrom(CodedInputStream.CreateInstance(bytes)).WeakBuildPartial());
            return JsonNode.Parse(writer.ToString()).AsObject();
        }

        /// <summary>
        /// Builds an answer of the project's message type from its protobuf JSON form.
        /// </summary>
        private static byte[] Write<T>(JsonObject json) where T : IMessageLite
        {
            IBuilderLite builder = MessageUtil.GetDefaultMessage(typeof(T)).WeakCreateBuilderForType();
            JsonFormatReader.CreateInstance(json.ToJsonString()).Merge(builder);
            return builder.WeakBuildPartial().ToByteArray();
        }
    }
}
