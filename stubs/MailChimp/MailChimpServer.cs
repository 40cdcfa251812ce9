// Replacement for the MailChimp API (v2.0 lists/subscribe): an HTTP server on 127.0.0.1 that checks the API key and
// list id, and keeps well-formed new subscribers in memory. Tests may run it in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace MailChimp
{
    public class MailChimpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _apiKey, _listId;
        private readonly HashSet<string> _subscribers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public MailChimpServer(int port, string apiKey, string listId)
        {
            _apiKey = apiKey;
            _listId = listId;
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
        }

        public string Url { get; }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public void Stop() => _listener.Close();

        public void Dispose() => Stop();

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; } // stopped
                try { Answer(context); }
                catch (Exception) { context.Response.Abort(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/2.0/lists/subscribe")
            {
                Reply(context, 404, Error(-100, "Invalid_Method", "No such method"));
                return;
            }
            string apiKey, listId, email;
            try
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                var root = JsonDocument.Parse(reader.ReadToEnd()).RootElement;
                apiKey = root.GetProperty("apikey").GetString();
                listId = root.GetProperty("id").GetString();
                email = root.GetProperty("email").GetProperty("email").GetString();
            }
            catch (Exception)
            {
                Reply(context, 400, Error(-100, "ValidationError", "The request is not valid subscribe JSON"));
                return;
            }
            int status;
            string body;
            // Subscribers live only in this server's memory and are added at once, with no
            // confirmation email like the one MailChimp's double opt-in sends by default; a
            // success reply holds only the email and a leid that counts this server's subscribers,
            // whereas the API also returns euid.
            lock (_subscribers)
            {
                if (apiKey != _apiKey) (status, body) = (401, Error(104, "Invalid_ApiKey", "Invalid MailChimp API key: " + apiKey));
                else if (listId != _listId) (status, body) = (500, Error(200, "List_DoesNotExist", "Invalid MailChimp List ID: " + listId));
                else if (!WellFormed(email)) (status, body) = (500, Error(-100, "ValidationError", email + " is not a valid email address"));
                else if (!_subscribers.Add(email)) (status, body) = (500, Error(214, "List_AlreadySubscribed", email + " is already subscribed to the list."));
                else (status, body) = (200, JsonSerializer.Serialize(new { email, leid = _subscribers.Count }));
            }
            Console.WriteLine("[MailChimp] subscribe " + email + ": " + status);
            Reply(context, status, body);
        }

        private static bool WellFormed(string email)
        {
            try { return email != null && new MailAddress(email).Address == email && email.Split('@')[1].Contains('.'); }
            catch (FormatException) { return false; }
        }

        private static string Error(int code, string name, string error) =>
            JsonSerializer.Serialize(new { status = "error", code, name, error });

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
