/*
 * Builds one achievements-list row as a Sprite with five children: a tier icon, the name and a
 * description on the left, and the gamer score and earned date on the right. Positions are
 * relative to the row's origin: icon at x −190, left-anchored texts at −135 and right-anchored
 * texts at 220, with the top line at y 10 and the second at 40.
 */
using System;
using Microsoft.Xna.Framework;
using NortaTec.Base;
using Microsoft.Xna.Framework.GamerServices;
using NortaTec.GUI;
using NortaTec.Strings;

namespace NortaTec.Scenes {
    public class AchievementsElement : Sprite {
        public AchievementsElement(Achievement achivement) {
            string img = "locked_ice";
            // An unearned achievement always shows the locked icon; earned ones are tiered by
            // score: above 20 gold, 11 to 20 silver, 10 or less bronze. Example: an earned 15 G or
            // 20 G achievement shows silver_ice.
            if (achivement.IsEarned) {
                if (achivement.GamerScore > 20) {
                    img = "gold_ice";
                } else if (achivement.GamerScore > 10) {
                    img = "silver_ice";
                } else {
                    img = "bronze_ice";
                }
            }
            Sprite sprite = new Sprite(img, "Content/Sprites/menu_buttons.xml");
            sprite.Position = new Vector2(-190, 32);
            sprite.zOrder = 0.5f;
            sprite.Color = Color.White;
            AddChild(sprite);
            StaticText text = new StaticText(new Vector2(-135, 10), Vector2.Zero);
            text.anchor = new Vector2(0f, 0.5f);
            text.Text = achivement.Name;
            text.Color = Color.Black;
            text.zOrder = 0.5f;
            text.setScale(0.32f);
            AddChild(text);
            StaticText description = new StaticText(new Vector2(-135, 40), Vector2.Zero);
            description.anchor = new Vector2(0f, 0.5f);
            // Unearned rows tell how to earn the achievement; earned ones show its description.
            if (achivement.IsEarned == false) {
                description.Text = achivement.HowToEarn;
            } else {
                description.Text = achivement.Description;
            }
            description.Color = Color.Black;
            description.zOrder = 0.5f;
            description.setScale(0.23f);
            AddChild(description);
            StaticText gamerScore = new StaticText(new Vector2(220, 10), Vector2.Zero);
            gamerScore.anchor = new Vector2(1f, 0.5f);
            gamerScore.Text = String.Format("{0} G", achivement.GamerScore);
            gamerScore.Color = Color.Black;
            gamerScore.zOrder = 0.5f;
            gamerScore.setScale(0.25f);
            AddChild(gamerScore);
            StaticText earnedDate = new StaticText(new Vector2(220, 40), Vector2.Zero);
            earnedDate.anchor = new Vector2(1f, 0.5f);
            // The date stays blank until earned, then shows EarnedDateTime in the current
            // culture's short date format.
            if (achivement.IsEarned == false) {
                earnedDate.Text = "";
            } else {
                earnedDate.Text = achivement.EarnedDateTime.ToShortDateString();
            }
            earnedDate.Color = Color.Black;
            earnedDate.zOrder = 0.5f;
            earnedDate.setScale(0.25f);
            AddChild(earnedDate);
        }
    }
}
