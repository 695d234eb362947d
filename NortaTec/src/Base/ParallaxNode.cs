/*
 * Scrolls its children sideways, each at a rate set by its own horizontal and vertical ratios.
 * Each child added through the ratio overload of AddChild gets a PointObject holding those ratios
 * and a copy of lastPosition. Each onUpdate compares that copy with the current lastPosition to
 * choose a step for the child, then stores the current value. Afterwards, any child that has
 * passed the camera's right edge is moved back to a random negative X.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.Base
{
    public class ParallaxNode : Node
    {
        /// <summary>
        /// Per-child record: the ratios and offsets given to AddChild, the child node itself, and
        /// lastPos, which is the parent's lastPosition as seen on the previous update.
        /// </summary>
        public class PointObject
	    {
            private float ratioX_;
            private float ratioY_;
            private float offsetX_;
            private float offsetY_;
            private Node child_;
	    public PointObject(float ratioX,float ratioY, float offsetX, float offsetY)
	    {
            ratioX_=ratioX;
            ratioY_=ratioY;
            offsetX_=offsetX;
            offsetY_=offsetY;
	    }
	    public Node getChild()
        {
            return child_;
        }
	    public void setChild(Node child)
        {
            child_ = child;

        }
	    public float getRatioX()
        {
            return ratioX_;
        }
	    public float getRatioY()
        {
            return ratioY_;
        }
	    public float getOffsetX()
        {
            return offsetX_;
        }
	    public float getOffsetY()
        {
            return offsetY_;
        }
        public Vector2 lastPos;
	    };

        private List<PointObject> parallaxArray_;

        public static ParallaxNode node()
        {
            return new ParallaxNode();
        }

        /// <summary>
        /// Compared on each update with every PointObject.lastPos. A change in its rounded X or Y
        /// moves that child to the larger step in onUpdate.
        /// </summary>
        public Vector2 lastPosition = new Vector2(240,170);

        public ParallaxNode():base()
        {
            parallaxArray_ = new List<PointObject>(5);
           
          
            lastPosition = new Vector2(240, 170);
            this.Scale = new Vector2(1f, 1f);

        }

        /// <summary>
        /// This overload attaches nothing and returns null, so children reach the node and the
        /// scroll list only through the ratio overload.
        /// </summary>
        public override Node AddChild(Node child, float z, int tag)
        {
            
            return null;
        }

        /// <summary>
        /// Seeding lastPos with the current lastPosition means the first update drifts unless
        /// lastPosition has moved. The child keeps its own Tag, and a null child fails at child.Tag
        /// after its PointObject is already in the list.
        /// </summary>
        public Node AddChild(Node child, float z, float ratioX, float ratioY, float offsetX, float offsetY)
        {
            
            PointObject obj = new PointObject(ratioX, ratioY, offsetX, offsetY);
            obj.setChild(child);
            obj.lastPos = lastPosition;
            
            parallaxArray_.Add(obj);

            return base.AddChild(child, z, child.Tag);
        }
        Vector2 absolutePosition()
        {
            Vector2 ret = getPosition();

            Node current = this;

            while (current.Parent != null)
            {
                current = current.Parent;
                Vector2 parentPosition = current.getPosition();
                ret.X += parentPosition.X;
                ret.Y += parentPosition.Y;
            }

            return ret;
        }
        public override void onUpdate(GameTime gameTime)
        {
            float speed = 3;
            for (int i = 0; i < parallaxArray_.Count; i++)
            {
                PointObject point = parallaxArray_[i];
                


                Vector2 pos = point.lastPos;

                


                // Convert.ToInt32 rounds to the nearest integer, with halves going to even, so
                // sub-pixel moves count as no change. Example with ratioX 0.5 and 16 ms:
                // 3*0.5*16/100 = 0.24, plus 0.5 gives 0.74, or 0.37 when the last seen X was
                // smaller.
                if (Convert.ToInt32(pos.X) != Convert.ToInt32(lastPosition.X) || Convert.ToInt32(pos.Y) != Convert.ToInt32(lastPosition.Y))
                {
                    float nextX=point.getChild().getPosition().X;
                    float nextY=point.getChild().getPosition().Y;
                    if (Convert.ToInt32(pos.X) != Convert.ToInt32(lastPosition.X))
                    {
                        nextX = point.getChild().getPosition().X + speed * point.getRatioX() * gameTime.ElapsedGameTime.Milliseconds / 100 + point.getRatioX();
                        if (Convert.ToInt32(pos.X) < Convert.ToInt32(lastPosition.X))
                            nextX = point.getChild().getPosition().X +( speed * point.getRatioX() * gameTime.ElapsedGameTime.Milliseconds / 100 + point.getRatioX())/2;
                    }
                    if (Convert.ToInt32(pos.Y) != Convert.ToInt32(lastPosition.Y))
                    {
                        nextY = point.getChild().getPosition().Y + 5 * point.getRatioY() * gameTime.ElapsedGameTime.Milliseconds / 100 + point.getRatioY();
                    }
                    point.getChild().Position = new Vector2(nextX,nextY);
                }
                else
                {
                    // When lastPosition has not changed, the child drifts right by 3*ratioX per
                    // 100 ms and its Y stays the same.
                    float nextX = point.getChild().getPosition().X + speed * point.getRatioX() * gameTime.ElapsedGameTime.Milliseconds / 100;
                    float nextY = point.getChild().getPosition().Y;
                    point.getChild().Position = new Vector2(nextX, nextY);
                }

                point.lastPos = lastPosition;
            }
            for (int i = 0; i < parallaxArray_.Count; i++)
            {
                PointObject point = parallaxArray_[i];
                // The cast requires every child to be a Sprite. The wrap limit is the camera's
                // maximum X plus 240 plus the texture width, and the child reappears at an X from
                // -100 down to -299 with its Y kept.
                if (parallaxArray_[i].getChild().getPosition().X > EngineManager.windowStack.GetGameNodeWindow.Camera.MaxPosition.X + 480 /2 + ((Sprite)point.getChild()).texture_.GetTextureRect().Width)
                {
                    Random rnd = new Random();
                    parallaxArray_[i].getChild().SetPosition(-rnd.Next(200)-100, parallaxArray_[i].getChild().getPosition().Y);
                }
            }
        }
    }
}
