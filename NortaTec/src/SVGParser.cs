/*
 * Builds a Farseer physics level from an SVG file. The constructor loads the document, reads level
 * settings from the root svg element's attributes, then turns each child of a top-level group
 * labelled physics:static into a body. Rects and images become box bodies and arc paths become
 * circle bodies, with every pixel value divided by 100. An element's game_data can name a
 * BodyNodes class, which is created by reflection around that body, added to the game node with a
 * type-based z-order, and optionally given parameters. Creating the hero also configures the
 * camera from settings that must already have been read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;         
using System.Xml.Linq;
using NortaTec.Actions;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using NortaTec.BodyNodes;
using NortaTec.Strings;

namespace NortaTec
{
    class SVGParser
    {
        /// <summary>
        /// Pixels per physics metre. Every SVG coordinate and length is divided by this, so 250
        /// becomes 2.5.
        /// </summary>
        private static float PTMratio = 100;

        public SVGParser(string svgFile, GameNode gamenode, World world)
        {
            gamenode_ = gamenode;
            world_ = world;

            XDocument xmlSVGDocument;
            // svgFile is a path inside the title's content. The stream is closed once
            // XDocument.Load has read it.
            using (System.IO.Stream stream = TitleContainer.OpenStream(svgFile))
                xmlSVGDocument = XDocument.Load(stream);

            var rootElements = from element in xmlSVGDocument.Elements()
                               select element;

            foreach (XElement el in rootElements)
            {
                if (el.Name.LocalName == "svg")
                {
                    parseSVGLine(el);
                }

                // Only direct children of the root are visited, and parseSVGLine runs before them,
                // so camera values are set before a hero is created. Deeper nested groups are not
                // searched.
                foreach (XElement cur in el.Nodes())
                {
                    if (cur.Name.LocalName == "g")
                    {
                        XName xname= XName.Get("label", "http://www.inkscape.org/namespaces/inkscape");
                        XAttribute nameAttr ;
                        nameAttr = cur.Attribute(xname);

                        // Only groups whose label in that namespace is exactly physics:static
                        // become bodies. Every other group is ignored.
                        if (nameAttr != null && nameAttr.Value.Equals("physics:static"))
                        {
                            parseDataLines(cur.Nodes());
                        }
                    }
                }
            }
        }

        private void parseSVGLine(XElement line)
        {
            foreach (XAttribute atr in line.Attributes())
            {
                if (atr.Name == "width")
                    screenSize_.X = Convert.ToInt32(atr.Value);

                if (atr.Name == "height")
                    screenSize_.Y = Convert.ToInt32(atr.Value);

                if (atr.Name == "game_config")
                {
                    // These defaults apply only when game_config exists. Without it, gravity and
                    // camera fields stay zero and world gravity is not set here. controls_ starts
                    // as the whole attribute and is replaced if a controls key appears.
                    controls_ = atr.Value;
                    String[] configs = atr.Value.Split(',');
                    gravity_ = new Vector2(0, 10);
                    cameraBounds_ = new Vector2(240,170);
                    cameraStartPos_ = new Vector2(240, 170);
                    for (int i = 0; i < configs.Count(); ++i)
                    {
                        const int INDEX0 = 0;
                        String[] keyValue;
                                               
                        // Entries are key=value pairs separated by commas. Unrecognised keys are
                        // ignored, and a later duplicate overwrites an earlier one.
                        keyValue = configs[i].Split('=');
                        if (keyValue[INDEX0] == "controls")
                            controls_ = keyValue[INDEX0 + 1];

                        if (keyValue[INDEX0] == "gravity_x")
                            gravity_.X = Convert.ToSingle(keyValue[INDEX0 + 1], CultureInfo.InvariantCulture);

                        if (keyValue[INDEX0] == "gravity_y")
                            gravity_.Y = -Convert.ToSingle(keyValue[INDEX0 + 1], CultureInfo.InvariantCulture);


                        if (keyValue[INDEX0] == "camera_h")
                        {
                            // Example: camera_h=600 gives 400-(600-250)=50.
                            cameraBounds_.Y = 400-(Convert.ToSingle(keyValue[INDEX0 + 1], CultureInfo.InvariantCulture)-250);
                           
                        }
                        if (keyValue[INDEX0] == "camera_w")
                        {
                            // Example: camera_w=800 gives 600, and camera_start_h=340 below gives
                            // 170.
                            cameraBounds_.X = Convert.ToSingle(keyValue[INDEX0 + 1], CultureInfo.InvariantCulture)*0.75f;
                        }

                        if (keyValue[INDEX0] == "camera_start_h")
                        {
                            cameraStartPos_.Y = Convert.ToSingle(keyValue[INDEX0 + 1], CultureInfo.InvariantCulture)*0.5f;
                        }
                        if (keyValue[INDEX0] == "camera_start_w")
                        {
                            cameraStartPos_.X = Convert.ToSingle(keyValue[INDEX0 + 1], CultureInfo.InvariantCulture)*0.75f;
                        }


                    }
                    // Gravity is halved before use. The default (0,10) gives world gravity (0,5),
                    // and gravity_y=-20 gives (0,10).
                    world_.Gravity = gravity_/2;

                }
            }
        }

        /// <summary>
        /// Elements that produce no body leave lastBody from the previous element, so a
        /// game_data on such an element attaches to the last body built.
        /// </summary>
        private void parseDataLines(IEnumerable<XNode> nodes)
        {
            Body lastBody = null;
            String gameAttr;

            foreach (XElement cur in nodes)
            {
                // A path that is not an arc returns null and clears lastBody, so any game_data on
                // it is ignored. Images are read as rects from x, y, width and height.
                if (cur.Name.LocalName == "path")
                    lastBody = parsePath(cur.Attributes());
                else if(cur.Name.LocalName == "rect")
                    lastBody = parseRect(cur.Attributes());
                else if (cur.Name.LocalName == "image")
                    lastBody = parseRect(cur.Attributes());

                gameAttr = parseGameAttributes(cur.Attributes());
                if (gameAttr != null)
                {
                    // Example: object=heroround is capitalised to Heroround and resolved in
                    // NortaTec.BodyNodes; an unknown name is skipped silently, and its body
                    // stays in the world.
                    if (gameAttr.Contains("object") && lastBody != null)
                    {
                        string objName = parseGameDataLine(gameAttr, "object");
                        String firstLetter = objName[0].ToString();
                        String className = firstLetter.ToUpper() + objName.Remove(0, 1);
                        objName = "NortaTec.BodyNodes." + className;


                        // Type.GetType with a namespace-qualified name searches only the calling
                        // assembly and mscorlib. The class also needs a (Body, GameNode)
                        // constructor, or CreateInstance throws.
                        Type type = Type.GetType(objName);
                        if (type != null)
                        {
                            Object o = Activator.CreateInstance(type, new object[] { lastBody, gamenode_ });

                            // Z-order is 0.011, plus 0.000001 per object created so far, plus a
                            // per-type offset. Example: a Dragon created when itemsCount is 2 gets
                            // 0.011+0.000002+0.0022=0.013202. Past 100 items, the creation term
                            // can exceed the 0.0001 step between Heroround and Enemy.
                            float zOrder = 0.011f;
                            zOrder += 0.000001f * itemsCount++;

                            // The first matching check wins. Heroround and Decoration use exact
                            // type comparison, so a subclass of either skips that branch and is
                            // tested by the later ones.
                            if (o is Princessbox)
                            {
                                zOrder += 0.002f;
                            }
                            else if (o is Dragon)
                            {
                                zOrder += 0.0022f;
                            }
                            else if (o is Star)
                            {
                                zOrder += 0.0026f;
                            }
                            else if (o.GetType() == typeof(Heroround))
                            {
                                zOrder += 0.003f;
                            }
                            else if (o is Enemy)
                            {
                                zOrder += 0.0031f;
                            }
                            else if (o.GetType() == typeof(Decoration))
                            {
                                zOrder += 0.005f;
                            }                    
                            else if (o is PlatfromNode)
                            {
                                zOrder += 0.006f;
                            }
                            else if (o is Fly)
                            {
                                zOrder += 0.0075f;
                            }
                            else
                            {
                                zOrder += 0.003f;
                            }

                            // The created object must be a Sprite, or this cast throws
                            // InvalidCastException.
                            gamenode_.AddChild((Sprite)o, zOrder);

                            if (gameAttr.Contains("objectParams"))
                            {
                                String sParams = parseGameDataLine(gameAttr, "objectParams");
                                Dictionary<String, String> objParams = setObjectParamsDict(sParams);
                                // setParameters is found by name at run time and receives the
                                // parsed dictionary, after the object is already in the game node.
                                type.InvokeMember("setParameters",
                                    System.Reflection.BindingFlags.InvokeMethod,
                                    (System.Reflection.Binder)null,
                                    o,
                                    new object[] { objParams });
                            }


                            if (objName == "NortaTec.BodyNodes.Heroround")
                            {
                                gamenode_.hero = (Heroround)o;
                                // The hero's body becomes the camera's tracking body.
                                gamenode_.Camera.TrackingBody = ((BodyNode)o).body_;

                                // Both bounds are zero when the svg element had no game_config, or
                                // for instance with camera_w=0 and camera_h=650. Either case turns
                                // tracking off and fixes the camera at (230,240).
                                if (cameraBounds_.X == 0 && cameraBounds_.Y == 0)
                                {
                                    gamenode_.Camera.EnableTracking = false;
                                    gamenode_.Camera.Jump2Target(new Vector2(230, 240));
                                }
                                else
                                {
                                    gamenode_.Camera.EnableTracking = true;
                                    gamenode_.Camera.SetBounds(cameraBounds_);
                                    gamenode_.Camera.SetShowLevelPosition(cameraStartPos_);
                                }
                            }

                        }
                    }

                }
            }


        }


        /// <summary>
        /// Returns the value of the first no-namespace attribute named game_data, or null.
        /// </summary>
        private string parseGameAttributes(IEnumerable<XAttribute> atributes)
        {
            foreach (XAttribute atr in atributes)
            {
                if (atr.Name == "game_data")
                {
                    return atr.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Example: for object=enemy,objectParams=speed:5 with type objectParams, it returns
        /// speed:5. Only the text between the first and second '=' is returned, and the result is
        /// null when no entry matches.
        /// </summary>
        private string parseGameDataLine(string attribs, string type)
        {
            String[] entries = attribs.Split(',');
            
            foreach (string s in entries)
            {
                if (s.Contains("object=") && type == "object")
                {
                     String[] keyValue = s.Split('=');
                     return keyValue[1];
                }
                if (s.Contains("objectParams=") && type == "objectParams")
                {
                    String[] keyValue = s.Split('=');
                    return keyValue[1];
                }
            }

            return null;
        }

        /// <summary>
        /// Pairs use ';' and ':' because ',' and '=' already split game_data. Example:
        /// speed:5;range:3 gives {speed:5, range:3}. A repeated name makes Add throw
        /// ArgumentException, and a pair without ':' throws IndexOutOfRangeException.
        /// </summary>
        private Dictionary<String, String> setObjectParamsDict(String objectparams)
        {
           
            Dictionary<String, String> names = new Dictionary<String, String>();
            const int INDEX0 = 0;
            const int INDEX1 = 1;
            String[] pairs = objectparams.Split(';');
            for (int i = 0; i < pairs.Count(); i++)
            {
                String[] objparamPair = pairs[i].Split(':');
                names.Add(objparamPair[INDEX0], objparamPair[INDEX1]);
            }
            return names;
          
        }

        /// <summary>
        /// Example: x=100, y=300, width=200, height=50 with no transform gives a body at (1,3). Its
        /// 2 by 0.5 box extends toward +x and +y, so the body origin is the rect's corner, not its
        /// centre. Missing or unparsable attributes leave 0.
        /// </summary>
        private Body parseRect(IEnumerable<XAttribute> atributes)
        {
            float width = 0.0f;
            float height = 0.0f;
            Vector2 point = new Vector2(0, 0);

            float[] transformMartix=null;

            foreach (XAttribute atr in atributes)
            {
                if (atr.Name == "width")
                    float.TryParse(atr.Value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out width);
                if (atr.Name == "height")
                    float.TryParse(atr.Value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out height);
                if (atr.Name == "x")
                    float.TryParse(atr.Value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out point.X);
                if (atr.Name == "y")
                    float.TryParse(atr.Value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out point.Y);
                if (atr.Name == "transform")
                {
                    transformMartix = parseTransformAttribs(atr.Value);
                }
            }
            Vector2 result = point;
            float rot = 0;
            if (transformMartix != null)
            {
                result = pointApplyAffineTransform(point, transformMartix);
                // For a rotation matrix (cosθ, sinθ, -sinθ, cosθ), this gives atan2(sinθ, cosθ)=θ.
                // The position is the transformed top-left corner.
                rot = (float)Math.Atan2(-transformMartix[2], transformMartix[0]);
            }

            
            Body body = BodyFactory.CreateBody(world_, convertToBox2dLocal(result));
            Vector2 box = new Vector2(width / PTMratio, height / PTMratio);
            Vertices verts=new Vertices(4);
            verts.Add(new Vector2(0, 0)); 
            verts.Add(new Vector2(box.X,0));
			verts.Add(new Vector2(box.X, box.Y));
			verts.Add(new Vector2(0, box.Y));

            // Density is 1. The body type is whatever BodyFactory.CreateBody gives, since it is
            // not set here.
            body.CreateFixture(new PolygonShape(verts, 1f),null);
            body.Rotation = rot;
            return body;

        }


        private Body parsePath(IEnumerable<XAttribute> atributes)
        {
            foreach (XAttribute atr in atributes)
            {


                // type is matched by local name in any namespace. Only the value arc yields a
                // body.
                if (atr.Name.LocalName == "type" && atr.Value=="arc")
                {
                    return parseElipse(atributes);
                }

            
            }

            return null;
        }

        private Body parseElipse(IEnumerable<XAttribute> atributes)
        {
            Vector2 point = new Vector2(0, 0);
            Vector2 size = new Vector2(0, 0);

            // Without a transform this stays the identity matrix.
            float[] transformMartix = new float[] { 1, 0, 0, 1, 0, 0 };


            foreach (XAttribute atr in atributes)
            {
                // Matching by local name lets namespaced cx, cy, rx and ry count. If both forms
                // appear, the later attribute wins.
                if (atr.Name.LocalName == "cx")
                    float.TryParse(atr.Value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out point.X);
                if (atr.Name.LocalName == "cy")
                    float.TryParse(atr.Value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out point.Y);

                if (atr.Name.LocalName == "rx")
                    float.TryParse(atr.Value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out size.X);
                if (atr.Name.LocalName == "ry")
                    float.TryParse(atr.Value, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out size.Y);

                if (atr.Name == "transform")
                {
                    transformMartix = parseTransformAttribs(atr.Value);
                }

            }

            Vector2 result = pointApplyAffineTransform(point, transformMartix);
            Vector2 scale = new Vector2(transformMartix[0], transformMartix[3]);
            Vector2 position = convertToBox2dLocal(result);
            float rot=(float)Math.Atan2(transformMartix[2], transformMartix[0]);
            // The radius is the mean of the scaled radii. Example: rx=30 and ry=50 with scale 1
            // give (30+50)/2/100=0.4.
            size.X = (size.X * scale.X + size.Y * scale.Y) / 2/PTMratio;

            Body body = BodyFactory.CreateBody(world_, position, null);
            body.Rotation = rot;
            Fixture f = body.CreateFixture(new CircleShape(size.X, 1f));
            // Unlike parseRect, this sets the body type to Static explicitly.
            f.Body.BodyType = BodyType.Static;

            
            return body;
        }



        /// <summary>
        /// Reads matrix(a,b,c,d,e,f) and translate(e[,f]); rotate and the like give the identity
        /// matrix. Empty tokens from ", " separators are skipped and do not advance the index.
        /// </summary>
        private float[] parseTransformAttribs(string atribs)
        {
            float[] transformMatrix = new float[] { 1, 0, 0, 1, 0, 0 };
            

            // Example: matrix(1,0,0,1,5,6) splits into matrix, the six numbers and a trailing
            // empty token. The name token moves i from 0 to 1 without storing anything, then the
            // numbers fill indices 0 to 5.
            if (atribs.StartsWith("matrix") || atribs.StartsWith("translate"))
            {
                String[] tokens = atribs.Split('(', ',', ' ', ')');

                // translate's values go to e and f, the matrix's fifth and sixth.
                int i = atribs.StartsWith("translate") ? 4 : 0;
                foreach (String token in tokens)
                {
                    if (token == "")
                        continue;
                    if (i > 0)
                    {
                        float.TryParse(token, System.Globalization.NumberStyles.Float, NumberFormatInfo.InvariantInfo, out transformMatrix[i - 1]);
                    }
                    i++;
                }
            }
          
            return transformMatrix;
        }

        

        private Vector2 convertToBox2dLocal(Vector2 point)
        {
            // This only scales. Y is not flipped, so SVG's downward y carries into physics
            // coordinates.
            return new Vector2(point.X / PTMratio, point.Y / PTMratio);
        }

        private Vector2 pointApplyAffineTransform(Vector2 point,float[] matrix)
        {

            // This uses SVG order (a,b,c,d,e,f): x'=a·x+c·y+e and y'=b·x+d·y+f. With
            // matrix(1,0,0,1,5,6), (10,20) maps to (15,26).
            return new Vector2(
                matrix[0] * point.X + matrix[2] * point.Y + matrix[4],
                matrix[1] * point.X + matrix[3] * point.Y + matrix[5]);
        }

        private Point screenSize_;
        private string controls_;
        private GameNode gamenode_;
        private World world_;
        private Vector2 gravity_;
        private Vector2 cameraBounds_;
        private Vector2 cameraStartPos_;

        /// <summary>
        /// Counts objects created by this parser and feeds the z-order tiebreak, so a later object
        /// of the same type gets a slightly larger z-order.
        /// </summary>
        int itemsCount = 0;

    }
}
