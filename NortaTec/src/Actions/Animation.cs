/*
 * Steps a Sprite target's texture through a frame list, treating Update's t as progress from 0 to
 * 1 split into equal shares, one per frame.
 */
using System;
using System.Collections.Generic;

namespace NortaTec.Actions
{
    class Animation : IntervalAction
    {
        List<TextureFromXML> frames;
        float frameStep;
        int actualFrame;
        public Animation(float duration, List<TextureFromXML> frames_) : base(duration)
        {
            this.frames = frames_;
            frameStep = 1f / frames.Count;
            actualFrame = 0;
        }
        public override void Start()
        {
            base.Start();
            frameStep = 1f / frames.Count;
            actualFrame = 0;
            ((Sprite)Target).texture_ = frames[actualFrame];
        }
        public override void Update(float t)
        {
            // Advances at most one frame per call and never past the last; with 4 frames frameStep
            // is 0.25, so t = 0.3 moves frame 0 to 1.
            if (t > (frameStep * (actualFrame + 1)) && (actualFrame < frames.Count - 1))
            {
               actualFrame++;
            }
            ((Sprite)Target).texture_ = frames[actualFrame];
        }
        public override Action Clone()
        {
            return new Animation(Duration, frames);
        }
    }
}
