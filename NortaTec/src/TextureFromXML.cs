/*
 * Describes one named sprite within a sprite sheet: it reads the sheet's XML to find the image
 * file and the sprite's rectangle, then holds the texture and that source rectangle. Both
 * constructors parse the XML through LoadTextureParams before building the rectangle; one loads
 * the texture through the content manager, the other uses a texture passed in. The getters and
 * setters let callers read or replace the texture and rectangle afterwards.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
namespace NortaTec
{
    public class TextureFromXML
    {
        Texture2D texture_;
        public string xmlFile_;
        string spriteName_;
        /// <summary>
        /// Stays (0,0), as does size_, when no node in the XML matches spriteName_, giving an empty
        /// rectangle.
        /// </summary>
        Point orgin_;
        public Point size_;
        Rectangle offset_;
        Rectangle textureRectangle_;
        public bool rotate_;
        String textureFileName_;

        public TextureFromXML(String spriteFile, String xmlFile)
        {
            spriteName_ = spriteFile;
            xmlFile_ = xmlFile;
            rotate_ = false;
            LoadTextureParams();
            textureRectangle_ = new Rectangle(orgin_.X, orgin_.Y, size_.X, size_.Y);
            // The content manager loads "Sprites/" plus the image name with ".png" removed, so an
            // imagePath of "sheet.png" loads asset "Sprites/sheet".
            texture_ = EngineManager.Instance.Content.Load<Texture2D>("Sprites/" + textureFileName_);
            
           
        }

        public TextureFromXML(String spriteFile, String xmlFile, ref Texture2D texture)
        {
            spriteName_ = spriteFile;
            xmlFile_ = xmlFile;
            rotate_ = false;
            LoadTextureParams();
            textureRectangle_ = new Rectangle(orgin_.X, orgin_.Y, size_.X, size_.Y);
            // No texture is loaded here; the passed texture is kept as it is.
            texture_ = texture;
        }

        private void LoadTextureParams()
        {
            Boolean found = false;
            XDocument doc;
            using (var stream = Microsoft.Xna.Framework.TitleContainer.OpenStream(xmlFile_))
                doc = XDocument.Load(stream);
            // Only root-level elements are read for imagePath; their direct children are the
            // sprite entries.
            var elements = from el in doc.Elements() select el;
            foreach (var element in elements)
            {
                foreach (XAttribute att in element.Attributes())
                {
                    if (att.Name == "imagePath")
                    { 
                       
                        textureFileName_ = att.Value;
                        if (textureFileName_.Contains(".png"))
                        {
                            // Asset names passed to the content manager have no file extension, so
                            // ".png" is stripped.
                            textureFileName_ = textureFileName_.Replace(".png", "");
                        }
                        
                    }
                }
                foreach (XElement node in element.Elements())
                {
                    foreach (XAttribute att in node.Attributes())
                    {
                        // Attributes are read in order: an "n" attribute sets found for the
                        // attributes after it, so position and size must follow the name within a
                        // node. A node without "n" keeps the previous found state, and if several
                        // nodes match, the last one's values win.
                        if (att.Name == "n")
                        {
                            found = false;
                            if (spriteName_ == att.Value)
                            {
                                found = true;
                            }
                        }

                        if (found)
                        {
                            if (att.Name == "x")
                            {
                                // Convert.ToInt32 throws FormatException for values that are not
                                // whole numbers.
                                orgin_.X = Convert.ToInt32(att.Value);
                            }
                            if (att.Name == "y")
                            {
                                orgin_.Y = Convert.ToInt32(att.Value);
                            }
                            if (att.Name == "w")
                            {
                                size_.X = Convert.ToInt32(att.Value);
                            }
                            if (att.Name == "h")
                            {
                                size_.Y = Convert.ToInt32(att.Value);
                            }
                            if (att.Name == "oX")
                            {
                                offset_.X = Convert.ToInt32(att.Value);
                            }
                            if (att.Name == "oY")
                            {
                                offset_.Y = Convert.ToInt32(att.Value);
                            }
                            if (att.Name == "oW")
                            {
                                offset_.Width = Convert.ToInt32(att.Value);
                            }
                            if (att.Name == "oH")
                            {
                                offset_.Height = Convert.ToInt32(att.Value);
                            }
                            if (att.Name == "r")
                            {
                                // Only the exact value "y" sets rotate_; any other value leaves it
                                // as it was.
                                if (att.Value == "y")
                                {
                                    rotate_ = true; 
                                }
                            }

                        }
                    }
                }
            }

        }

        internal Texture2D GetTexture()
        {
            return texture_;
        }

        public void SetTexture(Texture2D texture)
        {
            texture_ = texture;
        }


        internal Rectangle GetTextureRect()
        {
            return textureRectangle_;
        }

        public void SetTextureRect(Rectangle rect)
        {
            textureRectangle_ = rect;
        }
    }
}
