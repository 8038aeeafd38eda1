// A stand-in for an Elasticsearch server, not Elasticsearch itself: it keeps indexes, aliases,
// mappings, templates and documents in memory and answers only the calls that NEST 7.17.5 and
// Serilog.Sinks.Elasticsearch 9.0.0 make for this library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace ElasticsearchStandIn
{
    public class ElasticsearchServer : IDisposable
    {
        private record Index(JsonObject Aliases, JsonNode Mappings, Dictionary<string, JsonNode> Documents);

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Index> _indexes = new Dictionary<string, Index>();
        private readonly Dictionary<string, JsonNode?> _templates = new Dictionary<string, JsonNode?>();

        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:9200/";
            using var server = new ElasticsearchServer(prefix);
            Console.WriteLine($"Elasticsearch stand-in listening on {prefix}");
            Thread.Sleep(Timeout.Infinite);
        }

        public ElasticsearchServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        // Requests are answered one at a time, so the stores need no lock.
        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var request = context.Request;
                var body = await new StreamReader(request.InputStream).ReadToEndAsync();
                int status;
                JsonNode? answer;
                try
                {
                    (status, answer) = Handle(request.HttpMethod, request.Url!.AbsolutePath, body);
                }
                catch (Exception ex)
                {
                    (status, answer) = Error(400, "parse_exception", ex.Message);
                }

                var response = context.Response;
                response.StatusCode = status;
                response.Headers["X-Elastic-Product"] = "Elasticsearch";
                response.ContentType = "application/json";
                if (answer != null && request.HttpMethod != "HEAD")
                {
                    await response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(answer.ToJsonString()));
                }
                response.Close();
            }
        }

        private (int, JsonNode?) Handle(string method, string path, string body)
        {
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            // Names become {}, so "PUT c_x/_alias/all" is routed as "PUT {}/_alias/{}".
            var route = method + " " + string.Join("/", parts.Select(p => p.StartsWith("_") ? p : "{}"));
            var name = parts.FirstOrDefault() ?? "";
            // As in Elasticsearch, an index name or an alias of it picks the index.
            var matches = _indexes.Where(i => i.Key == name || i.Value.Aliases.ContainsKey(name)).ToList();
            var acknowledged = new JsonObject { ["acknowledged"] = true };
            if (matches.Count == 0 && route is "GET {}" or "PUT {}/_alias/{}" or "GET {}/_search")
            {
                return Error(404, "index_not_found_exception", $"no such index [{name}]");
            }

            switch (route)
            {
                case "GET ":
                    return (200, new JsonObject
                    {
                        ["name"] = "stand-in",
                        ["cluster_name"] = "elasticsearch-stand-in",
                        ["version"] = new JsonObject { ["number"] = "7.17.5", ["build_flavor"] = "default" },
                        ["tagline"] = "You Know, for Search"
                    });
                case "HEAD {}":
                    return (matches.Count > 0 ? 200 : 404, null);
                case "PUT {}":
                    if (matches.Count > 0)
                    {
                        return Error(400, "resource_already_exists_exception", $"index [{name}] already exists");
                    }
                    var settings = body.Length > 0 ? JsonNode.Parse(body) : null;
                    _indexes[name] = new Index(settings?["aliases"]?.DeepClone() as JsonObject ?? new JsonObject(),
                        settings?["mappings"]?.DeepClone() ?? new JsonObject(), new Dictionary<string, JsonNode>());
                    return (200, acknowledged);
                case "GET {}":
                    return (200, new JsonObject(matches.Select(i => KeyValuePair.Create(i.Key, (JsonNode?)new JsonObject
                    {
                        ["aliases"] = i.Value.Aliases.DeepClone(),
                        ["mappings"] = i.Value.Mappings.DeepClone()
                    }))));
                case "HEAD {}/_alias/{}":
                    return (matches.Any(i => i.Value.Aliases.ContainsKey(parts[2])) ? 200 : 404, null);
                case "PUT {}/_alias/{}":
                    matches.ForEach(i => i.Value.Aliases[parts[2]] = new JsonObject());
                    return (200, acknowledged);
                case "PUT {}/_doc/{}":
                    var stored = Store(name, parts[2], JsonNode.Parse(body)!);
                    return (stored["status"]!.GetValue<int>(), stored);
                case "HEAD _template/{}":
                    return (_templates.ContainsKey(parts[1]) ? 200 : 404, null);
                case "PUT _template/{}":
                    _templates[parts[1]] = JsonNode.Parse(body);
                    return (200, acknowledged);
                case "POST _bulk":
                    var lines = body.Split('\n', StringSplitOptions.RemoveEmptyEntries);
                    var items = new JsonArray();
                    for (var i = 0; i + 1 < lines.Length; i += 2)
                    {
                        var action = JsonNode.Parse(lines[i])!.AsObject().Single();
                        var id = action.Value!["_id"]?.GetValue<string>() ?? Guid.NewGuid().ToString("N");
                        items.Add(new JsonObject { [action.Key] = Store(action.Value["_index"]!.GetValue<string>(), id, JsonNode.Parse(lines[i + 1])!) });
                    }
                    return (200, new JsonObject { ["took"] = 0, ["errors"] = false, ["items"] = items });
                case "GET {}/_search":
                    var hits = new JsonArray(matches.SelectMany(i => i.Value.Documents.Select(d => (JsonNode)new JsonObject
                    {
                        ["_index"] = i.Key,
                        ["_id"] = d.Key,
                        ["_source"] = d.Value.DeepClone()
                    })).ToArray());
                    return (200, new JsonObject
                    {
                        ["took"] = 0,
                        ["timed_out"] = false,
                        ["hits"] = new JsonObject { ["total"] = new JsonObject { ["value"] = hits.Count, ["relation"] = "eq" }, ["hits"] = hits }
                    });
                default:
                    return Error(404, "not_found", $"no handler for {method} {path}");
            }
        }

        // Stores the document under its id, creating a missing index as Elasticsearch does.
        private JsonObject Store(string indexName, string id, JsonNode source)
        {
            if (!_indexes.TryGetValue(indexName, out var index))
            {
                _indexes[indexName] = index = new Index(new JsonObject(), new JsonObject(), new Dictionary<string, JsonNode>());
            }
            var created = index.Documents.TryAdd(id, source);
            index.Documents[id] = source;
            return new JsonObject
            {
                ["_index"] = indexName,
                ["_id"] = id,
                ["result"] = created ? "created" : "updated",
                ["status"] = created ? 201 : 200
            };
        }

        private static (int, JsonNode?) Error(int status, string type, string reason)
        {
            return (status, new JsonObject
            {
                ["error"] = new JsonObject { ["type"] = type, ["reason"] = reason },
                ["status"] = status
            });
        }
    }
}
