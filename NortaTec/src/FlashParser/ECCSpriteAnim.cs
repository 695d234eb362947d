/*
 * Plays keyframed sprite animation. ECCAnimationXML holds one keyframe's opacity, position,
 * rotation in degrees, scale and easing code, and ECCSpriteAnim steps through a list of them by
 * time. startAnimationXML resets the cursor and snaps the sprite to a keyframe for a given time.
 * After that, updateAnimation, called with the absolute time, moves the cursor forward and blends
 * the current and next keyframes. A keyframe's time is its frame index divided by the frame rate,
 * and positions are multiplied by a scale factor after blending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace NortaTec.FlashParser
{
    public class ECCAnimationsRange
    {
        public String name;
        public String label;
        public int startFrame;
        public int endFrame;
        public Boolean loop;
        public ECCAnimationsRange()
        {

        }
    };

    public class ECCAnimationXML
    {
        public String label;
        public int frameIndex;
        public Vector2 position;
        public float rotation;
        public int depth;
        public Vector2 scale;
        public Vector2 anchor;
        public Vector2 anchorPoint;
        public int alpha;
        public int ease;

        public ECCAnimationXML()
        {

        }
    };


    public class ECCSpriteAnim : Sprite
    {
        public String name;
        /// <summary>
        /// Cursor into animationsXML: updateAnimation only moves it forward, and startAnimationXML
        /// resets it to 0.
        /// </summary>
        public int indexAnim;
        public int frameRate;

        public List<ECCAnimationXML> animationsXML;

        private String xmlFile_;
        private float positionScale_;

        public ECCSpriteAnim(String name, String xmlFile_, int fps, float positionScale)
            : base(name, xmlFile_)
        {
            this.positionScale_ = positionScale;

            this.frameRate = fps;

            animationsXML = new List<ECCAnimationXML>();
            this.name = name;
            this.xmlFile_ = xmlFile_;
        }

        public void startAnimationXML(float animationTime)
        {
            indexAnim = 0;

            // Needs at least one keyframe in animationsXML.
            ECCAnimationXML animXML = animationsXML[indexAnim];
            float animTime = animXML.frameIndex / ((float)frameRate);

            // Stops at the first keyframe whose time is not before animationTime, or at the last
            // one. With 30 fps and frames 0, 15 and 30 (0, 0.5 and 1 s), a time of 0.6 snaps to
            // frame 30.
            while (animationTime > animTime && indexAnim < animationsXML.Count - 1)
            {
                indexAnim++;
                animXML = animationsXML[indexAnim];
                animTime = animXML.frameIndex / ((float)frameRate);
            }

            this.Opacity = (byte)(animXML.alpha);
            Position = animXML.position * positionScale_;
            Rotation = MathHelper.ToRadians(animXML.rotation);
            this.Scale = animXML.scale;
        }

        /// <summary>
        /// animationTime is the absolute animation time, not a delta. Needs at least two keyframes, since it
        /// reads the frame after indexAnim.
        /// </summary>
        public void updateAnimation(float animationTime)
        {
            ECCAnimationXML nextFrame = animationsXML[indexAnim + 1];
            ECCAnimationXML currentFrame = animationsXML[indexAnim];

            float currentFrameTime = currentFrame.frameIndex / (float)frameRate;
            float nextFrameTime = nextFrame.frameIndex / (float)frameRate;

            // The cursor stays at Count - 2 or below, so nextFrame always exists; past the last
            // keyframe the fraction below is capped at 1.
            while (animationTime > nextFrameTime && indexAnim < animationsXML.Count - 2)
            {
                indexAnim++;
                currentFrame = animationsXML[indexAnim];
                currentFrameTime = currentFrame.frameIndex / (float)frameRate;
                nextFrame = animationsXML[indexAnim + 1];
                nextFrameTime = nextFrame.frameIndex / (float)frameRate;
            }

            int diffIndex = nextFrame.frameIndex - currentFrame.frameIndex;
            float deltaTimePercentage = 1.0f;
            // Keyframes one frame apart skip blending and show the next frame directly. Otherwise
            // the fraction is capped at 1 but has no lower limit, so a time before the current
            // keyframe gives a negative value.
            if (diffIndex != 1)
            {
                deltaTimePercentage = Math.Min(1.0f, (animationTime - currentFrameTime) / (nextFrameTime - currentFrameTime));
            }

            // Easing codes: 1 is sine-in, 2 sine-out, 3 sine-in-out, and any other value is
            // linear. At a fraction of 0.5 they give about 0.293, 0.707 and 0.5.
            if (currentFrame.ease == 1)
            {
                deltaTimePercentage = -1 * (float)Math.Cos(deltaTimePercentage * (Math.PI / 2)) + 1;
            }


            if (currentFrame.ease == 2)
            {
                deltaTimePercentage = (float)Math.Sin(deltaTimePercentage * (Math.PI / 2));
            }

            if (currentFrame.ease == 3)
            {
                deltaTimePercentage = -0.5f * ((float)Math.Cos(System.Math.PI * deltaTimePercentage) - 1);
            }


            Opacity = (byte)(currentFrame.alpha + (nextFrame.alpha - currentFrame.alpha) * deltaTimePercentage);
            Position = new Vector2(currentFrame.position.X + (nextFrame.position.X - currentFrame.position.X) * deltaTimePercentage,
                                                currentFrame.position.Y + (nextFrame.position.Y - currentFrame.position.Y) * deltaTimePercentage);

            Position *= this.positionScale_;

            float rotationDif = nextFrame.rotation - currentFrame.rotation;

            // Rotation takes the short way round: from 350 to 10 degrees the difference of -340
            // becomes +20, so halfway reads 360 degrees.
            if (rotationDif > 180)
                rotationDif -= 360;

            if (rotationDif < -180)
                rotationDif += 360;

            Rotation = MathHelper.ToRadians(currentFrame.rotation + rotationDif * deltaTimePercentage);
            ScaleX = currentFrame.scale.X + (nextFrame.scale.X - currentFrame.scale.X) * deltaTimePercentage;
            ScaleY = currentFrame.scale.Y + (nextFrame.scale.Y - currentFrame.scale.Y) * deltaTimePercentage;
        }
    }
}
