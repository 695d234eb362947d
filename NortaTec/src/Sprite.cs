/*
 * Wraps a named region of an XML-described sprite sheet as a drawable Node. A static list caches
 * one TextureFromXML per sprite name. setSprite reuses a cached region, or creates one that shares
 * a sheet texture already loaded from the same XML file, or loads and caches a new one.
 * Node.onDraw then draws the region through texture_; the older file-based constructor leaves
 * texture_ null, so its sprites go through the plain-texture path.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NortaTec.Base;

namespace NortaTec
{
    public class Sprite : Node, IDrawable
    {
        /// <summary>
        /// Все текстуры хранятся в этом динамическом массиве. Ключом является имя 
        /// спрайта, а значением - указатель на TextureFromXML.
        /// </summary>
        public static LinkedList<KeyValuePair<string, TextureFromXML>> textureSheets = new LinkedList<KeyValuePair<string, TextureFromXML>>();

        /// <summary>
        /// Эта функция используется, когда мы знаем имя спрайта и содержащий его xml файл, и нам нужно
        /// получить и текстуру и объект TextureFromXML, содержащий координаты прямоугольника, соответствующего спрайту.
        /// </summary>
        public static TextureFromXML getTexture(String name, String xml, ref Texture2D tex)
        {
            // A linear scan that returns the entry whose key equals name. Until that entry is
            // reached, each entry from the same XML file hands its sheet texture to tex. A null
            // result with tex set therefore means the sheet is loaded but this region is not.
            foreach (var pair in Sprite.textureSheets)
            {
                if (pair.Key.Equals(name))
                {
                    return pair.Value; 

                }
                else if (pair.Value.xmlFile_.Equals(xml))
                {
                    tex = pair.Value.GetTexture();
                }
            }
            return null;
         }

        public static void clearTextureSheet()
        {

        }

        public static void removeTexture(String name)
        {
            // Clears the entry's texture, removes the first entry with that name and stops. The
            // break is required because changing a LinkedList during enumeration makes the next
            // MoveNext throw.
            foreach (var pair in Sprite.textureSheets)
            {
                if (pair.Key.Equals(name))
                {
                    pair.Value.SetTexture(null);
                    Sprite.textureSheets.Remove(pair);
                    break;
                }
            }

        }

        /// <summary>
        /// Эта функция принимает имя спрайта и возвращает его TextureFromXML.
        /// </summary>
        public static TextureFromXML getTexture(String name)
        {
            foreach (var pair in Sprite.textureSheets)
            {
                if (pair.Key.Equals(name))
                {
                    return pair.Value;
                }
            }
            return null;
        }

        public static void AddTexture(string name)
        {

        }

        public bool isControl { get; set; }

        public TextureFromXML texture_ { get; set; }

        public Sprite(String spriteName, String xmlFile)
        {
            setSprite(spriteName, xmlFile);
        }

        /// <summary>
        /// Установка текстуры
        /// </summary>
        public void setSprite(String spriteName, String xmlFile)
        {
            anchor = new Vector2(0.5f, 0.5f);
            Rotation = 0;

            //  Проверка имен текстур на совпадения
            Texture2D sheetTexture = null;
            TextureFromXML texture = getTexture(spriteName, xmlFile, ref sheetTexture);
            // The lookup matches on name alone, so a cached name returns its entry whatever
            // xmlFile is passed.
            if (texture == null && sheetTexture == null)
            {
                texture_ = new TextureFromXML(spriteName, xmlFile);
                textureSheets.AddLast(new KeyValuePair<String, TextureFromXML>(spriteName, texture_));
            }
            else
            {
                if (texture == null && sheetTexture != null)
                {
                    texture_ = new TextureFromXML(spriteName, xmlFile, ref sheetTexture);
                    textureSheets.AddLast(new KeyValuePair<String, TextureFromXML>(spriteName, texture_));
                }
                else
                {
                    texture_ = texture;
                }
            }

            // texture holds the whole sheet, while texture_ supplies the region rectangle used for
            // drawing.
            this.texture = texture_.GetTexture();
            Rectangle rec = texture_.GetTextureRect();

            // Scale is reset to 1 before ContentSize is assigned, so ContentSize equals the region
            // size: a 64×32 region gives (64, 32).
            SetScale(1, 1);
            ContentSize = new Vector2(rec.Width, rec.Height);
            Color = Color.White;
            SetScale(1, 1);
            Visible = true;

            

        }

        /// <summary>
        /// Loads a new region outside the cache and keeps the current anchor, position and scale.
        /// ContentSize becomes the unscaled region size even when the scale is not 1.
        /// </summary>
        public void setSpriteInPosition(String spriteName, String xmlFile)
        {
     
            texture_ = new TextureFromXML(spriteName, xmlFile);
            
            texture = texture_.GetTexture();
            Rectangle rec = texture_.GetTextureRect();
            ContentSize = new Vector2(rec.Width, rec.Height);

        }

        /// <summary>
        /// Устарело
        /// </summary>
        [Obsolete("This is kinda old, doesn`t use spritesheet")]
        public Sprite(String source)
        {
            // Loads from the content folder "Other". texture_ stays null, so onDraw uses its
            // plain-texture branch.
            String fileName = System.IO.Path.Combine("Other", source);

            texture = EngineManager.Instance.Content.Load<Texture2D>(fileName);
            Visible = true;
            ContentSize = new Vector2(texture.Width, texture.Height);
            SetScale(1, 1);

            Rotation = 0;
            Color = Color.White;
           
        }

        /// <summary>
        /// No texture or region is set, so onDraw draws nothing for this node but still visits its
        /// children.
        /// </summary>
        public Sprite()
        {
            Position = new Vector2(0, 0);
            anchor = new Vector2(0.5f, 0.5f);
            Rotation = 0;
            SetScale(1, 1);
            Color = Color.White;

            SetScale(1, 1);
            Visible = true;
        }

        public override void onUpdate(GameTime gameTime)
        {
            base.onUpdate(gameTime);
        }
    }
}
