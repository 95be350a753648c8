// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Zxenlib.Graphics;

namespace Zxenlib
{
    /// <summary>
    /// A grid of Width x Height tiles of PixelWidth x PixelHeight pixels; solid tiles are drawn from
    /// the atlas's "tile" sprite.
    /// </summary>
    public class World
    {
        private readonly bool[,] _solid;
        private readonly string _atlasName;
        private Sprite _tile;

        public static World Instance { get; private set; }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }
        public QuadTree CollissionQuadTree { get; private set; }

        public World(int width, int height, string atlasName, int pixelWidth, int pixelHeight)
        {
            Width = width;
            Height = height;
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            _atlasName = atlasName;
            _solid = new bool[width, height];
            CollissionQuadTree = new QuadTree(new Rectangle(0, 0, width * pixelWidth, height * pixelHeight), 0);
            Instance = this;
        }

        /// <summary>
        /// A floor from the middle row down and a wall in the first and the last column.
        /// </summary>
        public void LoadTestLevel()
        {
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    _solid[x, y] = y >= Height / 2 || x == 0 || x == Width - 1;
                }
            }
        }

        internal bool IsSolid(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Width && y < Height && _solid[x, y];
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            _tile = _tile ?? SpriteManager.Instance.CreateSprite("tile", _atlasName);
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    if (_solid[x, y])
                    {
                        _tile.Draw(spriteBatch, new Rectangle(x * PixelWidth, y * PixelHeight, PixelWidth, PixelHeight));
                    }
                }
            }
        }

        /// <summary>
        /// How far a box may move by distance along one axis before its leading edge enters a solid
        /// tile. lo/hi are its edges on that axis, crossLo/crossHi on the other.
        /// </summary>
        internal float Sweep(float lo, float hi, float distance, float crossLo, float crossHi, bool horizontal)
        {
            const float epsilon = 0.001f;
            int size = horizontal ? PixelWidth : PixelHeight;
            int crossSize = horizontal ? PixelHeight : PixelWidth;
            int first = (int)Math.Floor(crossLo / crossSize + epsilon);
            int last = (int)Math.Ceiling(crossHi / crossSize - epsilon) - 1;
            Func<int, bool> blocked = i =>
            {
                for (int c = first; c <= last; c++)
                {
                    if (horizontal ? IsSolid(i, c) : IsSolid(c, i))
                    {
                        return true;
                    }
                }
                return false;
            };
            if (distance > 0)
            {
                for (int i = (int)Math.Ceiling(hi / size - epsilon); i * size < hi + distance; i++)
                {
                    if (blocked(i))
                    {
                        return i * size - hi;
                    }
                }
            }
            else if (distance < 0)
            {
                for (int i = (int)Math.Floor(lo / size + epsilon) - 1; (i + 1) * size > lo + distance; i--)
                {
                    if (blocked(i))
                    {
                        return (i + 1) * size - lo;
                    }
                }
            }
            return distance;
        }
    }
}
