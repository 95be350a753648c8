// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zxenlib
{
    /// <summary>
    /// A view of the viewport's size centred on its object's Position.
    /// </summary>
    public class Camera2D : ObjectComponent
    {
        public Camera2D(GameObject parent)
            : base(parent)
        {
        }

        public Rectangle Bounds
        {
            get
            {
                Viewport viewport = ZxGame.Instance.GraphicsDevice.Viewport;
                return new Rectangle((int)Transform.Position.X - viewport.Width / 2, (int)Transform.Position.Y - viewport.Height / 2,
                                     viewport.Width, viewport.Height);
            }
        }

        public Matrix GetTransformation(GraphicsDevice graphicsDevice)
        {
            Viewport viewport = graphicsDevice.Viewport;
            return Matrix.CreateTranslation(viewport.Width / 2f - Transform.Position.X, viewport.Height / 2f - Transform.Position.Y, 0f);
        }
    }
}
