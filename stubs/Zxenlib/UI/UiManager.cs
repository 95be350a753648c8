// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zxenlib.Graphics;

namespace Zxenlib.UI
{
    /// <summary>
    /// Updates and draws its elements in screen space. Every element joins the most recently
    /// constructed manager.
    /// </summary>
    public class UiManager
    {
        private readonly List<UiElement> _elements = new List<UiElement>();
        private MouseState _lastMouse;

        internal static UiManager Current { get; private set; }

        public UiManager()
        {
            Current = this;
            _lastMouse = Mouse.GetState();
        }

        internal void Add(UiElement element)
        {
            _elements.Add(element);
        }

        public void Update(float deltaTime)
        {
            MouseState mouse = Mouse.GetState();
            bool clicked = mouse.LeftButton == ButtonState.Pressed && _lastMouse.LeftButton == ButtonState.Released;
            _lastMouse = mouse;
            // A handler may clear this manager; the elements it removed are not updated.
            foreach (UiElement element in _elements.ToArray())
            {
                if (element.IsEnabled && _elements.Contains(element))
                {
                    element.Update(mouse.Position, clicked);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (UiElement element in _elements.Where(e => e.IsEnabled))
            {
                element.Draw(spriteBatch);
            }
        }

        public void Clear()
        {
            _elements.Clear();
        }
    }

    public abstract class UiElement
    {
        public Vector2 Position { get; set; }
        public Vector2 Size { get; protected set; }
        public bool IsEnabled { get; set; } = true;
        public Rectangle Bounds => new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y);

        protected UiElement()
        {
            UiManager.Current.Add(this);
        }

        public void SetPosition(Vector2 position)
        {
            Position = position;
        }

        public void SetSize(Vector2 size)
        {
            Size = size;
        }

        internal virtual void Update(Point mouse, bool clicked)
        {
        }

        internal abstract void Draw(SpriteBatch spriteBatch);

        /// <summary>
        /// A sprite of an atlas sized as it is in the atlas.
        /// </summary>
        protected Sprite LoadSprite(string spriteName, string atlasName)
        {
            Sprite sprite = SpriteManager.Instance.CreateSprite(spriteName, atlasName);
            Size = new Vector2(sprite.SourceRect.Width, sprite.SourceRect.Height);
            return sprite;
        }
    }

    /// <summary>
    /// Shows its hover sprite under the mouse and calls D when clicked.
    /// </summary>
    public class Button : UiElement
    {
        private readonly Sprite _sprite;
        private readonly Sprite _hoverSprite;
        private bool _hovered;

        public Action<Button> D { get; set; }

        public Button(string sprite, string hoverSprite)
        {
            _hoverSprite = LoadSprite(hoverSprite, "uiatlas");
            _sprite = LoadSprite(sprite, "uiatlas");
        }

        internal override void Update(Point mouse, bool clicked)
        {
            _hovered = Bounds.Contains(mouse);
            if (_hovered && clicked)
            {
                D?.Invoke(this);
            }
        }

        internal override void Draw(SpriteBatch spriteBatch)
        {
            (_hovered ? _hoverSprite : _sprite).Draw(spriteBatch, Bounds);
        }
    }

    public class Label : UiElement
    {
        private string _text;

        public SpriteFont Font { get; set; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                Size = Font.MeasureString(value);
            }
        }

        public Label(SpriteFont font, string text)
        {
            Font = font;
            Text = text;
        }

        internal override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(Font, Text, Position, Color.White);
        }
    }

    public class Image : UiElement
    {
        private readonly Sprite _sprite;

        public Image(string sprite, string atlas)
        {
            _sprite = LoadSprite(sprite, atlas);
        }

        internal override void Draw(SpriteBatch spriteBatch)
        {
            _sprite.Draw(spriteBatch, Bounds);
        }
    }

    /// <summary>
    /// The overlay covers CurrentValue / BaseValue of the base's width, within 0..1.
    /// </summary>
    public class ProgressBar : UiElement
    {
        private readonly Sprite _base;
        private readonly Sprite _overlay;

        public float BaseValue { get; set; }
        public float CurrentValue { get; set; }

        public ProgressBar(string baseSprite, string overlaySprite, string atlas)
        {
            _overlay = LoadSprite(overlaySprite, atlas);
            _base = LoadSprite(baseSprite, atlas);
        }

        internal override void Draw(SpriteBatch spriteBatch)
        {
            float fraction = BaseValue > 0 ? MathHelper.Clamp(CurrentValue / BaseValue, 0f, 1f) : 0f;
            _base.Draw(spriteBatch, Bounds);
            _overlay.Draw(spriteBatch, new Rectangle(Bounds.X, Bounds.Y, (int)(Bounds.Width * fraction), Bounds.Height));
        }
    }
}
