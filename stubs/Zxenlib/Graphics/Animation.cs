// Replacement for the unavailable Zxenlib engine library: a small working stand-in written from the
// game's calls (see README.md).
using System.Collections.Generic;
using System.Linq;

namespace Zxenlib.Graphics
{
    /// <summary>
    /// Frames of one atlas shown frameTime seconds each; a non-looping animation stops on its last
    /// frame.
    /// </summary>
    public class Animation
    {
        private static int _nextId;
        private readonly List<Sprite> _frames;
        private readonly float _frameTime;
        private readonly bool _loop;
        private float _timer;
        internal readonly float Scale;

        public int Id { get; private set; }
        public int CurrentIndex { get; private set; }
        public bool IsPlaying { get; set; }
        public float AnimationTime => _frames.Count * _frameTime;

        public Sprite this[int index] => _frames[index];

        private Animation(List<Sprite> frames, float frameTime, float scale, bool loop)
        {
            Id = ++_nextId;
            _frames = frames;
            _frameTime = frameTime;
            Scale = scale;
            _loop = loop;
        }

        public static Animation AnimationFactory(List<string> frames, string atlasName, float frameTime, int scale = 1, bool loop = true)
        {
            return new Animation(frames.Select(f => SpriteManager.Instance.CreateSprite(f, atlasName)).ToList(), frameTime, scale, loop);
        }

        internal void Restart()
        {
            CurrentIndex = 0;
            _timer = 0f;
            IsPlaying = true;
        }

        internal void Advance(float deltaTime)
        {
            if (!IsPlaying)
            {
                return;
            }
            _timer += deltaTime;
            while (IsPlaying && _timer >= _frameTime)
            {
                _timer -= _frameTime;
                if (CurrentIndex < _frames.Count - 1)
                {
                    CurrentIndex++;
                }
                else if (_loop)
                {
                    CurrentIndex = 0;
                }
                else
                {
                    IsPlaying = false;
                }
            }
        }
    }
}
