/*
 * Builds a static building object. The factory creates a GameObject named after the requested
 * coordinates and attaches this component. The constructor picks a sprite, adds a sprite
 * component, and sets a height derived from the world size and sprite height, keeping only the X
 * of the given position.
 */
using System;
using Zxenlib;
using Zxenlib.Graphics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace LudumDare33
{
    public class Building: ObjectComponent
    {
        public Building(GameObject parent, int building, Vector2 position)
            : base(parent)
        {
            String spriteName = "";

            // Indices 0 to 2 each choose their own sprite, and any other value falls back to
            // Building_1.
            switch (building)
            {
                case 0:
                    spriteName = "Building_0";
                    break;
                case 1:
                    spriteName = "Building_1";
                    break;
                case 2:
                    spriteName = "Building_2";
                    break;
                default:
                    spriteName = "Building_1";
                    break;
            }

            this._spritecomp = new SpriteComponent(parent, spriteName, "buildings", 1, 0, 0);
            this.Parent.AddComponent(this._spritecomp);

            // Example: a world 20 tiles tall at 32 pixels gives 320. A 101 pixel tall sprite
            // subtracts Math.Round(50.5), which rounds to even as 50, leaving Y = 270.
            Double floor = World.Instance.Height * World.Instance.PixelHeight / 2 - Math.Round(this._spritecomp.Sprite.SourceRect.Height / 2.0);
            parent.Transform.Position = new Vector2(position.X, (float)Math.Round(floor));
        }

        public override void Awake()
        {

            base.Awake();
        }

        public static GameObject BuildingFactory(Vector2 position, int building)
        {
            GameObject go = GameObject.Create("Building at " + position.X + "," + position.Y);
            Building b = new Building(go,building,position);
            go.AddComponent(b);

            return go;
        }
        private SpriteComponent _spritecomp;
    }
}
