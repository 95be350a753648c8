/*
 * Plays a one-shot twelve-frame explosion from the effects atlas and removes its object
 * afterwards. The factory makes a 36 by 36 object at the given position and attaches this
 * component, whose constructor adds the animated sprite. The first Update plays a random explosion
 * sound. Each Update then counts time until the animation's AnimationTime has passed, and at that
 * point disables the sprite and destroys the parent.
 */
using Zxenlib;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Zxenlib.Graphics;
using System.Collections.Generic;

namespace LudumDare33
{
    public class Explosion : ObjectComponent
    {
        private Animation explosion;
        private AnimatedSpriteComponent animcomp;
        private bool _soundPlayed;
        float _timer;
        float _lifeTime;

        public Explosion (GameObject parent)
            : base(parent)
        {
            List<string> explosionframes = new List<string>();
            // Frames are named Explosion0 through Explosion11.
            for(int i = 0; i < 12; i++)
            {
                explosionframes.Add("Explosion" + i);
            }

            explosion = Animation.AnimationFactory(explosionframes, "effects", 0.05f, 1, false);
            explosion.IsPlaying = true;
            animcomp = new AnimatedSpriteComponent(parent, explosion);
            parent.AddComponent(animcomp);

            // The lifetime comes from the animation itself, so changing its frame count or frame
            // time changes how long the object lives.
            this._lifeTime = explosion.AnimationTime;
        }

        public override void Initialize()
        {
            base.Initialize();
            animcomp.ChangeAnimation(explosion, 1);
        }

        public override void Update(float deltaTime)
        {
            
            if(!_soundPlayed)
            {
                SFXManager.Instance.PlayRandomExplosion();
                _soundPlayed = true;
            }
            _timer += deltaTime;
            if(_timer >= _lifeTime)
            {
                this.animcomp.SetEnabled(false);
                GameObject.Destroy(this.Parent);
            }
        }

        public static GameObject ExplosionFactory(Vector2 position)
        {
            GameObject go = GameObject.Create("Explosion_Object");
            go.Transform.Position = position;
            go.Transform.Size = new Vector2(36,36);

            Explosion comp = new Explosion(go);
            go.AddComponent(comp);

            return go;
        }
    }
}
