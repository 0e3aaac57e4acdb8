/*
 * Guides a two-click pick of a source and a destination land on the map. OnClickMap advances nType
 * from Ready to SelSource to SelDestination, storing the land ID under the mouse at each step, and
 * sets IsEnd after the second pick. Draw shows the matching prompt 30 pixels above the cursor.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameDemo
{
    class SupportOperatingBoard
    {
        enum OperatingType
        {
            Ready,
            SelSource,
            SelDestination
        }

        /// <summary>
        /// Starts true, so the board is idle until a caller sets IsEnd to false, which also resets
        /// the picks.
        /// </summary>
        private bool bEnd = true;
        private OperatingType nType = OperatingType.Ready;
        private SpriteFont font;

        private int sourceLandID = -1;
        private int destinationLandID = -1;

        public bool IsEnd
        {
            get
            {
                return bEnd;
            }
            set
            {
                bEnd = value;
                if (bEnd == false)
                    InitData();
            }
        }

        public int SourceLandID
        {
            get { return sourceLandID; }
        }

        public int DestinationLandID
        {
            get { return destinationLandID; }
        }
        public SupportOperatingBoard(GameFlow gameFlow)
        {
            font = GlobalInfo.content.Load<SpriteFont>("font");
            InitData();
        }

        public void Update(GameTime gameTime)
        {

        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The prompt follows the cursor, read from GlobalInfo.mouse each frame.
            Vector2 vector = GlobalInfo.mouse.Position;
            if (nType == OperatingType.Ready)
            {
                spriteBatch.DrawString(
                        font,
                        "Please Select the source land!",
                        new Vector2(vector.X, vector.Y - 30),
                        Color.Red
                        );
            }
            else if (nType == OperatingType.SelSource)
            {
                spriteBatch.DrawString(
                        font,
                        "Please Select the destination land!",
                        new Vector2(vector.X, vector.Y - 30),
                        Color.Red
                        );
            }
        }

        private void InitData()
        {
            nType = OperatingType.Ready;
            // -1 marks a land not yet picked.
            sourceLandID = -1;
            destinationLandID = -1;
        }

        public void OnClickMap(object obj, EventArgs e)
        {
            if (nType == OperatingType.Ready)
            {
                // Clicks are ignored while no districts exist, leaving the state unchanged.
                if (GlobalInfo.districts.Length > 0)
                {
                    sourceLandID = Step2.GetLandID(GlobalInfo.mouse.Position);
                    nType = OperatingType.SelSource;
                }
            }
            else if (nType == OperatingType.SelSource)
            {
                if (GlobalInfo.districts.Length > 0)
                {
                    destinationLandID = Step2.GetLandID(GlobalInfo.mouse.Position);
                    nType = OperatingType.SelDestination;
                    // After the destination pick the board stays in SelDestination, ignoring
                    // clicks and drawing no prompt, until IsEnd is set false again.
                    bEnd = true;
                }
            }
        }

        public bool CanLocate(int landID)
        {
            return true;
        }
    }
}
