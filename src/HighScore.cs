/*
 * Holds one high-score entry. Name and Score are the values saved through XmlSerializer, while
 * ScoreString, ScoreLength and IsLoaded are marked XmlIgnore and hold display data. Load must be
 * called with a font before ScoreString or ScoreLength is read.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle
{
    public class HighScore
    {
        private string name;
        private int score;
        private string scoreString;
        private int scoreLength;
        private bool isLoaded;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Score
        {
            get { return score; }
            set { score = value; }
        }

        [XmlIgnore]
        public string ScoreString
        {
            get { return scoreString; }
            private set { scoreString = value; }
        }

        [XmlIgnore]
        public int ScoreLength
        {
            get { return scoreLength; }
            private set { scoreLength = value; }
        }

        [XmlIgnore]
        public bool IsLoaded
        {
            get { return isLoaded; }
            private set { isLoaded = value; }
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild entries.
        /// </summary>
        public HighScore()
        {
            IsLoaded = false;
        }

        public HighScore(string name, int score)
        {
            Name = name;
            Score = score;
            IsLoaded = false;
        }

        public void Load(SpriteFont font)
        {
            ScoreString = Score.ToString();
            // Width in pixels of the score text in the given font, for aligning it on screen.
            ScoreLength = (int)font.MeasureString(ScoreString).X;
        }
    }
}
