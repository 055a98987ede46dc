using Microsoft.Xna.Framework.Graphics;
using System;
using Microsoft.Xna.Framework;

namespace Cubicle
{
    /// <summary>
    /// A single selectable line of menu text, with an optional select action and optional
    /// left/right actions.
    /// </summary>
    public class MenuEntry
    {
        #region Fields

        Vector2 origin;
        Color mainColor;
        Color bgColor;

        #endregion

        /// <summary>
        /// The handlers are private and set only by the constructors, so an entry's actions cannot
        /// change after it is built.
        /// </summary>
        private event EventHandler<MenuEntryEventArgs> selected;
        private event EventHandler<MenuEntryEventArgs> right;
        private event EventHandler<MenuEntryEventArgs> left;

        public bool IsDisabled { get; set; }

        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Tells whether this current entry can be changed left or right
        /// </summary>
        public bool DrawLeftRight
        {
            get
            {
                // Arrows only make sense when both directions do something, so one handler alone
                // does not count.
                return (right != null && left != null);
            }
        }

        public Color PermanentColor
        {
            get;
            set;
        }

        #region Initialization


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string Text, EventHandler<MenuEntryEventArgs> selected)
        {
            this.Text = Text;
            this.selected = selected;
            IsDisabled = false;
        }

        /// <summary>
        /// Constructs a new menu entry with the specified text and event handlers 
        /// </summary>
        public MenuEntry(string Text, EventHandler<MenuEntryEventArgs> selected, EventHandler<MenuEntryEventArgs> left, EventHandler<MenuEntryEventArgs> right)
        {
            this.Text = Text;
            this.selected = selected;
            this.left = left;
            this.right = right;
            IsDisabled = false;
        }

        #endregion


        #region Update and Draw

        /// <summary>
        /// Draws this menu entry
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteFont font, Vector2 position, bool isCentered, float transitionAlpha)
        {
            mainColor = Color.Black;
            // A non-transparent PermanentColor overrides the disabled gray, so a colored entry
            // never looks disabled.
            if(PermanentColor != Color.Transparent)
                mainColor = PermanentColor;
            else if(IsDisabled)
                mainColor = Color.Gray;
            

            // Alpha is applied only during a transition; at full opacity the plain color is drawn.
            if(transitionAlpha < 1f)
                mainColor = mainColor * transitionAlpha;

            if(transitionAlpha < 1f)
                bgColor = new Color(mainColor.R, mainColor.G, mainColor.B, transitionAlpha);

            // The centered origin is measured on every draw, so it follows a changed Text.
            if(isCentered)
                origin = new Vector2(font.MeasureString(Text).X / 2, font.MeasureString(Text).Y / 2);

            if (isCentered)
            {
                spriteBatch.DrawString(font, Text, position, mainColor, 0, origin, 1, 0, 0);
            }
            else
            {
                spriteBatch.DrawString(font, Text, position, mainColor);
            }
        }
        #endregion


        #region Event Handlers

        public virtual void OnSelect()
        {
            // Handlers get a null sender; the entry's text in the event args is the only way to
            // tell entries apart.
            if(selected != null)
                selected(null, new MenuEntryEventArgs(Text));
        }

        public virtual void OnRight()
        {
            if(right != null)
                right(null, new MenuEntryEventArgs(Text));
        }

        public virtual void OnLeft()
        {
            if(left != null)
                left(null, new MenuEntryEventArgs(Text));
        }


        /// <summary>
        /// A disabled, empty entry with no handlers, used as a spacer in menu lists.
        /// </summary>
        public static MenuEntry BlankEntry()
        {
            MenuEntry blank = new MenuEntry("", null);
            blank.IsDisabled = true;
            return blank;
        }

        #endregion
    }
}
