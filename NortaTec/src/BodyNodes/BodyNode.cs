using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision;
using NortaTec.Base;

namespace NortaTec.BodyNodes
{
    /// <summary>
    /// Sprite bound to a physics body; the body's UserData points back here, and the contact hooks
    /// are for subclasses to override.
    /// </summary>
    public class BodyNode : Sprite
    {

        public int objectId_ { get; set; }
        public FarseerPhysics.Dynamics.Body body_;
        public GameNode game_;
        public short reportContacts;
        /// <summary>
        /// 100 display pixels make one simulation meter. Example: 250 pixels is 2.5 meters, and 1.5
        /// meters is 150 pixels.
        /// </summary>
        private static float _displayUnitsToSimUnitsRatio = 100f;
        private static float _simUnitsToDisplayUnitsRatio = 1f / _displayUnitsToSimUnitsRatio;

        public BodyNode()
        {

        }

        /// <summary>
        /// Объект-контейнер для физического тела (Body объект в библиотеке FarseerPhysics).
        /// 
        /// @param body Физическое тело
        /// @param game Игровая сцена 
        /// </summary>
        public BodyNode(FarseerPhysics.Dynamics.Body body, GameNode game)
        {
            body_ = body;
            game_ = game;
            reportContacts = 0;
            // Contact handling can reach this node from the body through UserData.
            body_.UserData = this;      
        }

        public virtual void onEnterTransitionDidFinish()
        {

        }

        public BodyNode initWithBody(FarseerPhysics.Dynamics.Body body, GameNode game)
        {
            return null;
        }
       
        /// <summary>
        /// Вызывается когда контакт с объектом заканчивается
        /// </summary>
        public virtual void EndContact(FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            
        }

        /// <summary>
        /// Вызывается перед расчетом контакта
        /// </summary>
        public virtual void PreSolve(FarseerPhysics.Dynamics.Contacts.Contact contact, ref FarseerPhysics.Collision.Manifold oldManifold)
        {

        }

        /// <summary>
        /// Вызывается когда происходит коллизия объектов подписанных на его обработку
        /// </summary>
        /// <returns>Should return bool</returns>
        public virtual bool BeginContact(FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            return true;
        }


        /// <summary>
        /// Вызывается при контакте тела с другим телом. 
        /// В этом методе происходит логика и анимации при контакте с объектом.
        /// PostSolve вызывается вслед за BeginContact
        /// </summary>
        public virtual void PostSolve(FarseerPhysics.Dynamics.Contacts.Contact contact, FarseerPhysics.Dynamics.Contacts.ContactConstraint impulse)
        {

        }

         /// <summary>
        /// Перевод расстояния в пиксилях в мировые метры
        /// </summary>
        public static float ToSimUnits(float displayUnits)
        {
            return displayUnits * _simUnitsToDisplayUnitsRatio;
        }
        /// <summary>
        /// Перевод расстояния в пиксилях в мировые метры
        /// </summary>
        public static float ToSimUnits(int displayUnits)
        {
            return displayUnits * _simUnitsToDisplayUnitsRatio;
        }
        /// <summary>
        /// Перевод расстояния в мировых метрах в пиксили.
        /// </summary>
        public static float ToDisplayUnits(float simUnits)
        {
            return simUnits * _displayUnitsToSimUnitsRatio;
        }
        /// <summary>
        /// Перевод расстояния в мировых метрах в пиксили.
        /// </summary>
        public static float ToDisplayUnits(int simUnits)
        {
            return simUnits * _displayUnitsToSimUnitsRatio;
        }

        /// <summary>
        /// Устанавливает параметры для тела
        /// </summary>
        public virtual void setParameters(Dictionary<string, string> parameters)
        {
            string retStr;
            parameters.TryGetValue("object_id", out retStr);

            // A missing object_id becomes -1; a present but non-numeric value makes Int32.Parse
            // throw.
            if (parameters.TryGetValue("object_id", out retStr))
            {
                objectId_ = Int32.Parse(retStr);
            }
            else
            {
                objectId_ = -1;
            }
        }

        /// <summary>
        /// Вызывается когда объект захвачен героем
        /// </summary>
        public virtual void touchedByHero()
        {

        }

        /// <summary>
        /// Вызывается когда объект захвачен врагом
        /// </summary>
        public virtual void touchedByEnemy()
        {

        }

        public override void onUpdate(GameTime gameTime)
        {
            
        }
        
        /// <summary>
        /// Обновление
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (body_ != null)
            {
                // The sprite follows the body each update; bodies with fixed rotation keep the
                // sprite's own Rotation.
                Position = new Vector2(BodyNode.ToDisplayUnits(body_.Position.X), BodyNode.ToDisplayUnits(body_.Position.Y));
                if (!body_.FixedRotation)
                {
                    Rotation = body_.Rotation;
                }
            }
        }

        /// <summary>
        /// Уничтожает все фикстуры тела.
        /// @param body - Body-объект, фикстуры которого удаляются.
        /// </summary>
        public void DestroyAllFixturesFromBody(FarseerPhysics.Dynamics.Body body)
        {
            List<Fixture> list = body.FixtureList;

            // Fixtures are copied to an array first because DestroyFixture removes them from
            // FixtureList, which would break iteration over the live list.
            Fixture[] array = new Fixture[list.Count];
            list.CopyTo(array, 0);

            for (int i = 0; i < array.Length; i++)
            {
                body.DestroyFixture(array[i]);
            }
        }

        /// <summary>
        /// Объект(тело),контакт которого с другим телом было подтверждено. Он реагирует на новый контакт и имеет некоторое действие
        /// </summary>
        protected virtual void emitterCallback(FarseerPhysics.Dynamics.Contacts.Contact contact)
        {

        }
    }
}
