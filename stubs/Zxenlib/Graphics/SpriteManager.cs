// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zxenlib.Graphics
{
    /// <summary>
    /// Holds the atlases and draws the sprite components.
    /// </summary>
    public class SpriteManager
    {
        private readonly Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();
        private readonly Dictionary<string, Dictionary<string, Rectangle>> _rectangles = new Dictionary<string, Dictionary<string, Rectangle>>();
        internal readonly List<SpriteComponent> Components = new List<SpriteComponent>();

        public static SpriteManager Instance { get; } = new SpriteManager();

        /// <summary>
        /// Loads the PNG named textureName beside the XML, whose sprite elements give each sprite's
        /// name and rectangle.
        /// </summary>
        public void AddAtlas(string name, string textureName, string xmlPath)
        {
            xmlPath = xmlPath.Replace('\\', Path.DirectorySeparatorChar);
            string pngPath = Path.Combine(Path.GetDirectoryName(xmlPath), textureName + ".png");
            _textures[name] = Texture2D.FromFile(ZxGame.Instance.GraphicsDevice, pngPath);
            _rectangles[name] = XDocument.Load(xmlPath).Root.Elements("sprite").ToDictionary(
                e => (string)e.Attribute("name"),
                e => new Rectangle((int)e.Attribute("x"), (int)e.Attribute("y"), (int)e.Attribute("width"), (int)e.Attribute("height")));
        }

        internal Sprite CreateSprite(string spriteName, string atlasName)
        {
            return new Sprite(_textures[atlasName], _rectangles[atlasName][spriteName]);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (SpriteComponent component in Components.Where(c => c.Enabled))
            {
                component.Sprite.Draw(spriteBatch, component.Rotation, component.LayerDepth);
            }
        }
    }

    /// <summary>
    /// A rectangle of an atlas, drawn into DestinationRect.
    /// </summary>
    public class Sprite
    {
        internal readonly Texture2D Texture;

        public Rectangle SourceRect { get; set; }
        public Rectangle DestinationRect { get; set; }
        public SpriteEffects SpriteEffects { get; set; }

        internal Sprite(Texture2D texture, Rectangle sourceRect)
        {
            Texture = texture;
            SourceRect = sourceRect;
        }

        internal void Draw(SpriteBatch spriteBatch, float rotation, float layerDepth)
        {
            spriteBatch.Draw(Texture, DestinationRect, SourceRect, Color.White, rotation, Vector2.Zero, SpriteEffects, layerDepth);
        }

        internal void Draw(SpriteBatch spriteBatch, Rectangle destination)
        {
            DestinationRect = destination;
            Draw(spriteBatch, 0f, 0f);
        }
    }

    public static class Primitives
    {
        private static Texture2D _pixel;

        public static void DrawBox(SpriteBatch spriteBatch, Rectangle box, Color color, int thickness)
        {
            if (_pixel == null)
            {
                _pixel = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                _pixel.SetData(new[] { Color.White });
            }
            spriteBatch.Draw(_pixel, new Rectangle(box.X, box.Y, box.Width, thickness), color);
            spriteBatch.Draw(_pixel, new Rectangle(box.X, box.Bottom - thickness, box.Width, thickness), color);
            spriteBatch.Draw(_pixel, new Rectangle(box.X, box.Y, thickness, box.Height), color);
            spriteBatch.Draw(_pixel, new Rectangle(box.Right - thickness, box.Y, thickness, box.Height), color);
        }
    }
}
