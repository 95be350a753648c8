// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Zxenlib
{
    /// <summary>
    /// A named, tagged holder of components with a transform.
    /// </summary>
    public class GameObject
    {
        internal readonly List<ObjectComponent> Components = new List<ObjectComponent>();

        public string Name { get; set; }
        public string Tag { get; set; }
        public Transform Transform { get; private set; }

        private GameObject(string name)
        {
            Name = name;
            Transform = new Transform(this);
        }

        public static GameObject Create()
        {
            return Create("GameObject");
        }

        public static GameObject Create(string name)
        {
            GameObject go = new GameObject(name);
            ObjectManager.Instance.Add(go);
            return go;
        }

        /// <summary>
        /// The object is removed at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject go)
        {
            ObjectManager.Instance.Destroy(go);
        }

        /// <summary>
        /// Awake runs at once; Initialize runs before the component's first Update.
        /// </summary>
        public void AddComponent(ObjectComponent component)
        {
            Components.Add(component);
            component.Awake();
        }

        public T GetComponentOfType<T>() where T : ObjectComponent
        {
            return Components.OfType<T>().FirstOrDefault();
        }
    }

    public class ObjectComponent
    {
        internal bool Enabled = true;
        internal bool Initialized;
        internal bool UpdatesLate;

        public GameObject Parent { get; private set; }
        public Transform Transform => Parent.Transform;

        public ObjectComponent(GameObject parent)
        {
            Parent = parent;
        }

        public virtual void Awake()
        {
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(float deltaTime)
        {
        }

        /// <summary>
        /// Runs after every Update of the frame, for subscribed components.
        /// </summary>
        public virtual void LateUpdate(float deltaTime)
        {
        }

        public virtual void Dispose()
        {
        }

        public void SubscribeToLateUpdate()
        {
            UpdatesLate = true;
        }

        /// <summary>
        /// A disabled component is neither updated nor drawn.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            Enabled = enabled;
        }
    }

    /// <summary>
    /// Position is the centre; Bounds is the rectangle of Size around it.
    /// </summary>
    public class Transform
    {
        public GameObject Parent { get; private set; }
        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        public Vector2 Scale { get; set; } = Vector2.One;
        public Vector2 Velocity { get; set; }

        public Rectangle Bounds => new Rectangle((int)(Position.X - Size.X / 2), (int)(Position.Y - Size.Y / 2), (int)Size.X, (int)Size.Y);

        internal Transform(GameObject parent)
        {
            Parent = parent;
        }
    }

    /// <summary>
    /// Updates every object's components and carries out the destroys at the end of the frame.
    /// </summary>
    public class ObjectManager
    {
        private readonly List<GameObject> _objects = new List<GameObject>();
        private readonly List<GameObject> _destroyed = new List<GameObject>();

        public static ObjectManager Instance { get; } = new ObjectManager();

        internal void Add(GameObject go)
        {
            _objects.Add(go);
        }

        internal void Destroy(GameObject go)
        {
            if (go != null && !_destroyed.Contains(go))
            {
                _destroyed.Add(go);
            }
        }

        /// <summary>
        /// Removes every object; with false the active camera's object stays.
        /// </summary>
        public void RemoveAllObjects(bool removeCamera)
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (removeCamera || go != ZxGame.Instance.ActiveCamera.Parent)
                {
                    Remove(go);
                }
            }
        }

        internal void Update(float deltaTime)
        {
            List<ObjectComponent> components = _objects.SelectMany(o => o.Components).ToList();
            foreach (ObjectComponent c in components.Where(c => c.Enabled))
            {
                if (!c.Initialized)
                {
                    c.Initialized = true;
                    c.Initialize();
                }
                c.Update(deltaTime);
            }
            foreach (ObjectComponent c in components.Where(c => c.Enabled && c.UpdatesLate))
            {
                c.LateUpdate(deltaTime);
            }
            foreach (GameObject go in _destroyed.ToArray())
            {
                Remove(go);
            }
            _destroyed.Clear();
        }

        private void Remove(GameObject go)
        {
            _objects.Remove(go);
            foreach (ObjectComponent c in go.Components)
            {
                c.Dispose();
            }
        }
    }
}
