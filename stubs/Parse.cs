// Stand-in for the backend SDK (Parse) together with the game's backend server, kept in memory in
// ParseBackend. Tasks end at once; on error they are faulted with a ParseException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    // The backend server: stored objects by class and id, config parameters as set on its
    // dashboard, Facebook ids linked to users, and the count of app opens.
    public static class ParseBackend
    {
        internal static readonly Dictionary<string, Dictionary<string, Dictionary<string, object>>> classes = new Dictionary<string, Dictionary<string, Dictionary<string, object>>>();
        public static readonly Dictionary<string, object> config = new Dictionary<string, object>();
        internal static readonly Dictionary<string, string> facebookLinks = new Dictionary<string, string>();
        public static int appOpens;

        public static void Clear()
        {
            classes.Clear();
            config.Clear();
            facebookLinks.Clear();
            appOpens = 0;
            ParseUser.CurrentUser = null;
        }

        internal static Dictionary<string, Dictionary<string, object>> Table(string className)
        {
            if (!classes.ContainsKey(className)) classes[className] = new Dictionary<string, Dictionary<string, object>>();
            return classes[className];
        }

        internal static bool TryGetValue<T>(Dictionary<string, object> data, string key, out T value)
        {
            value = default;
            if (!data.TryGetValue(key, out var v)) return false;
            try
            {
                value = v is T t ? t : (T)Convert.ChangeType(v, typeof(T));
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException)
            {
                return false;
            }
        }
    }

    public class ParseException : Exception
    {
        public readonly int Code;
        public ParseException(int code, string message) : base(message) { Code = code; }
    }

    public class ParseObject
    {
        readonly string className;
        internal Dictionary<string, object> data = new Dictionary<string, object>();
        public string ObjectId { get; internal set; }

        public ParseObject(string className) { this.className = className; }

        public object this[string key]
        {
            get { return data[key]; }
            set { data[key] = value; }
        }

        public bool ContainsKey(string key) { return data.ContainsKey(key); }

        public T Get<T>(string key)
        {
            if (!TryGetValue(key, out T value)) throw new KeyNotFoundException(key);
            return value;
        }

        public bool TryGetValue<T>(string key, out T value) { return ParseBackend.TryGetValue(data, key, out value); }

        public void AddToList(string key, object value)
        {
            var list = data.TryGetValue(key, out var old) ? ((IEnumerable<object>)old).ToList() : new List<object>();
            list.Add(value);
            data[key] = list;
        }

        // Stores a copy on the backend; a new object gets its id.
        public Task SaveAsync()
        {
            // Ids are made locally in this stub; the real SDK gets them from the server.
            ObjectId = ObjectId ?? Guid.NewGuid().ToString("N").Substring(0, 10);
            ParseBackend.Table(className)[ObjectId] = new Dictionary<string, object>(data);
            return Task.CompletedTask;
        }

        public static ParseQuery GetQuery(string className) { return new ParseQuery(className); }
    }

    public class ParseQuery
    {
        readonly string className;

        public ParseQuery(string className) { this.className = className; }

        public Task<ParseObject> GetAsync(string objectId)
        {
            if (!ParseBackend.Table(className).TryGetValue(objectId, out var stored))
                return Task.FromException<ParseObject>(new ParseException(101, "Object not found."));
            return Task.FromResult(new ParseObject(className) { ObjectId = objectId, data = new Dictionary<string, object>(stored) });
        }
    }

    public class ParseUser : ParseObject
    {
        public const string ClassName = "_User";

        public ParseUser() : base(ClassName) { }

        public static ParseUser CurrentUser { get; internal set; }

        public string Username
        {
            get { return TryGetValue("username", out string name) ? name : null; }
            set { this["username"] = value; }
        }

        public string Password
        {
            set { this["password"] = value; }
        }

        public bool IsAuthenticated { get { return this == CurrentUser; } }

        internal static ParseUser LogIn(string objectId)
        {
            var stored = ParseBackend.Table(ClassName)[objectId];
            CurrentUser = new ParseUser { ObjectId = objectId, data = new Dictionary<string, object>(stored) };
            return CurrentUser;
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            var found = ParseBackend.Table(ClassName).FirstOrDefault(u => Equals(u.Value["username"], username) && Equals(u.Value["password"], password));
            if (found.Key == null)
                return Task.FromException<ParseUser>(new ParseException(101, "Invalid username/password."));
            return Task.FromResult(LogIn(found.Key));
        }

        public Task SignUpAsync()
        {
            if (ParseBackend.Table(ClassName).Values.Any(u => Equals(u["username"], Username)))
                return Task.FromException(new ParseException(202, "Account already exists for this username."));
            SaveAsync();
            CurrentUser = this;
            return Task.CompletedTask;
        }

        public static Task LogOutAsync()
        {
            CurrentUser = null;
            return Task.CompletedTask;
        }
    }

    // A plain sign-in stand-in: no token is checked.
    public static class ParseFacebookUtils
    {
        /// <summary>
        /// The expiration is ignored as well.
        /// </summary>
        public static Task<ParseUser> LogInAsync(string facebookId, string accessToken, DateTime expiration)
        {
            if (!ParseBackend.facebookLinks.TryGetValue(facebookId, out var objectId))
            {
                var user = new ParseUser { Username = Guid.NewGuid().ToString("N"), Password = Guid.NewGuid().ToString("N") };
                user.SaveAsync();
                objectId = ParseBackend.facebookLinks[facebookId] = user.ObjectId;
            }
            return Task.FromResult(ParseUser.LogIn(objectId));
        }
    }

    public class ParseConfig
    {
        readonly Dictionary<string, object> parameters;

        ParseConfig(Dictionary<string, object> parameters) { this.parameters = parameters; }

        public static ParseConfig CurrentConfig { get; private set; } = new ParseConfig(new Dictionary<string, object>());

        public static Task<ParseConfig> GetAsync()
        {
            CurrentConfig = new ParseConfig(new Dictionary<string, object>(ParseBackend.config));
            return Task.FromResult(CurrentConfig);
        }

        public bool TryGetValue<T>(string key, out T value) { return ParseBackend.TryGetValue(parameters, key, out value); }
    }

    // Kept by the backend as a file in the temp folder, so its Url can be read.
    public class ParseFile
    {
        readonly string name;
        readonly byte[] bytes;
        public Uri Url { get; private set; }

        public ParseFile(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }

        public Task SaveAsync()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + name);
            File.WriteAllBytes(path, bytes);
            Url = new Uri(path);
            return Task.CompletedTask;
        }
    }

    public static class ParseAnalytics
    {
        public static Task TrackAppOpenedAsync()
        {
            // Only counts the call; the real SDK sends an analytics event.
            ParseBackend.appOpens++;
            return Task.CompletedTask;
        }
    }
}
