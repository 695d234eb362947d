/*
 * Builds a scene graph in which each node keeps its local position, rotation, scale, color, draw
 * depth and anchor, plus a list of children kept in ascending zOrder. World values are not stored:
 * getParentPosition, getParentRotation, getParentScale and getParentZOrder recompute them on every
 * call by recursing up the Parent chain. AddChild links a node under exactly one parent, places it
 * in the sorted list and calls OnEnter on it while the parent is running. onDraw walks the tree
 * depth-first and draws each visible node through EngineManager's spriteBatch before its children.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using NortaTec.GUI;

namespace NortaTec.Base
{
    public class Node
    {
        #region Graphics

        /// <summary>
        /// Getter/Setter для текстуры
        /// </summary>
        public Texture2D texture
        {
            get;
            set;
        }
        /// <summary>
        /// Passed straight to SpriteBatch.Draw in both drawing branches of onDraw; it flips only
        /// this node, not its children.
        /// </summary>
        public SpriteEffects effects;//Mirror reversing

        protected Rectangle textureRectangle_;
        public bool doNotInheritColor;


        /// <summary>
        /// Прозрачность
        /// </summary>
        public byte Opacity
        {
            get { return _color.A; }
            // The setter writes the same value into all four channels, so any tint set through
            // Color is replaced by gray: Opacity = 128 gives (128, 128, 128, 128). The getter
            // reads only the alpha channel.
            set
            {
                _color.R = value;
                _color.G = value;
                _color.B = value;
                _color.A = value;
            }
        }

        /// <summary>
        /// цвет 
        /// </summary>
        private Color _color;
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>
        /// Позиция в пространстве
        /// </summary>
        public Vector2 Position { get; set; }

        public void SetPosition(Vector2 position)
        {
            Position = position;
        }
        public Vector2 getPosition()
        {
            return Position;
        }

        /// <summary>
        /// Получать настоящую родительскую позицию
        /// </summary>
        public Vector2 getParentPosition()
        {
            Vector2 parentPosition = new Vector2(0, 0);
            float parentR = 0.0f;

            if (this.GetType().IsSubclassOf(typeof(Sprite)))
            {
                if (((Sprite)this).texture_ != null)
                {
                    if (((Sprite)this).texture_.rotate_)
                    {
                        parentR -= MathHelper.PiOver2;
                    }
                }
            }
            
            Vector2 parentS = new Vector2(1f, 1f);

            Vector2 offset = Position;
            Vector2 localPosition = Position;
            if (Parent != null)
            {
                // Each level recurses to the root again for position, rotation and scale, so the
                // cost grows with the square of the tree depth.
                parentPosition = Parent.getParentPosition();
                parentR =Parent.getParentRotation();
                parentS = Parent.getParentScale();
                // Rotates the local position by the summed rotation of all ancestors and stretches
                // it by their multiplied scale, then adds the parent's world position. Example:
                // parent world position (100, 0), rotation π/2 and scale (2, 2) with local (10, 0)
                // give offset (0, 20) and result (100, 20).
                offset.X = (localPosition.X * (float)Math.Cos(parentR) - localPosition.Y * (float)Math.Sin(parentR)) * parentS.X;
                offset.Y = (localPosition.X * (float)Math.Sin(parentR) + localPosition.Y * (float)Math.Cos(parentR)) * parentS.Y;
            }

            return offset + parentPosition;
        }

        /// <summary>
        /// Внутренний угол вращения
        /// </summary>
        protected float getParentRotation()
        {
            // Sums Rotation in radians from this node up to the root: 0.3 under a parent at 0.5
            // gives 0.8.
            float parentR = 0.0f;

            if (Parent != null)
            {
                parentR = Parent.getParentRotation();
            }
            return Rotation + parentR;
        }

        /// <summary>
        /// Внутренний zOrder
        /// </summary>
        private float getParentZOrder()
        {
            // Sums zOrder up the chain and caps the total at 1.0, the top of SpriteBatch's
            // layerDepth range; no lower bound is applied. Example: 0.3 under a parent chain
            // totalling 0.9 gives 1.2, clamped to 1.0.
            float parentZ = zOrder;
            if (Parent != null)
            {
                parentZ += Parent.getParentZOrder();
            }
            if (parentZ > 1.0f) parentZ = 1.0f;
            return parentZ;
        }

        /// <summary>
        /// Внутренний масштаб
        /// </summary>
        protected Vector2 getParentScale()
        {
            // Multiplies scales component-wise up the chain: (2, 1) under (0.5, 3) gives (1, 3).
            Vector2 parentS = _scale;
            if (Parent != null)
            {
                parentS *= Parent.getParentScale();
            }
            return parentS;
        }

        /// <summary>
        /// Внутренняя точка отсчета
        /// </summary>
        private Vector2 getParentOrigin()
        {
            Vector2 parentO = origin;
            if (Parent != null)
            {
                parentO += Parent.origin;
            }
            
            return parentO;
        }

        /// <summary>
        /// Размер спрайта
        /// </summary>
        public Vector2 ContentSize { get; set; }

        /// <summary>
        /// Установить позицию
        /// </summary>
        public virtual void SetPosition(float x, float y)
        {
            Position = new Vector2(x, y);
        }

        /// <summary>
        /// Масштабирование
        /// </summary>
        private Vector2 _scale;
        public Vector2 Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }
        public float ScaleX
        {
            get { return _scale.X; }
            set { _scale.X = value; }
        }
        public float ScaleY
        {
            get { return _scale.Y; }
            set { _scale.Y = value; }
        }

        /// <summary>
        /// Установить масштаб
        /// </summary>
        public virtual void SetScale(float sx, float sy)
        {
            Vector2 oldScale = _scale;
            _scale = new Vector2(sx, sy);
            // ContentSize follows the scale: it is taken back to the unscaled size and then
            // scaled, so calling SetScale(2, 2) twice leaves it twice the unscaled size.
            ContentSize *= _scale / oldScale;
        }

        /// <summary>
        /// Угол поворота
        /// </summary>
        public float Rotation { get; set; }

        #endregion

        #region Misc

        /// <summary>
        /// Указывает, выполняется ли Node
        /// </summary>
        public bool IsRunning { get; protected set; }

        /// <summary>
        /// Указывает, нужно ли рисовать
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Рисовальная глубина
        /// </summary>
        public float zOrder { get; set; }

        /// <summary>
        /// Тег узла
        /// </summary>
        public int Tag { get; set; }

        /// <summary>
        /// Родительский узел
        /// </summary>
        public Node Parent { get; set; }

        /// <summary>
        /// Дочерние узлы
        /// </summary>
        private readonly List<Node> _children;
        /// <summary>
        /// Returns the live list. Adding through it skips the sorting, the Parent link and the
        /// OnEnter call that AddChild performs.
        /// </summary>
        public IList<Node> Children { get { return _children; } }

        public void setAnchor(Vector2 anchor)
        {
            // The argument is read as a fraction of ContentSize: origin keeps the fraction and
            // anchor becomes a pixel offset. With ContentSize (64, 32), anchor (0.5, 0.5) gives
            // origin (0.5, 0.5) and anchor (32, 16).
            this.anchor = anchor;
            origin = anchor;
            this.anchor *= ContentSize;
        }
        public void setAbsoluteAnchor(Vector2 absoluteAnchor)
        {
            anchor = absoluteAnchor;
        }
        public void setAnchor(float anchorx, float anchory)
        {
            Vector2 newAnchor = new Vector2(anchorx, anchory);
            anchor = newAnchor;
            origin = newAnchor;
            anchor *= ContentSize;
            // If a nonzero fraction produced a zero pixel anchor, as when ContentSize is still (0,
            // 0), anchor falls back to the fraction itself. For example, setAnchor(0.5, 0) then
            // leaves anchor at (0.5, 0).
            if (anchorx != 0 || anchory != 0)
            {
                if (anchor.Equals(Vector2.Zero))
                {
                    anchor = new Vector2(anchorx, anchory);
                }
            }
        }
        public Vector2 anchor { get; set; }
        public Vector2 origin { get; set; }

        #endregion

        public Node()
        {
            IsRunning = true;
            _children = new List<Node>();
            Visible = true;
            zOrder = 0;
            // _scale must start nonzero because SetScale divides by the old scale; from the
            // default (0, 0), ContentSize would become NaN.
            _scale = Vector2.One;
            Color = new Color(255, 255, 255, 255);
        }
        public Node AddChild(Node node)
        {
            // Raises the node's own zOrder by 1e-6 and uses the raised value as the requested z.
            node.zOrder += 0.000001f;
            return AddChild(node, node.zOrder, node.Tag);
        }
        public Node AddChild(Node node, float z)
        {
            return AddChild(node, z, node.Tag); 
        }
        public void RemoveAllChildren()
        {
            Children.Clear();
        }

        /// <summary>
        /// Rejects a null child and a child that already has a parent, so a node sits under only
        /// one parent at a time. Returns this parent rather than the child, so calls can be chained
        /// on the parent.
        /// </summary>
        public virtual Node AddChild(Node child, float z, int tag)
        {
            if (child == null)
                throw new ArgumentNullException("child");
            if (child.Parent != null)
                throw new ArgumentException("Child already has a parent", "child");

            child.Tag = tag;
            
            // Adds 1e-8 per existing child, so nodes given the same z sort in the order they were
            // added: with three children present, z 0 becomes 3e-8. Where float precision swallows
            // the increment, the strict comparison in InsertChild still keeps insertion order.
            z += 0.00000001f * Children.Count;
            InsertChild(child, z);
            child.Parent = this;

            // The child's whole subtree gets OnEnter at once; Parent is already set by this point.
            if (IsRunning)
                child.OnEnter();
            return this;
        }
        public void RemoveChild(Node node)
        {
            // The removed node leaves its parent, so it may be added to a node again.
            if (_children.Remove(node))
                node.Parent = null;
        }
        public virtual void OnEnter()
        {
            foreach (Node child in _children)
                child.OnEnter();
            IsRunning = true;
        }

        /// <summary>
        /// A linear scan inserts the child before the first sibling whose zOrder is strictly
        /// greater, so the list stays ascending and ties go after existing equals. For siblings at
        /// 0, 0.5 and 1, a new z of 0.5 lands at index 2. The loop breaks right after Insert,
        /// before the changed list is enumerated again.
        /// </summary>
        private void InsertChild(Node child, float z)
        {
            int i = 0;
            bool added = false;
            foreach (Node node in _children)
            {
                if (node.zOrder > z)
                {
                    added = true;
                    _children.Insert(i, child);
                    break;
                }
                i++;
            }
            if (!added)
                _children.Add(child);
            // The child's zOrder is overwritten with the adjusted z, including the tie-breaking
            // increments.
            child.zOrder = z;
        }

        /// <summary>
        /// An invisible node skips its whole subtree. Sprites with a sheet region are drawn at
        /// their composed world position, rotation, scale and depth. Other nodes with a plain
        /// texture are drawn at their local Position with their own zOrder.
        /// </summary>
        public virtual void onDraw(GameTime gameTime)
        {
            
            if (Visible)
            {
               
                if (this is Sprite && ((Sprite)this).texture_ != null && ((Sprite)this).Visible == true)
                {
                        Rectangle dimension = ((Sprite)this).texture_.GetTextureRect();
                        Vector2 origin = Vector2.Zero;

                        // Here anchor is read as a fraction of the region size: a 64×32 region
                        // with anchor (0.5, 0.5) gets origin (32, 16).
                        origin.X = dimension.Width * anchor.X;
                        origin.Y = dimension.Height * anchor.Y;
                        
                         Vector2 position = getParentPosition();
                        Matrix m = getParentTransformation();

                        Vector3 position2 = Matrix.Invert(m).Translation;
                        
                        float parentR = getParentRotation();
                        // For regions flagged rotate_, the sprite is turned back by π/2 and the
                        // origin is remapped. For a centered anchor (0.5, 0.5) both correction
                        // terms are zero, so the origin stays unchanged.
                        if (((Sprite)this).texture_.rotate_)
                        {
                            parentR -= MathHelper.PiOver2;
                            origin.X = origin.X - ((origin.X * 2) * (anchor.Y - 0.5f + (anchor.X - 0.5f)));
                            origin.Y = origin.Y - origin.Y * (anchor.Y - 0.5f);
                        }
                        
                        Vector2 parentS = getParentScale();
                        float parentZ = getParentZOrder();
                        Color color = _color;

                        EngineManager.Instance.spriteBatch.Draw(((Sprite)this).texture_.GetTexture(), position, dimension, color, parentR, origin, parentS, effects, parentZ);
                }
                else
                     if (this != null && texture != null && Visible)
                    {

                        if (Parent != null)
                        {
                            // Copies only the parent's own Rotation, not the summed chain, into
                            // this node's Rotation, and the value stays set after drawing.
                            this.Rotation = this.Parent.Rotation;
                        }
                        Vector2 parentS = getParentScale();
                        // origin is a fraction scaled by the texture size: origin (0.5, 0.5) on a
                        // 40×20 texture pivots at (20, 10).
                        EngineManager.Instance.spriteBatch.Draw(texture, Position, null, Color, Rotation, origin * new Vector2(texture.Width, texture.Height), parentS, effects, zOrder);
                    }
                else if (this is StaticText)
                    {
                        ((StaticText)this).onDraw(gameTime);
                    }
            
                // Children draw after their parent in list order, which is ascending zOrder.
                foreach (Node child in _children)
                    child.onDraw(gameTime);
            }
                
        }

        /// <summary>
        /// Преобразование в пространстве матрицы.
        /// </summary>
        private Matrix getParentTransformation()
        {
            Matrix transform = Matrix.CreateTranslation(new Vector3(Position.X, Position.Y, 0));
            Matrix matrixX = Matrix.CreateRotationX(Rotation);
            Matrix matrixY = Matrix.CreateRotationY(Rotation);

            transform = Matrix.Add(transform, matrixX);
            transform = Matrix.Add(transform, matrixY);

            Matrix parentTransform = Matrix.CreateTranslation(new Vector3(0, 0, 0));

            if (Parent != null)
            {
                parentTransform = Parent.getParentTransformation();
            }
            
            return Matrix.Add(transform, parentTransform);
        }

        /// <summary>
        /// An empty hook for subclasses; nothing here forwards it to children.
        /// </summary>
        public virtual void onUpdate(GameTime gameTime)
        {

        }

        public virtual void setColor(Color color)
        {
            Color = color;
        }

    }
}
