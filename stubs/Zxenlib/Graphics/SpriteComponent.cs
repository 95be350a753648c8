// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Zxenlib.Graphics
{
    /// <summary>
    /// Draws one sprite; while DoesUpdate is true it places the sprite on the transform every
    /// Update, else the caller sets Sprite.DestinationRect.
    /// </summary>
    public class SpriteComponent : ObjectComponent
    {
        private readonly float _scale;
        internal readonly float Rotation;
        internal readonly float LayerDepth;

        public Sprite Sprite { get; protected set; }
        public bool DoesUpdate { get; set; } = true;

        public SpriteComponent(GameObject parent, string spriteName, string atlasName)
            : this(parent, spriteName, atlasName, 1, 0, 0)
        {
        }

        public SpriteComponent(GameObject parent, string spriteName, string atlasName, float scale, float rotation, float layerDepth)
            : this(parent, SpriteManager.Instance.CreateSprite(spriteName, atlasName), scale)
        {
            Rotation = rotation;
            LayerDepth = layerDepth;
        }

        protected SpriteComponent(GameObject parent, Sprite sprite, float scale)
            : base(parent)
        {
            _scale = scale;
            Sprite = sprite;
            Transform.Size = SpriteSize;
            SpriteManager.Instance.Components.Add(this);
        }

        private Vector2 SpriteSize => new Vector2(Sprite.SourceRect.Width, Sprite.SourceRect.Height) * _scale;

        public override void Update(float deltaTime)
        {
            if (DoesUpdate)
            {
                Vector2 size = SpriteSize * Transform.Scale;
                Sprite.DestinationRect = new Rectangle((int)(Transform.Position.X - size.X / 2), (int)(Transform.Position.Y - size.Y / 2), (int)size.X, (int)size.Y);
            }
        }

        public override void Dispose()
        {
            SpriteManager.Instance.Components.Remove(this);
        }
    }

    /// <summary>
    /// Plays an Animation, flipped for facing -1; its object's Size follows the current frame.
    /// </summary>
    public class AnimatedSpriteComponent : SpriteComponent
    {
        private SpriteEffects _effects;

        public Animation Animation { get; private set; }

        public AnimatedSpriteComponent(GameObject parent, Animation animation)
            : base(parent, animation[0], animation.Scale)
        {
            Animation = animation;
            animation.Restart();
        }

        /// <summary>
        /// The animation already playing keeps running; another one restarts from frame 0.
        /// </summary>
        public void ChangeAnimation(Animation animation, int facing)
        {
            _effects = facing < 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            if (animation != Animation)
            {
                Animation.Restart();
                Animation = animation;
                animation.Restart();
            }
        }

        public void PlayCurrentAnimation()
        {
            Animation.IsPlaying = true;
        }

        public override void Update(float deltaTime)
        {
            Animation.Advance(deltaTime);
            Sprite = Animation[Animation.CurrentIndex];
            Sprite.SpriteEffects = _effects;
            Transform.Size = new Vector2(Sprite.SourceRect.Width, Sprite.SourceRect.Height) * Animation.Scale;
            base.Update(deltaTime);
        }
    }
}
