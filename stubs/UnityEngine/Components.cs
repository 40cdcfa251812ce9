// Stand-in for the Unity engine: sprites, camera, textures, audio, 2D physics, the animator and WWW. Nothing is
// drawn, no sound is made and bodies don't move by themselves; WWW makes a real HTTP request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A blank placeholder: only its name tells sprites apart.</summary>
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor = Color.black;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main => Host.objects.Where(g => g.CompareTag("MainCamera") && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public enum TextureFormat
    {
        RGB24
    }

    /// <summary>Holds its pixels, row by row from the bottom.</summary>
    public class Texture2D : Object
    {
        private Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height);
        }

        public int width { get; private set; }

        public int height { get; private set; }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new UnityException("SetPixels: wrong number of pixels");
            pixels = (Color[])colors.Clone();
        }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        public void Apply()
        {
        }

        /// <summary>The screen is never drawn, so it reads as the main camera's background colour.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var cam = Camera.main;
            var colour = cam != null ? cam.backgroundColor : Color.black;
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
            {
                for (int x = destX; x < Math.Min(width, destX + (int)source.width); x++) pixels[y * width + x] = colour;
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Makes no sound: a clip counts as playing from Play until its length has passed.</summary>
    public class AudioSource : Behaviour
    {
        private float _startedAt;

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            _startedAt = Time.time;
        }

        private void Update()
        {
            if (isPlaying && !loop && clip != null && Time.time - _startedAt >= clip.length) isPlaying = false;
        }
    }

    /// <summary>Keeps what the code sets; nothing is simulated.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual Vector2 halfSize => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 halfSize => size / 2f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 halfSize => new Vector2(radius, radius);
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
        }

        private readonly Collider2D collider;

        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>Tests the segment against the box of every active collider on the masked layers.</summary>
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            var step = direction.normalized * distance;
            int count = 0;
            foreach (var go in Host.objects.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0).ToList())
            {
                foreach (var c in go.GetComponents<Collider2D>().Where(c => c.enabled))
                {
                    Vector2 centre = go.transform.position;
                    float near = 0f, far = 1f;
                    if (count < results.Length
                        && Slab(origin.x, step.x, centre.x - c.halfSize.x, centre.x + c.halfSize.x, ref near, ref far)
                        && Slab(origin.y, step.y, centre.y - c.halfSize.y, centre.y + c.halfSize.y, ref near, ref far))
                    {
                        results[count++] = new RaycastHit2D { collider = c };
                    }
                }
            }
            return count;
        }

        private static bool Slab(float start, float delta, float low, float high, ref float near, ref float far)
        {
            if (Math.Abs(delta) < 1e-7f) return start >= low && start <= high;
            float t1 = (low - start) / delta, t2 = (high - start) / delta;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>Holds one StateMachineBehaviour a state; enters the first state on its first frame.</summary>
    public class Animator : Behaviour
    {
        private bool _entered;

        /// <summary>Stand-in only: the states' behaviours, set by the scene's builder.</summary>
        public List<StateMachineBehaviour> states = new List<StateMachineBehaviour>();

        private void Update()
        {
            if (_entered) return;
            _entered = true;
            EnterState(0);
        }

        /// <summary>Stand-in only: enters a state, calling its behaviour's OnStateEnter.</summary>
        public void EnterState(int index)
        {
            if (index < states.Count) states[index].OnStateEnter(this, new AnimatorStateInfo(), 0);
        }
    }

    /// <summary>
    /// A real HTTP POST through HttpClient. When UNITY_WWW_BASE is set, the request
    /// goes to that base with its own path and query: that is how a run points the game at this machine.
    /// </summary>
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task _task;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _task = Send(url, postData, headers);
        }

        public bool isDone => _task.IsCompleted;

        /// <summary>Null on success, else the status or the failure.</summary>
        public string error { get; private set; }

        public string text { get; private set; } = "";

        private async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var root = Environment.GetEnvironmentVariable("UNITY_WWW_BASE");
                if (!string.IsNullOrEmpty(root)) url = root.TrimEnd('/') + new Uri(url).PathAndQuery;
                var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
                foreach (var h in headers ?? new Dictionary<string, string>())
                {
                    if (h.Key == "Content-Type") request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                var response = await client.SendAsync(request).ConfigureAwait(false);
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
