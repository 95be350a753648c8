// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Zxenlib
{
    /// <summary>
    /// Physics bodies by their bounds when inserted; a node splits in four past a few bodies.
    /// </summary>
    public class QuadTree
    {
        private const int Capacity = 4;
        private const int MaxDepth = 6;
        private readonly Rectangle _area;
        private readonly int _depth;
        private readonly List<KeyValuePair<Rectangle, PhysicsComponent>> _bodies = new List<KeyValuePair<Rectangle, PhysicsComponent>>();
        private QuadTree[] _children;

        internal QuadTree(Rectangle area, int depth)
        {
            _area = area;
            _depth = depth;
        }

        public void Clear()
        {
            _bodies.Clear();
            _children = null;
        }

        public void Insert(PhysicsComponent body)
        {
            Insert(new KeyValuePair<Rectangle, PhysicsComponent>(body.Transform.Bounds, body));
        }

        private void Insert(KeyValuePair<Rectangle, PhysicsComponent> entry)
        {
            QuadTree child = ChildContaining(entry.Key);
            if (child != null)
            {
                child.Insert(entry);
                return;
            }
            _bodies.Add(entry);
            if (_children == null && _bodies.Count > Capacity && _depth < MaxDepth)
            {
                int w = _area.Width / 2, h = _area.Height / 2;
                _children = new[]
                {
                    new QuadTree(new Rectangle(_area.X, _area.Y, w, h), _depth + 1),
                    new QuadTree(new Rectangle(_area.X + w, _area.Y, _area.Width - w, h), _depth + 1),
                    new QuadTree(new Rectangle(_area.X, _area.Y + h, w, _area.Height - h), _depth + 1),
                    new QuadTree(new Rectangle(_area.X + w, _area.Y + h, _area.Width - w, _area.Height - h), _depth + 1),
                };
                List<KeyValuePair<Rectangle, PhysicsComponent>> held = new List<KeyValuePair<Rectangle, PhysicsComponent>>(_bodies);
                _bodies.Clear();
                held.ForEach(Insert);
            }
        }

        private QuadTree ChildContaining(Rectangle bounds)
        {
            if (_children != null)
            {
                foreach (QuadTree child in _children)
                {
                    if (child._area.Contains(bounds))
                    {
                        return child;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The bodies whose inserted bounds intersect area.
        /// </summary>
        internal void Query(Rectangle area, List<PhysicsComponent> found)
        {
            foreach (KeyValuePair<Rectangle, PhysicsComponent> entry in _bodies)
            {
                if (entry.Key.Intersects(area))
                {
                    found.Add(entry.Value);
                }
            }
            if (_children != null)
            {
                foreach (QuadTree child in _children)
                {
                    if (child._area.Intersects(area))
                    {
                        child.Query(area, found);
                    }
                }
            }
        }
    }
}
