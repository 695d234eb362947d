/*
 * Loads keyframe animation data from an XML file and plays it back on a set of child sprites.
 * parseXMLFile builds one ECCSpriteAnim child per image layer, fills that child's keyframe list,
 * and collects named frame ranges from the "flagi" label layer; setBaseFrame then poses every
 * child at time zero. runAnimation, runAnimationWithName and runAnimationAtFrame turn a frame
 * range into seconds through fps, and each later Update advances one shared clock and hands it to
 * every child's updateAnimation. Because all children read the same timeToken_, they stay in step
 * and restart together when a looping range wraps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using System.IO;

namespace NortaTec.FlashParser
{
    public class ECCSpriteXML : Sprite
    {
        /// <summary>
        /// Multiplier for keyframe positions; it is copied into each ECCSpriteAnim when that child
        /// is created, so it must be set before parsing starts.
        /// </summary>
        public float positionScale;

        /// <summary>
        /// Frames per second from the fps element; every frame-to-seconds conversion divides by it,
        /// so if it stays 0 those times become infinity or NaN.
        /// </summary>
        public int fps;
        public bool fpsLine;
        /// <summary>
        /// True while the layer being parsed has image "flagi"; it sends that layer's keyframe
        /// attributes into label ranges instead of sprite keyframes.
        /// </summary>
        public bool flagiLine;
        /// <summary>
        /// Counts the non-fps layer elements parsed.
        /// </summary>
        public int index;

        /// <summary>
        /// Set when an image attribute names a sprite layer; the keyframes of that layer are
        /// appended to its list.
        /// </summary>
        public ECCSpriteAnim currentParsingSprite_;
        /// <summary>
        /// Playback clock in seconds, shared by all children.
        /// </summary>
        public float timeToken_;
        public bool animLoop_;
        public int animFrameStart_;
        public int animFrameStop_;
        /// <summary>
        /// The highest keyframe index over all layers and its time in seconds, filled during
        /// parsing.
        /// </summary>
        public int animFrameLast_;
        public float animTimeStop_;
        public float animTimeStart_;
        public float animTimeLast_;

        public String xmlFile_;

        /// <summary>
        /// Named ranges in file order. A name lookup scans all of them and starts each match, so
        /// with duplicate names the last match sets the final state.
        /// </summary>
        private List<ECCAnimationsRange> animationNames_ = new List<ECCAnimationsRange>();

        /// <summary>
        /// Gates Update; it stays false until a run call and turns false when a non-looping range
        /// ends.
        /// </summary>
        private bool animationIsRunning;


        public ECCSpriteXML(String filename, String emptySpriteName ,String xmlFile,float scale)
            : base(emptySpriteName, xmlFile)
        {
            // Stored before parsing, because every child sprite is built from this file.
            this.xmlFile_ = xmlFile;
            initflashAnimationWithFileXML(filename, emptySpriteName, scale);
        }

        /// <summary>
        /// The order matters: positionScale is set before parsing because children copy it, and
        /// setBaseFrame runs after because it needs each child's keyframes.
        /// </summary>
        void initflashAnimationWithFileXML(String filename, String emptySpriteName, float scale)
        {
            index = 0;
            fpsLine = false;
            flagiLine = false;
            this.positionScale = scale;
            parseXMLFile(filename);
            setBaseFrame();
            animationIsRunning = false;
        }

        /// <summary>
        /// Expects a root element whose children are an fps element followed by one layer element
        /// per sprite, each holding keyframe elements. fps must come first, because each sprite
        /// copies it when created.
        /// </summary>
        void parseXMLFile(String filename)
        {
            // The stream is opened through TitleContainer and disposed as soon as the document is
            // loaded.
            XDocument xDoc;
            using (System.IO.Stream strm = TitleContainer.OpenStream(filename))
                xDoc = XDocument.Load(strm);
            // XDocument.Elements yields only the root element, so the outer loop runs once, over
            // the root.
            IEnumerable<XElement> xElem =
            from el in xDoc.Elements()
            select el;


            foreach (var it in xElem)
            {
                
                foreach (var itr in it.Elements())
                {
                    XElement xEle = itr;

                    // Int32.Parse throws on a value that is not an integer.
                    if (xEle.Name == "fps")
                    {
                        fps = Int32.Parse(xEle.Value);
                    }
                    else
                    {
                        // Attributes are read in document order. The depth branch adds whatever
                        // currentParsingSprite_ holds at that moment, so the image attribute is
                        // expected to precede depth on each layer.
                        foreach (XAttribute attribute in xEle.Attributes())
                        {
                            //Tworzenie nowego sprita i dodanie do node childrenow
                            if (attribute.Name == "image")
                            {
                                //for labels
                                if (attribute.Value.Equals("flagi"))
                                {
                                    this.flagiLine = true;
                                }
                                else
                                {
                                    flagiLine = false;
                                    // Each new child takes the fps and positionScale current at
                                    // this point.
                                    this.currentParsingSprite_ = new ECCSpriteAnim(attribute.Value, xmlFile_, fps, positionScale);
                                    currentParsingSprite_.name = attribute.Value;
                                }

                            }
                            else if (attribute.Name == "depth" && !flagiLine)
                            {
                                // Depth is turned into a small draw-order offset, e.g. depth 30
                                // gives 0.0003.
                                AddChild(this.currentParsingSprite_, 0.00001f * Int32.Parse(attribute.Value));
                            }

                        }
                        index++;

                        // True right after a range opens, so the next index attribute becomes the
                        // range start and any later one its end.
                        bool pierwszy = false;
                        // A label range is opened by a "start" or "single" keyframe and kept in
                        // animationNames_; later keyframes of the layer set its loop and end frame.
                        ECCAnimationsRange animRange = new ECCAnimationsRange();
                        foreach (var it2 in xEle.Elements())
                        {
                            XElement keyframe = it2;

                            // On the label layer this object is never added anywhere and is
                            // dropped.
                            ECCAnimationXML animXML = new ECCAnimationXML();

                            // Keyframes are added before their attributes are read; the object is
                            // filled in place afterwards.
                            if (!flagiLine)
                            {
                                currentParsingSprite_.animationsXML.Add(animXML);
                            }

                            // On the label layer, a keyframe's label attribute must come before
                            // its index for the two to pair up.
                            foreach (XAttribute attribute in keyframe.Attributes())
                            {
                                if (flagiLine)
                                {
                                    if (attribute.Name == "label")
                                    {
                                        String label = attribute.Value;
                                        // Labels are "name;type" and a label without ';' throws on
                                        // split[1].
                                        String[] split = label.Split(new Char[] { ';' });
                                        String labelName = split[0];
                                        String labelType = split[1];

                                        if (labelType.Equals("start") || labelType.Equals("single"))
                                        {
                                            // Example: "walk;start" at index 10, then "walk;loop"
                                            // at index 30, gives startFrame 10, endFrame 31 and
                                            // loop true.
                                            animRange = new ECCAnimationsRange();
                                            animRange.name = labelName;
                                            animRange.label = label;
                                            animationNames_.Add(animRange);
                                            pierwszy = true;
                                        }
                                        else if (labelType.Equals("stop"))
                                        {
                                            // Stop and loop change the most recent range; before
                                            // any start they change a fresh range that was never
                                            // added to the list.
                                            animRange.loop = false;
                                        }
                                        else if (labelType.Equals("loop"))
                                        {
                                            animRange.loop = true;
                                        }
                                    }

                                    if (attribute.Name == "index")
                                    {
                                        if (pierwszy)
                                        {
                                            animRange.startFrame = int.Parse(attribute.Value);
                                            pierwszy = false;
                                        }
                                        else
                                        {
                                            // End frame is stored as one past the labelled index,
                                            // making the range end-exclusive.
                                            animRange.endFrame = int.Parse(attribute.Value) + 1;
                                        }
                                    }

                                }
                                else
                                {
                                    if (attribute.Name == "index")
                                    {
                                        // Int32.Parse throws on a malformed index, unlike the
                                        // float fields below.
                                        animXML.frameIndex = Int32.Parse(attribute.Value);

                                        // Tracks the latest keyframe across all layers; Update
                                        // uses it as the hard end of playback.
                                        if (animFrameLast_ < animXML.frameIndex)
                                        {
                                            animFrameLast_ = animXML.frameIndex;
                                            animTimeLast_ = animXML.frameIndex / ((float)fps);
                                        }

                                    }
                                    else if (attribute.Name == "x")
                                    {
                                        // The invariant culture makes "1.5" parse the same on
                                        // every device culture; a failed parse writes 0.
                                        float.TryParse(attribute.Value,
                                                 NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                                 out animXML.position.X);
                                    }
                                    else if (attribute.Name == "y")
                                    {
                                        float.TryParse(attribute.Value,
                                        NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                        out animXML.position.Y);

                                    }
                                    else if (attribute.Name == "anchorX")
                                    {
                                        float.TryParse(attribute.Value,
                                        NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                        out animXML.anchorPoint.X);
                                    }
                                    else if (attribute.Name == "anchorY")
                                    {
                                        float.TryParse(attribute.Value,
                                        NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                        out animXML.anchorPoint.Y);
                                    }
                                    else if (attribute.Name == "rotation")
                                    {
                                        float.TryParse(attribute.Value,
                                            NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                            out animXML.rotation);
                                    }

                                    else if (attribute.Name == "scaleX")
                                    {
                                        // A keyframe without scaleX or scaleY keeps 0 on that
                                        // axis, since the scale field starts as the zero vector.
                                        float.TryParse(attribute.Value,
                                            NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                            out animXML.scale.X);
                                    }
                                    else if (attribute.Name == "scaleY")
                                    {
                                        float.TryParse(attribute.Value,
                                            NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                            out animXML.scale.Y);
                                    }
                                    else if (attribute.Name == "alpha")
                                    {
                                        float alpha = 0;

                                        float.TryParse(attribute.Value,
                                            NumberStyles.Float, NumberFormatInfo.InvariantInfo,
                                            out alpha);

                                        // Source alpha is 0..1 and is scaled to 0..255, e.g. 0.5
                                        // gives 127.
                                        animXML.alpha = (int)(alpha * 255);
                                    }
                                    else if (attribute.Name == "ease")
                                    {
                                        // Unknown ease names map to 0, which updateAnimation
                                        // treats as linear.
                                        if (attribute.Value.Equals("easeIn"))
                                        {
                                            animXML.ease = 1;
                                        }
                                        else if (attribute.Value.Equals("easeOut"))
                                        {
                                            animXML.ease = 2;
                                        }
                                        else if (attribute.Value.Equals("easeInOut"))
                                        {
                                            animXML.ease = 3;
                                        }
                                        else
                                        {
                                            animXML.ease = 0;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        public bool isPointInObject(Vector2 point)
        {
            foreach (var it in Children)
            {
                ECCSpriteAnim spr = (ECCSpriteAnim)it;
               
            }

            return false;
        }

        public int getFrameWithName(String name, bool endFrame)
        {
            return -1;
        }
        
        /// <summary>
        /// Puts every child at its first keyframe so the sprite shows a valid pose before any
        /// animation runs.
        /// </summary>
        void setBaseFrame()
        {
            foreach (var it in Children)
            {
                // The cast requires every child to be an ECCSpriteAnim, and startAnimationXML
                // throws for a layer that has no keyframes.
                ECCSpriteAnim spr = (ECCSpriteAnim)it;
                spr.startAnimationXML(0.0f);
            }
        }

        public void runAnimation()
        {
            // Plays every keyframe, from frame 0 to the last one in any layer, and loops.
            this.runAnimationAtFrame(0, animFrameLast_, true);
        }

        public void runAnimationWithName(String name)
        {
            foreach (ECCAnimationsRange range in animationNames_)
            {
                if (range.name.Equals(name))
                {
                    // Uses the loop flag stored with the range, taken from its stop or loop label.
                    runAnimationAtFrame(range.startFrame, range.endFrame, range.loop);
                }
            }
        }

        public void runAnimationWithName(String name, bool forceLoop)
        {
            // Same lookup as the overload above, but forceLoop replaces the range's own loop flag.
            foreach (ECCAnimationsRange range in animationNames_)
            {
                if (range.name.Equals(name))
                {
                    runAnimationAtFrame(range.startFrame, range.endFrame, forceLoop);
                }
            }
        }

        public void runAnimationAtFrame(int frameStart, int toFrame, bool loop)
        {
            // Frame bounds become seconds: frames 10 to 31 at 24 fps give about 0.417 s to 1.292
            // s.
            this.animFrameStart_ = frameStart;
            // Overwritten two lines below with the value in seconds.
            this.animTimeStop_ = toFrame;
            this.animLoop_ = loop;
            this.animTimeStart_ = this.animFrameStart_ / ((float)fps);
            this.animTimeStop_ = toFrame / ((float)fps);

            timeToken_ = animTimeStart_;

            // Children seek to the start time before the running flag is set, so the first Update
            // continues from the correct pose.
            foreach (var it in Children)
            {
                ECCSpriteAnim spr = (ECCSpriteAnim)it;
                spr.startAnimationXML(timeToken_);
            }

            animationIsRunning = true;
        }

        
        public void Update(GameTime gameTime)
        {
            if (animationIsRunning)
            {
                // Accumulates absolute playback time in seconds, which updateAnimation expects.
                timeToken_ += (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000;

                foreach (var it in Children)
                {
                    ECCSpriteAnim spr = (ECCSpriteAnim)it;
                    // Children are moved to the new time before the end check, so the last pose
                    // shown can come from a moment just past the stop time.
                    spr.updateAnimation(timeToken_);
                }

                // Stops at whichever comes first, the end of the requested range or the last
                // keyframe; a loop restarts every child from the range start.
                if (timeToken_ > animTimeLast_ || timeToken_ > animTimeStop_)
                {
                    // A loop restarts at the range start and drops any overshoot instead of
                    // carrying it into the next pass.
                    if (animLoop_)
                    {
                        timeToken_ = animTimeStart_;

                        foreach (var it in Children)
                        {
                            ECCSpriteAnim spr = (ECCSpriteAnim)it;
                            spr.startAnimationXML(timeToken_);
                        }
                    }
                    else
                    {
                        // The children keep their last pose; a later run call restarts playback.
                        animationIsRunning = false;
                    }
                }
            }
        }
    }
}
