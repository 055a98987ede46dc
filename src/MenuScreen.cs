/*
 * Base class for vertical text menus. A subclass fills MenuEntries in its constructor. LoadContent
 * then loads the font and selector and derives the row spacing. HandleInput either moves the
 * selection, skipping disabled entries and wrapping at both ends, or forwards left, right and
 * select to the chosen entry; cancel goes to the overridable OnCancel. After any index change the
 * selector is repositioned and a click sound plays. Draw lays the entries out one spacing apart
 * and puts the selector beside the chosen row.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle
{
    public abstract class MenuScreen : GameScreen
    {
        Texture2D selector;
        
        Vector2 selectorPosition;

        int fontHeight;
        bool isCenter;
        int spacing;

        protected Vector2 Position;
        protected int SelectedIndex;

        protected SpriteFont MenuFont { get; set; }
        protected List<MenuEntry> MenuEntries { get; private set; }
        protected MenuEntry SelectedEntry
        {
            get { return MenuEntries[SelectedIndex]; }
        }
        protected bool DrawSelection { get; set; }

        public MenuScreen(Vector2 position, bool isCenter)
        {
            Position = position;
            this.isCenter = isCenter;

            MenuEntries = new List<MenuEntry>();
        }

        public override void LoadContent()
        {
            MenuFont = Content.Load<SpriteFont>("Fonts/menuFont");


            // Rows are placed at 90% of the font's line height so they sit slightly tighter than
            // the raw height; a 40-pixel line gives a spacing of 36.
            spacing = (int)(MenuFont.MeasureString(" ").Y * 0.9f);
            fontHeight = (int)MenuFont.MeasureString(" ").Y;

            selector = Content.Load<Texture2D>("Fonts/Selector");

            Sound.LoadContent(Content);

            //Make sure the selection position is correct
            OnUp();
            // Starting from index 0, OnUp wraps to the last enabled entry and OnDown steps forward
            // again, so the selection lands on the first enabled entry at or after index 0. Both
            // loops never end if every entry is disabled.
            OnDown();

            SetPosition();
        }

        public override void UnloadContent()
        {
            Sound.UnloadContent();
            base.UnloadContent();
        }

        public override void HandleInput(GameTime gameTime)
        {
            int lastIndex = SelectedIndex;

            if (Input.MenuUp)
                OnUp();
            else if (Input.MenuDown)
                OnDown();
            else if (Input.MenuRight)
                OnRight();
            else if (Input.MenuLeft)
                OnLeft();
            else if (Input.MenuSelect)
                OnSelect();
            else if (Input.MenuCancel)
                OnCancel();

            // Left, right and select leave the index unchanged, so they neither move the selector
            // nor click; only real movement does.
            if (SelectedIndex != lastIndex)
            {
                SetPosition();
                // The number from RandomHelper.Range is appended to choose between the numbered
                // click sounds.
                Sound.Play("MenuClick" + RandomHelper.Range(1, 3));
            }
        }

        void OnSelect()
        {
            MenuEntries[SelectedIndex].OnSelect();
        }

        void OnLeft()
        {
            MenuEntries[SelectedIndex].OnLeft();
        }

        void OnRight()
        {
            MenuEntries[SelectedIndex].OnRight();
        }

        void OnDown()
        {
            do
            {
                // The modulo wraps past the end, so with 5 entries index 4 moves to 0. The loop
                // keeps stepping until it reaches an entry that is not disabled.
                SelectedIndex = (SelectedIndex + 1) % MenuEntries.Count;
            }
            while (SelectedEntry.IsDisabled);
        }

        void OnUp()
        {
            do
            {
                SelectedIndex--;
                if (SelectedIndex < 0)
                    SelectedIndex = MenuEntries.Count - 1;
            } while (SelectedEntry.IsDisabled);
        }

        protected virtual void OnCancel() { }

        /// <summary>
        /// The selector sits 10 pixels left of the text and is centred vertically in its row. With
        /// fontHeight 40, a selector 20 high, spacing 36 and index 2, its Y is Position.Y + 72 +
        /// 10. In centred mode its X also moves left by half the selected text's width.
        /// </summary>
        void SetPosition()
        {
            if (!isCenter)//Left aligned, so a constant position can be used.
                selectorPosition = new Vector2(Position.X - 10, Position.Y + SelectedIndex * spacing + (fontHeight - selector.Height) / 2);
            else //Centered, so the position depends on the width of the text.
                selectorPosition = new Vector2(Position.X - MenuFont.MeasureString(SelectedEntry.Text).X / 2 - 10, Position.Y + SelectedIndex * spacing + (fontHeight - selector.Height) / 2);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            for (int i = 0; i < MenuEntries.Count; i++)
            {
                // Entries fade with the screen transition through TransitionAlpha, while the
                // selector is drawn in full colour.
                MenuEntries[i].Draw(spriteBatch, MenuFont, new Vector2(Position.X, Position.Y + i * spacing), isCenter, TransitionAlpha);
            }

            spriteBatch.Draw(selector, selectorPosition, Color.White);

            spriteBatch.End();
        }
    }
}
