// Stand-in for the rest of Unity that the game calls (not Unity itself): time, input, screen,
// application, PlayerPrefs in a file, Resources, textures and sprites, renderers that keep what is set
// on them, and a plain 2D physics step with the trigger test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Always one sixtieth of a second, where Unity gives the real time of the last frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get { return (float)EngineHost.time; } }
    }

    /// <summary>The mouse, as the host sets it.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static bool held, down, up;

        public static void SetMouseButton(bool pressed)
        {
            down = pressed && !held;
            up = held && !pressed;
            held = pressed;
        }

        internal static void EndFrame() { down = up = false; }

        /// <summary>
        /// Only button 0 is tracked, so the right and middle buttons always read false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
    }

    public static class Screen
    {
        /// <summary>
        /// Plain fields the host may set, where Unity's are read-only and follow the actual window.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        public static int targetFrameRate;

        /// <summary>No browser here: prints the address.</summary>
        public static void OpenURL(string url) { Debug.Log("Opened " + url); }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>
    /// Int and string values kept in a JSON file, the path in PLAYERPREFS_FILE or playerprefs.json in the
    /// working folder, so that a later launch sees the earlier one's progress.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
        static Dictionary<string, JsonElement> values;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // The whole file is rewritten on every set, where Unity keeps changes until
            // PlayerPrefs.Save or quit.
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static void SetString(string key, string value) { Set(key, value); }

        /// <summary>Clears every value, and the file.</summary>
        public static void DeleteAll()
        {
            values = new Dictionary<string, JsonElement>();
            File.Delete(path);
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>Reads Resources/path.txt beside the game's files.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Only a TextAsset read from a .txt file comes back; any other type gives null, unlike
            // Unity, which loads every asset kind.
            return File.Exists(file) && typeof(T) == typeof(TextAsset) ? (T)(Object)new TextAsset { text = File.ReadAllText(file), name = path } : null;
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    /// <summary>A size and no pixels to show.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size from a PNG's header.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only a PNG header is accepted and no pixels are decoded; Unity's LoadImage also
            // takes JPG data, which returns false here.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        /// <summary>
        /// The pivot is dropped, where a Unity sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Renderer : Behaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time;
        public Color startColor, endColor;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag, mass = 1f;
        Vector2 force;

        /// <summary>The force acts in the next physics step: force / mass times the step's time.</summary>
        public void AddForce(Vector2 force) { this.force += force; }

        internal void Move()
        {
            // No gravity acts here, where a Unity Rigidbody2D falls by its gravity scale by
            // default, and each step lasts one frame rather than Unity's fixed physics step.
            velocity += force / mass * Time.deltaTime;
            force = Vector2.zero;
            velocity *= 1f / (1f + drag * Time.deltaTime);
            transform.position += (Vector3)(velocity * Time.deltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one, offset;
    }

    /// <summary>
    /// Moves the bodies, then sends OnTriggerEnter2D for each pair of boxes of different bodies, one of
    /// them a trigger, that begin to overlap.
    /// </summary>
    public static class Physics2D
    {
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static void Clear() { touching.Clear(); }

        struct Box
        {
            public BoxCollider2D collider;
            public Rigidbody2D body;
            public Vector2 center, axisX, axisY;
            public float halfX, halfY, radius;
        }

        internal static void Simulate()
        {
            List<Box> boxes = new List<Box>();
            foreach (GameObject go in EngineHost.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
                if (rb != null)
                {
                    rb.Move();
                }
                foreach (BoxCollider2D c in go.GetComponents<BoxCollider2D>())
                {
                    if (c.enabled)
                    {
                        boxes.Add(Measure(c));
                    }
                }
            }
            boxes.Sort((a, b) => (a.center.x - a.radius).CompareTo(b.center.x - b.radius));
            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            List<(Box, Box)> entering = new List<(Box, Box)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                Box a = boxes[i];
                for (int j = i + 1; j < boxes.Count && boxes[j].center.x - boxes[j].radius <= a.center.x + a.radius; j++)
                {
                    Box b = boxes[j];
                    // Pairs of solid boxes are skipped, so bodies pass through each other with no
                    // OnCollisionEnter2D, and OnTriggerStay2D and OnTriggerExit2D are never sent;
                    // Unity does all of these.
                    if (a.body == b.body || !(a.collider.isTrigger || b.collider.isTrigger) || !Overlap(a, b))
                    {
                        continue;
                    }
                    (BoxCollider2D, BoxCollider2D) pair = a.collider.GetHashCode() < b.collider.GetHashCode() ? (a.collider, b.collider) : (b.collider, a.collider);
                    now.Add(pair);
                    if (!touching.Contains(pair))
                    {
                        entering.Add((a, b));
                    }
                }
            }
            touching = now;
            foreach ((Box a, Box b) in entering)
            {
                Tell(a, b.collider);
                Tell(b, a.collider);
            }
        }

        static bool Live(BoxCollider2D c) { return c.enabled && c.gameObject.activeInHierarchy; }

        static Box Measure(BoxCollider2D c)
        {
            Transform t = c.transform;
            Box box = new Box { collider = c };
            for (Transform p = t; p != null && box.body == null; p = p.parent)
            {
                box.body = p.GetComponent<Rigidbody2D>();
            }
            Vector3 scale = t.lossyScale;
            Quaternion r = t.rotation;
            box.axisX = r * Vector3.right;
            box.axisY = r * Vector3.up;
            box.center = t.position + r * Vector3.Scale(c.offset, scale);
            box.halfX = Mathf.Abs(c.size.x * scale.x) / 2f;
            box.halfY = Mathf.Abs(c.size.y * scale.y) / 2f;
            box.radius = Mathf.Sqrt(box.halfX * box.halfX + box.halfY * box.halfY);
            return box;
        }

        // Separating axis test of two turned boxes.
        static bool Overlap(Box a, Box b)
        {
            if (Vector2.Distance(a.center, b.center) > a.radius + b.radius)
            {
                return false;
            }
            foreach (Vector2 axis in new[] { a.axisX, a.axisY, b.axisX, b.axisY })
            {
                float reach = Reach(a, axis) + Reach(b, axis);
                if (Mathf.Abs(Vector2.Dot(b.center - a.center, axis)) > reach)
                {
                    return false;
                }
            }
            return true;
        }

        static float Reach(Box box, Vector2 axis)
        {
            return box.halfX * Mathf.Abs(Vector2.Dot(box.axisX, axis)) + box.halfY * Mathf.Abs(Vector2.Dot(box.axisY, axis));
        }

        // A collider switched off or deactivated in the middle of this step gets no more messages.
        static void Tell(Box box, BoxCollider2D other)
        {
            List<GameObject> receivers = new List<GameObject> { box.collider.gameObject };
            if (box.body != null && box.body.gameObject != box.collider.gameObject)
            {
                receivers.Add(box.body.gameObject);
            }
            foreach (GameObject go in receivers)
            {
                foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                {
                    if (Live(box.collider) && Live(other))
                    {
                        EngineHost.Send(b, "OnTriggerEnter2D", other);
                    }
                }
            }
        }
    }
}
