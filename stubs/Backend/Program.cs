// Stand-in for the game's back-end service, which is not rebuilt here: POST /functions/echo
// answers with the args and the SDK headers it received, any other function with a 404 error body.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace BraroNia.Services.Backend
{
    public static class Program
    {
        private static readonly string[] Headers =
            { "x-distro-id", "x-unique-id", "x-locale", "x-game-version", "x-game-lang", "Authorization" };

        public static void Main()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:80/");
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:80/");

            while (true)
            {
                var context = listener.GetContext();
                var request = context.Request;
                var path = request.Url.AbsolutePath;
                JsonObject answer;

                if (request.HttpMethod == "POST" && path == "/functions/echo")
                {
                    context.Response.StatusCode = 200;
                    answer = new JsonObject { ["args"] = JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd()) };
                    foreach (var name in Headers)
                    {
                        answer[name] = request.Headers[name];
                    }
                }
                else
                {
                    context.Response.StatusCode = 404;
                    answer = new JsonObject { ["ok"] = false, ["errorCode"] = "UnknownError", ["message"] = "no function at " + path };
                }

                Console.WriteLine($"{request.HttpMethod} {path} -> {context.Response.StatusCode}");
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer.ToJsonString()));
                context.Response.Close();
            }
        }
    }
}
