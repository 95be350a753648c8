/*
 * Each late update, moves its camera-bearing parent to the player's position, clamping X so the
 * view stays inside the world's pixel width while Y follows unclamped.
 */
using Zxenlib;
using Microsoft.Xna.Framework;

namespace LudumDare33
{
	public class FollowPlayerComponent : ObjectComponent
	{
		public GameObject player;
		private Transform _transform;
		private Camera2D _thisCamera;

		public FollowPlayerComponent (GameObject parent) : base (parent)
		{
			//we have to subscribe to update on late for the comp to move properly.

			this.SubscribeToLateUpdate ();
			_thisCamera = parent.GetComponentOfType<Camera2D> ();
			_transform = parent.Transform;
		}

		public override void LateUpdate (float gameTime)
		{
			base.LateUpdate (gameTime);
			if (player != null) {

				Vector2 centre = player.Transform.Position;
				// Example: a camera 1024 wide over a world 100 tiles of 32 pixels keeps X between
				// 512 and 2688. The right clamp runs second, so it wins when the world is narrower
				// than the view.
				if(centre.X <= _thisCamera.Bounds.Width / 2)
				{
					centre.X = _thisCamera.Bounds.Width / 2;
				}

				if (centre.X >= World.Instance.Width*World.Instance.PixelWidth - _thisCamera.Bounds.Width/2)
				{
					centre.X = World.Instance.Width*World.Instance.PixelWidth - _thisCamera.Bounds.Width/2;
				}

				this._transform.Position = centre;
			}
		}
	}
}
