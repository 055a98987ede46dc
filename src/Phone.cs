/*
 * Runs a desk phone that rings on a shrinking timer, reacts to the player's left trigger, and
 * draws the phone, the flashing light and the lifted handset. Each frame, Update advances one of
 * three states: a new ring when the call timer elapses, otherwise input or timeout while ringing,
 * otherwise the handset animation. Answering or missing a call adds paper to the shared
 * PaperStack. An answer then either activates the Computer or adds an action and starts the
 * animation. LoadContent must run before Update, Draw, Pause or Unpause, because it creates the
 * ring sound.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    public class Phone
    {
        Texture2D texture;
        Texture2D textureBase;
        Texture2D holdTexture;
        Vector2 position;
        Vector2 startPosition;
        Vector2 endPosition;
        Vector2 origin;
        Vector2 baseOrigin;
        float rotation;
        PlayerIndex playerIndex;
        Texture2D light;
        Vector2 lightPosition;
        float lightTimer;
        float percent;
        bool hasEnabledBubble;

        PaperStack paper;
        Computer computer;

        SoundEffectInstance ringSound;

        float timeToAnimate = 2;
        float waitTime = 4;
        float timeSinceLastCall = 0;
        /// <summary>
        /// The first call comes after 32 seconds. Each ring shortens the gap by deltaTimePerCall,
        /// and minimumCall sets the lower limit.
        /// </summary>
        float timeBetweenCall = 32;
        float deltaTimePerCall = 0.8f;
        float minimumCall = 15;
        int textureDifference = 0;

        public bool IsRinging { get; set; }
        public bool IsAnimating { get; set; }

        bool firstRing = true;

        public Phone(PaperStack paper, Computer computer, PlayerIndex playerIndex) {
            this.paper = paper;
            this.computer = computer;
            this.playerIndex = playerIndex;
            IsRinging = false;
            IsAnimating = false;
        }

        public void LoadContent(ContentManager content, PlayerType type) {
            // Top and Bottom share the small textures and differ only in screen coordinates; any
            // other type uses the large textures with textureDifference 5.
            if (type == PlayerType.Top) {
                LoadSmallTextures(content);
                position = new Vector2(101, 241);
                startPosition = new Vector2(63, 184);
                endPosition = new Vector2(97, 89);
                lightPosition = new Vector2(132, 229);
            } else if (type== PlayerType.Bottom){
                LoadSmallTextures(content);
                position = new Vector2(370, 592);
                startPosition = new Vector2(327, 529);
                endPosition = new Vector2(358, 457);
                lightPosition = new Vector2(402, 580);
            }
            else {
                position = new Vector2(175, 401);
                startPosition = new Vector2(120, 325);
                endPosition = new Vector2(160, 210);
                lightPosition = new Vector2(214, 388);
                textureDifference = 5;

                texture = content.Load<Texture2D>("Textures/Large/Desk/Phone");
                textureBase = content.Load<Texture2D>("Textures/Large/Desk/PhoneBase");
                holdTexture = content.Load<Texture2D>("Textures/Large/Desk/PhoneHold");
                light = content.Load<Texture2D>("Textures/Large/Desk/LightFlash");

                origin = new Vector2(texture.Width / 2, texture.Height / 2);
                baseOrigin = new Vector2(holdTexture.Width / 2, holdTexture.Height / 2);
            }
            // Sound.LoadInstance caches by name, so every Phone gets the same ring instance, and
            // playing, stopping or pausing it through one Phone affects the others.
            ringSound = Sound.LoadInstance("PhoneRingLoop");
            ringSound.IsLooped = true;
        }

        void LoadSmallTextures(ContentManager content) {
            texture = content.Load<Texture2D>("Textures/Small/Desk/Phone");
            textureBase = content.Load<Texture2D>("Textures/Small/Desk/PhoneBase");
            holdTexture = content.Load<Texture2D>("Textures/Small/Desk/PhoneHold");
            light = content.Load<Texture2D>("Textures/Small/Desk/LightFlash");

            origin = new Vector2(texture.Width / 2, texture.Height / 2);
            baseOrigin = new Vector2(holdTexture.Width / 2, holdTexture.Height / 2);
        }

        bool answeredPhone = false;
        public void Update(float dt, Action left, Action right) {
            timeSinceLastCall += dt;

            // This check comes before the ringing and animating branches, so a new call can start
            // during either and resets the light timer. No trigger input is read on that frame.
            if (timeSinceLastCall > timeBetweenCall) {
                IsRinging = true;
                timeSinceLastCall -= timeBetweenCall;
                // Example: the gaps run 32, 31.2, 30.4 and so on. After 22 rings the gap would be
                // 14.4, and the clamp at the end of Update raises it to 15.
                timeBetweenCall -= deltaTimePerCall;
                lightTimer = 0;
                ringSound.Play();
            } else if (IsRinging) {
                lightTimer += dt;
                // Answering completes whichever of the left and right actions are non-null and
                // adds one sheet.
                if (Input.TriggerThreshold(playerIndex, Triggers.Left)) {
                    if (left != null) left.Complete();
                    if (right != null) right.Complete();
                    paper.AddPaper();
                    IsRinging = false;
                    ringSound.Stop();
                    Sound.Play("PhonePickup" + RandomHelper.Range(1,3));
                    answeredPhone = true;
                    // When the stack has all actions loaded and RandomHelper.Next() exceeds 0.5,
                    // the computer is activated with the current call gap. Otherwise a new action
                    // is added and the handset animation starts.
                    if (paper.AllActionsLoaded && RandomHelper.Next() > 0.5) {
                        computer.Activate(timeBetweenCall);
                    } else {
                        paper.AddAction();
                        IsAnimating = true;
                    }
                } else if (lightTimer > 10) {
                    IsRinging = false;
                    ringSound.Stop();
                    paper.AddPaper();
                    paper.AddPaper();
                }
            } else if (IsAnimating) {
                // With timeToAnimate 2, percent grows by 2 per second. The handset finishes
                // lifting at percent 1, after 0.5 s, and the animation ends once percent passes
                // 4/2 + 1 = 3, after 1.5 s.
                percent += (dt / timeToAnimate * 4);
                // Rotation eases from 3π/8 to 0 as percent goes from 0 to 1. Past 1, Draw uses a
                // fixed zero rotation, so the extrapolated value is never shown.
                rotation = MathHelper.Lerp(3 * MathHelper.Pi / 8, 0, percent);
                if (percent > 1 && !hasEnabledBubble) {
                    paper.EnableSpeechBubble();
                    hasEnabledBubble = true;
                }
                if (percent > waitTime / timeToAnimate + 1) {
                    IsAnimating = false;
                    Sound.Play("PhoneDrop" + RandomHelper.Range(1, 3));
                    percent = 0;
                    rotation = 0;
                    hasEnabledBubble = false;
                }
            }
            if (timeBetweenCall < minimumCall) timeBetweenCall = minimumCall;
        }

        public void Draw(SpriteBatch spriteBatch) {
            if (IsAnimating) {
                // While animating, the base is drawn with the phone texture's origin and shifted
                // down by textureDifference, and the handset is drawn separately.
                spriteBatch.Draw(textureBase, position + new Vector2(0,textureDifference), null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
                if (percent < 1)
                    spriteBatch.Draw(holdTexture, Vector2.Lerp(startPosition, endPosition, percent), null, Color.White, rotation, baseOrigin, 1, SpriteEffects.None, 0);
                else
                    spriteBatch.Draw(holdTexture, endPosition, null, Color.White, 0, baseOrigin, 1, SpriteEffects.None, 0);
            } else {
                if (IsRinging) {
                    spriteBatch.Draw(texture, position, null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
                    // lightTimer % 2 > 1 lights the flash for the second half of each 2-second
                    // cycle, for example from 1 to 2 s and from 3 to 4 s after the ring starts.
                    if (lightTimer % 2 > 1) spriteBatch.Draw(light, lightPosition, null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0);
                } else {
                    spriteBatch.Draw(texture, position, null, Color.White, 0, origin, 1, SpriteEffects.None, 0);
                }
            }
        }
        /// <summary>
        /// Only a playing ring is paused and only a paused one resumed, so Unpause never restarts a
        /// stopped ring.
        /// </summary>
        public void Pause() {
            if (ringSound.State == SoundState.Playing) ringSound.Pause();
        }
        public void Unpause() {
            if (ringSound.State == SoundState.Paused) ringSound.Play();
        }

        public bool FirstRing() {
            return firstRing;
        }

        /// <summary>
        /// Returns true once per answer, because the flag is cleared when read. The first answer
        /// also clears firstRing, which FirstRing reports.
        /// </summary>
        public bool AnsweredPhone() {
            if (answeredPhone) {
                answeredPhone = false;
                firstRing = false;
                return true;
            } else return false;
        }
    }
}
