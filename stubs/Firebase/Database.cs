// Stand-in for the Firebase Realtime Database SDK (Firebase.Database): one JSON tree, kept in
// firebase-database.json in the data folder, so a relaunch finds the same users, scores, saves and
// gifts. Only the members the game's scripts call, plus a host-side Reset for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference RootReference => new DatabaseReference(new string[0]);

        // host side: forgets the tree in memory; the data folder's file is read again on next use (tests).
        public static void Reset() => DatabaseTree.Reset();
    }

    /// <summary>A placeholder replaced by the write time in Unix milliseconds when it is stored.</summary>
    public static class ServerValue
    {
        public static readonly object Timestamp = new System.Collections.ObjectModel.ReadOnlyDictionary<string, object>(
            new Dictionary<string, object> { { ".sv", "timestamp" } });
    }

    /// <summary>A read of the children of one location, ordered, filtered and limited.</summary>
    public class Query
    {
        internal enum Order { Key, Child, Value }

        internal readonly string[] path;
        internal readonly Order order;
        internal readonly string[] orderPath;
        internal readonly bool hasEqualTo;
        internal readonly string equalTo;
        internal readonly int limitToLast;

        internal Query(string[] path, Order order = Order.Key, string[] orderPath = null,
            bool hasEqualTo = false, string equalTo = null, int limitToLast = 0)
        {
            this.path = path;
            this.order = order;
            this.orderPath = orderPath;
            this.hasEqualTo = hasEqualTo;
            this.equalTo = equalTo;
            this.limitToLast = limitToLast;
        }

        internal virtual bool IsPlainRead => false;

        public Query OrderByChild(string path) =>
            new Query(this.path, Order.Child, DatabaseTree.SplitPath(path), hasEqualTo, equalTo, limitToLast);

        public Query OrderByValue() => new Query(path, Order.Value, null, hasEqualTo, equalTo, limitToLast);

        public Query EqualTo(string value) => new Query(path, order, orderPath, true, value, limitToLast);

        public Query LimitToLast(int limit)
        {
            if (limit <= 0) throw new ArgumentException("LimitToLast needs a positive limit.");
            return new Query(path, order, orderPath, hasEqualTo, equalTo, limit);
        }

        /// <summary>
        /// The read is done on the calling thread from the local tree, and the returned task is
        /// already complete; Firebase's GetValueAsync completes later, after the server answers.
        /// </summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            string key = path.Length == 0 ? null : path[path.Length - 1];
            object node = IsPlainRead ? DatabaseTree.Read(path) : DatabaseTree.ReadQuery(this);
            return Task.FromResult(new DataSnapshot(key, node));
        }
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(string[] path) : base(path) { }

        internal override bool IsPlainRead => true;

        public DatabaseReference Child(string pathString) =>
            new DatabaseReference(path.Concat(DatabaseTree.SplitPath(pathString)).ToArray());

        /// <summary>A new child location whose key sorts after every earlier Push key; nothing is written.</summary>
        public DatabaseReference Push() => new DatabaseReference(path.Concat(new[] { DatabaseTree.NewPushKey() }).ToArray());

        public Task SetValueAsync(object value) => Write(() => DatabaseTree.Set(path, value));

        public Task SetRawJsonValueAsync(string jsonValue) => Write(() => DatabaseTree.SetJson(path, jsonValue));

        /// <summary>Each key (which may be a path such as "a/b") is set under this location, all at once.</summary>
        public Task UpdateChildrenAsync(IDictionary<string, object> update) => Write(() => DatabaseTree.Update(path, update));

        public Task RemoveValueAsync() => Write(() => DatabaseTree.Set(path, null));

        /// <summary>
        /// Writes here finish before the task is returned, so the task is already completed or
        /// faulted; with Firebase the task completes later, once the server acknowledges the write.
        /// </summary>
        static Task Write(Action write)
        {
            try
            {
                write();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }

    /// <summary>
    /// The data at a location when it was read. A location with no data gives a snapshot that does
    /// not exist (Value null, no children).
    /// </summary>
    public sealed class DataSnapshot
    {
        // A copy of the data: Dictionary<string, object> (children in order) or long/double/string/bool; null = no data.
        readonly object node;

        internal DataSnapshot(string key, object node)
        {
            Key = key;
            this.node = node;
        }

        public string Key { get; }

        public bool Exists => node != null;

        /// <summary>Dictionary&lt;string, object&gt; (a List&lt;object&gt; for array-like keys 0, 1, ...), long, double, string, bool or null.</summary>
        public object Value => DatabaseTree.ToPlain(node);

        public IEnumerable<DataSnapshot> Children =>
            node is Dictionary<string, object> children
                ? children.Select(c => new DataSnapshot(c.Key, c.Value)).ToList()
                : new List<DataSnapshot>();

        public DataSnapshot Child(string path)
        {
            string[] segments = DatabaseTree.SplitPath(path);
            object current = node;
            foreach (string segment in segments)
            {
                current = current is Dictionary<string, object> children && children.TryGetValue(segment, out object child) ? child : null;
            }
            return new DataSnapshot(segments.Length == 0 ? Key : segments[segments.Length - 1], current);
        }

        public string GetRawJsonValue() => node == null ? null : DatabaseTree.ToJson(node);
    }

    /// <summary>
    /// The data folder's tree. Stored nodes are SortedDictionary (children by Firebase key order, never
    /// empty) or long/double/string/bool. Reads hand out ordered Dictionary copies.
    /// </summary>
    internal static class DatabaseTree
    {
        static readonly object gate = new object();
        static object root;
        static long lastPushTime;
        static string loadedFrom;

        internal static void Reset()
        {
            lock (gate) root = loadedFrom = null;
        }

        static string StatePath => Path.Combine(UnityEngine.Application.persistentDataPath, "firebase-database.json");

        // Every access starts here: the data folder's tree, read once (again after Reset or when the folder changes).
        static void Load()
        {
            if (loadedFrom == StatePath) return;
            loadedFrom = StatePath;
            root = null;
            if (!File.Exists(StatePath)) return;
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(StatePath))) root = FromJson(document.RootElement, Now());
        }

        static void Store(Action write)
        {
            lock (gate)
            {
                Load();
                write();
                Directory.CreateDirectory(Path.GetDirectoryName(StatePath));
                File.WriteAllText(StatePath, ToJson(Copy(root)));
            }
        }

        /// <summary>
        /// Firebase rejects paths containing '.', '#', '$', '[' or ']'. This stub accepts any
        /// segment, and drops empty segments, so "a//b/" becomes ["a", "b"].
        /// </summary>
        internal static string[] SplitPath(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            return path.Split('/', StringSplitOptions.RemoveEmptyEntries);
        }

        // ---- writes

        internal static void Set(string[] path, object value)
        {
            object node = FromValue(value, Now());
            Store(() => root = SetIn(root, path, 0, node));
        }

        internal static void SetJson(string[] path, string json)
        {
            object node;
            using (JsonDocument document = JsonDocument.Parse(json ?? "null"))
            {
                node = FromJson(document.RootElement, Now());
            }
            Store(() => root = SetIn(root, path, 0, node));
        }

        internal static void Update(string[] path, IDictionary<string, object> update)
        {
            if (update == null) throw new ArgumentNullException(nameof(update));
            long now = Now();
            // Every value is converted first, so a bad value writes nothing.
            var writes = update.Select(u => (path.Concat(SplitPath(u.Key)).ToArray(), FromValue(u.Value, now))).ToList();
            Store(() =>
            {
                foreach (var (fullPath, node) in writes) root = SetIn(root, fullPath, 0, node);
            });
        }

        static object SetIn(object current, string[] path, int index, object node)
        {
            if (index == path.Length) return node;
            var children = current as SortedDictionary<string, object>;
            object child = null;
            children?.TryGetValue(path[index], out child);
            object newChild = SetIn(child, path, index + 1, node);
            if (children == null)
            {
                if (newChild == null) return current;
                children = new SortedDictionary<string, object>(KeyOrder.Instance);
            }
            if (newChild == null) children.Remove(path[index]);
            else children[path[index]] = newChild;
            return children.Count == 0 ? null : children;
        }

        static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        static object FromValue(object value, long now)
        {
            if (value == null) return null;
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.String: return value;
                case TypeCode.Boolean: return value;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return FromNumber(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            if (value is IDictionary dictionary)
            {
                // The placeholder is replaced with this machine's clock at the moment of
                // conversion. Firebase puts in the server's time instead.
                if (IsTimestampPlaceholder(dictionary)) return now;
                var children = new SortedDictionary<string, object>(KeyOrder.Instance);
                foreach (DictionaryEntry entry in dictionary)
                {
                    object child = FromValue(entry.Value, now);
                    if (child != null) children[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = child;
                }
                return children.Count == 0 ? null : children;
            }
            if (value is IEnumerable list)
            {
                var children = new SortedDictionary<string, object>(KeyOrder.Instance);
                int index = 0;
                foreach (object item in list)
                {
                    object child = FromValue(item, now);
                    if (child != null) children[index.ToString(CultureInfo.InvariantCulture)] = child;
                    index++;
                }
                return children.Count == 0 ? null : children;
            }
            throw new ArgumentException("The database cannot store a value of type " + value.GetType().FullName + ".");
        }

        static object FromJson(JsonElement element, long now)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long whole) ? whole : FromNumber(element.GetDouble());
                case JsonValueKind.Object:
                {
                    var properties = element.EnumerateObject().ToList();
                    if (properties.Count == 1 && properties[0].Name == ".sv"
                        && properties[0].Value.ValueKind == JsonValueKind.String && properties[0].Value.GetString() == "timestamp")
                    {
                        return now;
                    }
                    var children = new SortedDictionary<string, object>(KeyOrder.Instance);
                    foreach (JsonProperty property in properties)
                    {
                        object child = FromJson(property.Value, now);
                        if (child != null) children[property.Name] = child;
                    }
                    return children.Count == 0 ? null : children;
                }
                case JsonValueKind.Array:
                {
                    var children = new SortedDictionary<string, object>(KeyOrder.Instance);
                    int index = 0;
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        object child = FromJson(item, now);
                        if (child != null) children[index.ToString(CultureInfo.InvariantCulture)] = child;
                        index++;
                    }
                    return children.Count == 0 ? null : children;
                }
                default: return null;
            }
        }

        static bool IsTimestampPlaceholder(IDictionary dictionary) =>
            dictionary.Count == 1 && dictionary.Contains(".sv") && "timestamp".Equals(dictionary[".sv"]);

        // Whole numbers come back as long, as they would after a trip through JSON.
        static object FromNumber(double number)
        {
            if (double.IsNaN(number) || double.IsInfinity(number))
                throw new ArgumentException("The database cannot store NaN or infinity.");
            if (Math.Floor(number) == number && Math.Abs(number) < 9007199254740992d) return (long)number;
            return number;
        }

        // ---- push keys: 8 characters of time (ms, strictly increasing in this process) then 12 random ones.

        const string PushAlphabet = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz"; // ASCII order

        internal static string NewPushKey()
        {
            long time;
            lock (gate)
            {
                // When two keys fall in the same millisecond, the stub moves the time part on by
                // one. Firebase's push ids keep the time and step the random part instead, but
                // either way later keys sort after earlier ones.
                time = Math.Max(Now(), lastPushTime + 1);
                lastPushTime = time;
            }
            var key = new StringBuilder(20);
            for (int shift = 42; shift >= 0; shift -= 6) key.Append(PushAlphabet[(int)((time >> shift) & 63)]);
            for (int i = 0; i < 12; i++) key.Append(PushAlphabet[RandomNumberGenerator.GetInt32(64)]);
            return key.ToString();
        }

        // ---- reads

        internal static object Read(string[] path)
        {
            lock (gate)
            {
                Load();
                return Copy(Find(path));
            }
        }

        internal static object ReadQuery(Query query)
        {
            lock (gate)
            {
                Load();
                if (!(Find(query.path) is SortedDictionary<string, object> children)) return null;
                IEnumerable<KeyValuePair<string, object>> selected = children;
                if (query.hasEqualTo)
                {
                    selected = selected.Where(c => query.order == Query.Order.Key
                        ? c.Key == query.equalTo
                        : SortValue(query, c) is string s && s == query.equalTo);
                }
                var ordered = selected.ToList();
                if (query.order != Query.Order.Key)
                {
                    ordered = ordered.OrderBy(c => SortValue(query, c), ValueOrder.Instance)
                        .ThenBy(c => c.Key, KeyOrder.Instance).ToList();
                }
                if (query.limitToLast > 0 && ordered.Count > query.limitToLast)
                {
                    ordered = ordered.Skip(ordered.Count - query.limitToLast).ToList();
                }
                if (ordered.Count == 0) return null;
                var result = new Dictionary<string, object>();
                foreach (var c in ordered) result[c.Key] = Copy(c.Value);
                return result;
            }
        }

        static object SortValue(Query query, KeyValuePair<string, object> child)
        {
            if (query.order == Query.Order.Value) return child.Value;
            object current = child.Value;
            foreach (string segment in query.orderPath)
            {
                current = current is SortedDictionary<string, object> children && children.TryGetValue(segment, out object next) ? next : null;
            }
            return current;
        }

        static object Find(string[] path)
        {
            object current = root;
            foreach (string segment in path)
            {
                current = current is SortedDictionary<string, object> children && children.TryGetValue(segment, out object child) ? child : null;
            }
            return current;
        }

        static object Copy(object node)
        {
            if (!(node is SortedDictionary<string, object> children)) return node;
            var copy = new Dictionary<string, object>();
            foreach (var child in children) copy[child.Key] = Copy(child.Value);
            return copy;
        }

        /// <summary>Snapshot data as the caller sees it: children whose keys are mostly 0..n become a List.</summary>
        internal static object ToPlain(object node)
        {
            if (!(node is Dictionary<string, object> children)) return node;
            int max = -1;
            bool arrayLike = true;
            foreach (string key in children.Keys)
            {
                if (!KeyOrder.TryIndex(key, out int index) || index < 0) { arrayLike = false; break; }
                max = Math.Max(max, index);
            }
            if (arrayLike && children.Count * 2 > max + 1)
            {
                var list = new List<object>(new object[max + 1]);
                foreach (var child in children) list[int.Parse(child.Key, CultureInfo.InvariantCulture)] = ToPlain(child.Value);
                return list;
            }
            var result = new Dictionary<string, object>();
            foreach (var child in children) result[child.Key] = ToPlain(child.Value);
            return result;
        }

        internal static string ToJson(object node)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    WriteJson(writer, ToPlain(node));
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void WriteJson(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null: writer.WriteNullValue(); break;
                case string s: writer.WriteStringValue(s); break;
                case bool b: writer.WriteBooleanValue(b); break;
                case long l: writer.WriteNumberValue(l); break;
                case double d: writer.WriteNumberValue(d); break;
                case Dictionary<string, object> children:
                    writer.WriteStartObject();
                    foreach (var child in children)
                    {
                        writer.WritePropertyName(child.Key);
                        WriteJson(writer, child.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case List<object> list:
                    writer.WriteStartArray();
                    foreach (object item in list) WriteJson(writer, item);
                    writer.WriteEndArray();
                    break;
            }
        }

        /// <summary>Key order: keys that are 32-bit integers first, by number, then the rest by ordinal string order.</summary>
        internal sealed class KeyOrder : IComparer<string>
        {
            internal static readonly KeyOrder Instance = new KeyOrder();

            internal static bool TryIndex(string key, out int index) =>
                int.TryParse(key, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out index)
                && index.ToString(CultureInfo.InvariantCulture) == key;

            public int Compare(string a, string b)
            {
                bool aIsIndex = TryIndex(a, out int aIndex);
                bool bIsIndex = TryIndex(b, out int bIndex);
                if (aIsIndex && bIsIndex) return aIndex.CompareTo(bIndex);
                if (aIsIndex != bIsIndex) return aIsIndex ? -1 : 1;
                return string.CompareOrdinal(a, b);
            }
        }

        /// <summary>Value order for OrderByChild/OrderByValue: missing, false, true, numbers, strings, objects.</summary>
        sealed class ValueOrder : IComparer<object>
        {
            internal static readonly ValueOrder Instance = new ValueOrder();

            static int Rank(object value)
            {
                switch (value)
                {
                    case null: return 0;
                    case bool b: return b ? 2 : 1;
                    case long _: return 3;
                    case double _: return 3;
                    case string _: return 4;
                    default: return 5;
                }
            }

            public int Compare(object a, object b)
            {
                int rank = Rank(a).CompareTo(Rank(b));
                if (rank != 0) return rank;
                if (a is string sa) return string.CompareOrdinal(sa, (string)b);
                if (Rank(a) == 3) return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
                return 0;
            }
        }
    }
}
