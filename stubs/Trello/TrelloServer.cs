// Stand-in for the Trello REST service (api.trello.com/1) that src/Trello.cs calls: an HttpListener on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TrelloStandIn
{
    /// <summary>The member's boards, their lists and cards; refuses a wrong key or token and unknown boards or lists.
    /// Point UnityWebRequest at it with UNITY_STUB_HOST_MAP = HostMap.</summary>
    public sealed class TrelloServer : IDisposable
    {
        private sealed class Item
        {
            public string id, name, desc, parent;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly List<Item> _boards = new List<Item>(), _lists = new List<Item>(), _cards = new List<Item>();
        private readonly string _key, _token;
        private int _nextId;

        public int Port { get; }
        public string HostMap => "api.trello.com=127.0.0.1:" + Port;

        public TrelloServer(string key, string token, params string[] boards)
        {
            _key = key;
            _token = token;
            foreach (var board in boards) Add(_boards, board, null, null);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Host: puts a list on a board.</summary>
        public void AddList(string board, string listName)
        {
            lock (_boards) Add(_lists, listName, null, _boards.First(b => b.name == board).id);
        }

        /// <summary>Host: the names of a board's lists, in order.</summary>
        public string[] Lists(string board)
        {
            lock (_boards) return ListsOf(board).Select(l => l.name).ToArray();
        }

        /// <summary>Host: the (name, desc) of the cards on a board's lists of that name.</summary>
        public (string name, string desc)[] Cards(string board, string listName)
        {
            lock (_boards)
            {
                var ids = ListsOf(board).Where(l => l.name == listName).Select(l => l.id).ToList();
                return _cards.Where(c => ids.Contains(c.parent)).Select(c => (c.name, c.desc)).ToArray();
            }
        }

        private IEnumerable<Item> ListsOf(string board) =>
            _lists.Where(l => _boards.Any(b => b.name == board && b.id == l.parent));

        private Item Add(List<Item> items, string name, string desc, string parent)
        {
            // Ids are a counter written as 24 hex digits: the length of Trello's ids, but
            // sequential and restarting with each server.
            var item = new Item { id = (++_nextId).ToString("x24"), name = name, desc = desc, parent = parent };
            items.Add(item);
            return item;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                int status;
                string body;
                lock (_boards) (status, body) = Handle(context.Request);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
                context.Response.Close(bytes, false);
            }
        }

        private (int, string) Handle(HttpListenerRequest request)
        {
            var query = request.QueryString;
            if (query["key"] != _key) return (401, "invalid key");
            if (query["token"] != _token) return (401, "invalid token");
            var path = request.Url.AbsolutePath.TrimEnd('/').Split('/');
            var post = request.HttpMethod == "POST";
            // Boards are listed with only name and id, and lists with only id, name and idBoard;
            // the service sends many more fields for each.
            if (!post && path.Length == 5 && path[2] == "members" && path[3] == "me" && path[4] == "boards")
                return (200, Json(_boards, b => $"\"name\":{Quote(b.name)},\"id\":\"{b.id}\""));
            if (path.Length == 5 && path[2] == "boards" && path[4] == "lists")
            {
                var board = _boards.FirstOrDefault(b => b.id == path[3]);
                if (board == null) return (400, "invalid id");
                if (!post) return (200, Json(_lists.Where(l => l.parent == board.id), ListJson));
                if (string.IsNullOrEmpty(query["name"])) return (400, "invalid value for name");
                return (200, "{" + ListJson(Add(_lists, query["name"], null, board.id)) + "}");
            }
            if (post && path.Length == 3 && path[2] == "cards")
            {
                if (!_lists.Any(l => l.id == query["idList"])) return (400, "invalid value for idList");
                var card = Add(_cards, query["name"] ?? "", query["desc"] ?? "", query["idList"]);
                return (200, $"{{\"id\":\"{card.id}\",\"name\":{Quote(card.name)},\"desc\":{Quote(card.desc)},\"idList\":\"{card.parent}\"}}");
            }
            // Any route not matched above answers 404 here, even ones the service supports.
            return (404, "Cannot " + request.HttpMethod + " " + request.Url.AbsolutePath);
        }

        private static string ListJson(Item l) => $"\"id\":\"{l.id}\",\"name\":{Quote(l.name)},\"idBoard\":\"{l.parent}\"";

        private static string Json(IEnumerable<Item> items, Func<Item, string> fields) =>
            "[" + string.Join(",", items.Select(i => "{" + fields(i) + "}")) + "]";

        private static string Quote(string s) => System.Text.Json.JsonSerializer.Serialize(s);

        public void Dispose() => _listener.Close();
    }
}
